/*
 * Runs the card-mixing scene as a state machine driven by Process. StartScene opens the mix-set
 * and card windows, and when the mix-set reports two chosen cards, StartMix closes them and sends
 * a mix request, or uses a tutorial or locally computed response. It then applies the ticket
 * changes to player data and spawns the mix animation. After the animation a touch ends it, and
 * OnTouchScreen either reopens the windows or returns to main. A hit guard is raised for the whole
 * mix and lowered on the error path or in OnTouchScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable()]
public class sCardMix : SceneBase
{
	public GameObject mixPrefab;
	public GameObject skipObject;
	public GameObject skipAnimationObject;
	public GameObject touchScreenObject;
	private GameObject mixObj;
	private CardMix mix;
	private sCardMix.MixState mState;

	public sCardMix()
	{
		mState = sCardMix.MixState.MixSetOpen;
	}

	public override void AwakeMain()
	{
		if ((bool)skipObject)
		{
			skipObject.SetActive(false);
		}
		if ((bool)touchScreenObject)
		{
			touchScreenObject.SetActive(false);
		}
		base.AwakeMain();
	}

	public override void StartScene()
	{
		mState = sCardMix.MixState.MixSetOpen;
		// The callbacks are set before the gadget is shown, so the mix-set can report activity to
		// the card window and start a mix through OnMixStart.
		gMixSet.onActive = new gMixSet.OnActive(gCardWindow.OnMixSetActive);
		gMixSet.onMixStart = new gMixSet.OnMixStart(OnMixStart);
		gMixSet.ShowGadget();
		gCardWindow.scene = gCardWindow.CardWindowScene.Mix;
		gCardWindow.ShowGadget();
	}

	public override void EndScene()
	{
	}

	public override void Process()
	{
		// MixSetOpen waits until both windows exist, so the close check in MixSet can't fire
		// before they spawn.
		if (mState == sCardMix.MixState.MixSetOpen)
		{
			if (gMixSet.GetInstance() != null && gCardWindow.GetInstance() != null)
			{
				mState = sCardMix.MixState.MixSet;
			}
		}
		else if (mState == sCardMix.MixState.MixSet)
		{
			// Both windows gone with no mix object means they were closed without mixing, so the
			// scene returns to main.
			if (gMixSet.GetInstance() == null && gCardWindow.GetInstance() == null && !(bool)mixObj)
			{
				mState = sCardMix.MixState.Close;
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
		}
		else if (mState == sCardMix.MixState.AnimationWait)
		{
			if (!(bool)mix)
			{
				return;
			}
			// When the animation stops, tutorial step 13 is reported and the scene waits for a
			// touch; with no touch object the touch is handled at once.
			if (!mix.isPlaying)
			{
				gTutorial.ActionEnd(13);
				mState = sCardMix.MixState.TouchWait;
				if ((bool)touchScreenObject)
				{
					touchScreenObject.SetActive(true);
				}
				else
				{
					OnTouchScreen();
				}
			}
		}
	}

	public override IEnumerator StartEndProcess()
	{
		mState = sCardMix.MixState.Close;
		gMixSet.DestroyGadget();
		gCardWindow.DestroyGadget();
		yield return null;
	}

	public void OnMixStart(Card cardA, Card cardB)
	{
		Debug.Log(Convert.ToString("OnMixStart"));
		StartCoroutine(StartMix(cardA, cardB));
	}

	private IEnumerator StartMix(Card cardA, Card cardB)
	{
		if (gDialog2btn.GetInstance())
		{
			yield return null;
		}
		gMixSet.DestroyGadget();
		gCardWindow.DestroyGadget();
		gUnderButtons.IncHitGuard();
		// The state leaves MixSet in the same step that destroys the windows, so Process doesn't
		// read their absence as a close.
		mState = sCardMix.MixState.ApiWait;
		int cardResultID = 0;
		ApiMixTicket request = new ApiMixTicket();
		request.TicketDataId1 = cardA.data.ticket_data_id;
		request.TicketDataId2 = cardB.data.ticket_data_id;
		// The tutorial makes no network call: it marks the request successful and injects a
		// prepared response.
		if (gTutorial.isTutorial)
		{
			request.SetDebugStatus(NisekoiRequestStatus.Succesed);
			request.SetDebugResponse((ApiMixTicket.SvResponse)gTutorial.GetResponse());
		}
		else
		{
			yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
			// In local master mode the network response is replaced by doMix, which builds the
			// result from local data.
			if (DataManager.IsLocalMaserMode)
			{
				request.SetDebugResponse(doMix(request));
			}
		}
		if (request.IsSuccesed)
		{
			ApiMixTicket.SvResponse response = request.Response;
			int num1 = 0;
			TicketData[] ticketDataUpdate = response.TicketDataUpdate;
			int num2 = ticketDataUpdate.Length;
			// Status 0 entries are consumed tickets and are removed; any other entry is the new
			// card, and its master id becomes the result. In the tutorial player data is left
			// untouched. A success with no new card raises an assertion failure.
			while (num1 < num2)
			{
				if (ticketDataUpdate[num1].status == 0)
				{
					if (!gTutorial.isTutorial)
					{
						PlayerData.RemoveData<TicketData>(ticketDataUpdate[num1].ticket_data_id);
					}
				}
				else
				{
					if (!gTutorial.isTutorial)
					{
						PlayerData.AddData<TicketData>(ticketDataUpdate[num1]);
					}
					cardResultID = ticketDataUpdate[num1].ticket_master_id;
				}
				num1 = checked(num1 + 1);
			}
			if (cardResultID == 0)
			{
				throw new AssertionFailedException("WebAPIの戻り値にカード情報なし");
			}
			Debug.Log("mix result, cardid=" + cardResultID);
		}
		if (request.IsSuccesed)
		{
			mState = sCardMix.MixState.AnimationWait;
			mixObj = (GameObject)UnityEngine.Object.Instantiate(mixPrefab);
			if ((bool)mixObj)
			{
				mixObj.transform.parent = this.gameObject.transform;
				mixObj.transform.localPosition = mixPrefab.transform.localPosition;
				mixObj.transform.localRotation = mixPrefab.transform.localRotation;
				mixObj.transform.localScale = mixPrefab.transform.localScale;
				mixObj.layer = this.gameObject.layer;
				mix = mixObj.GetComponent<CardMix>();
				if ((bool)mix)
				{
					if ((bool)mix.cardA)
					{
						mix.cardA.master = cardA.master;
					}
					if ((bool)mix.cardB)
					{
						mix.cardB.master = cardB.master;
					}
					if ((bool)mix.cardResult)
					{
						mix.cardResult.master = MasterData.FindMaster<TicketMaster>(cardResultID);
					}
					mix.onSkipOpen = OnSkipOpen;
					mix.onSkipClose = OnSkipClose;
				}
			}
		}
		else
		{
			// On failure the guard is lowered after the error dialog closes; the flow then goes to
			// the title if the request asks for an update, otherwise to main.
			gDialog2btn.OpenNetworkErrorDialog(request, null);
			yield return StartCoroutine(gDialog2btn.StartCloseWait());
			gUnderButtons.DecHitGuard();
			if (request.IsUpdateRequest)
			{
				sTitle.ChangeScene();
			}
			else
			{
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
		}
	}

	/// <summary>
	/// Builds a local mix response. Candidates are masters other than the two inputs whose rarity
	/// equals, or is one above, either input's rarity, and whose heroin_type matches either input;
	/// for inputs of rarity 2 and 4, rarities 2, 3, 4 and 5 qualify. One candidate is picked at
	/// random and returned as a new ticket plus two status 0 entries for the inputs. With no
	/// candidate, TicketDataUpdate stays null.
	/// </summary>
	private ApiMixTicket.SvResponse doMix(ApiMixTicket request)
	{
		ApiMixTicket.SvResponse result = new ApiMixTicket.SvResponse();
		result.TicketDataUpdate = null;
		TicketData data = PlayerData.FindData<TicketData>(request.TicketDataId1);
		TicketMaster val = null;
		if (data != null)
		{
			val = MasterData.FindMaster<TicketMaster>(data.ticket_master_id);
		}
		TicketData data2 = PlayerData.FindData<TicketData>(request.TicketDataId2);
		TicketMaster val2 = null;
		if (data2 != null)
		{
			val2 = MasterData.FindMaster<TicketMaster>(data2.ticket_master_id);
		}
		Dictionary<int, TicketMaster> dictionary = new Dictionary<int, TicketMaster>();
		if (val != null && val2 != null)
		{
			Dictionary<int, BasicMasterData> mastersDictionary = MasterData.GetMastersDictionary<TicketMaster>();
			foreach (BasicMasterData masterData in mastersDictionary.Values)
			{
				TicketMaster val3 = (TicketMaster)masterData;
				if (val3.ticket_master_id != val.ticket_master_id && val3.ticket_master_id != val2.ticket_master_id)
				{
					int num;
					if (val3.rarity >= val.rarity && val3.rarity <= val.rarity + 1)
					{
						num = 1;
					}
					else if (val3.rarity >= val2.rarity)
					{
						num = ((val3.rarity <= val2.rarity + 1) ? 1 : 0);
					}
					else
					{
						num = 0;
					}
					if (num != 0 && (val3.heroin_type == val.heroin_type || val3.heroin_type == val2.heroin_type))
					{
						// Keys run from 0 to Count-1, so the dictionary works as a list for the
						// random index below, where the int form of Random.Range excludes the
						// upper bound.
						dictionary.Add(dictionary.Count, val3);
					}
				}
			}
		}
		if (dictionary.Count > 0)
		{
			result.TicketDataUpdate = new TicketData[3];
			int index = UnityEngine.Random.Range(0, dictionary.Count);
			result.TicketDataUpdate[0] = new TicketData();
			result.TicketDataUpdate[0].ticket_data_id = Player.GetInstance().GetActionCardNewId();
			result.TicketDataUpdate[0].ticket_master_id = dictionary[index].ticket_master_id;
			result.TicketDataUpdate[0].status = 1;
			result.TicketDataUpdate[1] = new TicketData();
			result.TicketDataUpdate[1].ticket_data_id = data.ticket_data_id;
			result.TicketDataUpdate[1].ticket_master_id = data.ticket_master_id;
			result.TicketDataUpdate[1].status = 0;
			result.TicketDataUpdate[2] = new TicketData();
			result.TicketDataUpdate[2].ticket_data_id = data2.ticket_data_id;
			result.TicketDataUpdate[2].ticket_master_id = data2.ticket_master_id;
			result.TicketDataUpdate[2].status = 0;
		}
		return result;
	}

	/// <summary>
	/// The skip collider is disabled until OnSkipOpen enables it again, then the animation is asked
	/// to skip.
	/// </summary>
	public void OnSkipClick()
	{
		if ((bool)skipAnimationObject)
		{
			skipAnimationObject.collider.enabled = false;
		}
		if ((bool)mix)
		{
			mix.Skip();
		}
	}

	private void OnSkipOpen()
	{
		if (!gTutorial.isTutorial && (bool)skipObject && (bool)skipAnimationObject)
		{
			skipAnimationObject.collider.enabled = true;
			Animation component = skipAnimationObject.GetComponent<Animation>();
			if ((bool)component)
			{
				skipObject.SetActive(true);
				component.PlayQueued("pack_skip_in", QueueMode.PlayNow);
			}
		}
	}

	private void OnSkipClose()
	{
		if (!gTutorial.isTutorial && (bool)skipObject && (bool)skipAnimationObject)
		{
			Animation component = skipAnimationObject.GetComponent<Animation>();
			if ((bool)component)
			{
				component.PlayQueued("pack_skip_out", QueueMode.PlayNow);
				StartCoroutine(VanishSkipObject(component));
			}
		}
	}

	/// <summary>
	/// Waits one frame so the queued out animation has started, then waits until it finishes before
	/// hiding the skip object.
	/// </summary>
	private IEnumerator VanishSkipObject(Animation skipAnimation)
	{
		yield return null;
		while (skipAnimation.isPlaying)
		{
			yield return null;
		}
		skipObject.SetActive(false);
	}

	public void OnTouchScreen()
	{
		gTutorial.ActionEnd(14);
		UnityEngine.Object.Destroy(mixObj);
		gUnderButtons.DecHitGuard();
		if ((bool)touchScreenObject)
		{
			touchScreenObject.SetActive(false);
		}
		mState = sCardMix.MixState.Close;
		// A restart needs more than one ticket, since a mix takes two; in the tutorial neither the
		// restart nor the scene change happens here.
		if (!gTutorial.isTutorial)
		{
			int num = Player.GetInstance().GetTicketCount();
			if (num > 1)
			{
				StartScene();
			}
			else
			{
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
		}
	}

	[Serializable()]
	private enum MixState
	{
		MixSetOpen = 0,
		MixSet = 1,
		AnimationWait = 2,
		ApiWait = 3,
		DialogWait = 4,
		TouchWait = 5,
		Close = 6,
	}
}
