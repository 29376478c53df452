/*
 * Each fact starts a fresh GameRun, reaches s_menu through the home screen's under-buttons, then
 * sends the menu's handlers and checks the current scene, the objects found by path and the error
 * lines in Engine.Log. Remote facts can replace the ranking_get reply before reaching home, which
 * drives the ranking screen's tabs, totals, week buttons and rows. In local mode the ranking
 * screen opens without those reply-driven parts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// The menu scene s_menu from the under buttons, and the ranking, credits and serial-input scenes it opens (S19-S22).
	public class MenuTests
	{
		static string Current { get { return StandInPlayer.Session.CurrentScene(); } }

		static GameObject Find(string path) { return StandInPlayer.Session.Find(path); }

		static GameRun ToMenu()
		{
			var run = new GameRun().Home().Do("send g_under_buttons OnMenu");
			Assert.Equal("s_menu", Current);
			return run;
		}

		/// A remote run whose server answers ranking/get/ with the given reply (the other replies as shipped),
		/// from the title to the home screen and the menu.
		static GameRun RemoteToMenu(string rankingReply = null)
		{
			var run = new GameRun(remote: true);
			// Reply copies the shipped replies into this run's data folder and overwrites only
			// ranking_get there, so the next run starts from the shipped reply again.
			if (rankingReply != null) run.Reply("ranking_get", rankingReply);
			return run.Home().Do("send g_under_buttons OnMenu");
		}

		[Fact]
		public void UnderButtonsMenuOpensTheMenuAndPressedThereGoesBackHome()
		{
			var run = ToMenu();
			Assert.NotNull(Find("s_menu").GetComponent<sMenu>());
			// The same OnMenu, sent while the menu is open, returns to the home screen.
			run.Do("send g_under_buttons OnMenu");
			Assert.Equal("s_main", Current);
		}

		[Fact]
		public void LocalRankingShowsTheBareScreenAndClosesToTheMenu()
		{
			var run = ToMenu().Do("send s_menu OnRanking");
			Assert.Equal("s_ranking", Current);
			Assert.True(Find("s_ranking/ranking").activeSelf);
			// In local mode panel D, which holds the totals label in remote mode, is absent.
			Assert.Null(Find("s_ranking/ranking/anchor/offset/D"));
			run.Do("send s_ranking OnCloseClick");
			Assert.Equal("s_menu", Current);
		}

		[Fact]
		public void CreditsShowTheStaffListFromTheTopAndCloseToTheMenu()
		{
			var run = ToMenu().Do("send s_menu OnCredit");
			Assert.Equal("s_credit", Current);
			Assert.StartsWith("\n◇原作◇\n", Label("s_credit/scroll_text/Label"));
			// A scroll value of 0 is the top of the staff list.
			Assert.Equal(0f, Find("s_credit/scroll_bar").GetComponent<UIScrollBar>().scrollValue);
			run.Do("send s_credit OnCloseClick");
			Assert.Equal("s_menu", Current);
		}

		[Fact]
		public void SerialInputClosesBackToTheMenu()
		{
			var run = ToMenu().Do("send s_menu OnSerialInput");
			Assert.Equal("s_serial_input_window", Current);
			run.Do("send s_serial_input_window OnCloseClick");
			Assert.Equal("s_menu", Current);
		}

		[Fact]
		public void BuyCardMenuLoadsAndDoesNothing()
		{
			// The scene is started directly and run for 30 frames; it must build no children and
			// log no error.
			var run = new GameRun().Start("s_buy_card_menu").Do("frames 30");
			Assert.IsType<sBuyCardMenu>(SceneManager.GetInstance().GetCurrentScene());
			Assert.Equal(0, Find("s_buy_card_menu").transform.childCount);
			Assert.Equal(0, run.CountLogged("[error]"));
		}

		[Fact]
		public void RemoteRankingReplyGivesTheSortedHeroineTabsYourRankAndTheWeekButtons()
		{
			var run = RemoteToMenu().Do("send s_menu OnRanking");
			Assert.Equal("s_ranking", Current);
			Assert.True(Find("s_ranking/ranking").activeSelf);
			// Only the open heroines (the masters hold two), the higher total first.
			Assert.Equal("ranking_face_02_01", Find("s_ranking/ranking/anchor/offset/C/1").GetComponent<UIImageButton>().normalSprite);
			Assert.Equal("ranking_face_01_01", Find("s_ranking/ranking/anchor/offset/C/2").GetComponent<UIImageButton>().normalSprite);
			Assert.False(Find("s_ranking/ranking/anchor/offset/C/3").activeSelf);
			Assert.True(Find("s_ranking/ranking/anchor/offset/D/1").activeSelf);
			Assert.Equal("全体合計 PT: 190\nあなたの順位: 3位\nあなたの PT: 40", Label("s_ranking/ranking/anchor/offset/D/label_"));
			// This week is shown, so only last week's button takes a click; last week has entries, so it is shown.
			Assert.False(Find("s_ranking/ranking/anchor/offset/B/btn_0").GetComponent<Collider>().enabled);
			Assert.True(Find("s_ranking/ranking/anchor/offset/B/btn_1").GetComponent<Collider>().enabled);
			Assert.True(Find("s_ranking/ranking/anchor/offset/B/btn_1").activeSelf);
			// The rows of the first heroine (50, 50, 40, 30, 20): tied ranks, the top-three bars, then the stripes.
			for (int i = 0; i < 5; i++)
			{
				// Rows are named from item_slotx_0000 onward. Equal points share a rank and the
				// next rank skips: 50, 50, 40 give 1, 1, 3. The bar sprite follows the rank, so
				// the two first rows use ranking_bar_01 and the 40 row ranking_bar_03.
				GameObject row = Find("s_ranking/ranking/anchor/offset/E/scroll_area/grid/item_slotx_000" + i);
				Assert.Equal(new[] { "1位 PT", "1位 PT", "3位 PT", "4位 PT", "5位 PT" }[i], row.transform.Find("label_a").GetComponent<UILabel>().text);
				Assert.Equal(new[] { "50", "50", "40", "30", "20" }[i], row.transform.Find("label_b").GetComponent<UILabel>().text);
				Assert.Equal("ranking_bar_0" + new[] { 1, 1, 3, 4, 5 }[i], row.transform.Find("ranking_bar_01").GetComponent<UISprite>().spriteName);
			}
			Assert.Equal(0, run.CountLogged("[error]"));
		}

		/// A ranking/get reply whose two weeks give every heroine the same scores, none of them the player's.
		static string SameRankingEveryWeek(string scores)
		{
			// Each heroine gets the given comma-separated scores as her ranking, with zero totals;
			// the week repeats her under heroin1 to heroin5, and both weeks are the same.
			string heroine = "{\"ranking\": [" + scores + "], \"total_point\": 0, \"your_point\": 0, \"your_rank\": 0}";
			string week = "{" + string.Join(", ", Enumerable.Range(1, 5).Select(i => "\"heroin" + i + "\": " + heroine)) + "}";
			return "{\"this_week\": " + week + ", \"last_week\": " + week + "}";
		}

		[Fact]
		public void RankingHidesTheLastWeekButtonWhenLastWeekIsEmpty()
		{
			RemoteToMenu(SameRankingEveryWeek("")).Do("send s_menu OnRanking");
			Assert.False(Find("s_ranking/ranking/anchor/offset/B/btn_1").activeSelf);
			// A your_rank of 0 shows as a dash in place of a number.
			Assert.Equal("全体合計 PT: 0\nあなたの順位: - 位\nあなたの PT: 0", Label("s_ranking/ranking/anchor/offset/D/label_"));
		}

		[Fact]
		public void ARankingToppedByNoPointsShowsEveryRowAtTheFirstRank()
		{
			// Two zero scores: a top score of 0 still gives both rows rank 1 and the first bar,
			// with no error logged.
			var run = RemoteToMenu(SameRankingEveryWeek("0, 0")).Do("send s_menu OnRanking");
			for (int i = 0; i < 2; i++)
			{
				GameObject row = Find("s_ranking/ranking/anchor/offset/E/scroll_area/grid/item_slotx_000" + i);
				Assert.Equal("1位 PT", row.transform.Find("label_a").GetComponent<UILabel>().text);
				Assert.Equal("ranking_bar_01", row.transform.Find("ranking_bar_01").GetComponent<UISprite>().spriteName);
			}
			Assert.Equal(0, run.CountLogged("[error]"));
		}

		[Fact]
		public void RankingErrorShowsTheDialogThenGoesBackToTheMenu()
		{
			var run = RemoteToMenu("{\"status\": 1234}").Do("send s_menu OnRanking");
			// Status 1234 maps to the generic error with its result code; the ranking panel stays
			// inactive and OK leads back to the menu.
			Assert.Equal("通信エラーが発生しました。\n(ResultCode:1234)", Label("g_dialog_2btn/_contentsLabel"));
			Assert.False(Find("s_ranking/ranking").activeSelf);
			run.Do("send g_dialog_2btn OnOk");
			Assert.Equal("s_menu", Current);
		}
	}
}
