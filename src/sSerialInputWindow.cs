/*
 * Serial input scene whose only action is to return to the menu scene when the close button is
 * pressed.
 */
using UnityEngine;
using System;

/// <summary>
/// シリアル入力のシーンメインモジュールスクリプト
/// </summary>
[System.Serializable]
public class sSerialInputWindow : SceneBase
{
	public sSerialInputWindow()
	{
	}

	public override void StartScene()
	{
		base.StartScene();
	}

	//ボタンが押された時
	public void OnCloseClick()
	{
		//メニューに戻る
		SceneManager.GetInstance().ChangeScene( "s_menu", SceneManager.TransitionMode.Instant );
	}
}
