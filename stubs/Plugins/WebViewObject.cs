// Stand-in for the unity-webview plug-in's WebViewObject (a native web view with a URL hook): no page is shown.
// It logs the URL it is told to load; CallFromJS and CallOnURL are how the page's side
// (the player's `send`, or a test) delivers a page message or a navigation.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> callback;
	Func<string, bool> urlCallback;
	string hookScheme;

	/// callback receives the page's messages; a navigation to a URL starting with hookScheme is not loaded
	/// but handed to callback (the rest of the URL after the scheme).
	public void Init(Action<string> callback = null, string hookScheme = null)
	{
		this.callback = callback;
		this.hookScheme = string.IsNullOrEmpty(hookScheme) ? null : hookScheme;
	}

	public void LoadURL(string url)
	{
		Debug.Log("WebViewObject.LoadURL: " + url);
	}

	public void SetVisibility(bool visibility) { }

	public void SetVisibleReloadButton(bool visible) { }

	/// handler returns true when it has handled the URL, which is then not loaded.
	public void SetURLCallback(Func<string, bool> handler) { urlCallback = handler; }

	/// A message from the page's script, passed to the Init callback.
	public void CallFromJS(string message)
	{
		Debug.Log("WebViewObject.CallFromJS: " + message);
		if (callback != null) callback(message);
	}

	/// The page navigates to url: the URL callback may take it, else a hook-scheme URL goes to the Init
	/// callback, else the web view loads it.
	public void CallOnURL(string url)
	{
		Debug.Log("WebViewObject.CallOnURL: " + url);
		if (url == null) return;
		if (urlCallback != null && urlCallback(url)) return;
		if (hookScheme != null && url.StartsWith(hookScheme, StringComparison.Ordinal))
		{
			if (callback != null) callback(url.Substring(hookScheme.Length));
			return;
		}
		LoadURL(url);
	}
}
