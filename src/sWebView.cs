/*
 * Shows a URL in a WebViewObject and then changes to a chosen next scene. ChangeWebViewScene
 * stores the URL, next scene and policy mode in static fields before switching to s_webview, and
 * RunWebViewFlow reads them once the new scene starts. The flow ends when a navigation starts with
 * the hook scheme or, outside policy mode, when the page sends the message "close". In policy
 * mode, any message reloads the page instead.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;
[Serializable]
public class sWebView : SceneBase
{
	
	[NonSerialized]
	public const string SCENE_NAME = "s_webview";
	/// <summary>
	/// Kept static so the value survives the scene change between ChangeWebViewScene and
	/// StartScene.
	/// </summary>
	[NonSerialized]
	private static string _to_access_url = "http://api.example/news/";
	[NonSerialized]
	private static string _to_next_scene;
	[NonSerialized]
	private static string HookScheme = "jpkonamimajikorescheme://";
	[NonSerialized]
	private static bool _policy;
	public static string ToAccessUrl
	{
		get
		{
			return _to_access_url;
		}
		set
		{
			_to_access_url = value;
		}
	}
	public sWebView()
	{
		
	}

	public static void ChangeWebViewScene(string url)
	{
		ChangeWebViewScene(url, "s_main");
	}

	public static void ChangeWebViewScene(string url, string next_scene)
	{
		ChangeWebViewScene(url, next_scene, false);
	}

	public static void ChangeWebViewScene(string url, string next_scene, bool policy)
	{
		_to_access_url = url;
		_to_next_scene = next_scene;
		_policy = policy;
		SceneManager.GetInstance().ChangeScene(SCENE_NAME, SceneManager.TransitionMode.Instant);
	}

	public override void StartScene()
	{
		CompilerGenerated.CoroutineMethod pr_StateFunction = new CompilerGenerated.CoroutineMethod(RunWebViewFlow);
		StartCoroutine(pr_StateFunction.Invoke());
	}

	internal IEnumerator RunWebViewFlow()
	{
		WebViewState webViewState = new WebViewState();
		// The query string is appended with '?', so the stored URL should not already contain one.
		webViewState.AccessUrl = _to_access_url + "?cbv=" + UserData.CBV + "&platform_type=" + UserData.PlatformType + "&device_id=" + UserData.DeviceId;
		webViewState.IsDone = false;
		webViewState.WebViewGameObject = new GameObject();
		webViewState.WebViewGameObject.name = "__WebView__";
		webViewState.WebViewComponent = webViewState.WebViewGameObject.AddComponent<WebViewObject>();
		CompilerGenerated.StringHandler wc = new CompilerGenerated.StringHandler( delegate(string x)
		{
			if (sWebView._policy)
			{
				webViewState.WebViewComponent.LoadURL(webViewState.AccessUrl);
			}
			else
			{
				// Only "close" destroys the view and ends the flow.
				if (x == "close")
				{
					webViewState.WebViewComponent.SetVisibility(false);
					UnityEngine.Object.Destroy(webViewState.WebViewGameObject);
					webViewState.IsDone = true;
				}
			}
			return;
		});
		webViewState.WebViewComponent.Init(CompilerGenerated.StringCallbackAdapter.Adapt(wc), HookScheme);
		webViewState.WebViewComponent.SetVisibleReloadButton(_policy);
		// The hook scheme ends the flow the same way "close" does; other URLs return false and
		// change nothing.
		webViewState.WebViewComponent.SetURLCallback(new System.Func<string, bool>(delegate(string url)
		{
			if (url.StartsWith(sWebView.HookScheme))
			{
				webViewState.WebViewComponent.SetVisibility(false);
				UnityEngine.Object.Destroy(webViewState.WebViewGameObject);
				webViewState.IsDone = true;
				return true;
			}
			return false;
		}));
		webViewState.WebViewComponent.LoadURL(webViewState.AccessUrl);
		webViewState.WebViewComponent.SetVisibility(true);
		while (!webViewState.IsDone)
		{
			yield return null;
		}
		// Reached only after one of the callbacks has destroyed the view and set IsDone.
		sMain.ResetCheckTicks();
		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
		SceneManager.GetInstance().ChangeScene(_to_next_scene, SceneManager.TransitionMode.Instant);
	}

	[Serializable]
	internal class WebViewState
	{
		internal string AccessUrl;
		internal bool IsDone;
		internal GameObject WebViewGameObject;
		internal WebViewObject WebViewComponent;
	}
}
