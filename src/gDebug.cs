/*
 * A three-finger touch toggles a debug window. When exactly three touches have been held and the
 * touch count then changes, the window opens on the menu panel if it was closed, or closes if it
 * was open. From the menu, a voice test panel lists the non-empty voice labels from
 * HeroinVoiceMaster, steps through them with wrap-around and plays the selected one. debugState
 * decides which panel is visible and which button handlers respond. The static helpers look up the
 * single gadget by scene name through GadgetManager, creating it first when it is missing.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class gDebug : GadgetBase {
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_debug";
	public GameObject debugWindow;
	public GameObject debugMenu;
	public GameObject debugSoundTest;

	enum DebugState
	{
		None,
		Menu,
		SoundTest,
	}

	/// <summary>
	/// None while the window is closed. Menu and SoundTest name the visible panel, and the handlers
	/// return early unless the state matches theirs.
	/// </summary>
	DebugState debugState = DebugState.None;
	readonly int DEBUG_TRIGGER_MOVE = 300;
	readonly int DEBUG_TRIGGER_NUM = 3;
	/// <summary>
	/// Set while exactly DEBUG_TRIGGER_NUM touches are held. The toggle fires on the first frame
	/// the count differs, so one three-finger tap toggles once, whether a finger lifts or a fourth
	/// one lands.
	/// </summary>
	bool triggerState = false;
	/// <summary>
	/// Must hold at least DEBUG_TRIGGER_NUM entries, because UpdateMain writes one position per
	/// touch at the moment the trigger starts.
	/// </summary>
	Vector2[] triggerPosition = new Vector2[3];

	//----------------------------------------------------------------------  static functions

	public static void ShowGadget()
	{
		var gadget = gDebug.GetInstance();
		if( gadget == null )
		{
			// With no instance yet, Show runs inside the creation callback, so it only happens
			// after the gadget exists.
			GadgetManager.GetInstance().CreateGadget ( GADGET_SCENE_NAME, (g) => g.Show () );
		}
		else
		{
			gadget.Show ();
		}
	}
	public static void ShowGadget( System.Action<gDebug> initcb )
	{
		var gadget = gDebug.GetInstance ();
		if( gadget == null )
		{
			// In both branches initcb runs before Show, so the caller's setup is in place when the
			// gadget appears.
			GadgetManager.GetInstance().CreateGadget ( GADGET_SCENE_NAME, ( g ) => { initcb ( g as gDebug ); g.Show (); } );
		}
		else
		{
			initcb ( gadget as gDebug );
			gadget.Show ();
		}
	}

	public static void HideGadget( bool destroy )
	{
		var gadget = gDebug.GetInstance();
		if( gadget != null ) gadget.Hide( destroy );
	}

	public static void HideGadget()
	{
		gDebug.HideGadget( false );
	}

	public static new gDebug GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject ( GADGET_SCENE_NAME ) as gDebug;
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
			var gadget = gDebug.GetInstance();
			return (gadget != null && gadget.IsStable && gadget.IsShow);
		}
	}

	//----------------------------------------------------------------------  awake/destroy functions

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	public override void AwakeMain()
	{
		base.AwakeMain();

		// Without this, Unity reports only one touch, so touchCount could never reach three.
		Input.multiTouchEnabled = true;

		// The gadget starts with the window hidden and the state at None.
		DebugClose();
	}

	public override void UpdateMain()
	{
		base.UpdateMain();

		if (triggerState)
		{
			// This runs on the first frame after a triple touch where the count is no longer
			// three, for example 3 going to 2 on release.
			if (Input.touchCount != DEBUG_TRIGGER_NUM)
			{
				triggerState = false;
				if (debugState == DebugState.None)
				{
					DebugOpen();
				}
				else
				{
					DebugClose();
				}
			}
		}
		else
		{
			if (Input.touchCount == DEBUG_TRIGGER_NUM)
			{
				triggerState = true;

				// Reads touches 0 to 2. That is valid here only because touchCount was just
				// checked to equal DEBUG_TRIGGER_NUM.
				foreach (int i in Enumerable.Range(0, DEBUG_TRIGGER_NUM))
				{
					triggerPosition[i] = Input.GetTouch(i).position;
				}
			}
		}
	}

	float GetDistance(Vector2 v1,  Vector2 v2)
	{
		return Mathf.Sqrt((Mathf.Pow(v1.x - v2.x, 2) + Mathf.Pow(v1.y - v2.y, 2)));
	}

	void DebugOpen()
	{
		// The panel and state are set before the window is activated, so it opens on the menu.
		OnMenu();

		if (debugWindow) debugWindow.SetActive(true);
	}

	void DebugClose()
	{
		debugState = DebugState.None;

		if (debugWindow) debugWindow.SetActive(false);
	}

	void ActiveObject(GameObject obj)
	{
		// Only the panel passed in stays active. Passing null, or any other object, hides both
		// panels.
		if (debugMenu) debugMenu.SetActive(obj == debugMenu);
		if (debugSoundTest) debugSoundTest.SetActive(obj == debugSoundTest);
	}

	public void OnMenu()
	{
		debugState = DebugState.Menu;
		ActiveObject(debugMenu);
	}

	//---------------------------
	// ボイステスト.
	public void OnSoundTest()
	{
		// The voice test can be entered only from the menu.
		if (debugState != DebugState.Menu) return;

		var heroinVoice = MasterData.GetMastersDictionary<HeroinVoiceMaster>();

		// The array is sized to all entries, but only labels with length > 0 are stored. With 5
		// entries and 2 empty labels, soundCount is 3 and slots 3 and 4 are never filled.
		soundFiles = new string[heroinVoice.Count];
		soundCount = 0;
		foreach (HeroinVoiceMaster hv in heroinVoice.Values)
		{
			if (hv.label.Length > 0)
			{
				soundFiles[soundCount++] = hv.label;
			}
		}
		soundIndex = 0;
		SetSoundLabel(soundIndex);

		debugState = DebugState.SoundTest;
		ActiveObject(debugSoundTest);
	}

	public UILabel soundLabel;
	string[] soundFiles;
	int soundIndex;
	int soundCount;

	void SetSoundLabel(int index)
	{
		soundIndex = index;
		// The index wraps within the filled range. With 3 labels, stepping right from 2 gives 0,
		// and stepping left from 0 gives 2.
		if (soundIndex >= soundCount) soundIndex = 0;
		if (soundIndex < 0) soundIndex = soundCount - 1;

		if (soundLabel) soundLabel.text = soundFiles[soundIndex];
	}

	public void OnSoundTestLeft()
	{
		if (debugState != DebugState.SoundTest) return;

		// The current voice is stopped before the selection moves.
		NisekoiSoundDriver.Instance.StopVoice(0);

		SetSoundLabel(soundIndex - 1);
	}

	public void OnSoundTestRight()
	{
		if (debugState != DebugState.SoundTest) return;

		NisekoiSoundDriver.Instance.StopVoice(0);

		SetSoundLabel(soundIndex + 1);
	}

	public void OnSoundTestPlay()
	{
		if (debugState != DebugState.SoundTest) return;

		// Plays the label currently shown. soundIndex is kept in range by SetSoundLabel.
		NisekoiSoundDriver.Instance.PlayVoice(soundFiles[soundIndex]);
	}
}
