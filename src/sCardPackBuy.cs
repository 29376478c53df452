/*
 * Runs the ticket-pack purchase scene. StartScene opens the shop-select window. Choosing a pack
 * checks its sale dates and starts an in-app purchase, whose result fills mCardList with the
 * bought cards' master ids, sorted by rarity. The pack animation then plays as a chain of prefabs,
 * and when the last one ends a dialog offers another purchase or a return to main. A hit guard is
 * held from the pack choice until an error is handled or the animation chain ends.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable()]
public class sCardPackBuy : SceneBase
{
	[NonSerialized()]
	public const string SCENE_NAME = "s_card_pack_buy";
	/// <summary>
	/// Animation stages play in array order; packBuyIndex is the stage currently shown.
	/// </summary>
	public GameObject[] packBuyPrefab;
	public GameObject skipObject;
	public GameObject skipAnimationObject;
	private int packBuyIndex;
	private GameObject packBuyObj;
	private CardPackBuy packBuy;
	private sCardPackBuy.PackBuyState mState;
	private ArrayList mCardList;

	public sCardPackBuy()
	{
		mState = sCardPackBuy.PackBuyState.ShopSelectOpen;
		mCardList = new ArrayList();
	}

	public override void AwakeMain()
	{
		if ((bool)skipObject)
		{
			skipObject.SetActive(false);
		}
		base.AwakeMain();
	}

	public override void StartScene()
	{
		mState = sCardPackBuy.PackBuyState.ShopSelectOpen;
		gShopSelectWindow.onPackBuyStart = new gShopSelectWindow.OnPackBuyStart(OnPackBuyStart);
		gShopSelectWindow.ShowGadget();
	}

	public override void EndScene()
	{
	}

	public override IEnumerator StartBeginProcess()
	{
		// The scene can't begin until the purchase system finishes initialising; a failed
		// initialisation raises an assertion failure.
		yield return NisekoiPurchase.Instance.WaitInit();
		if (!NisekoiPurchase.Instance.Initialized)
		{
			throw new AssertionFailedException("NisekoiPurchase.Instance.Initialized");
		}
	}

	public override void Process()
	{
		sCardPackBuy sCardPackBuy = this;
		if (mState == sCardPackBuy.PackBuyState.ShopSelectOpen)
		{
			if (gShopSelectWindow.GetInstance() != null)
			{
				mState = sCardPackBuy.PackBuyState.ShopSelect;
			}
		}
		else if (mState == sCardPackBuy.PackBuyState.ShopSelect)
		{
			// Once the window is gone, its result picks the next scene: Close returns to main, and
			// Tokushou opens a web view that comes back to this scene. Any other result leaves the
			// state unchanged.
			if (gShopSelectWindow.GetInstance() == null)
			{
				if (gShopSelectWindow.result == gShopSelectWindow.ShopSelectResult.Close)
				{
					mState = sCardPackBuy.PackBuyState.Close;
					SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
				}
				if (gShopSelectWindow.result == gShopSelectWindow.ShopSelectResult.Tokushou)
				{
					mState = sCardPackBuy.PackBuyState.Close;
					sWebView.ChangeWebViewScene("http://license.example/TOKUSHO/license/index.html", SCENE_NAME);
				}
			}
		}
		else if (mState == sCardPackBuy.PackBuyState.AnimationWait)
		{
			if (!(bool)packBuy)
			{
				return;
			}
			// Each stage ends when its animation stops. NextAnime plays the next one, and only
			// when no stage is left is the guard lowered and the buy-again dialog shown.
			if (!packBuy.isPlaying && !sCardPackBuy.NextAnime())
			{
				gUnderButtons.DecHitGuard();
				mState = sCardPackBuy.PackBuyState.DialogWait;
				gDialog2btn.OpenDialog(DialogTitle.TicketPack, DialogMessage.TicketPackBuyOnceMore(), new CallbackCallable(OnPackBuyRestart), new CallbackCallable(OnPackBuyEnd));
			}
		}
	}

	public override IEnumerator StartEndProcess()
	{
		mState = sCardPackBuy.PackBuyState.Close;
		gShopSelectWindow.DestroyGadget();
		yield return null;
	}

	public void OnPackBuyStart(PackBanner packBanner)
	{
		Debug.Log(Convert.ToString("OnPackBuyStart"));
		// A second pack choice while a purchase is pending is ignored.
		if (mState == sCardPackBuy.PackBuyState.ApiWait)
		{
			return;
		}
		gUnderButtons.IncHitGuard();
		mState = sCardPackBuy.PackBuyState.ApiWait;
		// A pack outside its open and end dates shows an error and reopens the shop instead of
		// starting a purchase.
		if (!DateUtil.IsDateInsideNow(packBanner.master.opendate, packBanner.master.enddate))
		{
			StartCoroutine(DateLimitOver());
		}
		else
		{
			NisekoiPurchase.Instance.Purchase(packBanner.master.product_id, (success, request) => OnPurseaseEnd(success, (ApiBuyTicket)request));
		}
	}

	internal IEnumerator DateLimitOver()
	{
		gDialog2btn.Open1btnDialog(DialogTitle.Error, DialogMessage.DateLimitOver(), null);
		yield return StartCoroutine(gDialog2btn.StartCloseWait());
		gUnderButtons.DecHitGuard();
		StartScene();
	}

	internal IEnumerator OnPurseaseEnd(bool purchase_succese, ApiBuyTicket request)
	{
		if (purchase_succese)
		{
			if (request.IsSuccesed)
			{
				ApiBuyTicket.SvResponse response = request.Response;
				TicketData[] ticket_datas = response.TicketDataUpdate;
				// Only master ids are kept, and the list is cleared first so a repeat purchase
				// doesn't add to the previous cards.
				mCardList.Clear();
				int num = 0;
				TicketData[] array = ticket_datas;
				int num2 = array.Length;
				while (num < num2)
				{
					mCardList.Add(array[num].ticket_master_id);
					num = checked(num + 1);
				}
				mCardList.Sort(new TicketRareComparer());
				mState = sCardPackBuy.PackBuyState.AnimationWait;
				PlayAnime();
			}
			else
			{
				gDialog2btn.OpenNetworkErrorDialog(request, null);
				yield return StartCoroutine(gDialog2btn.StartCloseWait());
			}
		}
		else
		{
			string message = "購入に失敗しました。";
			gDialog2btn.Open1btnDialog(DialogTitle.Error, message, null);
			yield return StartCoroutine(gDialog2btn.StartCloseWait());
		}
		// Every failure, of the purchase or of the request, lowers the guard and goes to the title
		// if an update is required, otherwise back to the shop.
		if (!purchase_succese || !request.IsSuccesed)
		{
			gUnderButtons.DecHitGuard();
			if (request != null && request.IsUpdateRequest)
			{
				sTitle.ChangeScene();
			}
			else
			{
				StartScene();
			}
		}
	}

	private void OnPackBuyRestart()
	{
		sCardPackBuy sCardPackBuy = this;
		sCardPackBuy.InitAnime();
		StartScene();
	}

	private void OnPackBuyEnd()
	{
		sCardPackBuy sCardPackBuy = this;
		sCardPackBuy.InitAnime();
		mState = sCardPackBuy.PackBuyState.Close;
		SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
	}

	/// <summary>
	/// Removes the current stage and resets the chain, so a later purchase starts again from the
	/// first prefab.
	/// </summary>
	private void InitAnime()
	{
		if ((bool)packBuyObj)
		{
			UnityEngine.Object.Destroy(packBuyObj);
		}
		packBuyIndex = 0;
		packBuyObj = null;
		packBuy = null;
	}

	/// <summary>
	/// Advances to the next stage and passes on whether the current one was skipped. With three
	/// prefabs, indices 1 and 2 play and the call after that returns false.
	/// </summary>
	private bool NextAnime()
	{
		sCardPackBuy sCardPackBuy = this;
		int num;
		if ((packBuyIndex = checked(packBuyIndex + 1)) < packBuyPrefab.Length)
		{
			sCardPackBuy.PlayAnime(packBuyIndex, packBuy.isSkiped);
			num = 1;
		}
		else
		{
			num = 0;
		}
		return num != 0;
	}

	private void PlayAnime()
	{
		sCardPackBuy sCardPackBuy = this;
		sCardPackBuy.PlayAnime(0, false);
	}

	private void PlayAnime(int index, bool skiped)
	{
		if ((bool)packBuyObj)
		{
			UnityEngine.Object.Destroy(packBuyObj);
		}
		// A skipped chain jumps straight to the final prefab, so the next NextAnime call finds no
		// stage left.
		if (skiped)
		{
			index = checked(packBuyPrefab.Length - 1);
		}
		packBuyIndex = index;
		packBuyObj = (GameObject)UnityEngine.Object.Instantiate(packBuyPrefab[index]);
		if ((bool)packBuyObj)
		{
			packBuyObj.transform.parent = this.gameObject.transform;
			packBuyObj.transform.localPosition = packBuyPrefab[index].transform.localPosition;
			packBuyObj.transform.localRotation = packBuyPrefab[index].transform.localRotation;
			packBuyObj.transform.localScale = packBuyPrefab[index].transform.localScale;
			packBuyObj.layer = this.gameObject.layer;
			packBuy = packBuyObj.GetComponent<CardPackBuy>();
			packBuy.isSkiped = skiped;
			packBuy.onSkipOpen = OnSkipOpen;
			packBuy.onSkipClose = OnSkipClose;
			// Only stages that carry CardPackBuy2 receive the sorted card ids.
			CardPackBuy2 component = packBuyObj.GetComponent<CardPackBuy2>();
			if ((bool)component)
			{
				component.SetCards((int[])mCardList.ToArray(typeof(int)));
			}
		}
	}

	/// <summary>
	/// The skip collider is disabled until OnSkipOpen enables it again, then the current stage is
	/// asked to skip.
	/// </summary>
	public void OnSkipClick()
	{
		if ((bool)skipAnimationObject)
		{
			skipAnimationObject.collider.enabled = false;
		}
		if ((bool)packBuy)
		{
			packBuy.Skip();
		}
	}

	private void OnSkipOpen()
	{
		if ((bool)skipObject && (bool)skipAnimationObject)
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
		if ((bool)skipObject && (bool)skipAnimationObject)
		{
			Animation component = skipAnimationObject.GetComponent<Animation>();
			if ((bool)component)
			{
				component.PlayQueued("pack_skip_out", QueueMode.PlayNow);
				StartCoroutine(VanishSkipObject(component));
			}
		}
	}

	private IEnumerator VanishSkipObject(Animation skipAnimation)
	{
		yield return null;
		while (skipAnimation.isPlaying)
		{
			yield return null;
		}
		skipObject.SetActive(false);
	}

	[Serializable()]
	private enum PackBuyState
	{
		ShopSelectOpen = 0,
		ShopSelect = 1,
		ApiWait = 2,
		AnimationWait = 3,
		DialogWait = 4,
		Close = 5,
	}

	[Serializable()]
	public class TicketRareComparer : IComparer
	{
		public TicketRareComparer()
		{
		}

		/// <summary>
		/// Compares two boxed master ids by their masters' rarity and returns 1 when the first is
		/// lower, so sorting puts the rarest first: rarities 1, 3, 2 become 3, 2, 1.
		/// </summary>
		public virtual int Compare(object obj1, object obj2)
		{
			int num = RuntimeServices.UnboxInt32(obj1);
			int num2 = RuntimeServices.UnboxInt32(obj2);
			TicketMaster val = MasterData.FindMaster<TicketMaster>(num);
			TicketMaster val2 = MasterData.FindMaster<TicketMaster>(num2);
			int result;
			if (val.rarity < val2.rarity)
			{
				result = 1;
			}
			else
			{
				result = (val.rarity > val2.rarity ? -1 : 0);
			}
			return result;
		}
	}
}
