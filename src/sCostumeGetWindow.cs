/*
 * Wraps the costume-get window as a scene: after the window appears and then disappears, it
 * switches to closeNextScene. That target is public and static, so it can be set before the window
 * closes. It is reset to the main scene after each use, so an override lasts for one close.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable()]
public class sCostumeGetWindow : SceneBase
{
	[NonSerialized()]
	public static string closeNextScene = "s_main";
	[NonSerialized()]
	private const string defaultNextScene = "s_main";
	private bool opened;
	private bool closed;

	public sCostumeGetWindow()
	{
	}

	public override void StartScene()
	{
		opened = false;
		closed = false;
		gCostumeGetWindow.ShowGadget();
	}

	public override void Process()
	{
		if (closed)
		{
			return;
		}
		if (!opened)
		{
			if ((bool)gCostumeGetWindow.GetInstance())
			{
				opened = true;
			}
		}
		else if (opened)
		{
			if (!(bool)gCostumeGetWindow.GetInstance())
			{
				opened = false;
				closed = true;
				SceneManager.GetInstance().ChangeScene(closeNextScene, SceneManager.TransitionMode.Instant);
				closeNextScene = defaultNextScene;
			}
		}
	}

	public override IEnumerator StartEndProcess()
	{
		gCostumeGetWindow.DestroyGadget();
		closed = true;
		yield return null;
	}
}
