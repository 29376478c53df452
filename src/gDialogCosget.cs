/*
 * Shows a confirmation dialog for getting a costume or a voice. It lists a heroine's three
 * parameters before and after the required amounts are subtracted. OpenDialog builds the message
 * and hands an init callback to ShowGadget. ShowGadget runs that callback on an existing instance,
 * or just after GadgetManager creates the gadget, and then shows the dialog. Init fills the labels
 * and routes the yes and no buttons to OnYesClick and OnNoClick. Each click runs its stored
 * handler and then destroys the gadget.
 */
using Boo.Lang;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public	class	gDialogCosget	: GadgetBase
{
	/// <summary>
	/// Callback type that receives the dialog instance so the caller can fill it before it is
	/// shown.
	/// </summary>
	public	delegate	void	GadgetInitCB( gDialogCosget gb );

	[NonSerialized()]
	public const	string	GADGET_SCENE_NAME	=	"g_dialog_cosget";

	public	UILabel	titleLabel;
	public	UISprite	titleSprite;

	public	UILabel	contentsLabel;

	public	UILabel	beforeMoveLabel;
	public	UILabel	beforeStudyLabel;
	public	UILabel	beforeGirlsLabel;

	public	UILabel	afterMoveLabel;
	public	UILabel	afterStudyLabel;
	public	UILabel	afterGirlsLabel;

	public	GameObject	yesButton;
	public	GameObject	noButton;

	/// <summary>
	/// Kept between Init and the click, so a click runs whatever handler the latest Init stored.
	/// </summary>
	private	ICallable	mYesHandler;
	private	ICallable	mNoHandler;

	/// <summary>
	/// Added to the buttons on the first Init and reused after that, so the buttons never carry
	/// more than one of these components.
	/// </summary>
	private	UIButtonMessage	mYesMessage;
	private	UIButtonMessage	mNoMessage;

	public	gDialogCosget()
		{
	}

	#region social挙動
	/// <summary>
	///	ガジェットを表示
	/// </summary>
	public	static	void	ShowGadget()
	{
		// GetInstance returns null when no gadget of this scene name is registered. In that case
		// creation goes through GadgetManager with a callback that shows the gadget once it
		// exists.
		gDialogCosget	gb	=	gDialogCosget.GetInstance();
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
		gDialogCosget	gb	=	gDialogCosget.GetInstance();
		if(gb == null) {
			GadgetCreated	initCB	=	delegate( GadgetBase gadget ) {
				// The cast uses as, so initcb receives null if the created gadget is not a
				// gDialogCosget.
				initcb( gadget as gDialogCosget );
				gadget.Show();
			};
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, initCB );
		} else {
			// On an existing instance the init callback runs before Show, matching the creation
			// path, so the labels are filled before the dialog is displayed.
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
		gDialogCosget	gb	=	gDialogCosget.GetInstance();
		if(gb != null) {
			gb.Hide( destroy );
		}
	}

	/// <summary>
	///	ガジェットを非表示
	/// </summary>
	public	static	void	HideGadget()
	{
		gDialogCosget.HideGadget( false );
	}

	/// <summary>
	///	ガジェットを取得
	/// </summary>
	/// <returns>ガジェット</returns>
	public	static	gDialogCosget	GetInstance()
	{
		// Looks the gadget up by scene name and returns null when it is missing or of another
		// type.
		return( GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME ) as gDialogCosget );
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
			gDialogCosget	gb	=	gDialogCosget.GetInstance();
			// The null check comes first, so IsStable and IsShow are only read on an instance that
			// exists.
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

	public	static	void	OpenDialog( string title, HeroinData heroin, CostumeGet cosget,
										ICallable yesHandler,
										ICallable noHandler )
	{
		GadgetInitCB	initCB	=	delegate( gDialogCosget gb ) {
			string	strMsg	=	string.Empty;
			// A voice unlock gets a message with the mood required by the voice master and, when
			// found, the next costume's name. If the voice master is missing, strMsg stays empty.
			// Every other type uses the costume-get message.
			if(cosget.getType == (int)CostumeConditionType.Voice) {
				HeroinVoiceMaster	vcMaster	=	MasterData.FindMaster<HeroinVoiceMaster>( cosget.getID );
				if(vcMaster != null) {
					HeroinCostumeMaster	heMaster	=	MasterData.FindMaster<HeroinCostumeMaster>( cosget.nextCostumeID );
					if(heMaster != null) {
						strMsg	=	DialogMessage.VoiceGet( cosget.master.name, Mood.ToString( vcMaster.mood_need ), heMaster.name );
					} else {
						strMsg	=	DialogMessage.VoiceGet( cosget.master.name, Mood.ToString( vcMaster.mood_need ), null );
					}
				}
			} else {
				strMsg	=	DialogMessage.CostumeGet( cosget.master.name );
			}

			// needMove, needStudy and needGirls are the costs that Init subtracts for the after
			// values.
			gb.Init( title, strMsg, heroin,
						cosget.needMove, cosget.needStudy, cosget.needGirls,
						yesHandler, noHandler );
		};
		ShowGadget( initCB );
	}

	// ガジェットが閉じるまで待つ
	public	static	IEnumerator	StartCloseWait()
	{
		// Waits one frame before the first check, then polls once per frame until GadgetManager no
		// longer reports the scene as valid. Meant to be run as a coroutine.
		yield return null;
		while(GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME ))
		{
			yield return null;
		}
	}

	public	static  void	DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget( GADGET_SCENE_NAME );
	}

	public	void	Init( string title, string msg,
						  HeroinData heroin, 
						  int needMove, int needStudy, int needGirls, 
						  ICallable yesHandler,
						  ICallable noHandler )
		{
		// With a null heroine nothing is filled, and handlers and button messages keep what they
		// held before, yet ShowGadget still shows the gadget.
		if(heroin == null)	{
			return;
		}

		// In the tutorial, the child dialog_cosget has its local z set to 0 while x and y are
		// kept.
		if(gTutorial.isTutorial) {
			Transform tf = transform.Find("dialog_cosget");
			tf.localPosition = new Vector3(tf.localPosition.x, tf.localPosition.y, 0);
		}

		if(titleLabel)	{
			titleLabel.text	=	title;
		}
		// The title string is also tried as a sprite name. When a sprite of that name exists, the
		// sprite is sized to its pixels and the label text is cleared, so the sprite replaces the
		// text.
		if(titleSprite) {
			titleSprite.spriteName	=	title;
			if(titleSprite.isValid)	{
				titleSprite.MakePixelPerfect();
				titleLabel.text	=	string.Empty;
			}
		}

		if(contentsLabel)	contentsLabel.text	=	msg;

		if(beforeMoveLabel)		beforeMoveLabel.text	=	heroin.move_value.ToString();
		if(beforeStudyLabel)	beforeStudyLabel.text	=	heroin.study_value.ToString();
		if(beforeGirlsLabel)	beforeGirlsLabel.text	=	heroin.girls_value.ToString();

		if(afterMoveLabel) {
			// After value equals current minus cost, with no clamp. For example, move_value 10 and
			// needMove 3 show 7, and needMove 12 shows -2. A positive cost tints the label RGB
			// 45,187,227 out of 255, one channel at a time so alpha is kept. A zero or negative
			// cost shows plain white.
			afterMoveLabel.text	=	(heroin.move_value - needMove).ToString();
			if(needMove > 0) {
				Color	c	=	afterMoveLabel.color;
				c.r	=	(float)45 / 255;
				afterMoveLabel.color	=	c;

				c	=	afterMoveLabel.color;
				c.g	=	(float)187 / 255;
				afterMoveLabel.color	=	c;

				c	=	afterMoveLabel.color;
				c.b	=	(float)227 / 255;
				afterMoveLabel.color	=	c;
			} else {
				afterMoveLabel.color	=	Color.white;
			}
		}
		if(afterStudyLabel) {
			// Same rule as move, with the tint 135,204,0.
			afterStudyLabel.text	=	(heroin.study_value - needStudy).ToString();
			if(needStudy > 0) {
				Color	c	=	afterStudyLabel.color;
				c.r	=	(float)135 / 255;
				afterStudyLabel.color	=	c;

				c	=	afterStudyLabel.color;
				c.g	=	(float)204 / 255;
				afterStudyLabel.color	=	c;

				c	=	afterStudyLabel.color;
				c.b	=	(float)0 / 255;
				afterStudyLabel.color	=	c;
			} else {
				afterStudyLabel.color	=	Color.white;
			}
		}
		if(afterGirlsLabel) {
			// Same rule as move, with the tint 255,117,151.
			afterGirlsLabel.text	=	(heroin.girls_value - needGirls).ToString();
			if(needGirls > 0) {
				Color	c	=	afterGirlsLabel.color;
				c.r	=	(float)255 / 255;
				afterGirlsLabel.color	=	c;

				c	=	afterGirlsLabel.color;
				c.g	=	(float)117 / 255;
				afterGirlsLabel.color	=	c;

				c	=	afterGirlsLabel.color;
				c.b	=	(float)151 / 255;
				afterGirlsLabel.color	=	c;
			} else {
				afterGirlsLabel.color	=	Color.white;
			}
		}

		if(yesButton) {
			UIButtonMessage	bm	=	null;
			// The handler is stored even when null. In that case OnYesClick only destroys the
			// gadget.
			mYesHandler	=	yesHandler;
			// Each UIButtonMessage is added on the first Init and reused when the dialog is reused.
			if(mYesMessage == null)	mYesMessage	=	yesButton.AddComponent<UIButtonMessage>();
			bm	=	mYesMessage;
			// UIButtonMessage sends functionName to target, so clicking the button calls
			// OnYesClick on this component.
			bm.target	=	gameObject;
			bm.functionName	=	"OnYesClick";
		}

		if(noButton) {
			mNoHandler	=	noHandler;
			if(mNoMessage == null)	mNoMessage	=	noButton.AddComponent<UIButtonMessage>();
			UIButtonMessage	bm	=	mNoMessage;
			bm.target	=	gameObject;
			bm.functionName	=	"OnNoClick";
		}

		SoundPlayer.PlaySE( (int)SoundPlayer.SoundID.SE_OPEN_DIALOG );
	}

	public	void	OnYesClick()
	{
		// Only the yes path deactivates the tutorial action cursor.
		gTutorial.ActionCursorDeactive();

		if(mYesHandler != null) mYesHandler.Call( new object[0] );
		// The handler runs before the gadget is destroyed, so during the call the gadget is still
		// registered.
		DestroyGadget();
	}
	public	void	OnNoClick()
	{
		if(mNoHandler != null) mNoHandler.Call( new object[0] );
		DestroyGadget();
	}

	protected	override	IEnumerator	StartShow()
	{
		// The buttons are enabled after one frame in normal play. In the tutorial they wait one
		// frame plus one second, and then the tutorial action starts.
		yield return null;

		if(gTutorial.isTutorial) {
			yield return new WaitForSeconds(1f);

			ColliderOn();

			gTutorial.ActionStart();
		} else {
			ColliderOn();
		}
	}

	/// <summary>
	/// Enables the UIImageButton on each button that has one. A button without that component is
	/// left as it is.
	/// </summary>
	void	ColliderOn()
	{
		if(yesButton) {
			UIImageButton	ib	=	yesButton.GetComponent<UIImageButton>();
			if(ib)	ib.isEnabled	=	true;
		}
		if(noButton) {
			UIImageButton	ib	=	noButton.GetComponent<UIImageButton>();
			if(ib)	ib.isEnabled	=	true;
		}
	}
};
