/*
 * Drives the title scene. AwakeMain leaves the start button unclickable, and StartScene re-enables
 * it after FADE_TIME seconds. A press plays a random TitleCallVouce and moves on to s_loading_l,
 * either directly or through the use-policy web view depending on Config.instance.usePolicyView.
 * PreStartScene fills the version label and starts the title BGM together with a coroutine that
 * restarts it until it reports playing. On Android, resuming while mIsWaitPolicyAccept is set
 * checks the activity's URL for the hook scheme prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
[Serializable]
public class sTitle : SceneBase
{
	
	[NonSerialized]
	public const string SCENE_NAME = "s_title";
	[NonSerialized]
	private const string VERSION_NUMBER_LABEL_PATH = "title/anchor/anchor_top/label_version";
	[NonSerialized]
	private const string FADE_SCREEN_OBJECT_NAME = "fade_screen";
	[NonSerialized]
	private const string TITLE_OBJECT_NAME = "title";
	[NonSerialized]
	private const float FADE_TIME = 0.2f;
	public UILabel _version_label;
	public GameObject _startButtonObject;
	/// <summary>
	/// Set on the first press and never cleared here, so OnStartButton acts only once per scene
	/// instance.
	/// </summary>
	private bool mIsStartPushed = default(bool);
	private bool mIsWaitPolicyAccept = default(bool);
	public sTitle()
	{
		
	}

	public void OnStartButton()
	{
		if (mIsStartPushed == false)
		{
			mIsStartPushed = true;
			// Comparing with true uses UnityEngine.Object's bool conversion, which is false for a
			// missing or destroyed object, not just null.
			if (true == _startButtonObject)
			{
				BoxCollider button_collider = (BoxCollider)(_startButtonObject.GetComponent(typeof(BoxCollider)));
				if (null != button_collider)
				{
					// Disabling the collider stops further clicks while the scene change runs.
					button_collider.enabled = false;
				}
			}
			{
				ArrayList arrayList = default(ArrayList);
				arrayList = new ArrayList();
				{
					foreach (HeroinMetadata iter in ((IEnumerable)(((HeroinMetadata.Heroins).Values))))
					{
						arrayList.Add(iter.TitleCallVouce);
					}
				}
				// Random.Range with int bounds excludes the upper bound, so the index runs from 0
				// to Count-1; Heroins must hold at least one entry.
				System.Object obj = arrayList[UnityEngine.Random.Range(0, arrayList.Count)];
				string text = (string)((obj) is string ? (string)obj : (string)RuntimeServices.Coerce(obj, typeof(string)));
				SoundPlayer.PlayVoice(text);
			}
			// When usePolicyView is false, the player passes through sWebView in policy mode,
			// which then changes to s_loading_l; otherwise the loading scene opens directly.
			if (Config.instance.usePolicyView == false)
			{
				sWebView.ChangeWebViewScene(GameSettings.WEBVIEW_URL_USE_POLICY, "s_loading_l", true);
			}
			else
			{
				SceneManager.GetInstance().ChangeScene("s_loading_l", SceneManager.TransitionMode.Instant);
			}
		}
	}

	public static void ChangeScene()
	{
		// Uses CleanInstant rather than the Instant mode the other scene changes in this file use.
		SceneManager.GetInstance().ChangeScene(sTitle.SCENE_NAME, SceneManager.TransitionMode.CleanInstant);
	}

	protected void OnApplicationPause(bool pause)
	{
		// Acts only on resume (pause is false) and only while mIsWaitPolicyAccept is set.
		if ((bool)!pause && (bool)mIsWaitPolicyAccept)
		{
			string text = default(string);
			text = string.Empty;
			using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject obj = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					// Reads the current activity's URL through Android's Java bridge; the using
					// blocks release the Java references.
					text = obj.Call<string>("getUrl", new object[0]);
				}
			}
			string text2 = default(string);
			text2 = "from url = " + text;
			Debug.Log(text2);
			// A URL with the hook scheme prefix counts as acceptance and moves on to loading.
			// Anything else reopens the policy page in the external browser and leaves the flag
			// set for the next resume.
			if (string.IsNullOrEmpty(text) != true && text.StartsWith("jpkonamimajikorescheme://") == true)
			{
				SceneManager.GetInstance().ChangeScene("s_loading_l", SceneManager.TransitionMode.Instant);
				mIsWaitPolicyAccept = false;
			}
			else
			{
				Application.OpenURL(GameSettings.WEBVIEW_URL_USE_POLICY);
			}
		}
	}

	public override IEnumerator StartEndProcess()
	{
		yield return null;
	}

	public override void StartScene()
	{
		// The UserData flag keeps the sendLtv call from repeating while it stays true.
		if (UserData.SentFoxTitleLtv == false)
		{
			FoxPlugin.sendLtv(1488);
			UserData.SentFoxTitleLtv = true;
		}
		ExtensionsModule.StartCoroutine(this, new CompilerGenerated.CoroutineDelegate(EnableStartButtonAfterDelay));
	}

	internal IEnumerator EnableStartButtonAfterDelay()
	{
		yield return new WaitForSeconds(FADE_TIME);
		if (true == _startButtonObject)
		{
			BoxCollider button_collider = (BoxCollider)(_startButtonObject.GetComponent(typeof(BoxCollider)));
			if (null != button_collider)
			{
				button_collider.enabled = true;
			}
			UIImageButton button = (UIImageButton)(_startButtonObject.GetComponent(typeof(UIImageButton)));
			if (null != button)
			{
				// Setting false then true runs the setter for both states, even when the button
				// was already enabled.
				button.isEnabled = false;
				button.isEnabled = true;
			}
		}
	}

	internal IEnumerator ShowVersionText()
	{
		yield return StartCoroutine(Revision.Read());
		// Revision.code is only usable after Revision.Read finishes, hence the yield on it above.
		string version_text = "aaaaa 1.0.1(14-01-19 18:24) - (" + Revision.code + ")";
		_version_label.text = version_text;
	}

	internal IEnumerator ReplayBgmWhenReady()
	{
		yield return null;
		// Checks once per frame after the first. On each frame the BGM is not playing, the volume
		// is reset and the BGM restarted; the loop ends as soon as IsBGMPlaying reports true.
		while ((bool)!SoundPlayer.IsBGMPlaying())
		{
			yield return null;
			SoundPlayer.InitVolume();
			SoundPlayer.ReplayBGM();
		}
	}

	public override void AwakeMain()
	{
		// _local_mode and _dummy_data both follow BuildConstant.isLocalMode and are set before
		// base.AwakeMain runs.
		if ((bool)BuildConstant.isLocalMode)
		{
			_local_mode = true;
			_dummy_data = true;
		}
		else
		{
			_local_mode = (bool)false;
			_dummy_data = (bool)false;
		}
		// The button stays unclickable until EnableStartButtonAfterDelay re-enables its collider.
		if (true == _startButtonObject)
		{
			BoxCollider button_collider = (BoxCollider)(_startButtonObject.GetComponent(typeof(BoxCollider)));
			if (null != button_collider)
			{
				button_collider.enabled = false;
			}
		}
		// Stays blank until PreStartScene writes either the debug revision text or the release
		// version string.
		_version_label.text = string.Empty;
		base.AwakeMain();
	}

	public override void PreStartScene()
	{
		if (BuildConstant.isDebugMode)
		{
			ExtensionsModule.StartCoroutine(this, new CompilerGenerated.CoroutineDelegate(ShowVersionText));
		}
		else
		{
			_version_label.text = string.Format("version {0}", "1.0.1");
		}
		SoundPlayer.PlayBGM((int)SoundPlayer.SoundID.BGM_TITLE);
		ExtensionsModule.StartCoroutine(this, new CompilerGenerated.CoroutineDelegate(ReplayBgmWhenReady));
	}
}
