/*
 * Plays a one-shot combo effect. The static level set by PlayGadget decides, when the gadget
 * wakes, which of three effect objects is shown and whose Animation plays. UpdateMain then moves a
 * small state machine from Animation to Wait to Close and asks GadgetManager to destroy the
 * gadget, so the gadget exists only while the effect runs.
 */
using UnityEngine;
using System;
[System.Serializable]
public class gCombo : GadgetBase
{
	/// <summary>
	/// Activates only the object for the current level and takes its Animation. If there is none,
	/// as with level None or a missing object or Animation, the gadget destroys itself at once.
	/// </summary>
	public override void  AwakeMain()
	{
		base.AwakeMain();
		ani = null;
		state = ComboState.None;
		if (comboObject != null)
		{
			comboObject.SetActive(mComboLevel == ComboLevel.Combo);
			if (mComboLevel == ComboLevel.Combo)
			{
				ani = comboObject.GetComponent<Animation>();
			}
		}
		if (megaComboObject != null)
		{
			megaComboObject.SetActive(mComboLevel == ComboLevel.MegaCombo);
			if (mComboLevel == ComboLevel.MegaCombo)
			{
				ani = megaComboObject.GetComponent<Animation>();
			}
		}
		if (ultraComboObject != null)
		{
			ultraComboObject.SetActive(mComboLevel == ComboLevel.UltraCombo);
			if (mComboLevel == ComboLevel.UltraCombo)
			{
				ani = ultraComboObject.GetComponent<Animation>();
			}
		}
		if (ani != null)
		{
			state = ComboState.Animation;
			ani.Play();
		}
		else
		{
			GadgetManager instance = GadgetManager.GetInstance();
			instance.DestroyGadget(GADGET_SCENE_NAME);
		}
	}
	
	public override void  UpdateMain()
	{
		base.UpdateMain();
		// Once the animation stops, the gadget waits SHOW_WAIT_MILLISECONDS more. With 0 the
		// deadline is the moment the stop was seen, and the strict < check lets destruction happen
		// on a later update.
		if (state == ComboState.Animation)
		{
			if (!ani.isPlaying)
			{
				state = ComboState.Wait;
				aniEndTime = DateTime.Now.AddMilliseconds(SHOW_WAIT_MILLISECONDS);
			}
		}
		else if (state == ComboState.Wait)
		{
			if (aniEndTime < DateTime.Now)
			{
				state = ComboState.Close;
				GadgetManager instance = GadgetManager.GetInstance();
				instance.DestroyGadget(GADGET_SCENE_NAME);
			}
		}
	}
	
	
	public static void  ShowGadget()
	{
		gCombo instance = GetInstance();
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
	
	public static void  ShowGadget(Action<gCombo> initcb)
	{
		gCombo instance = GetInstance();
		if (instance == null)
		{
			GadgetManager instance2 = GadgetManager.GetInstance();
			Action<GadgetBase> onCreated = delegate(GadgetBase gadget)
			{
				initcb(gadget as gCombo);
				gadget.Show();
			};
			instance2.CreateGadget(GADGET_SCENE_NAME, onCreated);
		}
		else
		{
			initcb(instance);
			instance.Show();
		}
	}
	
	public static void  HideGadget(bool destroy)
	{
		gCombo instance = GetInstance();
		if (instance != null)
		{
			instance.Hide(destroy);
		}
	}
	
	public static void  HideGadget()
	{
		HideGadget(false);
	}
	
	public static gCombo  GetInstance()
	{
		GadgetManager instance = GadgetManager.GetInstance();
		object gadgetObject = instance.GetGadgetObject(GADGET_SCENE_NAME);
		return gadgetObject as gCombo;
	}
	
	public static bool IsValidGadget
	{
		get
		{
			GadgetManager instance = GadgetManager.GetInstance();
			return instance.IsValidGadget(GADGET_SCENE_NAME);
		}
	}
	
	public static bool IsShowStableGadget
	{
		get
		{
			bool flag;
			gCombo instance = GetInstance();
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
	/// The level is static and is read in AwakeMain, so it has to be set before the gadget is
	/// created. It also stays in place for later plays.
	/// </summary>
	public static void  PlayGadget(ComboLevel comboLevel)
	{
		mComboLevel = comboLevel;
		ShowGadget();
	}
	
	/// <summary>
	/// True while the gadget exists, which lasts until the state machine destroys it.
	/// </summary>
	public static bool  IsPlayingGadget()
	{
		gCombo instance = GetInstance();
		return instance != null;
	}

	public enum ComboLevel
	{
		None = 0,
		Combo,
		MegaCombo,
		UltraCombo,
	}

	
	public const  string  GADGET_SCENE_NAME = "g_combo";
	
	private const  int SHOW_WAIT_MILLISECONDS = 0;
	
	public GameObject  comboObject = null;
	
	public GameObject  megaComboObject = null;
	
	public GameObject  ultraComboObject = null;
	
	private Animation  ani = null;
	
	private DateTime  aniEndTime = default(DateTime);

	[System.NonSerialized]
	private static ComboLevel  mComboLevel = ComboLevel.Combo;

	private ComboState  state;
	
	
	public gCombo()
	{
		state = ComboState.None;
	}
	
	private enum ComboState
	{
		None = 0,
		Animation,
		Wait,
		Close,
	}
}
