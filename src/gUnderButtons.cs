/*
 * Runs the bottom row of scene buttons and a reference-counted hit guard that blocks input while
 * anything holds it. The counter shows _hit_guard_object on its step from 0 to 1 and hides it on
 * the step back to 0. Static helpers reach the gadget through GadgetManager so other code can
 * raise and lower the count, and the scene-change callbacks hold one count while a change runs.
 * Each button handler either reports a tutorial action or, when no guard is up, toggles between
 * its scene and s_main while holding the guard around the change.
 */
using UnityEngine;

public class gUnderButtons : GadgetBase
{
	public const string SCENE_NAME = "g_under_buttons";
	/// <summary>
	/// Shown on the 0→1 step of _hit_guard_count and hidden on the 1→0 step.
	/// </summary>
	public GameObject _hit_guard_object;

	private int _hit_guard_count;

	/// <summary>
	/// Makes the scene-change callbacks add at most one count: a second start warns instead of
	/// incrementing, and an end without a start does nothing.
	/// </summary>
	private bool _change_scene_guard;

	/// <summary>
	/// Static and shared. Only OnAction sets it to true, when entering s_action_menu, and nothing
	/// in this class clears it.
	/// </summary>
	public static bool isPlayOpenVoice = false;

	public static void ShowGadget()
	{
		// Creates the gadget only if none exists, and does not call Show here.
		GadgetBase gadget = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME);
		if (gadget == null)
		{
			GadgetManager.GetInstance().CreateGadget(SCENE_NAME);
		}
	}

	/// <summary>
	/// Returns false when the gadget is absent, so the caller knows no count was taken and has
	/// nothing to release.
	/// </summary>
	public static bool IncHitGuard()
	{
		gUnderButtons gadget = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gUnderButtons;
		if (null != gadget)
		{
			gadget.IncHitGuardCount();
			return true;
		}
		return false;
	}

	public static void DecHitGuard()
	{
		gUnderButtons gadget = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gUnderButtons;
		if (null != gadget)
		{
			gadget.DecHitGuardCount();
		}
	}

	/// <summary>
	/// Takes a count and registers the matching decrement through ab.AddSafeProc, returning that
	/// handle for DisableHitGuard. Returns null when the gadget is absent, and DisableHitGuard
	/// ignores null.
	/// </summary>
	public static AppBehaviour.SafeProc EnableHitGuard(AppBehaviour ab)
	{
		gUnderButtons gadget = GadgetManager.GetInstance().GetGadgetObject(SCENE_NAME) as gUnderButtons;
		if (gadget != null)
		{
			gadget.IncHitGuardCount();
			return ab.AddSafeProc(() => gadget.DecHitGuardCount());
		}
		return null;
	}

	public static void DisableHitGuard(AppBehaviour.SafeProc hg)
	{
		if (hg != null)
		{
			hg.call();
		}
	}

	public void IncHitGuardCount()
	{
		// The post-increment compares the old value: from 0 the object is shown and the count
		// becomes 1, while from 1 or more only the count grows.
		if (_hit_guard_count++ == 0)
		{
			_hit_guard_object.SetActive(true);
		}
		Debug.Log("IncHitGuardCount");
	}

	public void DecHitGuardCount()
	{
		// The pre-decrement hides the object on the 1→0 step. An extra call at 0 gives -1, which
		// skips the hide, is clamped back to 0 and logs a warning.
		if (--_hit_guard_count == 0)
		{
			_hit_guard_object.SetActive(false);
		}
		if (_hit_guard_count < 0)
		{
			_hit_guard_count = 0;
			Debug.LogWarning("!!Wrong DecHitGuardCount: " + _hit_guard_count);
		}
		else
		{
			Debug.Log("DecHitGuardCount");
		}
	}

	public bool IsHitGuardEnabled
	{
		get { return _hit_guard_count > 0; }
	}

	public override void OnChangeSceneStart()
	{
		// A repeated start without OnChangeSceneEnd in between only warns, so scene changes never
		// hold more than one count.
		if (!_change_scene_guard)
		{
			IncHitGuardCount();
			_change_scene_guard = true;
		}
		else
		{
			Debug.LogWarning("Wrong Duplicate Scene?");
		}
	}

	public override void OnChangeSceneEnd()
	{
		if (_change_scene_guard)
		{
			DecHitGuardCount();
			_change_scene_guard = false;
		}
	}

	public void OnHeroine()
	{
		// During the tutorial a tap is only reported to gTutorial as this button's action, and the
		// scene does not change.
		if (gTutorial.isTutorial)
		{
			gTutorial.ActionEnd((int)gTutorial.TutorialAction.UNDER_BUTTON_HEROIN);
		}
		else
		{
			// A guard held here or in gFullHitGuard drops the tap, so a second tap cannot start
			// another change.
			if (IsHitGuardEnabled || gFullHitGuard.GetEnabledCount() > 0)
			{
				return; // すでにシーン変更で使用中.
			}
			Debug.Log("OnHeroine");
			// The count is raised before ChangeScene and lowered right after it, so the handler
			// leaves the counter as it found it unless ChangeScene itself moves the count.
			IncHitGuard();
			// Tapping the button for the current scene goes back to s_main with the cancel sound;
			// from any other scene it opens s_heroin with the decide sound.
			if (SceneManager.GetInstance().GetCurrentSceneName() != "s_heroin")
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
				SceneManager.GetInstance().ChangeScene("s_heroin", SceneManager.TransitionMode.Instant);
			}
			else
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
			DecHitGuard();
		}
	}

	public void OnCostume()
	{
		// Same tutorial check, guard and toggle as OnHeroine, here for s_costume_menu.
		if (gTutorial.isTutorial)
		{
			gTutorial.ActionEnd((int)gTutorial.TutorialAction.UNDER_BUTTON_COSTUME);
		}
		else
		{
			if (IsHitGuardEnabled || gFullHitGuard.GetEnabledCount() > 0)
			{
				return; // すでにシーン変更で使用中.
			}
			Debug.Log("OnCostume");
			IncHitGuard();
			if (SceneManager.GetInstance().GetCurrentSceneName() != "s_costume_menu")
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
				SceneManager.GetInstance().ChangeScene("s_costume_menu", SceneManager.TransitionMode.Instant);
			}
			else
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
			DecHitGuard();
		}
	}

	public void OnFriendship()
	{
		// Same flow for s_friendship_menu, reporting the FUREAI tutorial action.
		if (gTutorial.isTutorial)
		{
			gTutorial.ActionEnd((int)gTutorial.TutorialAction.UNDER_BUTTON_FUREAI);
		}
		else
		{
			if (IsHitGuardEnabled || gFullHitGuard.GetEnabledCount() > 0)
			{
				return; // すでにシーン変更で使用中.
			}
			Debug.Log("OnFriendshop");
			IncHitGuard();
			if (SceneManager.GetInstance().GetCurrentSceneName() != "s_friendship_menu")
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
				SceneManager.GetInstance().ChangeScene("s_friendship_menu", SceneManager.TransitionMode.Instant);
			}
			else
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
			DecHitGuard();
		}
	}

	public void OnAction()
	{
		if (gTutorial.isTutorial)
		{
			gTutorial.ActionEnd((int)gTutorial.TutorialAction.UNDER_BUTTON_ACTION);
		}
		else
		{
			if (IsHitGuardEnabled || gFullHitGuard.GetEnabledCount() > 0)
			{
				return; // すでにシーン変更で使用中.
			}
			Debug.Log("OnAction");
			IncHitGuard();
			if (SceneManager.GetInstance().GetCurrentSceneName() != "s_action_menu")
			{
				// Set only on the way into s_action_menu, not when toggling back to s_main.
				isPlayOpenVoice = true;
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
				SceneManager.GetInstance().ChangeScene("s_action_menu", SceneManager.TransitionMode.Instant);
			}
			else
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
			DecHitGuard();
		}
	}

	public void OnShop()
	{
		// Same flow for s_shop_menu.
		if (gTutorial.isTutorial)
		{
			gTutorial.ActionEnd((int)gTutorial.TutorialAction.UNDER_BUTTON_SHOP);
		}
		else
		{
			if (IsHitGuardEnabled || gFullHitGuard.GetEnabledCount() > 0)
			{
				return; // すでにシーン変更で使用中.
			}
			Debug.Log("OnShop");
			IncHitGuard();
			if (SceneManager.GetInstance().GetCurrentSceneName() != "s_shop_menu")
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
				SceneManager.GetInstance().ChangeScene("s_shop_menu", SceneManager.TransitionMode.Instant);
			}
			else
			{
				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
			DecHitGuard();
		}
	}

	public void OnMenu()
	{
		// Unlike the other handlers this one has no tutorial branch, so during the tutorial it
		// still changes scene when no guard is up.
		if (IsHitGuardEnabled || gFullHitGuard.GetEnabledCount() > 0)
		{
			return; // すでにシーン変更で使用中.
		}
		Debug.Log("OnMenu");
		IncHitGuard();
		if (SceneManager.GetInstance().GetCurrentSceneName() != "s_menu")
		{
			SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
			SceneManager.GetInstance().ChangeScene("s_menu", SceneManager.TransitionMode.Instant);
		}
		else
		{
			SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);
			SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
		}
		DecHitGuard();
	}
}
