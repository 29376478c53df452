/*
 * Plays a one-shot success or great-success animation and destroys itself afterwards. PlayGadget
 * stores the requested level in a static field before showing the gadget. AwakeMain reads that
 * field to activate only the matching object and start its animation. UpdateMain then moves
 * through the Animation and Wait states and destroys the gadget once the clip has stopped and the
 * wait has passed.
 */
using UnityEngine;
using System;

[Serializable]
public class gSuccess : GadgetBase {

	//----------------------------------------------------------------------
	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_success";  //ガジェットのシーン名
	
	[NonSerialized]
	private const int SHOW_WAIT_MILLISECONDS = 0;//成功演出表示後の後待ち時間(ミリ秒単位)
	
	public GameObject successObject;//通常の成功オブジェクト
	public GameObject grateSuccessObject;//大成功のオブジェクト

	private Animation ani;//使うアニメーション
	/// <summary>
	/// This is the moment the Wait state ends, and it is set once, when the clip stops.
	/// </summary>
	private DateTime aniEndTime;//ウェイトする終了時間

	private SuccessState state = SuccessState.None;//現在の状態

	//----------------------------------------------------------------------

	/// <summary>
	/// 表示する成功演出の種類
	/// </summary>
	[NonSerialized]
	private static SuccessLevel mSuccessLevel = SuccessLevel.Success;

	/* 表示。未生成なら生成してから表示する。*/
	public static void ShowGadget()
	{
		gSuccess gadget = GetInstance();
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				(GadgetBase gadget_) => {
					gadget_.Show();
				}
			);
		} else {
			gadget.Show();
		}
	}
	
	/* 生成時の初期化コールバック付き版 */
	public static void ShowGadget(Action<gSuccess> initcb)
	{
		gSuccess gadget = GetInstance();
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				(GadgetBase gadget_) => {
					initcb(gadget_ as gSuccess);
					gadget_.Show();
				}
			);
		} else {
			initcb(gadget as gSuccess);
			gadget.Show();
		}
	}

	public static void HideGadget(bool destroy)
	{
		gSuccess gadget = GetInstance();
		if(gadget != null) {
			gadget.Hide(destroy);
		}
	}

	public static void HideGadget()
	{
		HideGadget(false);
	}
	
	public static gSuccess GetInstance()
	{
		gSuccess gadget = GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gSuccess;
		return gadget;
	}

	public static bool IsValidGadget     // 表示状態ならtrue
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}

	public static bool IsShowStableGadget // Show状態で安定しているならtrue
	{
		get
		{
			gSuccess instance = GetInstance();
			return (instance != null && instance.IsStable && instance.IsShow);
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}
	//----------------------------------------------------------------------

	public static void PlayGadget(SuccessLevel successLevel)
	{
		mSuccessLevel = successLevel;
		ShowGadget();
	}

	/// <summary>
	/// プレイ中かどうかを返す
	/// </summary>
	/// <returns>プレイ中(=true)</returns>
	public static bool IsPlayingGadget()
	{
		// Stays true until the gadget destroys itself after the wait, so callers can poll it to
		// learn when the effect is over.
		return GetInstance() != null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void AwakeMain()
	{
		base.AwakeMain();
		ani = null;
		state = SuccessState.None;
		
		if(successObject)
		{
			successObject.SetActive(mSuccessLevel==SuccessLevel.Success);//通常の成功を使う場合表示
			if(mSuccessLevel==SuccessLevel.Success) ani = successObject.GetComponent<Animation>();//アニメーションあるなら
		}
		
		if(grateSuccessObject)
		{
			grateSuccessObject.SetActive(mSuccessLevel==SuccessLevel.GrateSuccess);//大成功なら
			if(mSuccessLevel==SuccessLevel.GrateSuccess) ani = grateSuccessObject.GetComponent<Animation>();
		}

		// If the chosen object has no Animation, the gadget is destroyed at once instead of
		// entering the Animation state.
		if(ani)
		{
			state = SuccessState.Animation;
			ani.Play();
		}
		else GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);//アニメーションがないなら削除
	}	
	
	/// <summary>
	/// アップデート
	/// </summary>
	public override void UpdateMain()
	{
		base.UpdateMain();
		
		
		if(state == SuccessState.Animation)
		{
			if(ani.isPlaying == false)
			{
				state = SuccessState.Wait;
				// With a wait of 0 ms, the gadget closes on the first update after the clip has
				// stopped.
				aniEndTime = System.DateTime.Now.AddMilliseconds(SHOW_WAIT_MILLISECONDS);
			}
		}
		else if(state == SuccessState.Wait)
		{
			if(aniEndTime < System.DateTime.Now)
			{
				state = SuccessState.Close;
				GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
			}
		}
	}

	//成功演出の内容
	public enum SuccessLevel
	{
		Success,//成功演出
		GrateSuccess,//大成功
	}
	
	//状態
	private enum SuccessState
	{
		None,
		Animation,//アニメーション再生中
		Wait,//ウェイト中
		Close,//終了時
	}
}
