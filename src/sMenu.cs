using System;
using UnityEngine;

/// <summary>
/// Menu scene, opened by the under buttons' menu button. It leads to the ranking, the credits and
/// the serial input, whose close buttons come back here.
/// </summary>
[Serializable]
public class sMenu : SceneBase
{
	public const string SCENE_NAME = "s_menu";

	public sMenu()
	{
	}

	public void OnRanking()
	{
		SceneManager.GetInstance().ChangeScene(sRanking.SCENE_NAME, SceneManager.TransitionMode.Instant);
	}

	public void OnCredit()
	{
		SceneManager.GetInstance().ChangeScene("s_credit", SceneManager.TransitionMode.Instant);
	}

	public void OnSerialInput()
	{
		SceneManager.GetInstance().ChangeScene("s_serial_input_window", SceneManager.TransitionMode.Instant);
	}
}
