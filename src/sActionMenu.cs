/*
 * Runs the action-card menu scene. With tickets it opens the card window in action mode; with
 * none, a two-button dialog offers buying packs or going back to the main scene. Process watches
 * the card window appear and then vanish, and routes by its result to the present scene, the item
 * shop or the main scene. The opened and closed flags limit that routing to one transition per
 * scene start.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

[Serializable()]
public class sActionMenu : SceneBase
{
	private bool opened;
	private bool closed;

	public sActionMenu()
	{
	}

	public override void PreStartScene()
	{
		int num = Player.GetInstance().GetTicketCount();
		// The open voice plays only when it was requested and at least one ticket exists; the flag
		// is cleared either way, so one request gives at most one voice.
		if (gUnderButtons.isPlayOpenVoice && num > 0)
		{
			SoundPlayer.PlaySystemVoice(SystemVoiceType.ACTION);
		}
		gUnderButtons.isPlayOpenVoice = false;
	}

	public override void StartScene()
	{
		opened = false;
		closed = false;
		int num = Player.GetInstance().GetTicketCount();
		if (num > 0)
		{
			gCardWindow.scene = gCardWindow.CardWindowScene.Action;
			gCardWindow.ShowGadget();
			gStatus gStatus = gStatus.GetInstance();
			if (gStatus != null)
			{
				gStatus.CosgetButtonVisible = true;
			}
		}
		else
		{
			gDialog2btn.OpenDialog(DialogTitle.ActionTicket, DialogMessage.EmptyActionTicket(), new CallbackCallable(OpenCardPackBuyScene), new CallbackCallable(BackToMainScene));
		}
	}

	public override void Process()
	{
		// Requiring the window to be seen first stops the frames before it spawns from counting as
		// a close; closed, also set when the scene ends, blocks any further transition.
		if (!closed)
		{
			if (!opened && (bool)gCardWindow.GetInstance())
			{
				opened = true;
			}
			else if (opened && !(bool)gCardWindow.GetInstance())
			{
				opened = false;
				closed = true;
				if (gCardWindow.result == gCardWindow.CardWindowResult.Present)
				{
					OpenPresentScene();
				}
				else if (gCardWindow.result == gCardWindow.CardWindowResult.Item)
				{
					OpenItemScene();
				}
				else
				{
					BackToMainScene();
				}
			}
		}
	}

	public override IEnumerator StartEndProcess()
	{
		gCardWindow.DestroyGadget();
		closed = true;
		yield return null;
	}

	public override void EndScene()
	{
		gStatus gStatus = gStatus.GetInstance();
		if (gStatus != null)
		{
			gStatus.CosgetButtonVisible = false;
		}
	}

	private void BackToMainScene()
	{
		SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
	}

	private void OpenPresentScene()
	{
		SceneManager.GetInstance().ChangeScene("s_present", SceneManager.TransitionMode.Instant);
	}

	private void OpenItemScene()
	{
		SceneManager.GetInstance().ChangeScene("s_item_shop", SceneManager.TransitionMode.Instant);
	}

	private void OpenCardPackBuyScene()
	{
		SceneManager.GetInstance().ChangeScene("s_card_pack_buy", SceneManager.TransitionMode.Instant);
	}
}
