/*
 * Shows distributed items grouped under titles in a scrollable dialog with an OK button.
 * OpenDialog plays a jingle, creates the gadget and calls Open on it. Open clones the title label
 * template for each group and the item label template for each item, then repositions the grid.
 * OnOk runs the stored handler and destroys the gadget, while CloseDialog destroys it without
 * running the handler.
 */
using Boo.Lang;
using System;
using UnityEngine;

[Serializable()]
public class	gDialogDistribute	: GadgetBase
{
	[Serializable()]
	public	class	DistributeItem
	{
		/// <summary>
		/// Both the name and the count are display strings, joined by ITEM_TEXT_FORMAT.
		/// </summary>
		public	string	item_name;
		public	string	item_num;
	}

	[Serializable()]
	public class	DistributeGroup
	{
		public	string	title;
		public	DistributeItem[]	items;
	}

#region Constant Members

	[NonSerialized()]
	public const string    SCENE_NAME               = "g_dialog_distribute";

	[NonSerialized()]
	private const string    OK_BTN_PATH              = "dialog_distribute/anchor/offset/btn_ok";

	[NonSerialized()]
	private const string    CONTENTS_OBJ_PATH        = "dialog_distribute/anchor/offset/scroll_area/scroll_text/offset/label_contents";

	[NonSerialized()]
	private const string    ITEM_OBJ_PATH            = "dialog_distribute/anchor/offset/scroll_area/scroll_text/offset/label_item";

	[NonSerialized()]
	private const string    SCROLL_BAR_PATH          = "dialog_distribute/anchor/offset/Scroll Bar";

	[NonSerialized()]
	private const string    DRAGGABLE_PALNEL_OBJ_PATH= "dialog_distribute/anchor/offset/scroll_area/scroll_text";

	[NonSerialized()]
	private const string    UIGRID_OBJ_PATH          = "dialog_distribute/anchor/offset/scroll_area/scroll_text/offset";

	// スクロールする行数
	[NonSerialized()]
	private const int		SCROLL_OVER_LINE	=	4;

	/// <summary>
	/// Clone names use a four-digit counter, so 0 gives "label_0000" and 12 gives "label_0012".
	/// Titles and items share the counter, so each name is unique and follows creation order.
	/// </summary>
	[NonSerialized()]
	private const string	LABEL_NAME_FORMAT		=	"label_{0:D4}";
	[NonSerialized()]
	private const string	ITEM_TEXT_FORMAT		=	"{0} {1}";

#endregion

#region Design Members
	public GameObject _titleLabel;
	public GameObject _titleSprite;
#endregion

	#region Member Variables

	private Boo.Lang.ICallable _okHandler;

	#endregion

	public static void OpenDialog(DistributeGroup[] contents, ICallable okhandler)
	{
		SoundPlayer.PlayJingle( (int)SoundPlayer.SoundID.JINGLE_LOGIN_BONUS );

		// Unlike the other dialogs, this does not look for an existing instance before creating.
		// The callback runs Open on the new gadget.
		GadgetManager.GetInstance().CreateGadget(
			SCENE_NAME,
			delegate(GadgetBase gb) 
			{
				gDialogDistribute instance = gb as gDialogDistribute;
				instance.Open(contents, okhandler);
			});
	}


	public static void CloseDialog()
	{
		gDialogDistribute instance = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gDialogDistribute;
		if (instance != null)	instance.Close();
	}


	/// <summary>
	/// ガジェットが有効か？
	/// </summary>
	public	static	bool	IsValidGadget {
		get {
			return( GadgetManager.GetInstance().IsValidGadget( SCENE_NAME ) );
		}
	}

	#region Member Functions

	public void Open(DistributeGroup[] contents, Boo.Lang.ICallable okhandler)
	{
		_okHandler = okhandler;

		GameObject labelObj = UIUtil.GetChildObject(gameObject, CONTENTS_OBJ_PATH);

		GameObject itemObj = UIUtil.GetChildObject(gameObject, ITEM_OBJ_PATH);

		// Counts every created row, titles and items alike. Two groups with two items each give 6.
		int numberCounter = 0;

		foreach(var group in contents) 
		{
			string objName = string.Format( LABEL_NAME_FORMAT, numberCounter++);
			GameObject go = UIUtil.CloneGameObject( labelObj, objName );
			UIUtil.SetLabelText( go, group.title );
			go.SetActive( true );

			foreach(var item in group.items) 
			{
				objName = string.Format( LABEL_NAME_FORMAT, numberCounter++);

				GameObject item_go = UIUtil.CloneGameObject( itemObj, objName );

				string itemStr = string.Format( ITEM_TEXT_FORMAT, item.item_name, item.item_num);

				UIUtil.SetLabelText( item_go, itemStr);
				item_go.SetActive( true );
			}
		}

		// Repositions the grid after all clones exist, so the layout includes every row.
		UIUtil.DoRepositionGrid( gameObject, UIGRID_OBJ_PATH );

		Transform tf = gameObject.transform.Find(DRAGGABLE_PALNEL_OBJ_PATH);
		GameObject	panelObj	=	tf.gameObject;
		UIDraggablePanel dragPanel = panelObj.GetComponent<UIDraggablePanel>();

		// More than SCROLL_OVER_LINE (4) rows sets disableDragIfFits to true, and 4 or fewer sets
		// it to false. For example, 6 rows gives true and 3 rows gives false.
		if(numberCounter > SCROLL_OVER_LINE) 
		{
			dragPanel.disableDragIfFits = true;
		}
		else 
		{
			dragPanel.disableDragIfFits = false;
		}
	}


	public void Close()
	{
		GadgetManager.GetInstance().DestroyGadget(SCENE_NAME);
	}

	public void OnOk()
	{
		Debug.Log("DialogDistribute, OnOk");

		// The handler runs before Close destroys the gadget.
		if (_okHandler != null) _okHandler.Call(new object[0]);
		Close();
	}

	/// <summary>
	/// 自分のシーン名を教える
	/// </summary>
	/// <returns>自分のシーン名</returns>
	public override string GetGadgetName()
	{
		return ( SCENE_NAME );
	}

	/// <summary>
	/// テスト用のシーンを作る
	/// </summary>
	public override void InitGadgetDummyScene()
	{
		// Two groups of two items each make 6 rows, which exceeds SCROLL_OVER_LINE. The null
		// handler means OK only closes the dialog.
		DistributeGroup[] contents = new DistributeGroup[2];

		DistributeGroup groupe = new DistributeGroup();
		groupe.title = "テスト１";
		groupe.items = new DistributeItem[2];
		DistributeItem itemA = new DistributeItem();
		itemA.item_name = "アイテム１";
		itemA.item_num = "一個";
		groupe.items[0] = itemA;
		itemA = new DistributeItem();
		itemA.item_name = "アイテム２";
		itemA.item_num = "一個";
		groupe.items[1] = itemA;
		contents[0] = groupe;

		groupe = new DistributeGroup();
		groupe.title = "テスト２";
		groupe.items = new DistributeItem[2];
		itemA = new DistributeItem();
		itemA.item_name = "アイテム１";
		itemA.item_num = "一個";
		groupe.items[0] = itemA;
		itemA = new DistributeItem();
		itemA.item_name = "アイテム２";
		itemA.item_num = "一個";
		groupe.items[1] = itemA;
		contents[1] = groupe;

		// 表示する
		Open(contents, null);
	}
	#endregion
}
