/*
 * Shows the costume circle menu and maps its button ids to scenes: 7 is costume change, 8 costume
 * get, 9 voice album and 10 costume chart, while cancel returns to main. Ending the scene closes
 * the menu and waits until it reports closed.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;

[Serializable()]
public class sCostumeMenu : SceneBase
{
	public sCostumeMenu()
	{
	}

	public override void StartScene()
	{
		gCircleMenu.OpenCircleMenu(gCircleMenu.GROUP_TYPE.COSTUME_SELECT, OnCircleMenuHit, new CallbackCallable(OnCircleMenuCancel));
		gTutorial.SceneEnd();
	}

	public override void Process()
	{
	}

	public override IEnumerator StartEndProcess()
	{
		gCircleMenu.CloseCircleMenu();
		while (gCircleMenu.IsOpenCircleMenu())
		{
			yield return null;
		}
	}

	public void OnCosChange()
	{
		SceneManager.GetInstance().ChangeScene("s_costume_change_window", SceneManager.TransitionMode.Instant);
	}

	public void OnCosGet()
	{
		// In the tutorial the get button only reports tutorial step 6 and stays in this scene.
		if (gTutorial.isTutorial)
		{
			gTutorial.ActionEnd(6);
		}
		else
		{
			SceneManager.GetInstance().ChangeScene("s_costume_get_window", SceneManager.TransitionMode.Instant);
		}
	}

	public void OnAlbum()
	{
		SceneManager.GetInstance().ChangeScene("s_voice_album", SceneManager.TransitionMode.Instant);
	}

	public void OnCosChart()
	{
		SceneManager.GetInstance().ChangeScene("s_costume_chart_window", SceneManager.TransitionMode.Instant);
	}

	private void OnCircleMenuCancel()
	{
		OnCancel();
	}

	private void OnCancel()
	{
		SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
	}

	private void OnCircleMenuHit(int id)
	{
		int num = id;
		if (num == 7)
		{
			OnCosChange();
		}
		else if (num == 8)
		{
			OnCosGet();
		}
		else if (num == 9)
		{
			OnAlbum();
		}
		else if (num == 10)
		{
			OnCosChart();
		}
		else
		{
			// Unmapped ids are only logged, and the menu stays as it is.
			Debug.LogWarning("Unknow Buttons id:" + id);
		}
	}
}
