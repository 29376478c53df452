/*
 * Builds a scrollable list of purchasable shop entries and runs the purchase flow for a clicked
 * entry. StartBeginProcess holds a full-screen hit guard while Init fills the slots,
 * NisekoiPurchase finishes initializing and the show animation plays. Init keeps ShopMaster rows
 * whose date window includes now and whose product has details. For each, it writes name,
 * description, price and icon into a numbered slot and binds the slot's hit object to OnItemClick
 * with its shop_master_id. A click hides the window, asks for confirmation with the price, buys
 * through StartBuyItem and StartPurchaseResult, then shows the window again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class sItemShop : SceneBase
{
	[Serializable]
	private class ItemCell
	{
		public ItemData presentData;

		public ItemMaster itemMaster;
	}

	/// <summary>
	/// Adapts a delegate to ICallable so dialogs and triggers can call back into this scene; the
	/// Action overload makes Call return null.
	/// </summary>
	private class DelegateCallable : ICallable
	{
		private readonly Func<object[], object> _body;

		public DelegateCallable(Func<object[], object> body)
		{
			_body = body;
		}

		public DelegateCallable(Action body)
		{
			_body = args =>
			{
				body();
				return null;
			};
		}

		public object Call(object[] args)
		{
			return _body(args);
		}
	}

	[NonSerialized]
	public const string SCENE_NAME = "s_item_shop";

		[NonSerialized]
		public const string ITEM_GRID_PATH = "shop_window/anchor/offset/scroll_area/scroll_item/grid";

		[NonSerialized]
		public const string ITEM_SLOT_PATH = "shop_window/anchor/offset/scroll_area/scroll_item/grid/";

		[NonSerialized]
		public const string SCROLL_BAR_PATH = "shop_window/anchor/offset/scroll_bar";

		[NonSerialized]
		private const string ITEM_IMAGE_SPRITE_NAME_FORMAT = "item_id{0}";

		[NonSerialized]
		public const string CLLIDER_OBJ_NAME = "btn_hit";

		[NonSerialized]
		public const string ITEM_NAME_OBJ_NAME = "label_item_name";

		[NonSerialized]
		public const string DESCRIPTION_OBJ_NAME = "label_";

		[NonSerialized]
		public const string PRICE_OBJ_NAME = "label_price";

		[NonSerialized]
		public const string IMAGE_OBJ_NAME = "item_pos";

		[NonSerialized]
		public const string CLONE_ITEM_SLOT_NAME_FORMAT = "item_slotx_{0:D4}";

		/// <summary>
		/// Yields item_id1 through item_id8 by substituting into the sprite name format.
		/// </summary>
		[NonSerialized]
		public static readonly string[] PRESENT_ICON_SPRITE_NAMES = new string[]
		{
			ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "1"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "2"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "3"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "4"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "5"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "6"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "7"),
		ITEM_IMAGE_SPRITE_NAME_FORMAT.Replace("{0}", "8")
		};

		/// <summary>
		/// Names of the template slots in the scene; their count sets how clones cycle through them
		/// in Init.
		/// </summary>
		[NonSerialized]
		public static readonly string[] BTN_NAMES = new string[]
		{
			"item_slot0",
			"item_slot1"
		};

		[NonSerialized]
		public const string SHOW_ANIMATION_NAME = "cos_window_in";

		[NonSerialized]
		public const string HIDE_ANIMATION_NAME = "cos_window_out";

		public GameObject _animation_object;

		private Animation _animation;

		/// <summary>
		/// Fetches the Animation from _animation_object on first use and caches it.
		/// </summary>
		private Animation GetAnimation()
		{
			if (_animation == null)
			{
				_animation = _animation_object.GetComponent<Animation>();
			}
			return _animation;
		}

		/// <summary>
		/// Keeps masters whose opendate..enddate window includes now and sorts them ascending by
		/// sort_priority. The checked subtraction throws on overflow instead of giving a wrong
		/// sign.
		/// </summary>
		private ShopMaster[] GetShopMasters()
		{
			System.Collections.Generic.List<ShopMaster> list = new System.Collections.Generic.List<ShopMaster>();
			foreach (ShopMaster master in MasterData.GetMasters<ShopMaster>())
			{
				if (DateUtil.IsDateInsideNow(master.opendate, master.enddate))
				{
					list.Add(master);
				}
			}

			list.Sort((ShopMaster lhs, ShopMaster rhs) => checked(lhs.sort_priority - rhs.sort_priority));
			return list.ToArray();
		}

		private IEnumerator Init()
		{
			this.IsCacheMode = false;
			int clone_btn_idx = 0;
			// Hands out slots in order 0, 1, 2 and so on. It reuses an existing slot with that
			// name, else clones a template.
			Func<GameObject> GetButtonObject = delegate
			{
				int current = clone_btn_idx;
				clone_btn_idx = checked(current + 1);
				int index = current;
				string clone_btn_name = string.Format(sItemShop.CLONE_ITEM_SLOT_NAME_FORMAT, index);
				GameObject clone_btn_obj = UIUtil.TryGetChildObject(this.gameObject, sItemShop.ITEM_SLOT_PATH + clone_btn_name);
				if (clone_btn_obj != null)
				{
					return clone_btn_obj;
				}
				// With two template names, index 5 formats as item_slotx_0005 and is cloned from 5
				// % 2 = 1, item_slotx_0001.
				int src_idx = index % sItemShop.BTN_NAMES.Length;
				string src_btn_name = string.Format(sItemShop.CLONE_ITEM_SLOT_NAME_FORMAT, src_idx);
				GameObject src_btn_obj = UIUtil.GetChildObject(this.gameObject, sItemShop.ITEM_SLOT_PATH + src_btn_name);
				return UIUtil.CloneGameObject(src_btn_obj, clone_btn_name);
			};

			// Renames the template slots into the numbered format so the lookups below find them.
			// On a later Init they are already renamed, so the first lookup fails and the loop
			// stops.
			foreach (int btn_idx in Builtins.range(0, BTN_NAMES.Length))
			{
				string btn_name = BTN_NAMES[btn_idx];
				GameObject btn_obj = UIUtil.TryGetChildObject(this.gameObject, ITEM_SLOT_PATH + btn_name);
				if (btn_obj == null)
				{
					break;
				}
				btn_obj.name = string.Format(sItemShop.CLONE_ITEM_SLOT_NAME_FORMAT, btn_idx);
			}

			// Hides every numbered slot and releases its atlas, so slots left from a previous Init
			// show nothing stale. The loop ends at the first gap in the numbering.
			for (int i = 0; ; i = checked(i + 1))
			{
				string btn_name2 = string.Format(CLONE_ITEM_SLOT_NAME_FORMAT, i);
				GameObject slot_obj = UIUtil.TryGetChildObject(gameObject, ITEM_SLOT_PATH + btn_name2);
				if (slot_obj == null)
				{
					break;
				}
				GameObject slot_image_obj = UIUtil.GetChildObject(slot_obj, IMAGE_OBJ_NAME);
				UIUtil.ReleaseAtlas(slot_image_obj);
				slot_obj.SetActive(false);
			}

			AssetBundleAtlasLoader asset_bundler_loader = new AssetBundleAtlasLoader();
			ShopMaster[] shop_masters = GetShopMasters();
			for (int i2 = 0; i2 < shop_masters.Length; i2 = checked(i2 + 1))
			{
				PLPurchaseProduct product = NisekoiPurchase.Instance.GetProductDetail(shop_masters[i2].product_id);
				// An entry with no product detail is skipped without taking a slot, so shown slots
				// stay contiguous.
				if (product == null)
				{
					continue;
				}
				GameObject btn_obj2 = GetButtonObject();
				GameObject hit_obj = UIUtil.GetChildObject(btn_obj2, CLLIDER_OBJ_NAME);
				GameObject item_name_obj = UIUtil.GetChildObject(btn_obj2, ITEM_NAME_OBJ_NAME);
				GameObject price_obj = UIUtil.GetChildObject(btn_obj2, PRICE_OBJ_NAME);
				GameObject image_obj = UIUtil.GetChildObject(btn_obj2, IMAGE_OBJ_NAME);
				GameObject description_obj = UIUtil.GetChildObject(btn_obj2, DESCRIPTION_OBJ_NAME);
				UIUtil.SetLabelText(item_name_obj, shop_masters[i2].name);
				UIUtil.SetLabelText(description_obj, shop_masters[i2].description);
				// Thousands separators come from the format, e.g. 1200 gives ¥ 1,200 under a
				// culture that groups with commas.
				UIUtil.SetLabelText(price_obj, string.Format("¥ {0:#,0}", NisekoiPurchase.ParsePrice(product)));
				string sprite_name = shop_masters[i2].icon_img_path;
				// Each icon finishes loading before the next slot is filled.
				yield return StartCoroutine(asset_bundler_loader.StartLoadAndSetAtlasSprite(image_obj, sprite_name));
				Func<int, ICallable> createcb = CreateClickCallback;
				// The callable binds this entry's shop_master_id, so each slot reports its own id
				// to OnItemClick.
				TriggerCallable.SetMessageTrigger(hit_obj, createcb(shop_masters[i2].shop_master_id));
				btn_obj2.SetActive(true);
			}

			// Once every icon request is made, the loader is finished and the grid is laid out
			// again with the scroll bar reset to the top.
			yield return StartCoroutine(asset_bundler_loader.StartFinishProcess());
			UIUtil.DoRepositionGrid(gameObject, ITEM_GRID_PATH);
			UIUtil.SetScrollBarValue(gameObject, SCROLL_BAR_PATH, 0);
		}

		public override IEnumerator StartEndProcess()
		{
			yield return StartCoroutine(StartWindowHide());
		}

		/// <summary>
		/// Blocks all input for as long as any animation on the window component plays. PlayNow
		/// starts the clip at once instead of after queued clips.
		/// </summary>
		private IEnumerator StartWindowHide()
		{
			AppBehaviour.SafeProc hg = gFullHitGuard.EnableHitGuard(this);
			GetAnimation().PlayQueued(HIDE_ANIMATION_NAME, QueueMode.PlayNow);
			while (GetAnimation().isPlaying)
			{
				yield return null;
			}
			gFullHitGuard.DisableHitGuard(hg);
		}

		private IEnumerator StartWindowShow()
		{
			AppBehaviour.SafeProc hg = gFullHitGuard.EnableHitGuard(this);
			GetAnimation().PlayQueued(SHOW_ANIMATION_NAME, QueueMode.PlayNow);
			while (GetAnimation().isPlaying)
			{
				yield return null;
			}
			gFullHitGuard.DisableHitGuard(hg);
		}

		/// <summary>
		/// The guard spans Init, the purchase-system wait and the show animation, so no slot can be
		/// clicked half built.
		/// </summary>
		public override IEnumerator StartBeginProcess()
		{
			AppBehaviour.SafeProc hg = gFullHitGuard.EnableHitGuard(this);
			yield return StartCoroutine(Init());
			yield return NisekoiPurchase.Instance.WaitInit();
			if (!NisekoiPurchase.Instance.Initialized)
			{
				throw new AssertionFailedException("NisekoiPurchase.Instance.Initialized");
			}
			yield return StartCoroutine(StartWindowShow());
			gFullHitGuard.DisableHitGuard(hg);
		}

		private void OnItemClick(int id)
		{
			// Clicks are ignored unless IsSable is true.
			if (!IsSable)
			{
				return;
			}
			Debug.Log("OnItemClick(" + id.ToString() + ")");
			StartCoroutine(StartItemClick(id));
		}

		/// <summary>
		/// Hides the window and opens the confirmation dialog with the price, 0 when the product
		/// has no details. It polls until the dialog is gone and buys only if the ok callback ran.
		/// The window is shown again on both paths.
		/// </summary>
		private IEnumerator StartItemClick(int id)
		{
			yield return StartCoroutine(StartWindowHide());
			bool purchase_ok = false;
			ICallable ok = new DelegateCallable(() =>
			{
				purchase_ok = true;
			});
			// The cancel callback does nothing, leaving purchase_ok false.
			ICallable ng = new DelegateCallable(OnPurchaseCancel);
			ShopMaster master = MasterData.GetMaster<ShopMaster>(id);
			int price = 0;
			PLPurchaseProduct prod = NisekoiPurchase.Instance.GetProductDetail(master.product_id);
			if (prod != null)
			{
				price = NisekoiPurchase.ParsePrice(prod);
			}
			gBirthdaySet.OpenDialog(price, ok, ng);
			while (gBirthdaySet.IsValidGadget)
			{
				yield return null;
			}
			if (purchase_ok)
			{
				yield return StartCoroutine(StartBuyItem(id));
			}
			yield return StartCoroutine(StartWindowShow());
		}

		public void OnReturn()
		{
			if (IsSable)
			{
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
		}

		public void OnTokushou()
		{
			if (IsSable)
			{
				// Opens the legal page in a web view, passing this scene's name along.
				sWebView.ChangeWebViewScene("http://legal.example/TOKUSHO/license/index.html", SCENE_NAME);
			}
		}

		private IEnumerator StartBuyItem(int shop_master_id)
		{
			// Rechecks the master and its date window at purchase time, since time passes between
			// listing and confirming. A missing or expired entry gets an error dialog and no
			// purchase.
			ShopMaster master = MasterData.FindMaster<ShopMaster>(shop_master_id);
			if (master == null || !DateUtil.IsDateInsideNow(master.opendate, master.enddate))
			{
				gDialog2btn.Open1btnDialog(DialogTitle.Error, DialogMessage.DateLimitOver(), null);
				yield return StartCoroutine(gDialog2btn.StartCloseWait());
				yield break;
			}
			AppBehaviour.SafeProc hg = gUnderButtons.EnableHitGuard(this);
			// wq stays true until on_finish inside StartPurchaseResult runs, which also releases
			// the button guard. So StartBuyItem returns only after the result dialogs close.
			bool wq = true;
			Func<bool, ApiBuyShop, IEnumerator> purchaseCallback = delegate(bool purchase_succese, ApiBuyShop request)
			{
				return StartPurchaseResult(purchase_succese, request, master, () =>
				{
					gUnderButtons.DisableHitGuard(hg);
					wq = false;
				});
			};
			// The callback gets the success flag and the server request, which may be null.
			yield return NisekoiPurchase.Instance.Purchase(master.product_id, (success, request) => purchaseCallback(success, (ApiBuyShop)request));
			while (wq)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Picks the dialog from two results. A failed purchase shows an error. A success with no
		/// request says the item was bought but not received and will arrive at next launch. A
		/// request that did not succeed shows a network error and goes to the title scene when an
		/// update is requested.
		/// </summary>
		private IEnumerator StartPurchaseResult(bool purchase_succese, ApiBuyShop request, ShopMaster master, Action on_finish)
		{
			if (purchase_succese)
			{
				if (request != null)
				{
					if (request.IsSuccesed)
					{
						bool wt = false;
						ICallable fixok = new DelegateCallable(() =>
						{
							wt = true;
						});
						gDialog2btn.Open1btnDialog(DialogTitle.Item, DialogMessage.Purchase(), fixok, 13);
						while (!wt)
						{
							yield return null;
						}
						// After the purchase dialog's button is pressed, an item with a present
						// offers a dialog. The present process runs only if its use button was
						// pressed.
						int item_master_id = master.item_master_id;
						bool present_flag = Player.CheckItemPresent(item_master_id);
						if (present_flag)
						{
							bool wu = false;
							ICallable use_cb = new DelegateCallable(() =>
							{
								wu = true;
							});
							gDialogRecover.OpenDialog(DialogTitle.Present, item_master_id, use_cb, null);
							yield return StartCoroutine(gDialogRecover.StartCloseWait());
							if (wu)
							{
								yield return StartCoroutine(Player.GetInstance().StartPresentProcess(item_master_id, null));
							}
						}
					}
					else
					{
						gDialog2btn.OpenNetworkErrorDialog(request, null);
						yield return StartCoroutine(gDialog2btn.StartCloseWait());
						if (request.IsUpdateRequest)
						{
							sTitle.ChangeScene();
						}
					}
				}
				else
				{
					string msg = "購入しましたが、受け取れませんでした。（次回起動時に受け取ります）";
					gDialog2btn.Open1btnDialog(DialogTitle.Error, msg, null);
					yield return StartCoroutine(gDialog2btn.StartCloseWait());
				}
			}
			else
			{
				string msg = "購入に失敗しました。";
				gDialog2btn.Open1btnDialog(DialogTitle.Error, msg, null);
				yield return StartCoroutine(gDialog2btn.StartCloseWait());
			}
			// Reached on every branch, so the guard is released and StartBuyItem stops waiting.
			on_finish();
		}

		internal ICallable CreateClickCallback(int id)
		{
			ICallable result = new DelegateCallable(() =>
			{
				OnItemClick(id);
			});
			return result;
		}

		internal void OnPurchaseCancel()
		{
		}
	
	
}
