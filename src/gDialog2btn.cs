/*
 * One gadget serves as both a yes/no dialog and a single-OK dialog. Each open method builds a
 * callback. In it, Init fills the title, contents and optional title sprite and plays the sound;
 * the callback then stores the handlers and switches the button children on or off by path.
 * ShowGadget applies the callback to the existing instance or to a newly created one. A button
 * press runs its stored handler, then hides the gadget with destroy set. StartCloseWait lets a
 * coroutine wait until the dialog is gone. In tutorial mode, Init brings non-error dialogs to z 0,
 * and StartShow waits for the open animation before calling gTutorial.ActionStart.
 */
using UnityEngine;

[System.Serializable]
public class gDialog2btn : GadgetBase
{
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_dialog_2btn";

    /// <summary>
    /// These must match the child paths in the dialog's hierarchy. The open callbacks use each Find
    /// result directly.
    /// </summary>
    [System.NonSerialized] private const string YES_BTN_PATH = "dialog_2btn/anchor/offset/btn_yes";
    [System.NonSerialized] private const string OK_BTN_PATH  = "dialog_2btn/anchor/offset/btn_ok";
    [System.NonSerialized] private const string NO_BTN_PATH  = "dialog_2btn/anchor/offset/btn_no";

    public GameObject _titleLabel;
	public GameObject _contentsLabel;
	public GameObject _titleSprite;

	/// <summary>
	/// Open2btnDialog sets the yes and no pair, and Open1btnDialog sets only the OK handler. Each
	/// handler is called with an empty argument array.
	/// </summary>
	private Boo.Lang.ICallable _yesHandler;
	private Boo.Lang.ICallable _noHandler;
	private Boo.Lang.ICallable _okHandler;

	//----------------------------------------------------------------------  static functions

	public static void ShowGadget()
	{
		var gadget = gDialog2btn.GetInstance();
		if( gadget == null ) 
		{
			GadgetManager.GetInstance().CreateGadget ( GADGET_SCENE_NAME, ( g ) => g.Show () );
		}
		else
		{
			gadget.Show ();
		}
	}
	public static void ShowGadget( System.Action<gDialog2btn> initcb )
	{
		var gadget = gDialog2btn.GetInstance ();
		if( gadget == null )
		{
			GadgetManager.GetInstance().CreateGadget ( GADGET_SCENE_NAME, ( g ) => { initcb ( g as gDialog2btn ); g.Show (); } );
		}
		else
		{
			initcb ( gadget as gDialog2btn );
			gadget.Show ();
		}
	}

	public static void HideGadget( bool destroy )
	{
		var gadget = gDialog2btn.GetInstance();
		if( gadget != null ) gadget.Hide( destroy );
	}

	public static void HideGadget()
	{
		gDialog2btn.HideGadget( false );
	}

