/*
 * Shows a yes/no dialog for one item from the item master data, as a gadget that GadgetManager
 * finds by the name in GADGET_SCENE_NAME. OpenDialog looks up the item and passes an init callback
 * to ShowGadget, which either creates the gadget or reuses the live one; in both cases it runs
 * Init and then Show. Init fills the title, message and item image, and routes the two buttons
 * through UIButtonMessage to OnYesClick and OnNoClick. Each click handler calls the stored
 * ICallable, if there is one, and then destroys the gadget. StartCloseWait lets a caller's
 * coroutine wait until the dialog is gone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class gDialogRecover : GadgetBase
{

	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_dialog_recover";
	
	public UILabel titleLabel;
	public UISprite titleSprite;
	public UILabel contentsLabel;
	public UISprite itemSprite;
	public GameObject yesButton;
	public GameObject noButton;
	
	/// <summary>
	/// These are set on every Init and called with an empty argument array on the matching click; a
	/// null handler just closes the dialog.
	/// </summary>
	private ICallable mYesHandler;
	private ICallable mNoHandler;
	private UIButtonMessage mYesMessage;
	private UIButtonMessage mNoMessage;
	
	public gDialogRecover()
	{
		
	}
	
	public static void ShowGadget()
	{
		var gg = GetInstance();
		
		if (gg == null ) {

			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				
				delegate(GadgetBase gadget) {

					gadget.Show();
				}
			) ;
			
		} else {

			gg.Show() ;
		}
	}

	/// <summary>
	/// initcb runs before Show in both branches, so the dialog's contents are filled before it
	/// appears, whether the gadget is new or reused.
	/// </summary>
	public static void ShowGadget(Action<gDialogRecover> initcb)
	{
		var gg = GetInstance();
		
		if (gg == null ) {

			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
			
				delegate(GadgetBase gadget) {

					initcb(gadget as gDialogRecover) ;
					gadget.Show();
				}
			) ;
			
		} else {

			initcb(gg as gDialogRecover) ;
			gg.Show() ;
		}
	}
	
	/// <summary>
	/// When no instance exists this does nothing.
	/// </summary>
	public static void HideGadget(bool destroy)
	{
		var gg = GetInstance() ;
		
		if ( gg != null ) {
			gg.Hide(destroy) ;
		}
	}
	
	public static void HideGadget()
	{
		HideGadget(false) ;
	}
	
	public static gDialogRecover GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME) as gDialogRecover;
	}
	
	public static bool IsValidGadget
	{
		get{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}
	
	/// <summary>
	/// True only when an instance exists, its IsStable flag is set and it is showing.
	/// </summary>
	public static bool IsShowStableGadget
	{
		get{
			var gg = GetInstance() ;
			
			return gg != null && gg.IsStable && gg.IsShow ;
		}
	}
	
	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME ;
	}
	
	public static void OpenDialog(string title, int itemID, ICallable yesHandler, ICallable noHandler)
	{
		ItemMaster item = MasterData.FindMaster<ItemMaster>(itemID);
		// An unknown itemID shows a one-button error dialog with the ID in its text and returns,
		// so no recover dialog opens.
		if(item == null) {
			gDialog2btn.Open1btnDialog(
				DialogTitle.Error , 
				string.Format("該当アイテムなし[{0}]", itemID) , null );
			return;
		}

		// The closure captures the looked-up item, the title and both handlers, and builds the
		// body text from the item's name and description.
		Action<gDialogRecover> cb = delegate(gDialogRecover gb) {
			string msg = DialogMessage.Present(item.name, item.description);
			gb.Init(title, msg, item, yesHandler, noHandler);
		};

		ShowGadget(cb) ;
	}

	/// <summary>
	/// It yields once before polling, then once per frame until the manager stops reporting the
	/// gadget as valid, which a click's DestroyGadget brings about.
	/// </summary>
	public static IEnumerator StartCloseWait()
	{
		yield return null;

		while( GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME) ) {
			yield return null;
		}
	}

	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}
	
	public void Init(string title, string msg, ItemMaster item, ICallable yesHandler, ICallable noHandler)
	{
		if(item == null) return;

		// In tutorial mode the child "dialog_recover" keeps its x and y, but its z is set to 0.
		if(gTutorial.isTutorial) {
			Transform tf = this.gameObject.transform.Find("dialog_recover");
			tf.localPosition = new Vector3(
				tf.localPosition.x,
				tf.localPosition.y,
				0
			);
		}

		if(titleLabel) titleLabel.text = title;
		if(titleSprite) {
			// The title string is also tried as a sprite name. When that sprite exists, it is
			// sized pixel-perfect and the label is emptied, so the title appears once, as an
			// image; otherwise the label text stays.
			titleSprite.spriteName = title;
			if(titleSprite.isValid) {
				titleSprite.MakePixelPerfect();
				titleLabel.text = "";
			}
		}
		if(contentsLabel) contentsLabel.text = msg;
		// The sprite name is built from the master ID, so ID 12 gives "item_id12".
		if(itemSprite) itemSprite.spriteName = string.Format("item_id{0}", item.item_master_id);
		
		// Each button gets one UIButtonMessage, which later Init calls on the same instance reuse;
		// the dialog is destroyed after any click.
		UIButtonMessage um = null;
		this.mYesHandler = yesHandler;
		if(this.mYesMessage == null) this.mYesMessage = this.yesButton.AddComponent<UIButtonMessage>();
		um = this.mYesMessage;
		// Target and function name are set again on every Init, so the message always reaches this
		// gadget's click methods.
		um.target = this.gameObject;
		um.functionName = "OnYesClick";
		
		this.mNoHandler = noHandler;
		if(this.mNoMessage == null) this.mNoMessage = this.noButton.AddComponent<UIButtonMessage>();
		um = this.mNoMessage;
		um.target = this.gameObject;
		um.functionName = "OnNoClick";

		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_OPEN_DIALOG);
	}

	public void OnYesClick()
	{
		// Only the yes path turns off the tutorial cursor.
		gTutorial.ActionCursorDeactive();

		if(this.mYesHandler != null)
		{
			this.mYesHandler.Call(new object[0]);
		}
		
		// The handler runs before the gadget is destroyed, so the dialog still exists while the
		// handler executes.
		DestroyGadget();
	}
	
	public void OnNoClick()
	{
		if(this.mNoHandler != null)
		{
			this.mNoHandler.Call(new object[0]);
		}
		
		DestroyGadget();
	}

	protected override IEnumerator StartShow()
	{
		// After a one-frame wait in tutorial mode, this waits for the intro animation under
		// "dialog_recover/anchor/offset" to finish before starting the tutorial action. If that
		// child or its Animation is missing, the action starts at once.
		yield return null ;

		if(gTutorial.isTutorial) {
			Transform tf = this.gameObject.transform.Find("dialog_recover/anchor/offset");
			if(tf && tf.gameObject) {
				var anime = tf.gameObject.GetComponent<Animation>();
				if(anime) {
					while(anime.isPlaying) yield return null;
				}
			}
			gTutorial.ActionStart();
		}
	}
}
