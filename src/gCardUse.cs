/*
 * Shows a card-use gadget for one ticket. PlayGadget stores the master id in a static field and
 * shows the gadget, and StartShow then looks up the TicketMaster with that id and assigns it to
 * the card. Callers hook in through static delegates: onFirstUpdate fires once on the first
 * UpdatePre, while onShiningEffect and onParamUpEffect fire from animation events by id. IsPlaying
 * lets callers poll whether the gadget's animation is still running.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class gCardUse : GadgetBase
{
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_card_use";

	/// <summary>
	/// Shared by every instance and read in StartShow, so it must be set before the gadget is
	/// shown; PlayGadget does both in that order.
	/// </summary>
	[System.NonSerialized] static int mMasterID;
	[System.NonSerialized] const float SHOW_WAIT_TIME = 0.5f;

	public GameObject animationObject;
	public Card card;

	public delegate void OnFirstUpdate();
	/// <summary>
	/// Static so it can be set before the gadget exists; it is cleared after one call, so each
	/// assignment fires once.
	/// </summary>
	[System.NonSerialized] public static OnFirstUpdate onFirstUpdate = null;

	/// <summary>
	/// Event id sent from the animation clip to OnAnimationEvent; 1 triggers the shining effect and
	/// 0 the parameter-up effect.
	/// </summary>
	private readonly int ANIMATION_SHINING_EFFECT_ID = 1;
	public delegate void OnShiningEffect( GameObject obj );
	[System.NonSerialized] public static OnShiningEffect onShiningEffect = null;

	private readonly int ANIMATION_PARAMUP_EFFECT_ID = 0;
	public delegate void OnParamUpEffect();
	[System.NonSerialized] public static OnParamUpEffect onParamUpEffect = null;


	public static void ShowGadget()
	{
		gCardUse gadget = gCardUse.GetInstance();
		if(gadget == null)
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, delegate(GadgetBase created){ created.Show(); });
		else
			gadget.Show();
	}
	
	public static void ShowGadget(System.Action<gCardUse> initcb)
	{
		gCardUse gadget = gCardUse.GetInstance();
		if(gadget == null){
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME,
			delegate(GadgetBase created){
				initcb( created as gCardUse );
				created.Show();
			});
		}else{
			initcb( gadget as gCardUse );
			gadget.Show();
		}
	}
	
	public static void HideGadget(bool destroy)
	{
		gCardUse gadget = gCardUse.GetInstance();
		if(gadget != null) gadget.Hide(destroy);
	}
	public static void HideGadget()
	{
		HideGadget(false);
	}
	
	public static gCardUse GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gCardUse;
	}
	
	public static bool IsValidGadget{
		get{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}

	public static bool IsShowStableGadget{
		get{
			gCardUse gadget = gCardUse.GetInstance();
			return  (gadget != null) && gadget.IsStable && gadget.IsShow;
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	/// <summary>
	/// 起動時引数だよ
	/// </summary>
	public static void PlayGadget(int masterID ){
		mMasterID = masterID;
		
		ShowGadget();
	}

	public static void DestroyGadget(){
		// ガジェットマネージャに破棄を命令
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}

	/// <summary>
	/// Returns false when no instance or animation object exists, so callers can poll it before the
	/// gadget is created.
	/// </summary>
	public static bool IsPlaying()
	{
		var gadget = gCardUse.GetInstance();
		if( gadget && gadget.animationObject ){
			var anim = gadget.animationObject.GetComponent<Animation>();
			return anim.isPlaying;
		}
		return false;
	}


	protected override IEnumerator StartShow()
	{
		if( card != null ){
			// Runs on every show, so a later PlayGadget with another id updates the card on the
			// next show.
			card.master = MasterData.FindMaster<TicketMaster>(mMasterID);
		}
		yield return null;
	}

	public override void UpdatePre()
	{
		base.UpdatePre();
		// Cleared right after the call so the callback runs only once, even though UpdatePre keeps
		// being called.
		if( onFirstUpdate != null ){
			onFirstUpdate();
			onFirstUpdate = null;
		}
	}
	
	public void OnAnimationEvent(int id)
	{
		if( id == ANIMATION_SHINING_EFFECT_ID ){
			// The handler receives the card's GameObject to place the effect; unlike
			// onFirstUpdate, these handlers are not cleared and stay set for later events.
			if( onShiningEffect != null ) onShiningEffect(card.gameObject);
		}
		if( id == ANIMATION_PARAMUP_EFFECT_ID ){
			if( onParamUpEffect != null ) onParamUpEffect();
		}
	}
}
