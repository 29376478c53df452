/*
 * Shows a costume's details: its name, a bonus message, its sprite, and a marker that depends on
 * whether the player has a record for the costume. The dialog offers either a yes/no pair or a
 * single OK button. Each OpenDialog overload looks up the costume master, opens an error dialog if
 * the master is missing, builds the message and calls ShowGadget with a callback that runs Init.
 * Init activates only the buttons whose handler is non-null. The overloads replace null handlers
 * with DummyCallable so that their chosen buttons appear. In the tutorial, StartShow waits for the
 * open animation before starting the tutorial action.
 */
using Boo.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class gDialogDetails : GadgetBase {
	public	delegate	void	GadgetInitCB( gDialogDetails gb );

    [NonSerialized()]
	public	const	string	GADGET_SCENE_NAME	=	"g_dialog_details";

	public	UILabel	titleLabel;
	public	UISprite	titleSprite;

	public	UILabel	subtitleLabel;

	public	UILabel	contentsLabel;

	public	UISprite	costumeSprite;

	public	UISprite	closeSprite;

	public	GameObject	closeObject;
	
	public	GameObject	yesButton;
	public	GameObject	noButton;
	public	GameObject	okButton;

	private	ICallable	mYesHandler;
	private	ICallable	mNoHandler;
	private	ICallable	mOkHandler;

	private	UIButtonMessage	mYesMessage;
	private	UIButtonMessage	mNoMessage;
	private	UIButtonMessage	mOkMessage;

	/// <summary>
	/// One atlas per heroine, indexed by heroine_master_id minus one in Init.
	/// </summary>
	public	UIAtlas[]	costumeAtlas;

	/// <summary>
	/// Handler that does nothing and returns null. It lets a caller pass null while the matching
	/// button still counts as present in Init.
	/// </summary>
	private	sealed	class	DummyCallable	: ICallable
	{
		public	object	Call( object[] args )
		{
			dummy();
			return( null );
		}
	}

	#region social挙動
	/// <summary>
	///	ガジェットを表示
	/// </summary>
	public	static	void	ShowGadget()
	{
		gDialogDetails	gb	=	gDialogDetails.GetInstance();
		if(gb == null) {
			GadgetCreated	initCB	=	delegate( GadgetBase gadget ) {
				gadget.Show();
			};
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, initCB );
		} else {
			gb.Show();
		}
	}

	/// <summary>
	///	ガジェットを表示
	/// </summary>
	/// <param name="initcb">ガジェット初期化用コールバック</param>
	public	static	void	ShowGadget( GadgetInitCB initcb )
	{
		gDialogDetails	gb	=	gDialogDetails.GetInstance();
		if(gb == null) {
			GadgetCreated	initCB	=	delegate( GadgetBase gadget ) {
				initcb( gadget as gDialogDetails );
				gadget.Show();
			};
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, initCB );
		} else {
			initcb( gb );
			gb.Show();
		}
	}

	/// <summary>
	///	ガジェットを非表示
	/// </summary>
	/// <param name="destroy">true : 破棄 / false : 非表示</param>
	public	static	void	HideGadget( bool destroy )
	{
		gDialogDetails	gb	=	gDialogDetails.GetInstance();
		if(gb != null) {
			gb.Hide( destroy );
		}
	}

	/// <summary>
	///	ガジェットを非表示
	/// </summary>
	public	static	void	HideGadget()
	{
		gDialogDetails.HideGadget( false );
	}

	/// <summary>
	///	ガジェットを取得
	/// </summary>
	/// <returns>ガジェット</returns>
	public	static	gDialogDetails	GetInstance()
	{
		return( GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME ) as gDialogDetails );
	}

	/// <summary>
	/// ガジェットが有効か？
	/// </summary>
	public	static	bool	IsValidGadget {
		get {
			return( GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME ) );
		}
	}

	public	static	bool	IsShowStableGadget {
		get {
			gDialogDetails	gb	=	gDialogDetails.GetInstance();
			return( (gb != null) && gb.IsStable && gb.IsShow );
		}
	}
	#endregion
	/// <summary>
	/// 自分のシーン名を教える
	/// </summary>
	/// <returns>自分のシーン名</returns>
	public	override	string	GetGadgetName()
	{
		return( GADGET_SCENE_NAME );
	}

	/// <summary>
	/// Empty body invoked by DummyCallable.Call.
	/// </summary>
	private	static	void	dummy()
	{
	}

	public	static	void	OpenDialog( string title, int costumeID,
										ICallable yesHandler, ICallable noHandler )
	{
		HeroinCostumeMaster		costume	=	MasterData.FindMaster<HeroinCostumeMaster>( costumeID );
		if(costume == null) {
			// A missing master opens a one-button error dialog naming the ID, and this gadget is
			// not shown.
			gDialog2btn.Open1btnDialog( DialogTitle.Error, string.Format( "該当コスチュームなし[{0}]", costumeID ), null );
			return;
		}

		// Combines the costume type name with its move, study and girls equip bonuses.
		string	msg	=	DialogMessage.CostumeDetails( ParameterType.ToString( costume.costume_type ),
														 costume.move_equip_bonus, costume.study_equip_bonus, costume.girls_equip_bonus );

		if(yesHandler == null) {
			yesHandler	=	new DummyCallable();
		}
		if(noHandler == null) {
			noHandler	=	new DummyCallable();
		}

		GadgetInitCB	initCB	=	delegate( gDialogDetails gb ) {
			// The yes/no variant wraps msg in CostumeChange. The null OK handler hides the OK
			// button.
			gb.Init( title, DialogMessage.CostumeChange( msg ),
					 costume, 
					 yesHandler, noHandler, null );
		};
		ShowGadget( initCB );
	}

	public	static	void	OpenDialog( string title, int costumeID, ICallable okHandler )
	{
		HeroinCostumeMaster		costume	=	MasterData.FindMaster<HeroinCostumeMaster>( costumeID );
		if(costume == null) {
			gDialog2btn.Open1btnDialog( DialogTitle.Error, string.Format( "該当コスチュームなし[{0}]", costumeID ), null );
			return;
		}

		string	msg	=	DialogMessage.CostumeDetails( ParameterType.ToString( costume.costume_type ),
														 costume.move_equip_bonus, costume.study_equip_bonus, costume.girls_equip_bonus );

		if(okHandler == null) {
			okHandler	=	new DummyCallable();
		}

		GadgetInitCB	initCB	=	delegate( gDialogDetails gb ) {
			// Null yes and no handlers hide those buttons, leaving only OK. msg is shown without
			// the CostumeChange wrapping.
			gb.Init( title, msg,
					 costume, 
					 null, null, okHandler );
		};
		ShowGadget( initCB );
	}

	public	static  void	DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget( GADGET_SCENE_NAME );
	}

	public	void	Init( string title, string msg,
						  HeroinCostumeMaster	costume,
						  ICallable yesHandler,
						  ICallable noHandler,
						  ICallable okHandler )
		{
		// A null costume returns before anything is filled, while ShowGadget still shows the
		// gadget.
		if(costume == null) {
			return;
		}

		if(gTutorial.isTutorial) {
			Transform tf = transform.Find("dialog_details");
			tf.localPosition = new Vector3(tf.localPosition.x, tf.localPosition.y, 0);
		}

		if(titleLabel)	{
			titleLabel.text	=	title;
		}
		if(titleSprite) {
			titleSprite.spriteName	=	title;
			if(titleSprite.isValid)	{
				titleSprite.MakePixelPerfect();
				titleLabel.text	=	string.Empty;
			}
		}

		if(subtitleLabel) {
			subtitleLabel.text	=	costume.name;
		}

		if(contentsLabel) {
			contentsLabel.text	=	msg;
		}
		if(costumeSprite) {
			// heroin_master_id 1 uses costumeAtlas[0]. An id of 0, or one past the array length,
			// throws. The sprite name is the costume id padded to three digits, so 7 becomes
			// "007".
			costumeSprite.atlas	=	costumeAtlas[ costume.heroin_master_id - 1];
			costumeSprite.spriteName	=	string.Format( "{0:d3}", costume.heroin_costume_master_id );
		}

		// When PlayerData holds a HeroinCostumeData for this costume, closeObject is hidden.
		// Otherwise closeSprite is set to "cos_" plus the type padded to two digits plus "_02", so
		// type 3 gives "cos_03_02".
		HeroinCostumeData	hcd	=	PlayerData.FindData<HeroinCostumeData>( costume.heroin_costume_master_id );
		if(hcd != null) {
			if(closeObject) closeObject.SetActive( false );
		} else if(closeSprite != null) {
			closeSprite.spriteName = string.Format( "cos_{0:d2}_02", costume.costume_type );
		}

		UIButtonMessage	bm	=	null;

		// Each handler is overwritten on every Init, so a reused gadget drops earlier handlers. A
		// null handler hides its button, and its UIButtonMessage is created once and reused.
		mYesHandler	=	yesHandler;
		if(mYesHandler != null) {
			if(mYesMessage == null) mYesMessage	=	yesButton.AddComponent<UIButtonMessage>();
			bm	=	mYesMessage;
			bm.target	=	gameObject;
			bm.functionName	=	"OnYesClick";

			yesButton.SetActive( true );
		} else {
			yesButton.SetActive( false );
		}

		mNoHandler	=	noHandler;
		if(mNoHandler != null) {
			if(mNoMessage == null) mNoMessage	=	noButton.AddComponent<UIButtonMessage>();
			bm	=	mNoMessage;
			bm.target	=	gameObject;
			bm.functionName	=	"OnNoClick";

			noButton.SetActive( true );
		} else {
			noButton.SetActive( false );
		}

		mOkHandler	=	okHandler;
		if(mOkHandler != null) {
			if(mOkMessage == null) mOkMessage	=	okButton.AddComponent<UIButtonMessage>();
			bm	=	mOkMessage;
			bm.target	=	gameObject;
			bm.functionName	=	"OnOkClick";

			okButton.SetActive( true );
		} else {
			okButton.SetActive( false );
		}

		SoundPlayer.PlaySE( (int)SoundPlayer.SoundID.SE_OPEN_DIALOG );
	}

	public	void	OnYesClick()
	{
		// Only the yes path deactivates the tutorial action cursor.
		gTutorial.ActionCursorDeactive();

		if(mYesHandler != null) mYesHandler.Call( new object[0] );
		DestroyGadget();
	}
	public	void	OnNoClick()
	{
		if(mNoHandler != null) mNoHandler.Call( new object[0] );
		DestroyGadget();
	}
	public	void	OnOkClick()
	{
		if(mOkHandler != null) mOkHandler.Call( new object[0] );
		DestroyGadget();
	}

	protected	override	IEnumerator	StartShow()
	{
		yield return null;

		if(gTutorial.isTutorial) {
			// If the offset object has an Animation, this waits frame by frame until it stops
			// playing, then starts the tutorial action. Outside the tutorial nothing happens after
			// the first frame.
			Transform	tf	=	gameObject.transform.Find( "dialog_details/anchor/offset" );
			if(tf && tf.gameObject) {
				Animation	anime	=	tf.gameObject.GetComponent<Animation>();
				if(anime)	while(anime.isPlaying) yield return null;
			}

			gTutorial.ActionStart();
		}
	}
}
