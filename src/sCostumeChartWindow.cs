/*
 * Wraps the costume-chart window as a scene: it shows the gadget, notes when the gadget appears,
 * and goes to the main scene once it disappears. The closed flag, also set when the scene ends,
 * stops any further transition.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable()]
public class sCostumeChartWindow : SceneBase
{
	private bool opened;
	private bool closed;

	public sCostumeChartWindow()
	{
	}

	public override void StartScene()
	{
		opened = false;
		closed = false;
		gCostumeChartWindow.ShowGadget();
	}

	public override void Process()
	{
		if (closed)
		{
			return;
		}
		if (!opened)
		{
			if ((bool)gCostumeChartWindow.GetInstance())
			{
				opened = true;
			}
		}
		else if (opened)
		{
			if (!(bool)gCostumeChartWindow.GetInstance())
			{
				opened = false;
				closed = true;
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
		}
	}

	public override IEnumerator StartEndProcess()
	{
		gCostumeChartWindow.DestroyGadget();
		closed = true;
		yield return null;
	}
}
