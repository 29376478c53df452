/*
 * Shows a dialog where the player types a birthday month and day, checks that they form a calendar
 * date, and saves them to Config. OpenDialog shows the gadget through ShowGadget with an init
 * callback. If no instance exists, GadgetManager creates one and runs Init and then Show once it
 * is created; otherwise both run on the existing instance. Init clears the inputs and routes the
 * OK button to OnOkClick. A valid entry is saved and the gadget destroyed, which is what
 * StartCloseWait waits for.
 */
using System;
using System.Collections;
using UnityEngine;

public class gTutorialBirthday : GadgetBase
{
	public const string GADGET_SCENE_NAME = "g_tutorial_birthday";
	public UIInput monthInput;
	public UIInput dayInput;
	public GameObject okButton;

	public static void ShowGadget()
	{
		gTutorialBirthday instance = GetInstance();
		if (null == instance)
		{
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (GadgetBase gadget) => gadget.Show());
		}
		else
		{
			instance.Show();
		}
	}

	/// <summary>
	/// initcb runs before Show on both branches, whether the instance is newly created or already
	/// existing.
	/// </summary>
	public static void ShowGadget(Action<gTutorialBirthday> initcb)
	{
		gTutorialBirthday instance = GetInstance();
		if (null == instance)
		{
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (GadgetBase gadget) =>
			{
				initcb(gadget as gTutorialBirthday);
				gadget.Show();
			});
		}
		else
		{
			initcb(instance);
			instance.Show();
		}
	}

	public static void HideGadget(bool destroy)
	{
		gTutorialBirthday instance = GetInstance();
		if (null != instance)
		{
			instance.Hide(destroy);
		}
	}

	public static void HideGadget()
	{
		HideGadget(false);
	}

	public static gTutorialBirthday GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gTutorialBirthday;
	}

	public static bool IsValidGadget
	{
		get { return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME); }
	}

	/// <summary>
	/// True only when an instance exists and is both stable and showing; false while no instance
	/// exists.
	/// </summary>
	public static bool IsShowStableGadget
	{
		get
		{
			gTutorialBirthday instance = GetInstance();
			if (null != instance)
			{
				if (instance.IsStable && instance.IsShow)
				{
					return true;
				}
			}
			return false;
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	// 引数なし実装
	public static void OpenDialog()
	{
		Action<gTutorialBirthday> initcb = gb => gb.Init();
		ShowGadget(initcb);
	}

	// 閉じるまでのウェイト.
	public static IEnumerator StartCloseWait()
	{
		// Yields at least one frame, then yields every frame for as long as GadgetManager reports
		// the gadget valid, so a caller yielding on this resumes after DestroyGadget.
		yield return null;
		while (GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME))
		{
			yield return null;
		}
	}

	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}

	public void Init()
	{
		// テキストを初期化
		if (monthInput)
		{
			// Clearing the label, the placeholder and the value together leaves the field blank;
			// an input whose reference is unset is skipped.
			monthInput.label.text = string.Empty;
			monthInput.defaultText = string.Empty;
			monthInput.text = string.Empty;
		}
		if (dayInput)
		{
			dayInput.label.text = string.Empty;
			dayInput.defaultText = string.Empty;
			dayInput.text = string.Empty;
		}

		// イベント登録
		UIButtonMessage buttonMessage = okButton.AddComponent<UIButtonMessage>();
		// The component added just above is aimed at this gadget, so an OK tap calls OnOkClick.
		buttonMessage.target = this.gameObject;
		buttonMessage.functionName = "OnOkClick";
		// 決定音
		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_OPEN_DIALOG);
	}

	public void OnOkClick()
	{
		// Month and day are stored only after IsDate accepts them. On failure an error dialog
		// opens and the gadget stays up for another try.
		if (IsDate())
		{
			// int.Parse runs only after TryParse has accepted the combined string.
			Config.instance.birthday_mm = int.Parse(monthInput.text);
			Config.instance.birthday_dd = int.Parse(dayInput.text);
			Config.Save();
		}
		else
		{
			gDialog2btn.Open1btnDialog(DialogTitle.Error, DialogMessage.BirthDayError(), null);
			return;
		}
		DestroyGadget();
	}

	private bool IsDate()
	{
		// A missing input on either side counts as invalid.
		if (!monthInput || !dayInput)
		{
			return false;
		}
		else
		{
			DateTime date = new DateTime();
			// 2000 is a leap year, so 2/29 passes and 2/30 fails: inputs 2 and 30 give
			// "2000/2/30", which TryParse rejects. Parsing uses the current culture.
			return DateTime.TryParse("2000/" + monthInput.text + "/" + dayInput.text, out date);
		}
	}
}
