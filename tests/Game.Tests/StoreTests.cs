/*
 * Walks the store flows through GameRun. To() starts at the title, which loads local masters and
 * dummy data, marks the tutorial finished, and passes through the loading scene before the target
 * scene. A purchase goes through the age dialog, whose checks decide whether OpenIAB is asked at
 * all. Results are read from the game dialog's label, from the item and ticket counts, and from
 * the JSON that Config.Save logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OnePF;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// The store: connecting at start-up, the item shop, the ticket-pack shop, the age limit and the purchase flow.
	/// The store stand-in takes no payment; only the tests that say so switch it to report purchases.
	public class StoreTests : IDisposable
	{
		public StoreTests()
		{
			// Resetting here as well as in Dispose starts each test with default Config and store
			// state, whatever ran earlier in the process.
			OpenIAB.TestReset();
			Config.instance.SetDefault();
		}

		// The player's data lives as long as the program (made once, at the first title): what a test changed
		// is put back.
		List<int> itemIds, ticketIds;
		/// <summary>
		/// Snapshot taken on the first To() only: the item and ticket keys present then, and the
		/// tutorial step that To() overwrites.
		/// </summary>
		int finishedStep;

		/// Leaves no store state, saved purchase record, granted items or tickets, or finished tutorial behind.
		public void Dispose()
		{
			OpenIAB.TestReset();
			Config.instance.SetDefault();
			Config.Save();
			// A test that never called To() took no snapshot, so there is nothing to remove.
			if (itemIds == null) return;
			// Except keeps only the ids added since the snapshot. ToList materializes them first,
			// so no entry is removed while the key collection is being enumerated.
			foreach (int id in PlayerData.GetDatas<ItemData>().Keys.Except(itemIds).ToList()) PlayerData.RemoveData<ItemData>(id);
			foreach (int id in PlayerData.GetDatas<TicketData>().Keys.Except(ticketIds).ToList()) PlayerData.RemoveData<TicketData>(id);
			Player.GetInstance().user.finished_step = finishedStep;
		}

		/// Title (local masters and dummy data) → loading scene (connects the store) → the given scene.
		GameRun To(string scene)
		{
			var run = new GameRun().Start("s_title");
			if (itemIds == null)
			{
				itemIds = PlayerData.GetDatas<ItemData>().Keys.ToList();
				ticketIds = PlayerData.GetDatas<TicketData>().Keys.ToList();
				finishedStep = Player.GetInstance().user.finished_step;
			}
			// FINAL_STEP puts the player past the tutorial for every scene the test visits. The
			// earlier value was saved above so Dispose can put it back.
			Player.GetInstance().user.finished_step = gTutorial.EventUpdate.FINAL_STEP;
			// The private static is set so s_main behaves as if the day's news has already been
			// shown.
			SetStatic(typeof(sMain), "_news_show", true);
			Go("s_loading_l", run);
			Go(scene, run);
			return run;
		}

		static void Go(string scene, GameRun run)
		{
			// The instant transition plus Settle leaves the new scene fully loaded before the test
			// goes on.
			SceneManager.GetInstance().ChangeScene(scene, SceneManager.TransitionMode.Instant);
			run.Session.Settle();
		}

		/// The pack shop (its banner prefab, grid and pack opening come from the player's scene wiring table).
		GameRun ToPackShop()
		{
			var run = To("s_main");
			Go("s_card_pack_buy", run);
			return run;
		}

		/// Types a birthday (the 1st of January of the given year) in the open age dialog and presses its ok button.
		static void Birthday(GameRun run, int year)
		{
			gBirthdaySet dialog = gBirthdaySet.GetInstance();
			dialog.yearInput.text = year.ToString();
			dialog.monthInput.text = "1";
			dialog.dayInput.text = "1";
			run.Do("send g_birthday_set OnOkClick");
		}

		/// <summary>
		/// With the 1 January birthday that Birthday() types in, these years make the buyer exactly
		/// 30 or 10 on any day of the current year.
		/// </summary>
		static int Adult { get { return DateTime.Now.Year - 30; } }
		static int Child { get { return DateTime.Now.Year - 10; } }

		static string Text(string path) { return StandInPlayer.Session.Find(path).GetComponent<UILabel>().text; }

		/// <summary>
		/// Returns null when no two-button dialog is open, so an assertion on its text fails
		/// instead of throwing.
		/// </summary>
		static string Dialog() { return gDialog2btn.GetInstance() ? Text("g_dialog_2btn/_contentsLabel") : null; }

		/// What Config.Save last wrote to Config.bytes (it logs it; the file itself is shared by every test run).
		static string Saved() { return Engine.Log.Last(l => l.StartsWith("[log] Config.Save() {")); }

		static int Count<T>() where T : PlayerDataBase { return PlayerData.GetDatasToArray<T>().Length; }

		const string Slots = "s_item_shop/shop_window/anchor/offset/scroll_area/scroll_item/grid/";

		[Fact]
		public void StoreIsConnectedAtStartAndTheItemShopListsOpenProductsWithYenPrices()
		{
			var run = To("s_item_shop");
			Assert.True(NisekoiPurchase.Instance.Initialized);
			Assert.Equal("¥1,200", NisekoiPurchase.Instance.GetProductDetail("item_pack_005").Price);
			// Sorted by sort_priority; shop 4 (item_pack_002) ended in 2013 and is not listed.
			Assert.Equal(new[] { "shop1 ¥ 120", "shop2 ¥ 1,200", "shop3 ¥ 6,000" },
				Enumerable.Range(0, 3).Select(i => Slots + "item_slotx_000" + i + "/")
					.Select(p => Text(p + "label_item_name") + " " + Text(p + "label_price")));
			// Looking up a fourth slot finds nothing, so exactly three products are listed.
			Assert.Null(StandInPlayer.Session.Find(Slots + "item_slotx_0003"));
			Assert.Equal("shop2 description", Text(Slots + "item_slotx_0001/label_"));
		}

		[Fact]
		public void ItemShopPurchaseEndsUnpaidWithTheGameDialogAndGrantsNothing()
		{
			var run = To("s_item_shop");
			int items = Count<ItemData>();
			run.Do("tap item_slotx_0000/btn_hit");
			Birthday(run, Adult);
			Assert.True(run.Logged("OpenIAB: purchase failed"));
			Assert.Equal("購入に失敗しました。", Dialog());
			run.Do("send g_dialog_2btn OnOk");
			Assert.Equal(items, Count<ItemData>());
			Assert.False(Config.instance.isPurchased);
			Assert.True(run.Logged("OnItemClick(1)"));
			run.Do("tap item_slotx_0001/btn_hit");
			Assert.True(gBirthdaySet.IsValidGadget); // the window is back and takes the next purchase
		}

		[Fact]
		public void ItemShopPurchasePaidByTheStoreGrantsItemsConsumesAndRecordsTheMoney()
		{
			var run = To("s_item_shop");
			OpenIAB.TestMakePurchasesSucceed = true;
			int items = Count<ItemData>();
			run.Do("tap item_slotx_0001/btn_hit"); // shop2: 3 of item 1 for ¥1,200
			Birthday(run, Adult);
			Assert.Equal("購入しました。", Dialog());
			Assert.Equal(items + 3, Count<ItemData>());
			Assert.True(run.Logged("OpenIAB: consumed item_pack_005"));
			Assert.Contains("\"isPurchased\":true", Saved());
			Assert.Contains("\"useMoney\":1200", Saved());
			Assert.Contains("\"purchase_birthday_yyyy\":" + Adult, Saved());
			Assert.Equal(0, run.CountLogged("[error]"));
		}

		[Fact]
		public void AgeDialogRefusesAYoungBuyerOverTheMonthlyLimitAndKeepsTheBirthday()
		{
			var run = To("s_item_shop");
			run.Do("tap item_slotx_0002/btn_hit"); // shop3: ¥6,000
			Birthday(run, Child);
			Assert.Equal("購入制限を超えているため、購入出来ませんでした。", Dialog());
			Assert.False(run.Logged("OpenIAB: purchase"));
			// The birthday is saved even though the purchase is refused, which is why the next
			// purchase shows the year already filled in.
			Assert.Contains("\"purchase_birthday_yyyy\":" + Child, Saved());
			run.Do("send g_dialog_2btn OnOk");
			run.Do("tap item_slotx_0000/btn_hit");
			Assert.Equal(Child.ToString(), gBirthdaySet.GetInstance().yearInput.text); // asked again, filled in
		}

		[Fact]
		public void BirthdayDialogKeepsAnInvalidDateAndItsBackButtonBuysNothing()
		{
			var run = To("s_item_shop");
			run.Do("tap item_slotx_0000/btn_hit");
			Birthday(run, 1800);
			Assert.Equal("誕生日が不正です。\n再設定してください。", Dialog());
			Assert.True(gBirthdaySet.IsValidGadget);
			run.Do("send g_dialog_2btn OnOk").Do("send g_birthday_set OnBackClick");
			Assert.False(gBirthdaySet.IsValidGadget);
			Assert.False(run.Logged("OpenIAB: purchase"));
			Assert.Equal(0, Config.instance.purchase_birthday_yyyy);
		}

		[Fact]
		public void PurchaseLimitDependsOnAgeAndTheMonthsSpending()
		{
			var run = new GameRun().Start("s_title");
			DateTime now = DateUtil.DateTimeFromServerNow;
			// allowed makes the player a past buyer of the given age who has already spent used,
			// either this month or last month. It opens the age dialog for the price and returns
			// whether the success callback ran. A refusal must show the limit dialog, which is
			// closed before returning.
			Func<int, int, bool, int, bool> allowed = (age, used, thisMonth, price) =>
			{
				// Going back two extra months and setting day 1 keeps the birthday at least two
				// months in the past, so the computed age is exactly age.
				DateTime birth = now.AddYears(-age).AddMonths(-2);
				Config c = Config.instance;
				c.isPurchased = true; // once bought, the limit alone decides (no birthday is asked)
				c.purchase_birthday_yyyy = birth.Year; c.purchase_birthday_mm = birth.Month; c.purchase_birthday_dd = 1;
				c.useMoney = used;
				c.lastPurchaseDate = (thisMonth ? now : now.AddMonths(-1)).ToString();
				bool ok = false;
				gBirthdaySet.OpenDialog(price, new CallbackCallable(() => ok = true), null);
				run.Session.Settle();
				if (ok) return true;
				Assert.Equal("購入制限を超えているため、購入出来ませんでした。", Dialog());
				run.Do("send g_dialog_2btn OnOk");
				return false;
			};
			// Age 10 passes at 0+5000 but is refused at 4000+1200=5200, so its cap lies from 5000
			// to 5199. Age 17 passes at 4000+6000=10000 and is refused at 11000. Age 18 passes
			// even at 106000.
			Assert.True(allowed(10, 0, true, 5000));
			Assert.False(allowed(10, 4000, true, 1200));
			Assert.True(allowed(10, 4000, false, 1200)); // a new month starts from zero
			Assert.True(allowed(17, 4000, true, 6000));
			Assert.False(allowed(17, 5000, true, 6000));
			Assert.True(allowed(18, 100000, true, 6000));
			Assert.False(gBirthdaySet.IsValidGadget);
		}

		[Fact]
		public void ProductWhoseSalePeriodEndedAfterListingIsRefused()
		{
			var run = To("s_item_shop");
			OpenIAB.TestMakePurchasesSucceed = true;
			ShopMaster shop = MasterData.GetMaster<ShopMaster>(1);
			// The master is edited in place and shared with later tests, so finally restores its
			// end date even when an assert fails.
			string end = shop.enddate;
			// The sale ends only after the list was built, so the refusal must come from a check
			// made at purchase time.
			shop.enddate = "2013-12-31 23:59:59";
			try
			{
				run.Do("tap item_slotx_0000/btn_hit");
				Birthday(run, Adult);
				Assert.Equal("公開期限が過ぎているため、実行できませんでした。", Dialog());
				Assert.False(run.Logged("OpenIAB: purchase"));
			}
			finally { shop.enddate = end; }
		}

		[Fact]
		public void PackShopListsOpenPacksWithYenPricesAndABannerTapEndsUnpaidThenTheShopOpensAgain()
		{
			var run = ToPackShop();
			string grid = "scroll_pack/grid/";
			// Pack 3 (ticket_pack_003) ended in 2013 and is not listed.
			Assert.Equal(new[] { "pack_0001", "pack_0002" },
				gShopSelectWindow.GetInstance().gridObject.GetComponentsInChildren<PackBanner>().Select(b => b.name));
			Assert.Equal("¥ 300", Text(grid + "pack_0001/priceLabel"));
			Assert.Equal("¥ 500", Text(grid + "pack_0002/priceLabel"));
			int tickets = Count<TicketData>();
			run.Do("send pack_0001 OnBannerClick");
			Birthday(run, Adult);
			Assert.True(run.Logged("OpenIAB: purchase failed"));
			Assert.Equal("購入に失敗しました。", Dialog());
			Assert.Equal(tickets, Count<TicketData>());
			// Closing the dialog shows the banners again (as a pack whose sale ended after listing does), and a second
			// try goes through.
			run.Do("send g_dialog_2btn OnOk");
			TicketPackMaster pack1 = StandInPlayer.Session.Find(grid + "pack_0001").GetComponent<PackBanner>().master;
			// Ending pack 1's sale after listing sends the next try into the date check. The old
			// end date is put back before the paid purchase of pack 2.
			string end = pack1.enddate;
			pack1.enddate = "2000-01-01 00:00:00";
			run.Do("send pack_0001 OnBannerClick");
			Birthday(run, Adult);
			Assert.Equal(DialogMessage.DateLimitOver(), Dialog());
			run.Do("send g_dialog_2btn OnOk");
			pack1.enddate = end;
			OpenIAB.TestMakePurchasesSucceed = true;
			run.Do("send pack_0002 OnBannerClick");
			Birthday(run, Adult);
			Assert.Equal(tickets + 10, Count<TicketData>());
		}

		[Fact]
		public void PackPurchasePaidByTheStoreGrantsTenTicketsAndOffersAnotherPack()
		{
			var run = ToPackShop();
			OpenIAB.TestMakePurchasesSucceed = true;
			int tickets = Count<TicketData>();
			run.Do("send pack_0002 OnBannerClick");
			Birthday(run, Adult);
			Assert.Equal(tickets + 10, Count<TicketData>());
			Assert.True(run.Logged("OpenIAB: consumed ticket_pack_002"));
			Assert.Contains("\"useMoney\":500", Saved());
			Assert.Equal("行動パックをもう一度購入しますか？", Dialog());
			// Answering no to another pack leaves the pack shop for s_main.
			run.Do("send g_dialog_2btn OnNo");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void PackShopRefusalByAgeClosesTheShop()
		{
			var run = ToPackShop();
			// A 10-year-old past buyer with 4900 spent this month: pack 1's ¥300 brings the total
			// to 5200, which the limit test shows is refused at that age. With isPurchased set, no
			// birthday dialog is asked.
			Config.instance.isPurchased = true;
			Config.instance.purchase_birthday_yyyy = Child; Config.instance.purchase_birthday_mm = 1; Config.instance.purchase_birthday_dd = 1;
			Config.instance.useMoney = 4900;
			Config.instance.lastPurchaseDate = DateUtil.DateTimeFromServerNow.ToString();
			run.Do("send pack_0001 OnBannerClick");
			Assert.False(gBirthdaySet.IsValidGadget);
			Assert.Equal("購入制限を超えているため、購入出来ませんでした。", Dialog());
			run.Do("send g_dialog_2btn OnOk");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.False(run.Logged("OpenIAB: purchase"));
		}

		[Fact]
		public void PurchaseLeftFromAnEarlierStartIsFinishedBeforeTheStoreIsReady()
		{
			// First start: the store takes the money, then the program ends before the server has answered.
			var first = To("s_main");
			OpenIAB.TestMakePurchasesSucceed = true;
			PLPurchase.Instance.Purchase("item_pack_005");
			StepUntil(() => first.Logged("purchaseSucceededEvent"), 60);
			// ToList copies the roots before they are destroyed. The Step then lets the
			// destruction take effect before the second GameRun starts.
			foreach (GameObject root in Engine.Roots().ToList()) UnityEngine.Object.Destroy(root);
			Engine.Step();

			var run = new GameRun().Start("s_title");
			Player.GetInstance().user.finished_step = gTutorial.EventUpdate.FINAL_STEP;
			int items = Count<ItemData>();
			Go("s_loading_l", run);
			int receipt = Engine.Log.FindIndex(l => l.Contains("productId = item_pack_005"));
			int ready = Engine.Log.FindIndex(l => l.Contains("finish initialize") || l.Contains("products.Length == 0"));
			// receipt must be found, so at least 0, and must not come after the ready line. If no
			// ready line exists, ready is -1 and InRange fails as well.
			Assert.InRange(receipt, 0, ready);
			Assert.Equal(items + 3, Count<ItemData>());
			Assert.True(run.Logged("OpenIAB: consumed item_pack_005"));
			Assert.Equal(1200, Config.instance.useMoney);
		}

		[Fact]
		public void TermsPageLinksOpenTheWebViewAndComeBack()
		{
			var run = To("s_item_shop");
			run.Do("send s_item_shop OnTokushou");
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			Assert.StartsWith("http://legal.example/TOKUSHO/license/index.html", sWebView.ToAccessUrl);
			run.Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.Equal("s_item_shop", StandInPlayer.Session.CurrentScene());

			run = ToPackShop();
			run.Do("send g_shop_select_window OnTokushou");
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			Assert.StartsWith("http://license.example/TOKUSHO/license/index.html", sWebView.ToAccessUrl);
		}

		[Fact]
		public void StoreTestScreenBuysAndConsumesTheTestProduct()
		{
			var run = new GameRun().Start("NisekoiIAPTest");
			Assert.True(run.Logged("products.Length == 0")); // nothing left over; ready
			run.Do("gui Buy Coins").Do("wait 1");
			Assert.Contains("Failed!! = __UNKNOWN__PRODUCT__", (string)typeof(NisekoiPurchaseTest).GetField("rawlog",
				BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UnityEngine.Object.FindObjectOfType<NisekoiPurchaseTest>()));
			OpenIAB.TestMakePurchasesSucceed = true;
			PLPurchase.Instance.Purchase("nisekoi.test.iap.cons");
			run.Do("wait 2");
			Assert.True(run.Logged("Successed!! receipt = "));
			Assert.True(run.Logged("purcase successed"));
			Assert.True(run.Logged("ConsumeSuccesed!! = "));
		}
	}
}
