/*
 * Drives choosing a heroine, mood decay, the friendship circle menu, petting and presents from the
 * home screen in local mode. It checks scene changes, the saved config, labels, logs and the
 * player's records. Each test begins with Home, which starts the title, takes the player's root
 * data out, installs a copy made of shallow record clones, and then goes home. Because xUnit
 * disposes each test's instance, Dispose puts the original root back and the tests' changes do not
 * leak. Petting tests enter the scene through Naderu and touch it through Stroke, and CloseBalloon
 * dismisses the talk balloon between steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// Choosing a heroine, the friendship menu, petting and presents, in local mode from the home screen.
	public class FriendshipTests : IDisposable
	{
		/// <summary>
		/// Holds the root data as Home took it out, per record type and id. It stays null until
		/// Home runs, and in that case Dispose leaves the data alone.
		/// </summary>
		Dictionary<Type, Dictionary<int, PlayerDataBase>> saved;

		/// The home screen, played on a copy of the player's data: the data is set up once a process, so the
		/// original is put back.
		GameRun Home()
		{
			var run = new GameRun().Start("s_title");
			// ChangeRootData with null hands back the current root, and the copy built next is
			// installed in its place. MemberwiseClone is protected, so it is reached by
			// reflection. Each record is copied shallowly, so its reference fields stay shared
			// with the original.
			saved = PlayerData.ChangeRootData(null);
			MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);
			PlayerData.ChangeRootData(saved.ToDictionary(t => t.Key, t => t.Value.ToDictionary(r => r.Key, r => (PlayerDataBase)clone.Invoke(r.Value, null))));
			return run.Home();
		}

		public void Dispose()
		{
			// Restores the original root, undoing every change a test made to the cloned records.
			if (saved != null) PlayerData.ChangeRootData(saved);
		}

		static bool Has(string path) { return StandInPlayer.Session.Find(path) != null; }

		/// <summary>
		/// Waits, touches once near the corner to dismiss the balloon, then waits again so that it
		/// closes.
		/// </summary>
		static void CloseBalloon(GameRun run) { run.Do("wait 1").Do("touch began 1 1").Do("wait 1"); }

		static int SavedHeroine()
		{
			// Reads the heroine id from the config file on disk, unpacked as MessagePack. The test
			// thus checks what was saved, not just what is in memory.
			return Convert.ToInt32(MsgPackUtil.Unpack(File.ReadAllBytes(Config.GetFileName()))["currentHeroinID"]);
		}

		static HeroinVoiceMaster Voice(int id) { return MasterData.GetMaster<HeroinVoiceMaster>(id); }

		/// The petting scene (its touch target covers the screen, as the player's scene table gives it).
		GameRun Naderu()
		{
			// From home, btn_2 in group a of the friendship menu leads to the petting scene.
			var run = Home().Do("send g_under_buttons OnFriendship").Do("tap a/btn_2");
			Assert.Equal("s_naderu", StandInPlayer.Session.CurrentScene());
			return run;
		}

		/// Five drags of 250 px back and forth on the target, then the release.
		static void Stroke(GameRun run)
		{
			// The finger starts at x -300 and goes to -50, 200, -50, 200 and -50, which is five
			// moves of 250 px each, then lifts at -50.
			run.Do("touch began -300 0");
			for (int i = 1; i <= 5; i++) run.Do("touch moved " + (i % 2 == 1 ? -50 : 200) + " 0");
			run.Do("touch ended -50 0").Do("wait 2");
		}

		static int ItemCount(int id) { return Player.GetInstance().GetItemCount(id); }

		static HeroinData Heroine(int id) { return (HeroinData)Player.GetInstance().heroins[id]; }

		static bool MoodShown(int mood)
		{
			// A mood counts as shown when the object under the character's offset that
			// MOOD_TYPE_NAMES gives for it is active.
			return StandInPlayer.Session.Find("g_character/bg/anchor/offset/" + gCharacter.MOOD_TYPE_NAMES[mood]).activeSelf;
		}

		[Fact]
		public void ChosenHeroineIsShownAndKeptInConfigBytes()
		{
			var run = Home();
			// With heroine ids 1 and 2, subtracting the current id from 3 gives the other heroine.
			int first = Player.GetInstance().current_heroin_id, other = 3 - first;
			// Each heroine keeps her own mood: the one left in love does not pass it on.
			Heroine(first).mood_type = Mood.Love;
			// Both moods are taken before any switch and must be the same after each pick. The
			// Love set on the first heroine must therefore never spill onto the other.
			var moods = new[] { first, other }.ToDictionary(id => id, id => Heroine(id).mood_type);
			foreach (int id in new[] { other, first })
			{
				run.Do("send g_under_buttons OnHeroine");
				Assert.Equal("s_heroin", StandInPlayer.Session.CurrentScene());
				Assert.True(StandInPlayer.Session.Find("g_circle_menu/circle_menu/anchor/offset/a/btn_0").activeInHierarchy);
				// Heroine 1 sits at a/btn_0 and the other at c/btn_1. The other is picked first
				// and the first heroine after, so each is both chosen and left.
				run.Do(id == 1 ? "tap a/btn_0" : "tap c/btn_1");
				Assert.Equal(id, Player.GetInstance().current_heroin_id);
				Assert.Equal(id, SavedHeroine());
				Assert.Equal(MasterData.GetMaster<HeroinMaster>(id).fullname, Label("g_status/_heroinNameLabel"));
				Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
				Assert.Equal(moods, moods.ToDictionary(m => m.Key, m => Heroine(m.Key).mood_type));
				Assert.True(MoodShown(moods[id]));
			}
		}

		[Fact]
		public void MoodFallsOneStepForEachDayWithoutPettingAndStaysThere()
		{
			var run = Home();
			HeroinData heroine = Player.GetInstance().current_heroin;
			// The masters give every mood a day (1440 minutes) before it falls.
			foreach (var (hours, mood) in new[] { (10, Mood.Love), (25, Mood.Good), (49, Mood.Normal), (73, Mood.Anger) })
			{
				// Each case resets to Love and backdates the last touch. With one step per day, 10
				// hours keeps Love, while 25, 49 and 73 hours fall one, two and three steps, to
				// Good, Normal and Anger.
				heroine.mood_type = Mood.Love;
				heroine.last_fureai_date = DateUtil.DateTimeFromServerNow.AddHours(-hours).ToString(DateUtil.Format);
				// Two frames are enough for the fall to apply. Waiting longer must not lower the
				// mood any further.
				run.Do("frames 2");
				Assert.Equal(mood, heroine.mood_type);
				run.Do("wait 2");
				Assert.Equal(mood, heroine.mood_type);
				Assert.True(MoodShown(mood));
			}
		}

		[Fact]
		public void CircleMenuCancelAndPickingTheCurrentHeroineGoBackHome()
		{
			var run = Home();
			foreach (string menu in new[] { "OnHeroine", "OnFriendship" })
			{
				// A click outside the circle closes either menu and leaves the game at home.
				run.Do("send g_under_buttons " + menu).Do("send g_circle_menu OnOutCircleClick");
				Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
				Assert.False(gCircleMenu.IsOpenCircleMenu());
			}
			int current = Player.GetInstance().current_heroin_id;
			// Counts the config saves before re-picking the heroine who is already current. The
			// count must not grow, so picking her again goes home without saving.
			int saves = run.CountLogged("Config.Save()");
			run.Do("send g_under_buttons OnHeroine").Do(current == 1 ? "tap a/btn_0" : "tap c/btn_1");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.Equal(saves, run.CountLogged("Config.Save()"));
		}

		[Fact]
		public void FriendshipMenuLeadsToPettingOrPresentsAndWithoutItemsOffersTheShop()
		{
			var run = Home().Do("send g_under_buttons OnFriendship");
			Assert.True(StandInPlayer.Session.Find("g_circle_menu/circle_menu/anchor/offset/c/btn_3").activeInHierarchy);
			run.Do("tap a/btn_2");
			Assert.Equal("s_naderu", StandInPlayer.Session.CurrentScene());
			run.Do("send g_under_buttons OnFriendship").Do("tap c/btn_3");
			// The presents scene is checked through the last level request rather than the current
			// scene.
			Assert.Equal("s_present", Engine.LevelRequests.Last());
			run.Do("send s_present OnBackButton");

			// Once every item record is removed, the presents button opens a two-button dialog
			// instead. No returns home, yes requests the item shop, and the dialog is gone after
			// either answer.
			foreach (ItemData item in PlayerData.GetDatasToArray<ItemData>()) PlayerData.RemoveData<ItemData>(item.item_data_id);
			foreach (string answer in new[] { "OnNo", "OnYes" })
			{
				run.Do("send g_under_buttons OnFriendship").Do("tap c/btn_3");
				Assert.Equal(DialogMessage.EmptyPresentItem(), Label("g_dialog_2btn/_contentsLabel"));
				run.Do("send g_dialog_2btn " + answer);
				Assert.False(Has("g_dialog_2btn"));
				if (answer == "OnNo") Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
				else Assert.Equal("s_item_shop", Engine.LevelRequests.Last());
			}
		}

		[Fact]
		public void TwoButtonDialogRunsTheChosenHandlerAndShowsTheNetworkErrorText()
		{
			var run = Home();
			string ran = null;
			foreach (string button in new[] { "OnYes", "OnNo" })
			{
				// The dialog is opened directly with two callbacks that write to ran. Each button
				// must run only its own callback and close the dialog.
				gDialog2btn.Open2btnDialog(DialogTitle.Present, "q", new CallbackCallable(() => ran = "yes"), new CallbackCallable(() => ran = "no"));
				run.Do("frames 5").Do("send g_dialog_2btn " + button);
				Assert.Equal(button == "OnYes" ? "yes" : "no", ran);
				Assert.False(Has("g_dialog_2btn"));
			}
			var req = new ApiDoTouch();
			// A request in the timeout state makes the error dialog show the fixed network text
			// with the yes button hidden, and OnOk then runs the given callback.
			req.SetDebugStatus(NisekoiRequestStatus.TimeoutError);
			gDialog2btn.OpenNetworkErrorDialog(req, new CallbackCallable(() => ran = "ok"));
			run.Do("frames 5");
			Assert.Equal("通信エラーが発生しました。\n電波の良いところに移動してください。", Label("g_dialog_2btn/_contentsLabel"));
			Assert.False(StandInPlayer.Session.Find("g_dialog_2btn/dialog_2btn/anchor/offset/btn_yes").activeSelf);
			run.Do("send g_dialog_2btn OnOk");
			Assert.Equal("ok", ran);
			Assert.False(Has("g_dialog_2btn"));
		}

		[Fact]
		public void PettingFiveHeartsSendsTouchDoAndAppliesTheLocalAnswer()
		{
			var run = Naderu();
			HeroinData heroine = Player.GetInstance().current_heroin;
			int tickets = Player.GetInstance().GetTicketCount();
			// Each of the two rounds checks the same results. A stroke counts five and sends one
			// touch request, shows the costume-free voice for her mood, spends one point, moves
			// full recovery ten minutes further out, and gives one ticket.
			for (int n = 1; n <= 2; n++)
			{
				// The second time at the highest level, which has no level above it.
				if (n == 2)
				{
					// Sets her level to the highest one in the masters and refreshes the status
					// display.
					heroine.lv = MasterData.GetMasters<HeroinLevelMaster>().Max(m => m.heroin_lv);
					gStatus.GetInstance().RefreshAll();
				}
				Stroke(run);
				Assert.Equal(n, run.CountLogged("OnCountNaderu: 5"));
				Assert.Equal(n, run.CountLogged("StartTouchDo"));
				HeroinVoiceMaster voice = MasterData.GetMasters<HeroinVoiceMaster>()
					.Single(v => v.heroin_master_id == heroine.heroin_master_id && v.heroin_costume_master_id == 0 && v.mood_need == heroine.mood_type);
				Assert.Equal(voice.voice_text, Label("g_talk_balloon/_textLabel"));
				Assert.Equal("ボイス", Label("s_naderu/_get_window/offset/label_line1"));
				Assert.Equal("チケット", Label("s_naderu/_get_window/offset/label_line2"));
				CloseBalloon(run);
				// After round n, the power is 10 − n and full recovery lies between 10n − 1 and
				// 10n minutes ahead. That means 9 and about 10 minutes after the first round, and
				// 8 and about 20 after the second.
				Assert.Equal(10 - n, heroine.GetFureaiValueWithRecoveryDate());
				double minutes = (DateUtil.Parse(heroine.fureai_full_recovery_date) - DateUtil.DateTimeFromServerNow).TotalMinutes;
				Assert.InRange(minutes, 10 * n - 1, 10 * n);
				Assert.Equal(tickets + n, Player.GetInstance().GetTicketCount());
				Assert.False(StandInPlayer.Session.Find("s_naderu/_get_window").activeSelf);
				// The hearts' particles end after their duration, and the copies go.
				run.Do("wait 2");
				// After the wait, no temporary heart copy is left in the scene tree.
				Assert.DoesNotContain("temp_heart_", run.Tree("s_naderu"));
			}
		}

		[Fact]
		public void PettingWithNoTouchPowerGivesTheRecoveryItemOrOffersTheShop()
		{
			var run = Naderu();
			HeroinData heroine = Player.GetInstance().current_heroin;
			// No power left: every point is still recovering. The finger of the last touch is lifted first (a lift
			// while a dialog is up is not seen by the scene).
			Action tired = () =>
			{
				// Full recovery set 100 minutes ahead leaves no power. It is written with its zone
				// offset, a form DateUtil.Parse reads back.
				heroine.fureai_full_recovery_date = DateUtil.DateTimeFromServerNow.AddMinutes(100).ToString("yyyy-MM-dd HH:mm:ss zzz");
				run.Do("touch ended 100 100");
			};
			// Owning both recovery items, the full one (2) is offered first, then the half one (1).
			foreach (int item in new[] { 2, 1 })
			{
				// A touch with no power opens the dialog naming a recovery item. While both items
				// are owned, item 2 is named first, and item 1 once item 2 is used up.
				tired();
				run.Do("touch began 100 100").Do("frames 5");
				Assert.Equal(DialogMessage.EmptyFureaiPowerToPresent("item" + item), Label("g_dialog_2btn/_contentsLabel"));
				// Yes, with the frames run here so that the present animation can be seen while it plays its events.
				StandInPlayer.Session.Find("g_dialog_2btn").SendMessage("OnYes");
				// Steps until the present animation is stable, within a limit of 600, so that its
				// item sprite can be read before Settle runs the rest.
				StepUntil(() => gPresentsUse.IsShowStableGadget, 600);
				Assert.Equal("item_id" + item, StandInPlayer.Session.Find("g_presents_use/itemSprite").GetComponent<UISprite>().spriteName);
				run.Session.Settle();
				// Her reply is the system voice at index 6 for her current mood, taken from the
				// metadata by heroine id.
				Assert.Equal(Voice(HeroinMetadata.Heroins[heroine.heroin_master_id].SystemVoiceIDs[6][heroine.mood_type]).voice_text, Label("g_talk_balloon/_textLabel"));
				CloseBalloon(run);
				Assert.Equal(0, ItemCount(item));
				// The full item refills the gauge, the half one (from none left) brings it to half.
				Assert.Equal(item == 2 ? "10/10" : "5/10", Label("g_parameter/fureaiLabel"));
				// The hand is shown again, so petting can go on after the item is used.
				Assert.True(StandInPlayer.Session.Find("s_naderu/_hand").activeSelf);
			}
			// Without them the shop is offered; no keeps the scene.
			tired();
			run.Do("touch began 100 100").Do("frames 5");
			// With no recovery item left, the dialog offers the shop instead, and no keeps the
			// petting scene.
			Assert.Equal(DialogMessage.EmptyFureaiPowerToShop(), Label("g_dialog_2btn/_contentsLabel"));
			run.Do("send g_dialog_2btn OnNo");
			Assert.Equal("s_naderu", StandInPlayer.Session.CurrentScene());
			Assert.True(StandInPlayer.Session.Find("s_naderu/_hand").activeSelf);
		}

		[Fact]
		public void VoiceListFromPettingShowsTheAlbumAndPlaysAnOwnedVoice()
		{
			var run = Naderu();
			HeroinData heroine = Player.GetInstance().current_heroin;
			// Gathers the heroine's voices in her current costume's album in sentence order. Only
			// the first two are given, so the album must count 02 of their total.
			int album = MasterData.GetMaster<HeroinCostumeMaster>(heroine.costume_id).album_id;
			HeroinVoiceMaster[] voices = MasterData.GetMasters<HeroinVoiceMaster>().Where(v => v.heroin_master_id == heroine.heroin_master_id && v.album_id == album).OrderBy(v => v.sentence_no).ToArray();
			Player.GetInstance().AddVoice(voices[0].heroin_voice_master_id);
			Player.GetInstance().AddVoice(voices[1].heroin_voice_master_id);
			run.Do("send s_naderu OnVoiceList");
			// The petting hit box is off while the album is open and on again once it closes.
			Assert.False(StandInPlayer.Session.Find("s_naderu/hit_box").activeSelf);
			Assert.Equal(string.Format("獲得数 02/{0:D2}", voices.Length), Label("g_voice_album/voice_window/anchor/offset/label_got_num"));
			string cell = "g_voice_album/voice_window/anchor/offset/scroll_area/scroll_voice/grid/voice_cell_{0:D5}/voice_btn";
			// Cells are numbered from zero, so no cell exists at an index equal to the voice
			// count. Tapping cells 1 and 2 plays only voices[1], because voices[2] is not owned.
			Assert.False(Has(string.Format(cell, voices.Length)));
			run.Do("tap " + string.Format(cell, 1)).Do("tap " + string.Format(cell, 2));
			Assert.True(run.Logged("VoicePlay. " + voices[1].label));
			Assert.False(run.Logged("VoicePlay. " + voices[2].label));
			run.Do("send g_voice_album OnWindowClose");
			Assert.False(Has("g_voice_album"));
			Assert.True(StandInPlayer.Session.Find("s_naderu/hit_box").activeSelf);
		}

		[Fact]
		public void GivingPresentsAppliesItemDoAndChangesTheMood()
		{
			var run = Home();
			Player player = Player.GetInstance();
			HeroinData heroine = player.current_heroin;
			bool done = false;
			Action<int> give = item =>
			{
				// Starts the present coroutine on the player with a callback that sets done, then
				// runs ten frames.
				done = false;
				player.StartCoroutine(player.StartPresentProcess(item, new CallbackCallable(() => done = true)));
				run.Do("frames 10");
			};
			// Item 9 makes her mood 3, item 8 mood 4.
			foreach (int item in new[] { 9, 8 })
			{
				Assert.True(Player.CheckItemPresent(item));
				give(item);
				run.Session.Settle();
				// Subtracting the item from 12 gives the resulting mood: 3 for item 9 and 4 for
				// item 8.
				Assert.Equal(12 - item, heroine.mood_type);
				Assert.Equal(0, ItemCount(item));
				Assert.Equal(Voice(HeroinMetadata.Heroins[heroine.heroin_master_id].SystemVoiceIDs[6][heroine.mood_type]).voice_text, Label("g_talk_balloon/_textLabel"));
				CloseBalloon(run);
				run.Do("wait 3");
				Assert.True(done);
			}
			Assert.True(run.Logged("DereDere!!"));
			// Item 5 starts the move boost: its timer shows the item's ten minutes.
			give(5);
			run.Session.Settle();
			CloseBalloon(run);
			Assert.True(StandInPlayer.Session.Find("g_parameter/moveBoost").activeSelf);
			Assert.Equal("10", Label("g_parameter/moveBoostLabel"));
			// A present that would not change her mood is refused; one she no longer has is reported.
			PlayerData.AddData(new ItemData { item_data_id = player.GetItemDataNewDataId(), item_master_id = 8, status = 1 });
			Assert.False(Player.CheckItemPresent(8));
			// For item 8's type, the cannot-present message is the same-mood one.
			Assert.Equal(DialogMessage.CanNotPresentBecauseSameMood(), DialogMessage.CanNotPresent(MasterData.GetMaster<ItemMaster>(8).item_type));
			// Item 9 was used up earlier, so giving it now reports that it is not held. OK ends
			// the process with its callback run and the mood still at 4.
			give(9);
			Assert.Equal("item9を所持していません", Label("g_dialog_2btn/_contentsLabel"));
			run.Do("send g_dialog_2btn OnOk");
			Assert.True(done);
			Assert.Equal(4, heroine.mood_type);
		}

		[Fact]
		public void PresentConfirmationShowsTheItemAndRejectsAnUnknownOne()
		{
			var run = Home();
			int yes = 0;
			foreach (int item in new[] { 9, 10 })
			{
				// Item 9 is confirmed with yes and item 10 declined with no. Only the yes callback
				// counts, so yes ends at 1.
				gDialogRecover.OpenDialog(DialogTitle.Present, item, new CallbackCallable(() => yes++), null);
				run.Do("frames 5");
				ItemMaster master = MasterData.GetMaster<ItemMaster>(item);
				Assert.Equal(DialogMessage.Present(master.name, master.description), Label("g_dialog_recover/contentsLabel"));
				Assert.Equal("item_id" + item, StandInPlayer.Session.Find("g_dialog_recover/itemSprite").GetComponent<UISprite>().spriteName);
				run.Do("send g_dialog_recover " + (item == 9 ? "OnYesClick" : "OnNoClick"));
				Assert.False(Has("g_dialog_recover"));
			}
			Assert.Equal(1, yes);
			// An id with no master opens the two-button dialog with a not-found message instead of
			// the recover dialog.
			gDialogRecover.OpenDialog(DialogTitle.Present, 99, new CallbackCallable(() => yes++), null);
			run.Do("frames 5");
			Assert.False(Has("g_dialog_recover"));
			Assert.Equal("該当アイテムなし[99]", Label("g_dialog_2btn/_contentsLabel"));
		}
	}
}
