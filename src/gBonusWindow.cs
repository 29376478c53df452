/*
 * Shows the login bonus dialog. OpenWindow plays a jingle and asks the gadget manager for the
 * g_bonus_window gadget, running Init before Show on both a new and an existing instance. Init
 * reads every LoginBonusMaster, fills one sprite slot per bonus day, turns on the stamps for days
 * already passed and stores the current day's slot in mStampIndex. Once the gadget reports
 * IsStable, UpdateMain plays the stamp animation for that slot. The close button is wired in
 * AwakeMain and hides the window with destroy set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class gBonusWindow : GadgetBase
{
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_bonus_window";

	[System.NonSerialized] private const string MESSAGE_TEXT = "受け取りました。";
	[System.NonSerialized] private const string HR_TICKET_SPRITE_NAME = "bonus_item_0";
	[System.NonSerialized] private const string ITEM_SPRITE_NAME_FMT  = "item_id{0}";
	[System.NonSerialized] private const string LOGINDAYS_MESSAGE_FMT = "{0} 日連続中";

	public GameObject animationObject;
	public GameObject closeObject;
	public UILabel messageLabel1;
	public UILabel messageLabel2;
	public UISprite[] itemSprite;
	public GameObject[] stampObject;

	/// <summary>
	/// Slot of the current day, -1 until Init succeeds; any value outside stampObject makes
	/// UpdateMain skip the stamp.
	/// </summary>
	private int mStampIndex = -1;
	/// <summary>
	/// Set on the first stable frame and never cleared in this class, so the stamp animation is
	/// started at most once per instance.
	/// </summary>
	private bool mStampAnimePlay;
	
	static public void ShowGadget()
	{
		gBonusWindow gadget = gBonusWindow.GetInstance();
		if(gadget == null)
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, delegate(GadgetBase created){ created.Show(); });
		else
			gadget.Show();
	}
	
	/// <summary>
	/// When no instance exists, creation is asynchronous and initcb runs from the creation
	/// callback; either way initcb runs before Show.
	/// </summary>
	static public void ShowGadget(Action<gBonusWindow> initcb)
	{
		gBonusWindow gadget = gBonusWindow.GetInstance();
		if(gadget == null){
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME,
			delegate(GadgetBase created){
				initcb( created as gBonusWindow );
				created.Show();
			});
		}else{
			initcb( gadget as gBonusWindow );
			gadget.Show();
		}
	}
	
	static public void HideGadget(bool destroy)
	{
		gBonusWindow gadget = gBonusWindow.GetInstance();
		if(gadget != null) gadget.Hide(destroy);
	}
	static public void HideGadget()
	{
		HideGadget(false);
	}
	
	static public gBonusWindow GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gBonusWindow;
	}
	
	static public bool IsValidGadget{
		get{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}

	static public bool IsShowStableGadget{
		get{
			gBonusWindow gadget = gBonusWindow.GetInstance();
			return  (gadget != null) && gadget.IsStable && gadget.IsShow;
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}
	public static void OpenWindow(int loginDays)
	{
		SoundPlayer.PlayJingle((int)SoundPlayer.SoundID.JINGLE_LOGIN_BONUS);
		ShowGadget(
			delegate(gBonusWindow gadget)
			{
				gadget.Init(loginDays);
			}
		);
	}

	protected override IEnumerator StartShow()
	{
		var anim = animationObject.GetComponent<Animation>();
		// PlayNow starts the clip at once instead of waiting behind queued clips, and the loop
		// keeps the show step running until the clip stops.
		anim.PlayQueued("dialog_in",QueueMode.PlayNow);
		while(anim.isPlaying) yield return null;
	}

	protected override IEnumerator StartHide()
	{
		var anim = animationObject.GetComponent<Animation>();
		anim.PlayQueued("dialog_out",QueueMode.PlayNow);
		while(anim.isPlaying) yield return null;
	}

	public static void DestroyGadget(){
		// ガジェットマネージャに破棄を命令
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}

	public override void AwakeMain()
	{
		base.AwakeMain();
		// Reuses an existing UIButtonMessage or adds one, then points it at OnWindowClose on this
		// object, so a click closes and destroys the window.
		if(closeObject){
			UIButtonMessage c = closeObject.GetComponent<UIButtonMessage>();
			if(!c) c = closeObject.AddComponent<UIButtonMessage>();
			c.target = gameObject;
			c.functionName = "OnWindowClose";
		}
	}

	public override void UpdateMain()
	{
		base.UpdateMain();
		// Waits for IsStable before stamping; the flag is set even when mStampIndex is out of
		// range, so no later frame retries.
		if( !mStampAnimePlay && IsStable ){
			mStampAnimePlay = true;
			if(mStampIndex >= 0 && mStampIndex < stampObject.Length){
				stampObject[mStampIndex].SetActive(true);
				var anim = stampObject[mStampIndex].GetComponent<Animation>();
				anim.PlayQueued("stamp_in",QueueMode.PlayNow);
			}
		}
	}

	public void OnWindowClose()
	{
		Hide(true);
	}

	public void Init( int loginDays )
	{
		var myMasters = MasterData.GetMastersDictionary<LoginBonusMaster>();

		var items = new Dictionary<int, string>();
		var masterids = new Dictionary<int, int>();
		int maxLoginDays = 0;
		foreach (var m in myMasters)
		{
			LoginBonusMaster lbm = m.Value as LoginBonusMaster;
			maxLoginDays = Math.Max(maxLoginDays, lbm.login_days);
			// When one day has several masters, the one with the lowest loginbonus_master_id is
			// kept: a later row with a higher id is skipped, and one with a lower id overwrites
			// the earlier entry.
			if (items.ContainsKey(lbm.login_days) && masterids[lbm.login_days] < lbm.loginbonus_master_id) continue;
			masterids[lbm.login_days] = lbm.loginbonus_master_id;

			if (lbm.heroin_item_type == (int)LoginBonusMaster.HeroinItemType.ITEM)
			{
				items[lbm.login_days] = string.Format(ITEM_SPRITE_NAME_FMT, lbm.item_id);
			}
			else if (lbm.heroin_item_type == (int)LoginBonusMaster.HeroinItemType.TICKET)
			{
				items[lbm.login_days] = HR_TICKET_SPRITE_NAME;
			}
			else
			{
				// An unknown type leaves that day without a sprite, which the slot loop below
				// turns into an empty sprite name.
				Debug.LogWarning("Unknow PresetType. " + lbm.heroin_item_type);
			}
		}
	
		// The sprite array must have exactly one slot per day up to the highest day; otherwise
		// Init returns early with mStampIndex unchanged and no slots filled.
		if(loginDays > 0 && maxLoginDays > 0 && itemSprite.Length == maxLoginDays){
			// Login days past the cycle wrap around: with 7 days, day 7 gives index 6 and day 9
			// gives (9-1)%7 = 1.
			mStampIndex = (loginDays-1) % maxLoginDays; // 0 origin for data daysから配列indexへの変換
		}else{
			Debug.LogWarning("Wrogn args.");
			return;
		}

		string itemMsg = string.Empty;
		for (int i = 0; i < maxLoginDays; i++)
		{
			string sp = null;
			if (items.TryGetValue(i+1, out sp))
			{
				itemSprite[i].spriteName = sp;	
				// Only the current day's slot decides the second message; a day with no bonus
				// leaves it empty.
				if(i == mStampIndex)	itemMsg = DialogMessage.LoginBonusItemGet();
			}
			else
			{
				{
					Debug.LogWarning("Empty bonus.");
					itemSprite[i].spriteName = string.Empty;
				}
				if(i == mStampIndex)	itemMsg = string.Empty;
			}
			
			// Earlier days show their stamp at once; the current one stays hidden until UpdateMain
			// animates it in.
			if( i < mStampIndex ){
				stampObject[i].SetActive(true);
			}else{
				stampObject[i].SetActive(false);
			}
		}

		if(messageLabel1)	messageLabel1.text = DialogMessage.LoginBonusDayCount( loginDays );
		if(messageLabel2)	messageLabel2.text = itemMsg;
	}
}
