/*
 * Boot-time debug menu. On Awake it reports a session start and a conversion through FoxPlugin,
 * then waits for the sound driver, sets all its volumes to full and loads the logo scene. Methods
 * tagged with BootMenuItem are the menu actions: they load test scenes or show a page in a
 * WebViewObject that is created on first use. DoButton draws one button per row from menues and,
 * when pressed, calls the entry's FuncName by SendMessage, so FuncName must match a method name on
 * this GameObject.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class BootMenu : GUITouchScroll
{
	private MenuEntry[] menues;

	private bool initialized;

	private GUIStyle menuButtonStyle;

	protected WebViewObject _wv;

	public BootMenu()
	{
	}

	protected void Awake()
	{
		FoxPlugin.sendStartSession();
		FoxPlugin.sendConversion("default");
		// The coroutine checks once per frame, so the scene change waits as long as sound
		// initialization takes.
		ExtensionsModule.StartCoroutine(this, this.WaitForSoundDriver);
	}

	public override void Update()
	{
		base.Update();
	}

	public override void OnGUI()
	{
	}

	[BootMenuItem(Name="StartMain", Index=2)]
	protected void StartMain()
	{
		Application.LoadLevel("s_main");
	}

	[BootMenuItem(Name="Title", Index=3)]
	protected void Title()
	{
		Application.LoadLevel("s_garvetra_logo");
	}

	protected WebViewObject wv
	{
		get
		{
			// UnityEngine.Object's == treats a destroyed object as null, so after the close
			// message destroys the GameObject the next access builds a new view.
			if (((UnityEngine.Object)this._wv) == null)
			{
				GameObject gameObject = new GameObject();
				gameObject.name = "WebView";
				this._wv = gameObject.AddComponent<WebViewObject>();
				// The callback closes over this GameObject; only a message of exactly "close"
				// hides and destroys it, and other messages are ignored.
				this._wv.Init(x =>
				{
					if (x == "close")
					{
						this._wv.SetVisibility(false);
						UnityEngine.Object.Destroy(gameObject);
					}
				});
			}
			return this._wv;
		}
	}

	[BootMenuItem(Name="Web(news)", Index=4)]
	protected void WebNews()
	{
		wv.LoadURL("http://api.demo.example/news/");
		wv.SetVisibility(true);
	}

	[BootMenuItem(Name="Web(serial-code)", Index=5)]
	protected void WebSerialCode()
	{
		wv.LoadURL("http://api.demo.example/serial-code/");
		wv.SetVisibility(true);
	}

	[BootMenuItem(Name="Web(help)", Index=6)]
	protected void WebHelp()
	{
		wv.LoadURL("http://api.demo.example/help/");
		wv.SetVisibility(true);
	}

	[BootMenuItem(Name="IAP/IABTest", Index=7)]
	protected void OpenIabTest()
	{
		Application.LoadLevel("OpenIAB-test");
	}

	[BootMenuItem(Name="NIAP/NIABTest", Index=8)]
	protected void PurchaseTest()
	{
		Application.LoadLevel("NisekoiIAPTest");
	}

	[BootMenuItem(Name="DownloadTest", Index=9)]
	protected void DownloadTest()
	{
		Application.LoadLevel("DownloadTest");
	}

	protected override void DoButton(int row, Rect buttonRect)
	{
		MenuEntry[] array = this.menues;
		// NormalizeArrayIndex lets a negative row count from the end, as Boo indexing does, so -1
		// picks the last entry.
		MenuEntry menuEntry = array[RuntimeServices.NormalizeArrayIndex(array, row)];
		if (GUI.Button(buttonRect, menuEntry.MenuName, this.menuButtonStyle))
		{
			// SendMessage calls the method named FuncName on each component of this GameObject,
			// which is how the protected BootMenuItem methods are reached.
			this.gameObject.SendMessage(menuEntry.FuncName);
		}
	}

	internal IEnumerator WaitForSoundDriver()
	{
		while (!NisekoiSoundDriver.Instance.IsInitialized())
		{
			yield return null;
		}
		NisekoiSoundDriver.Instance.SetBGMVolume(1.0f);
		NisekoiSoundDriver.Instance.SetSeVolume(1.0f);
		NisekoiSoundDriver.Instance.SetVoiceVolume(1.0f);
		NisekoiSoundDriver.Instance.SetMasterVolume(1.0f);
		Application.LoadLevel("s_garvetra_logo");
	}
}
