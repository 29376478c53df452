/*
 * Shows a radial menu gadget whose buttons are chosen by group type and placed on named position
 * nodes under one root transform. OpenCircleMenu creates or reuses the gadget through
 * GadgetManager, runs Open on it, then shows it. Open rebuilds the layout on every call: it
 * returns buttons to the root, activates the group's background, and moves each chosen button onto
 * a position node picked by the number of buttons. A button click, or a click outside the circle,
 * is accepted only while the gadget is stable; it runs the stored callback and hides the menu.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using Boo.Lang;
[System.Serializable]
public class gCircleMenu : GadgetBase
{
	/// <summary>
	/// Waits one frame. In the tutorial it then waits until the root's Animation stops before
	/// starting the tutorial action. Outside the tutorial it does nothing more.
	/// </summary>
	protected override System.Collections.IEnumerator  StartShow()
	{
		yield return null;
		if ((bool)(gTutorial.isTutorial))
		{
			UnityEngine.Transform tf = gameObject.transform.Find(POSITION_ROOT);
			if ((bool)tf && (bool)tf.gameObject)
			{
				Animation anime = tf.gameObject.GetComponent<Animation>();
				if ((bool)anime)
				{
					while (anime.isPlaying)
					{
						yield return null;
					}
				}
			}
			gTutorial.ActionStart();
		}
	}
	
	/// <summary>
	/// Example: COSTUME_SELECT's row has four valid ids, so count is 4 and the position list is
	/// "a,b,c,d". COSTUME_CHANGE (7) goes to a as BUTTON_NAMES[7], and COSTUME_ALBUM (9) goes to b.
	/// </summary>
	protected void  Open(
		GROUP_TYPE type, 
		Action<int> onclick, ICallable oncancel)
	{
		IsCacheMode = true;
		_group_type = type;
		IDS[] ids = GROUPS[(int)type];
		// NONE and CALCEL are negative and are not counted. The count indexes POSITION_GROUPS.
		int count = 0;
		for (int i = 0; i < ids.Length; i++)
		{
			if ((int)ids[i] >= 0)
			{
				count++;
			}
		}
		UnityEngine.Transform transform = gameObject.transform.Find(POSITION_ROOT);
		string[] pos_array = commaRegex.Split(POSITION_GROUPS[count]);
		// Undoes the previous layout by hiding each position node and moving its buttons back to
		// the root, so the Find calls on the root below can locate them by name.
		for (int j = 0; j < POSITION_NAMES.Length; j++)
		{
			UnityEngine.Transform transform2 = transform.Find(POSITION_NAMES[j]);
			GameObject gameObject = transform2.gameObject;
			gameObject.SetActive(false);
			int childCount = transform2.childCount;
			// Each move takes the child out of transform2, so the first one is always the next.
			for (int k = 0; k < childCount; k++)
			{
				UnityEngine.Transform child = transform2.GetChild(0);
				child.parent = transform;
			}
		}
		GameObject gameObject2 = null;
		// Types 0 to 3 share base_character. The != check stops a later duplicate entry from
		// hiding the base that was just activated, and earlier duplicates were hidden before it
		// was switched on. base_menu at index 7 matches no type, so it is hidden whenever it is
		// found.
		for (int l = 0; l < BASE_NAMES.Length; l++)
		{
			UnityEngine.Transform transform3 = transform.Find(BASE_NAMES[l]);
			if (transform3 != null)
			{
				GameObject gameObject3 = transform3.gameObject;
				if (l == (int)type)
				{
					gameObject2 = gameObject3;
					gameObject2.SetActive(true);
				}
				else if (gameObject2 != gameObject3)
				{
					gameObject3.SetActive(false);
				}
			}
		}
		// Hides every button, so only the buttons placed below end up visible.
		foreach (string buttonName in BUTTON_NAMES)
		{
			UnityEngine.Transform transform4 = transform.Find(buttonName);
			if (transform4 != null)
			{
				GameObject gameObject4 = transform4.gameObject;
				gameObject4.SetActive(false);
			}
		}
		// Uses the first count ids, which are the valid ones because each GROUPS row lists its
		// valid ids before its NONE entries.
		for (int m = 0; m < count; m++)
		{
			if ((int)ids[m] >= 0)
			{
				UnityEngine.Transform transform5 = transform.Find(pos_array[m]);
				GameObject gameObject5 = transform5.gameObject;
				gameObject5.SetActive(true);
				// Resets the position's tween before playing it, so it animates on every open.
				UITweener component = gameObject5.GetComponent<UITweener>();
				if (component != null)
				{
					component.Reset();
					component.Play(true);
				}
				UnityEngine.Transform transform6 = transform.Find(BUTTON_NAMES[(int)ids[m]]);
				if (transform6 != null)
				{
					// Reparenting the button, then zeroing its local position and setting unit
					// scale, centres it on the position node.
					transform6.parent = transform5;
					transform6.localPosition = Vector3.zero;
					transform6.localScale = Vector3.one;
					GameObject gameObject6 = transform6.gameObject;
					TriggerCallable.SetMessageTrigger(gameObject6, new ButtonClickCallable(this, (int)ids[m]));
					gameObject6.SetActive(true);
				}
			}
		}
		_onclick = onclick;
		_oncancel = oncancel;
	}
	
	protected void  Close()
	{
		Hide(true);
	}
	
	/// <summary>
	/// Ignores clicks until the gadget is stable. Otherwise it hides the tutorial cursor, reports
	/// the id and closes the menu.
	/// </summary>
	private void  OnButtonClick(int num)
	{
		if (IsStable)
		{
			gTutorial.ActionCursorDeactive();
			_onclick(num);
			Close();
		}
	}
	
	/// <summary>
	/// With no cancel callback, an outside click is ignored and the menu stays open.
	/// </summary>
	public void  OnOutCircleClick()
	{
		if (IsStable)
		{
			Debug.Log("OnCancel");
			if (_oncancel != null)
			{
				_oncancel.Call(new object[0]);
				Close();
			}
		}
	}
	
	/// <summary>
	/// Binds the menu and one id so that the message trigger can call the private OnButtonClick.
	/// </summary>
	private class ButtonClickCallable : ICallable
	{
		private readonly gCircleMenu menu;
		
		private readonly int id;
		
		public ButtonClickCallable(gCircleMenu menu, int id)
		{
			this.menu = menu;
			this.id = id;
		}
		
		public object Call(object[] args)
		{
			menu.OnButtonClick(id);
			return null;
		}
	}
	
	public enum GROUP_TYPE
	{
		HEROIN_SELECT_2 = 0,
		HEROIN_SELECT_3 = 1,
		HEROIN_SELECT_4 = 2,
		HEROIN_SELECT_5 = 3,
		FRIENDSHIP_SELECT = 4,
		COSTUME_SELECT = 5,
		ITEMBUY_SELECT = 6,
	}
	
	public enum IDS
	{
		CALCEL = -2,
		NONE = -1,
		HEROIN_1 = 0,
		HEROIN_2 = 1,
		HEROIN_3 = 2,
		HEROIN_4 = 3,
		HEROIN_5 = 4,
		FRIENDSHIP_FUREAI = 5,
		FRIENDSHIP_PRESENT = 6,
		COSTUME_CHANGE = 7,
		COSTUME_GET = 8,
		COSTUME_ALBUM = 9,
		COSTUME_CHART = 10,
		ITEMBUY_ITEM = 11,
		ITEMBUY_MIX = 12,
		ITEMBUY_PACK = 13,
	}
	
	[NonSerialized]
	public const  string GADGET_SCENE_NAME = "g_circle_menu";
	
	[NonSerialized]
	public const  string POSITION_ROOT = "circle_menu/anchor/offset";
	
	[NonSerialized]
	public static readonly  string[] POSITION_NAMES = new string[6]
    {
        "a",
        "b",
        "c",
        "d",
        "e",
        "f"
    };
	
	/// <summary>
	/// Entry k lists, comma separated, the position node names for k buttons in order.
	/// </summary>
	[NonSerialized]
	public static readonly  string[] POSITION_GROUPS = new string[7]
    {
        string.Empty,
        "a",
        "a,c",
        "b,e,f",
        "a,b,c,d",
        "b,g,h,i,j",
        "b,k,e,d,f,l"
    };
	
	[NonSerialized]
	public static readonly  string[] BUTTON_NAMES = new string[14]
    {
        "btn_0",
        "btn_1",
        "btn_e",
        "btn_f",
        "btn_10",
        "btn_2",
        "btn_3",
        "btn_5",
        "btn_6",
        "btn_7",
        "btn_8",
        "btn_b",
        "btn_9",
        "btn_a"
    };
	
	[NonSerialized]
	public static readonly  string[] BASE_NAMES = new string[8]
    {
        "base_character",
        "base_character",
        "base_character",
        "base_character",
        "base_fureai",
        "base_costume",
        "base_shop",
        "base_menu"
    };
	
	/// <summary>
	/// One row per GROUP_TYPE value, each holding ids that index BUTTON_NAMES.
	/// </summary>
	[NonSerialized]
	public static readonly IDS[][] GROUPS = new IDS[][]
    {
        new IDS[6]
        {
            IDS.HEROIN_1,
            IDS.HEROIN_2,
            IDS.NONE,
            IDS.NONE,
            IDS.NONE,
            IDS.NONE
        },
        new IDS[6]
        {
            IDS.HEROIN_1,
            IDS.HEROIN_2,
            IDS.HEROIN_3,
            IDS.NONE,
            IDS.NONE,
            IDS.NONE
        },
        new IDS[6]
        {
            IDS.HEROIN_1,
            IDS.HEROIN_2,
            IDS.HEROIN_3,
            IDS.HEROIN_4,
            IDS.NONE,
            IDS.NONE
        },
        new IDS[6]
        {
            IDS.HEROIN_1,
            IDS.HEROIN_2,
            IDS.HEROIN_3,
            IDS.HEROIN_4,
            IDS.HEROIN_5,
            IDS.NONE
        },
        new IDS[6]
        {
            IDS.FRIENDSHIP_FUREAI,
            IDS.FRIENDSHIP_PRESENT,
            IDS.NONE,
            IDS.NONE,
            IDS.NONE,
            IDS.NONE
        },
        new IDS[6]
        {
            IDS.COSTUME_CHANGE,
            IDS.COSTUME_ALBUM,
            IDS.COSTUME_GET,
            IDS.COSTUME_CHART,
            IDS.NONE,
            IDS.NONE
        },
        new IDS[6]
        {
            IDS.ITEMBUY_ITEM,
            IDS.ITEMBUY_PACK,
            IDS.ITEMBUY_MIX,
            IDS.NONE,
            IDS.NONE,
            IDS.NONE
        }
    };

	[NonSerialized]
	internal static Regex commaRegex = new System.Text.RegularExpressions.Regex(",");

	private Action<int> _onclick= default(Action<int>);

	private ICallable _oncancel= default(ICallable);

	private GROUP_TYPE _group_type= default(GROUP_TYPE);
	
	
	public static void  ShowGadget()
	{
		gCircleMenu instance = GetInstance();
		if (instance == null)
		{
			GadgetManager instance2 = GadgetManager.GetInstance();
			Action<GadgetBase> onCreated = delegate(GadgetBase gadget)
			{
				gadget.Show();
			};
			instance2.CreateGadget(GADGET_SCENE_NAME, onCreated);
		}
		else
		{
			instance.Show();
		}
	}
	
	/// <summary>
	/// In both branches initcb runs before Show, so any setup it does is in place when showing
	/// starts.
	/// </summary>
	public static void  ShowGadget(
		Action<gCircleMenu> initcb)
	{
		gCircleMenu instance = GetInstance();
		if (instance == null)
		{
			GadgetManager instance2 = GadgetManager.GetInstance();
			Action<GadgetBase> onCreated = delegate(GadgetBase gadget)
			{
				initcb(gadget as gCircleMenu);
				gadget.Show();
			};
			instance2.CreateGadget(GADGET_SCENE_NAME, onCreated);
		}
		else
		{
			initcb(instance as gCircleMenu);
			instance.Show();
		}
	}
	
	public static void  HideGadget(bool destroy)
	{
		gCircleMenu instance = GetInstance();
		if (instance != null)
		{
			instance.Hide(destroy);
		}
	}
	
	public static void  HideGadget()
	{
		HideGadget(false);
	}
	
	public static gCircleMenu  GetInstance()
	{
		GadgetManager instance = GadgetManager.GetInstance();
		object gadgetObject = instance.GetGadgetObject(GADGET_SCENE_NAME);
		return gadgetObject as gCircleMenu;
	}
	
	public static bool IsValidGadget
	{
		get
		{
			GadgetManager instance = GadgetManager.GetInstance();
			return instance.IsValidGadget(GADGET_SCENE_NAME);
		}
	}
	
	/// <summary>
	/// True only when the gadget exists, is stable and is shown.
	/// </summary>
	public static bool IsShowStableGadget
	{
		get
		{
			bool flag;
			gCircleMenu instance = GetInstance();
			if (instance != null)
			{
				flag = instance.IsStable;
				if (flag)
				{
					flag = instance.IsShow;
				}
			}
			else
			{
				flag = false;
			}
			return flag;
		}
	}
	
	public override string  GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}
	
	/// <summary>
	/// Open runs on the new or existing instance before Show.
	/// </summary>
	public static void  OpenCircleMenu(GROUP_TYPE type, Action<int> onclick, ICallable oncancel)
	{
		ShowGadget(
			delegate(gCircleMenu gadget)
			{
				gadget.Open(type, onclick, oncancel);
			});
	}
	
	public static void  CloseCircleMenu()
	{
		GadgetManager instance = GadgetManager.GetInstance();
		object gadgetObject = instance.GetGadgetObject(GADGET_SCENE_NAME);
		gCircleMenu gCircleMenu = gadgetObject as gCircleMenu;
		if (gCircleMenu != null)
		{
			gCircleMenu.Close();
		}
	}
	
	public static bool IsOpenCircleMenu()
	{
		GadgetManager instance = GadgetManager.GetInstance();
		return instance.IsValidGadget(GADGET_SCENE_NAME);
	}
}