	public static new gDialog2btn GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject ( GADGET_SCENE_NAME ) as gDialog2btn;
	}

	public static new bool IsValidGadget
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget ( GADGET_SCENE_NAME );
		}
	}

	public static bool IsShowStableGadget
	{
		get
		{
			var gadget = gDialog2btn.GetInstance();
			return (gadget != null && gadget.IsStable && gadget.IsShow);
		}
	}

	//----------------------------------------------------------------------  awake/destroy functions

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	//----------------------------------------------------------------------  functions

	public static void OpenDialog( System.String title, System.String contents, Boo.Lang.ICallable yeshandler, Boo.Lang.ICallable nohandler )
	{
        Open2btnDialog( title, contents, yeshandler, nohandler );
	}

	public static void Open2btnDialog( System.String title, System.String contents, Boo.Lang.ICallable yeshandler, Boo.Lang.ICallable nohandler )
	{
		int soundID = 24; // 汎用の2択ウィンドウ_音.
		if (title.Equals( DialogTitle.Error )) soundID = 9; // ○○○しますか？_音.

		Open2btnDialog( title, contents, yeshandler, nohandler, soundID );
	}

	public static void Open2btnDialog( System.String title, System.String contents, Boo.Lang.ICallable yeshandler, Boo.Lang.ICallable nohandler, int soundID )
	{
		// ShowGadget reuses an instance that is already there, so reopening a visible dialog
		// rewrites its texts, handlers and buttons in place.
		var cb = new System.Action<GadgetBase>(( gb ) =>
		{
			var gadget = gDialog2btn.Init( gb, title, contents, soundID );
			gadget._yesHandler = yeshandler;
			gadget._noHandler = nohandler;
			// Two-button layout: yes and no shown, OK hidden.
			gadget.gameObject.transform.Find( YES_BTN_PATH ).gameObject.SetActive( true );
			gadget.gameObject.transform.Find( NO_BTN_PATH ).gameObject.SetActive( true );
			gadget.gameObject.transform.Find( OK_BTN_PATH ).gameObject.SetActive( false );
		});
		gDialog2btn.ShowGadget ( cb );
	}

	public static void Open1btnDialog( System.String title, System.String contents, Boo.Lang.ICallable okhandler )
	{
		int soundID = 24; // 汎用の2択ウィンドウが開くときの音.
		if (title.Equals( DialogTitle.Error )) soundID = 9; // ○○○しますか？_音.

		Open1btnDialog( title, contents, okhandler, soundID );
	}

	public static void Open1btnDialog( System.String title, System.String contents, Boo.Lang.ICallable okhandler, int soundID )
	{
		var cb = new System.Action<GadgetBase>(( gb ) =>
		{
			var gadget = gDialog2btn.Init( gb, title, contents, soundID );
			gadget._okHandler = okhandler;
			// One-button layout: only OK is shown.
			gadget.gameObject.transform.Find( YES_BTN_PATH ).gameObject.SetActive( false );
			gadget.gameObject.transform.Find( NO_BTN_PATH ).gameObject.SetActive( false );
			gadget.gameObject.transform.Find( OK_BTN_PATH ).gameObject.SetActive( true );
		});
		gDialog2btn.ShowGadget ( cb );
	}

    public static void OpenNetworkErrorDialog( NisekoiRequestBase req, Boo.Lang.ICallable okhandler )
    {
		var message = DialogMessage.NetworkError( req );
		var title = DialogTitle.Error;
		// A maintenance title is not DialogTitle.Error, so Open1btnDialog falls back to the
		// default sound for it.
		if ( req.IsMaintenanceMode ) title = DialogTitle.Maintenance;

		Open1btnDialog( title, message, okhandler );
    }

	public static System.Collections.IEnumerator StartCloseWait() 
	{
		// Yields one frame, then keeps yielding each frame while GadgetManager still reports the
		// gadget valid. A caller can yield on this to resume after the dialog is gone.
		yield return null;
		while( GadgetManager.GetInstance().IsValidGadget ( GADGET_SCENE_NAME ) ) 
		{
			yield return null;
		}
	}

	private static gDialog2btn Init( GadgetBase gb, string title, string contents, int soundID )
	{
		var gadget = gb as gDialog2btn;
		// During a tutorial, non-error dialogs get their dialog_2btn child moved to z 0. Error
		// dialogs keep their prefab depth.
		if (gTutorial.isTutorial && !title.Equals( DialogTitle.Error ))
		{
			var tf = gadget.gameObject.transform.Find("dialog_2btn");
			var pos = tf.localPosition;
			pos.z = 0;
			tf.localPosition = pos;
		}

        if( gadget._titleLabel != null ) UIUtil.SetLabelText( gadget._titleLabel, title );
        if( gadget._contentsLabel != null ) UIUtil.SetLabelText( gadget._contentsLabel, contents );

		if( gadget._titleSprite != null )
		{
			UISprite sprite = gadget._titleSprite.GetComponent<UISprite>();
			if( sprite != null )
			{
				// The title text doubles as the sprite name. If sprite.isValid, the sprite is
				// sized pixel-perfect and the text title is hidden. Otherwise the sprite object is
				// hidden and the text title stays.
				sprite.spriteName = title;

				if( sprite.isValid )
				{
					sprite.MakePixelPerfect();
					if( gadget._titleLabel ) gadget._titleLabel.SetActive(false);
				}
				else
				{
					gadget._titleSprite.SetActive( false ); // Prefab時にfalseにすると、例外が出る
				}
			}
		}

        // A soundID of -1 or less plays no sound.
        if (soundID > -1) SoundPlayer.PlaySE(soundID);

        return gadget;
	}

	public static void CloseDialog()
	{
		var gadget = GadgetManager.GetInstance().GetGadgetObject ( GADGET_SCENE_NAME ) as gDialog2btn;
		if ( gadget != null ) gadget.Close ();
	}

	public void Close()
	{
		// Close hides with destroy set, so the next open goes through the create path.
		Hide ( true );
	}

	public void OnOk()
	{
		// OK and Yes deactivate the tutorial cursor. No does not.
		gTutorial.ActionCursorDeactive();

		var msg = "Dialog2Btn, OnOk";
		Debug.Log ( msg.ToString() );
		// The handler runs before Close, so the dialog still exists while the handler executes.
		if( this._okHandler != null ) this._okHandler.Call ( new object[0] );
		Close ();
	}

	public void OnYes()
	{
		gTutorial.ActionCursorDeactive();

		var msg = "Dialog2Btn, OnYes";
		Debug.Log ( msg.ToString() );
		if( this._yesHandler != null ) this._yesHandler.Call ( new object[0] );
		Close ();
	}

	public void OnNo()
	{
		var msg = "Dialog2Btn, OnNo";
		Debug.Log ( msg.ToString() );
		if( this._noHandler != null ) this._noHandler.Call ( new object[0] );
		Close ();
	}

	protected override System.Collections.IEnumerator StartShow()
	{
		yield return null;

		// After one frame, a tutorial waits for the Animation on anchor/offset to stop playing
		// before gTutorial.ActionStart runs.
		if( gTutorial.isTutorial )
		{
			Transform goBase = this.gameObject.transform.Find("dialog_2btn/anchor/offset");
			if ( goBase && goBase.gameObject )
			{
				Animation anime = goBase.gameObject.GetComponent<Animation>();
				if( anime )
				{
					while( anime.isPlaying ) yield return null;
				}
			}

			gTutorial.ActionStart();
		}
	}
}
