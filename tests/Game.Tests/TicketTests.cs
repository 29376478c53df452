using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// Action tickets (s_action_menu, g_card_window, g_card_use, ticket/do/), the shop menu and ticket mixing
	/// (s_shop_menu, s_card_mix, g_mix_set, ticket/mix/), in local mode.
	/// What the gadget scenes held (the card prefab, the sort buttons, the card-use animation with its events, the
	/// mix animation prefab) comes from the player's scene wiring table.
	public class TicketTests : IDisposable
	{
		/// Puts back the game's statics that Home() and the sort button changed, so a later test starts as a fresh run
		/// would.
		public void Dispose()
		{
			SetStatic(typeof(DataManager), "_initialize", false);
			PlayerData.ChangeRootData(new Dictionary<Type, Dictionary<int, PlayerDataBase>>());
			SetStatic(typeof(sMain), "_news_show", false);
			SetStatic(typeof(sMain), "_begining_voice", false);
			SetStatic(typeof(sMain), "_next_check_tikcs", DateTime.Now);
			SetStatic(typeof(gCardWindow), "defaultSortType", Card.SortType.Move);
		}

		static T StepUntil<T>() where T : UnityEngine.Object
		{
			T found = null;
			for (int i = 0; i < 600 && !(found = (T)UnityEngine.Object.FindObjectOfType(typeof(T))); i++) Engine.Step();
			Assert.NotNull(found);
			return found;
		}

		/// The home screen of a player who finished the tutorial, with fresh dummy data (the game's statics outlive
		/// Engine.Reset in one test process), past the day's news, greeting and server check.
		static GameRun Home()
		{
			var run = new GameRun();
			PlayerData.ChangeRootData(new Dictionary<Type, Dictionary<int, PlayerDataBase>>());
			SetStatic(typeof(sMain), "_news_show", true);
			SetStatic(typeof(sMain), "_begining_voice", true);
			SetStatic(typeof(sMain), "_next_check_tikcs", DateTime.MaxValue);
			return run.Home();
		}

		/// Sends a message that opens the card window, and waits until it is shown.
		static gCardWindow OpenCardWindow(GameRun run, string path, string message)
		{
			GameObject.Find(path).SendMessage(message);
			var w = StepUntil<gCardWindow>();
			run.Session.Settle();
			return w;
		}

		static Card[] Cards(gCardWindow w)
		{
			return Enumerable.Range(0, w.gridObject.transform.childCount).Select(i => Card.Get(w.gridObject.transform.GetChild(i).gameObject)).ToArray();
		}

		static Card CardOf(gCardWindow w, int ticketMasterId)
		{
			return Cards(w).First(c => c.master.ticket_master_id == ticketMasterId);
		}

		/// The card-use gadget: its clip plays on show and calls OnAnimationEvent(1) (sparkles) then
		/// OnAnimationEvent(0) (stats rise) while it plays.
		static gCardUse PlayCardUse(bool[] seenPlaying)
		{
			var use = StepUntil<gCardUse>();
			Engine.Wait(0.2f);
			seenPlaying[0] = gCardUse.IsPlaying();
			return use;
		}

		/// The player's tap on a card (it runs frames until the card use has ended); returns what the player printed.
		static string Tap(GameRun run, Card card) { return Tap(run, "grid/" + card.name); }

		static string Tap(GameRun run, string path)
		{
			var output = new System.IO.StringWriter();
			run.Session.Out = output;
			run.Do("tap " + path);
			run.Session.Out = Console.Out;
			return output.ToString().Trim();
		}

		static HeroinData Heroine() { return Player.GetInstance().current_heroin; }

		[Fact]
		public void ActionMenuShowsOneCardPerTicketSortedByTheChosenStat()
		{
			var run = Home();
			// The status panel's costume-get button shows only in the action menu.
			GameObject cosget = StandInPlayer.Session.Find("g_status/_cosget_menu_button");
			Assert.False(cosget.activeSelf);
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			Assert.Equal("s_action_menu", StandInPlayer.Session.CurrentScene());
			Card[] cards = Cards(w);
			Assert.Equal(30, cards.Length);
			Assert.Equal(PlayerData.GetDatasToArray<TicketData>().Select(t => t.ticket_data_id).OrderBy(i => i), cards.Select(c => c.data.ticket_data_id).OrderBy(i => i));
			Assert.True(cosget.activeSelf);
			// The sort button cycles move → study → girls → move; the grid sorts by name, highest rank first.
			var ranks = new Func<TicketMaster, int>[] { m => m.move_rank, m => m.study_rank, m => m.girls_rank };
			int sort = Array.FindIndex(w.sortObject, b => b.activeSelf);
			for (int i = 0; i < 4; i++)
			{
				run.Do("send g_card_window OnChangeSort");
				sort = (sort + 1) % 3;
				Assert.Equal(new[] { sort }, Enumerable.Range(0, 3).Where(b => w.sortObject[b].activeSelf));
				var byName = Cards(w).OrderBy(c => c.name, StringComparer.Ordinal).ToArray();
				Assert.Equal(Cards(w).Max(c => ranks[sort](c.master)), ranks[sort](byName[0].master));
				Assert.Equal(Cards(w).Min(c => ranks[sort](c.master)), ranks[sort](byName.Last().master));
			}
			run.Do("send g_under_buttons OnAction");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.False(cosget.activeSelf);
		}

		static void Dialog(GameRun run, string text, string answer)
		{
			Assert.Contains(text.Replace("\n", "\\n"), run.Tree("g_dialog_2btn"));
			run.Do("send g_dialog_2btn " + answer);
		}

		static void RemoveTickets(int keep)
		{
			foreach (TicketData t in PlayerData.GetDatasToArray<TicketData>().Skip(keep)) PlayerData.RemoveData<TicketData>(t.ticket_data_id);
		}

		[Fact]
		public void ActionMenuWithoutTicketsOffersThePackShopOrGoesHome()
		{
			var run = Home();
			RemoveTickets(0);
			run.Do("send g_under_buttons OnAction");
			Assert.Equal("s_action_menu", StandInPlayer.Session.CurrentScene());
			Assert.Null(gCardWindow.GetInstance());
			Dialog(run, DialogMessage.EmptyActionTicket(), "OnNo");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			run.Do("send g_under_buttons OnAction");
			Dialog(run, DialogMessage.EmptyActionTicket(), "OnYes");
			Assert.Equal("s_card_pack_buy", StandInPlayer.Session.CurrentScene());
		}

		/// Taps a card; the player's tap runs the card use to its end.
		static void Use(GameRun run, gCardWindow w, int ticketMasterId)
		{
			Tap(run, CardOf(w, ticketMasterId));
		}

		[Fact]
		public void ATicketForAStatAtItsLevelCapAsksFirst()
		{
			var run = Home();
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			Use(run, w, 10);
			Assert.True(Heroine().move_value >= 12);
			// Ticket 2 raises only study, which is below the cap of level 1: used at once.
			Use(run, w, 2);
			Assert.Equal(28, Player.GetInstance().GetTicketCount());
			// Ticket 4 raises move, which is at the cap: the question comes first; no puts the card back.
			int move = Heroine().move_value, friendship = Heroine().friendship_value;
			Tap(run, CardOf(w, 4));
			Dialog(run, DialogMessage.TicketUseParameterLimitOver(), "OnNo");
			Assert.Equal(28, Player.GetInstance().GetTicketCount());
			Assert.Null(gCardUse.GetInstance());
			Tap(run, CardOf(w, 4));
			Dialog(run, DialogMessage.TicketUseParameterLimitOver(), "OnYes");
			Assert.Equal(27, Player.GetInstance().GetTicketCount());
			Assert.Equal(move, Heroine().move_value);
			Assert.Equal(friendship + 1, Heroine().friendship_value);
		}

		[Fact]
		public void WithNoActionPowerLeftARecoveryItemIsOfferedElseTheItemShop()
		{
			var run = Home();
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			Heroine().action_full_recovery_date = DateTime.Now.AddHours(10).ToString("yyyy-MM-dd HH:mm:ss zzz");
			Assert.Equal(0, Heroine().GetActionValueWithRecoveryDate());
			int item4 = Player.GetInstance().GetItemCount(4), item3 = Player.GetInstance().GetItemCount(3);
			Assert.Equal(1, item4);
			Tap(run, CardOf(w, 1));
			Dialog(run, DialogMessage.EmptyActionPowerToPresent("item4"), "OnYes");
			// The heroine's thanks in a balloon, closed by a touch.
			run.Do("touch began 10 10").Do("touch ended 10 10");
			run.Session.Settle();
			Assert.Equal(0, Player.GetInstance().GetItemCount(4));
			Assert.Equal(30, Player.GetInstance().GetTicketCount());
			Assert.True(gCardWindow.IsShowStableGadget);
			// Item 4 is gone, so item 3 is offered next; no closes the window and goes home.
			Heroine().action_full_recovery_date = DateTime.Now.AddHours(10).ToString("yyyy-MM-dd HH:mm:ss zzz");
			Tap(run, CardOf(w, 1));
			Dialog(run, DialogMessage.EmptyActionPowerToPresent("item3"), "OnNo");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.Equal(item3, Player.GetInstance().GetItemCount(3));
			// With neither item the shop is offered.
			foreach (ItemData i in PlayerData.GetDatasToArray<ItemData>().Where(i => i.item_master_id == 3)) PlayerData.RemoveData<ItemData>(i.item_data_id);
			w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			Tap(run, CardOf(w, 1));
			Assert.Contains(DialogMessage.EmptyActionPowerToShop().Replace("\n", "\\n"), run.Tree("g_dialog_2btn"));
			// (the item shop itself is not waited for here)
			GameObject.Find("g_dialog_2btn").SendMessage("OnYes");
			GameRun.StepUntil(() => Engine.LevelRequests.Last() == "s_item_shop", 300);
			Assert.Equal("s_item_shop", Engine.LevelRequests.Last());
			Assert.Equal(30, Player.GetInstance().GetTicketCount());
		}

		[Fact]
		public void EachTicketTakesOneActionPointAndWithNoneLeftTheRecoveryItemIsOffered()
		{
			var run = Home();
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			for (int left = 9; left >= 0; left--)
			{
				Tap(run, Cards(w)[0]);
				// A ticket for a stat at its cap asks first.
				if (GameObject.Find("g_dialog_2btn")) Dialog(run, DialogMessage.TicketUseParameterLimitOver(), "OnYes");
				Assert.Equal(left + "/10", Label("g_parameter/actionLabel"));
			}
			Tap(run, Cards(w)[0]);
			Dialog(run, DialogMessage.EmptyActionPowerToPresent("item4"), "OnNo");
			Assert.Equal(20, Player.GetInstance().GetTicketCount());
		}

		[Fact]
		public void ATicketThatFillsTheGaugeRaisesTheLevelWithItsDialog()
		{
			var run = Home();
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			Heroine().friendship_value = 49;
			foreach (int level in new[] { 2, 3 })
			{
				Tap(run, CardOf(w, level == 2 ? 1 : 2));
				Assert.Equal(level, Heroine().lv);
				Assert.Contains("_heroinLvLabel [UILabel \"" + (level - 1) + "\"]", run.Tree("g_status"));
				string text = level == 2 ? DialogMessage.LevelUpAndActionPoint(2, 24) : DialogMessage.LevelUpAndActionPoint(3, 36);
				Assert.Contains(text.Replace("\n", "\\n"), run.Tree("g_dialog_2btn"));
				run.Do("send g_dialog_2btn OnOk");
				Assert.Null(gCardUse.GetInstance());
				Assert.Contains("_heroinLvLabel [UILabel \"" + level + "\"]", run.Tree("g_status"));
				Assert.True(gCardWindow.IsShowStableGadget);
			}
		}

		[Fact]
		public void ShopMenuLeadsToTheShopsAndToMixingOnlyWithTwoTickets()
		{
			var run = Home();
			run.Do("send g_under_buttons OnShop");
			Assert.Equal("s_shop_menu", StandInPlayer.Session.CurrentScene());
			run.Do("send g_circle_menu OnOutCircleClick");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			// Mix (button id 12) with one ticket: the error dialog, then home.
			RemoveTickets(1);
			run.Do("send g_under_buttons OnShop").Do("tap btn_9");
			Dialog(run, DialogMessage.EmptyMixTicket(), "OnOk");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.DoesNotContain("s_card_mix", Engine.LevelRequests);
			// Ticket packs (id 13).
			run.Do("send g_under_buttons OnShop").Do("tap btn_a");
			Assert.Equal("s_card_pack_buy", StandInPlayer.Session.CurrentScene());
			// Items (id 11); the item shop itself is not waited for here.
			run = Home();
			run.Do("send g_under_buttons OnShop");
			GameObject.Find("btn_b").SendMessage("OnClick");
			GameRun.StepUntil(() => Engine.LevelRequests.Last() == "s_item_shop", 300);
			Assert.Equal("s_item_shop", Engine.LevelRequests.Last());
		}

		static GameObject SlotCard(int slot)
		{
			Transform t = (slot == 0 ? gMixSet.GetInstance().cardA : gMixSet.GetInstance().cardB).transform;
			foreach (Transform offset in t) foreach (Transform card in offset) if (card.name == slot.ToString()) return card.gameObject;
			return null;
		}

		[Fact]
		public void TwoTicketsMixIntoANewOneRoundAfterRoundThenHome()
		{
			var run = Home();
			RemoveTickets(3);
			run.Do("send g_under_buttons OnShop");
			var w = OpenCardWindow(run, "btn_9", "OnClick");
			Assert.Equal("s_card_mix", StandInPlayer.Session.CurrentScene());
			var scene = UnityEngine.Object.FindObjectOfType<sCardMix>();
			var mixSet = gMixSet.GetInstance();
			for (int round = 1; round <= 2; round++)
			{
				Assert.Equal("1枚目を選んでください", mixSet.mixNavigateLabel.text);
				Card[] cards = Cards(w);
				Tap(run, cards[0]);
				Assert.Equal("2枚目を選んでください", mixSet.mixNavigateLabel.text);
				// Mix with one card: nothing (and the second slot stays free for its card).
				if (round == 1) Assert.False(run.Do("send g_mix_set OnMixClick").Logged("mix result"));
				// A card already in a slot cannot be picked again; tapping it in the slot puts it back.
				Assert.StartsWith("not clickable", Tap(run, cards[0]));
				run.Do("tap g_mix_set/cardA/offset/0");
				Assert.Null(SlotCard(0));
				// The mix button takes no touch until both slots hold a card.
				Assert.StartsWith("not clickable", Tap(run, "g_mix_set/mixStartButton"));
				Tap(run, cards[0]);
				Tap(run, cards[1]);
				Assert.Equal("ミックスするを押してください", mixSet.mixNavigateLabel.text);
				Assert.True(mixSet.mixStartButton.isEnabled);
				// A third card finds no free slot.
				if (round == 1) Tap(run, cards[2]);
				Assert.Equal(cards[0].data, Card.Get(SlotCard(0)).data);
				Assert.Equal(cards[1].data, Card.Get(SlotCard(1)).data);
				int a = cards[0].data.ticket_data_id, b = cards[1].data.ticket_data_id, count = Player.GetInstance().GetTicketCount();
				// Mix, with the frames run here until the mix animation shows its skip button.
				GameObject.Find("g_mix_set").SendMessage("OnMixClick");
				GameRun.StepUntil(() => scene.skipObject.activeSelf, 600);
				Assert.Null(PlayerData.FindData<TicketData>(a));
				Assert.Null(PlayerData.FindData<TicketData>(b));
				Assert.Equal(count - 1, Player.GetInstance().GetTicketCount());
				TicketData made = PlayerData.GetDatasToArray<TicketData>().OrderBy(t => t.ticket_data_id).Last();
				Assert.True(run.Logged("mix result, cardid=" + made.ticket_master_id));
				// The animation shows both cards going in and the result coming out.
				CardMix shown = UnityEngine.Object.FindObjectOfType<CardMix>();
				Assert.Equal(new[] { cards[0].master, cards[1].master }, new[] { shown.cardA.master, shown.cardB.master });
				Assert.Equal(made.ticket_master_id, shown.cardResult.master.ticket_master_id);
				// The mix animation plays until skipped, then a touch goes on.
				Assert.True(scene.skipObject.activeSelf);
				run.Do("send s_card_mix OnSkipClick");
				Assert.False(scene.skipObject.activeSelf);
				Assert.True(scene.touchScreenObject.activeSelf);
				if (round == 2) run.Do("send s_card_mix OnTouchScreen");
				else
				{
					w = OpenCardWindow(run, "s_card_mix", "OnTouchScreen");
					Assert.Equal("s_card_mix", StandInPlayer.Session.CurrentScene());
					mixSet = gMixSet.GetInstance();
					Assert.Equal(2, Cards(w).Length);
				}
			}
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.Equal(1, Player.GetInstance().GetTicketCount());
			Assert.False(run.Logged("ticket/mix/"));
		}

		[Fact]
		public void ComboLevelsRiseWithTheCountSoonerInMood4AndEndWithTheirTime()
		{
			Assert.Equal(new[] { 0, 0, 1, 1, 2, 3 }, new[] { 0, 4, 5, 9, 10, 15 }.Select(n => (int)gCardWindow.CalcComboLevel(2, n)));
			Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { 2, 3, 6, 9 }.Select(n => (int)gCardWindow.CalcComboLevel(4, n)));
			Assert.Equal(gCardWindow.ComboLevel.None, gCardWindow.CalcComboLevel(2, 15, DateTime.Now.AddMinutes(-1).ToString()));
			Assert.Equal(gCardWindow.ComboLevel.UltraCombo, gCardWindow.CalcComboLevel(2, 15, DateTime.Now.AddMinutes(30).ToString()));
		}

		[Fact]
		public void ATicketAfterTheCombosEndStartsTheCountAgain()
		{
			var run = Home();
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			Use(run, w, 1);
			Assert.Equal(1, Heroine().combo_count);
			// Two hours on by the game's clock (the server's time ahead of the request's), past the combo's hour.
			UserData user = PlayerData.GetData<UserData>();
			user.request_time = DateTime.Now;
			user.server_time = user.request_time.AddHours(2);
			Use(run, w, 46); // the same heroine type
			Assert.Equal(1, Heroine().combo_count);
		}

		[Fact]
		public void TappedTicketsRaiseTheirStatsAndAreUsedUpOneAtATime()
		{
			var run = Home();
			var w = OpenCardWindow(run, "g_under_buttons", "OnAction");
			// Tickets 1 and 46 (heroine type 1) raise move by rank 2, ticket 21 (type 2, data id 11) girls by rank 2.
			var expected = new[] { (master: 1, combo: 1), (master: 46, combo: 2), (master: 21, combo: 1) };
			foreach (var step in expected)
			{
				Card card = CardOf(w, step.master);
				int id = card.data.ticket_data_id, move = Heroine().move_value, girls = Heroine().girls_value;
				// The NGUI click, with the frames run here so that the use can be watched while it plays.
				foreach (var (message, arg) in new[] { ("OnPress", (object)true), ("OnPress", false), ("OnClick", null) })
					card.gameObject.SendMessage(message, arg);
				var seen = new bool[1];
				PlayCardUse(seen);
				// The other cards take no tap, and the sort button nothing, while one is being used.
				Assert.Equal("not clickable: grid/" + Cards(w).First(c => c != card).name, Tap(run, Cards(w).First(c => c != card)));
				int sort = Array.FindIndex(w.sortObject, b => b.activeSelf);
				run.Do("send g_card_window OnChangeSort");
				Assert.True(w.sortObject[sort].activeSelf);
				Assert.True(seen[0]);
				Assert.False(gCardUse.IsPlaying());
				Assert.Null(PlayerData.FindData<TicketData>(id));
				Assert.Equal(30 - Array.IndexOf(expected, step) - 1, Player.GetInstance().GetTicketCount());
				Assert.Equal(Player.GetInstance().GetTicketCount(), Cards(w).Length);
				int gain = step.master == 21 ? Heroine().girls_value - girls : Heroine().move_value - move;
				Assert.InRange(gain, 2, 3);
				Assert.Equal(step.combo, Heroine().combo_count);
				Assert.True(gCardWindow.IsShowStableGadget);
			}
			Assert.Equal(3, Heroine().friendship_value);
			Assert.False(run.Logged("ticket/do/"));
		}
	}
}
