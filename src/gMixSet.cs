/*
 * Shows a mix setup screen as a gadget managed by GadgetManager under one scene name, and reports
 * back through two static callbacks. ShowGadget reuses the registered instance or has the manager
 * create one, then runs an optional init callback before Show. StartShow plays the "mix_set_in"
 * clip on animationObject and fires onActive once the clip stops. AwakeMain disables the mix
 * button. OnMixClick finds a card object under each of cardA and cardB and passes both to
 * onMixStart only when both resolve. Because the callbacks are static, they stay set across gadget
 * instances until reassigned.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public partial class gMixSet : GadgetBase
{
	/// <summary>
	/// シーン名
	/// </summary>
	[System.NonSerialized]
	new public const string GADGET_SCENE_NAME = "g_mix_set";
	/// <summary>
	/// アクティブ後コールバック
	/// </summary>
	[System.NonSerialized]
	public static gMixSet.OnActive onActive;

	/// <summary>
	/// ミックスが開始する時に呼ばれるコールバック
	/// </summary>
	[System.NonSerialized]
	public static gMixSet.OnMixStart onMixStart;

	/// <summary>
	/// メインアニメーション
	/// </summary>
	public GameObject animationObject;

	/// <summary>
	/// カード
	/// </summary>
	public GameObject cardA;
	public GameObject cardB;

	/// <summary>
	/// 案内ラベル
	/// </summary>
	public UILabel mixNavigateLabel;

	/// <summary>
	/// ミックスボタン
	/// </summary>
	public UIImageButton mixStartButton;

#region Create and Destroy

	/// <summary>
	/// ゲージェット表示
	/// </summary>
	public static void ShowGadget ()
	{
		// An existing instance is shown directly; otherwise creation goes through the manager and
		// Show runs inside its completion delegate.
		GadgetBase g = GetInstance ();
		if (g == null) {
			GadgetManager.GetInstance ().CreateGadget (GADGET_SCENE_NAME,
				delegate(GadgetBase gadget) {
					gadget.Show ();
			});
		} else {
			g.Show ();
		}
	}

	/// <summary>
	/// ゲージェット表示
	/// </summary>
	public static void ShowGadget (System.Action<gMixSet> initcb)
	{
		GadgetBase g = GetInstance ();
		if (g == null) {			
			GadgetManager.GetInstance ().CreateGadget (GADGET_SCENE_NAME,
				delegate(GadgetBase gadget) {
					// The `as` cast gives null if the created gadget is not a gMixSet, and initcb
					// then receives null.
					gMixSet o = gadget as gMixSet;
					initcb (o);
					gadget.Show ();
			});
		} else {
			// initcb runs before Show here too, so both paths configure the gadget before its
			// in-animation starts.
			initcb ((gMixSet)g);
			g.Show ();
		}
	}
	
	/// <summary>
	/// ゲージェット非表示
	/// </summary>
	public static void HideGadget (bool destroy)
	{
		// Does nothing when no instance is registered.
		GadgetBase g = GetInstance ();
		if (g != null) {
			g.Hide (destroy);
		}
	}
	/// <summary>
	/// ゲージェット非表示
	/// </summary>
	public static void HideGadget ()
	{
		// Hides without destroying, so the next ShowGadget reuses the same instance.
		HideGadget (false);
	}

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	/// <returns>取得できなかったら null</returns>
	public static gMixSet GetInstance ()
	{
		// Returns null when nothing is registered under the scene name and also when the
		// registered object is not a gMixSet.
		return GadgetManager.GetInstance ().GetGadgetObject (GADGET_SCENE_NAME) as gMixSet;
	}
	
	/// <summary>
	/// ゲージェットが有効か確認
	/// </summary>
	public static bool IsValidGadget {
		get {
			return GadgetManager.GetInstance ().IsValidGadget (GADGET_SCENE_NAME);
		}
	}	
	
	/// <summary>
	/// 表示かつ安定しているか
	/// </summary>
	public static bool IsShowStableGadget {
		get {
			GadgetBase g = GetInstance ();
			// False when no instance exists; otherwise it needs the base class to report stable
			// and shown together.
			return (g != null && g.IsStable && g.IsShow);
		}
	}

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	/// <returns>取得できなかったら null</returns>
	public override string GetGadgetName ()
	{
		return GADGET_SCENE_NAME;
	}

	/// <summary>
	/// 初期化メイン
	/// </summary>
	public override void AwakeMain ()
	{
		base.AwakeMain ();

		// The null guard covers an unassigned button reference; when present, the button starts
		// disabled.
		if (mixStartButton)
			mixStartButton.isEnabled = false;
	}

	/// <summary>
	/// 表示
	/// </summary>
	protected override IEnumerator StartShow ()
	{
		Animation animation = animationObject.GetComponent<Animation> ();
		// PlayNow starts the clip at once instead of after queued clips; the loop waits a frame at
		// a time until it ends.
		animation.PlayQueued ("mix_set_in", QueueMode.PlayNow);
		while (animation.isPlaying) {
			yield return null;
		}

		// onActive is static and may be unset, so it is checked before the call; it fires only
		// after the in-animation finishes.
		if (onActive != null)
			onActive ();
	}

	/// <summary>
	/// 非表示
	/// </summary>
	protected override IEnumerator StartHide ()
	{
		Animation animation = animationObject.GetComponent<Animation> ();
		// Hiding completes only after the out clip stops playing.
		animation.PlayQueued ("mix_set_out", QueueMode.PlayNow);
		while (animation.isPlaying) {
			yield return null;
		}
	}
	
	/// <summary>
	/// ゲージェットを削除する
	/// </summary>
	public static void DestroyGadget ()
	{
		GadgetManager.GetInstance ().DestroyGadget (GADGET_SCENE_NAME);
	}
	
#endregion

	/// <summary>
	/// ミックスボタンが押された時
	/// </summary>
	public void OnMixClick ()
	{
		// The tutorial cursor is hidden on every click, even when the mix does not start.
		gTutorial.ActionCursorDeactive ();

		if (onMixStart != null && cardA && cardB) {
			Card a = null;
			// Each slot uses its own child path, "offset/0" under cardA and "offset/1" under
			// cardB; a missing child leaves that card null.
			Transform TargetA = cardA.transform.FindChild ("offset/0");
			if (TargetA)
				a = Card.Get (TargetA.gameObject);
			Card b = null;
			Transform TargetB = cardB.transform.FindChild ("offset/1");
			if (TargetB)
				b = Card.Get (TargetB.gameObject);
			// The click does nothing unless both cards resolve.
			if (a && b)
				onMixStart (a, b);
		}
	}
}
