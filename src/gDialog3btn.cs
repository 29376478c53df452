/*
 * A three-choice dialog with cancel, coin and yen buttons. OpenDialog calls CreateGadget directly,
 * with no find-or-show step. Its callback fills whichever labels are present, writing the coin and
 * yen amounts with prefixes, and stores the three handlers. Each button logs, invokes its handler
 * if set, and then destroys the gadget through GadgetManager.
 */
using UnityEngine;

[System.Serializable]
public class gDialog3btn : GadgetBase
{
	[System.NonSerialized] public const string SCENE_NAME = "g_dialog_3btn";

	public GameObject _titleLabel;
	public GameObject _contentsLabel;
	public GameObject _coinLabel;
	public GameObject _yenLabel;

	private Boo.Lang.ICallable _cancelHandler;
	private Boo.Lang.ICallable _coinHandler;
	private Boo.Lang.ICallable _yenHandler;

	//----------------------------------------------------------------------  functions

	public static void OpenDialog( System.String title, System.String contents, int coin, int yen, Boo.Lang.ICallable cancelhandler, Boo.Lang.ICallable coinhandler, Boo.Lang.ICallable yenhandler )
	{
		var cb = new System.Action<GadgetBase>(( gb ) => 
		{
			var gadget = gb as gDialog3btn;

			// Each label is optional. A missing object, or one without a UILabel component, leaves
			// that field untouched.
			if( gadget._titleLabel != null ) 
			{	
				var label = gadget._titleLabel.GetComponent<UILabel>();
				if( label != null ) label.text = title;
			}
			if( gadget._contentsLabel != null ) 
			{
				var label = gadget._contentsLabel.GetComponent<UILabel>();
				if( label != null ) label.text = contents;
			}
			if( gadget._coinLabel != null ) 
			{
				var label = gadget._coinLabel.GetComponent<UILabel>();
				// For example, coin 5 shows "x5", and yen 120 shows "¥120".
				if( label != null ) label.text = "x" + coin.ToString();
			}
			if( gadget._yenLabel != null ) 
			{
				var label = gadget._yenLabel.GetComponent<UILabel>();
				if( label != null ) label.text = "¥" + yen.ToString();
			}

			gadget._cancelHandler = cancelhandler;
			gadget._coinHandler = coinhandler;
			gadget._yenHandler = yenhandler;
		});
		GadgetManager.GetInstance().CreateGadget ( SCENE_NAME, cb );
	}

	public static void CloseDialog()
	{
		var gadget = GadgetManager.GetInstance().GetGadgetObject ( SCENE_NAME ) as gDialog3btn;
		if ( gadget != null ) gadget.Close ();
	}

	public void Close()
	{
		// Closing destroys the gadget by scene name rather than hiding it.
		GadgetManager.GetInstance().DestroyGadget ( SCENE_NAME );
	}

	public void OnCancel()
	{
		var msg = "Dialog3Btn, OnCancel";
		Debug.Log ( msg.ToString() );
		// The handler runs before Close, while the dialog still exists.
		if( this._cancelHandler != null ) this._cancelHandler.Call ( new object[0] );
		Close ();
	}

	public void OnCoin()
	{
		var msg = "Dialog3Btn, OnCoin";
		Debug.Log ( msg.ToString() );
		if( this._coinHandler != null ) this._coinHandler.Call ( new object[0] );
		Close ();
	}

	public void OnYen()
	{
		var msg = "Dialog3Btn, OnYen";
		Debug.Log ( msg.ToString() );
		if( this._yenHandler != null ) this._yenHandler.Call ( new object[0] );
		Close ();
	}
}
