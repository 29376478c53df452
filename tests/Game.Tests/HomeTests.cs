/*
 * Each fact starts a fresh GameRun, drives it with player commands (wait, send, touch, frames) and
 * then checks the current scene, labels found by path, Engine.Log and the player's data.
 * ToNewsPage and ThroughRoutineCheck chain the two hook closes that lead into the home screen. The
 * first ends the policy page and, on the first entry of a run, opens the news page. The second
 * ends the news page and starts the routine check, whose login bonus, received-items dialog and
 * greeting balloon come in that order. Where a state only holds for some frames, a fact sends a
 * message directly and steps with StepUntil.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// From the title through the policy page and s_loading_l to the home screen (s_main) and what it shows.
	public class HomeTests
	{
		/// Closes the web page through its hook URL without running further frames.
		internal static void CloseWebView()
		{
			// SendMessage runs the handler at once without stepping the engine, so the caller can
			// watch what the following frames show, such as the loading indicator.
			GameObject.Find("__WebView__").SendMessage("CallOnURL", Hook + "close");
		}

		/// Up to the home screen, which opens the news page on the first entry of a run.
		static GameRun ToNewsPage()
		{
			var run = new GameRun().PolicyPage().Do("send __WebView__ CallOnURL " + Hook + "close");
			// The same close that leaves the policy page lands on s_webview again, now pointed at
			// the news URL, because the home screen opens it on this first entry of the run.
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			Assert.Equal(GameSettings.WEBVIEW_URL_NEWS, sWebView.ToAccessUrl);
			return run;
		}

		/// Closes the news page, up to the routine check's windows.
		static GameRun ThroughRoutineCheck(GameRun run)
		{
			return run.Do("send __WebView__ CallOnURL " + Hook + "close");
		}

		[Fact]
		public void PolicyPageClosedByItsHookGoesThroughLoadingToTheHomeScreen()
		{
			var run = new GameRun().PolicyPage();
			// A URL other than the hook leaves the policy page open; the view object is kept so
			// that its destruction can be checked after the hook close.
			run.Do("send __WebView__ CallOnURL http://example.invalid/other");
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			GameObject policyView = GameObject.Find("__WebView__");
			run.Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.False(policyView);
			// SkipWhile drops the level requests made before the policy page, so the next three
			// give the order of the scenes that followed it.
			Assert.Equal(new[] { "s_webview", "s_loading_l", "s_main" }, Engine.LevelRequests.SkipWhile(l => l != "s_webview").Take(3));
		}

		[Fact]
		public void NewsPageStaysUpOnAPageMessageOtherThanClose()
		{
			// A page message other than close leaves the news page up; the close message then
			// destroys the view and the home screen remains.
			var run = ToNewsPage().Do("send __WebView__ CallFromJS open");
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			GameObject view = GameObject.Find("__WebView__");
			Assert.True(view);
			run.Do("send __WebView__ CallFromJS close");
			Assert.False(view);
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void HomeScreenShowsTheCurrentHeroineFromTheMasters()
		{
			ToNewsPage();
			HeroinData heroin = Player.GetInstance().current_heroin;
			Assert.Equal(MasterData.GetMaster<HeroinMaster>(heroin.heroin_master_id).fullname, Label("g_status/_heroinNameLabel"));
			Assert.Equal(heroin.lv.ToString(), Label("g_status/_heroinLvLabel"));
			// On a fresh run each value starts at its maximum, so both sides of the slash show the
			// max.
			Assert.Equal(heroin.fureai_max + "/" + heroin.fureai_max, Label("g_parameter/fureaiLabel"));
			Assert.Equal(heroin.action_max + "/" + heroin.action_max, Label("g_parameter/actionLabel"));
		}

		[Fact]
		public void RoutineCheckShowsTheLoginBonusThenTheReceivedItemsThenTheGreeting()
		{
			var run = ThroughRoutineCheck(ToNewsPage());
			Assert.Equal("9日連続中！", Label("g_bonus_window/messageLabel1"));
			Assert.True(UnityEngine.Object.FindObjectOfType<gBonusWindow>().stampObject.All(s => s.activeSelf));

			run.Do("send g_bonus_window OnWindowClose");
			Assert.False(gBonusWindow.IsValidGadget);
			// The received-items list fills labels from label_0000 onward; {0:D4} pads the index,
			// so i = 3 reads label_0003.
			Assert.Equal(new[] { "テスト１", "アイテム１ 一個", "アイテム２ 一個", "テスト２", "アイテム１ 一個", "アイテム２ 一個" },
				Enumerable.Range(0, 6).Select(i => Label(string.Format("scroll_text/offset/label_{0:D4}", i))));

			run.Do("send g_dialog_distribute OnOk");
			Assert.False(gDialogDistribute.IsValidGadget);
			HeroinData heroin = Player.GetInstance().current_heroin;
			// The greeting is the heroine's first system voice set, indexed by her mood type; its
			// text must be on the balloon and its label in the log.
			var greeting = MasterData.FindMaster<HeroinVoiceMaster>(HeroinMetadata.Heroins[heroin.heroin_master_id].SystemVoiceIDs[0][heroin.mood_type]);
			Assert.Equal(greeting.voice_text, Label("g_talk_balloon/_textLabel"));
			Assert.True(run.Logged("VoicePlay. " + greeting.label));
		}

		[Fact]
		public void LoginBonusWindowWithoutOneSlotPerDayShowsNoLabels()
		{
			var run = ToNewsPage();
			// Without the itemSprite wiring the window has no slot per day, so it logs its
			// argument error and leaves the message label unset; the ?? reads a null text as
			// empty.
			Engine.Wiring.Remove("gBonusWindow.itemSprite");
			run.Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.True(run.Logged("Wrogn args."));
			Assert.Equal("", Label("g_bonus_window/messageLabel1") ?? "");
		}

		[Fact]
		public void TalkBalloonClosesOnATapOnlyAfterHalfASecond()
		{
			var run = ThroughRoutineCheck(ToNewsPage()).Do("send g_bonus_window OnWindowClose");
			// OnOk is sent without running frames, so StepUntil can wait for the balloon to start
			// before the early tap.
			GameObject.Find("g_dialog_distribute").SendMessage("OnOk");
			Assert.True(StepUntil(() => gTalkBalloon.IsPlaying()));
			run.Do("touch began 10 10");
			// A tap at once is ignored; after 0.6 s, past the half second, the next tap closes the
			// balloon within two frames.
			Assert.True(gTalkBalloon.IsPlaying());
			run.Do("wait 0.6").Do("touch began 10 10").Do("frames 2");
			Assert.False(gTalkBalloon.IsPlaying());
		}

		[Fact]
		public void HintBannerOpensAfterTenIdleSecondsAndClosesOnATap()
		{
			var run = new GameRun().Home().Do("wait 8.5"); // Home() waits a second after the greeting's tap: 9.5 s idle
			Assert.False(gNavigation.IsPlaying());
			// 8.5 s plus the second Home waits makes 9.5 s, still short of ten; one more second,
			// 10.5 s, opens the hint banner.
			run.Do("wait 1");
			Assert.True(gNavigation.IsPlaying());
			Assert.NotEmpty(Label("g_navigation/_textLabel"));
			run.Do("touch began 10 10").Do("frames 2");
			Assert.False(gNavigation.IsPlaying());
		}

		[Fact]
		public void UnderButtonShopWaitsForTheRoutineCheckThenGoesToTheShopMenu()
		{
			// The routine check holds a hit guard while its windows are open.
			var run = ToNewsPage().Do("send __WebView__ CallOnURL " + Hook + "close").Do("send g_under_buttons OnShop");
			// The first OnShop comes while the bonus window is open; after it and the dialog
			// close, the greeting balloon still blocks the second; only once the tap closes the
			// balloon does the third reach the shop.
			Assert.DoesNotContain("s_shop_menu", Engine.LevelRequests);
			run.Do("send g_bonus_window OnWindowClose").Do("send g_dialog_distribute OnOk").Do("send g_under_buttons OnShop");
			Assert.DoesNotContain("s_shop_menu", Engine.LevelRequests);
			run.Do("touch began 10 10").Do("frames 2").Do("send g_under_buttons OnShop");
			Assert.Equal("s_shop_menu", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void ParameterLabelEasesToTheNewValueOnForceUpdate()
		{
			var run = new GameRun().Home();
			Player.GetInstance().current_heroin.move_value = 30;
			// The label eases toward the new value, so one frame later it is not yet 30 and after
			// three seconds it is.
			gParameter.ForceUpdate();
			run.Do("frames 1");
			Assert.NotEqual("30", Label("g_parameter/moveLabel"));
			run.Do("wait 3");
			Assert.Equal("30", Label("g_parameter/moveLabel"));
		}

		[Fact]
		public void CharacterShowsTheEquippedCostumesBundle()
		{
			var run = new GameRun().Home();
			HeroinData heroin = Player.GetInstance().current_heroin;
			int costume = Player.GetInstance().GetEquipCosutumeData(heroin.heroin_master_id).heroin_costume_master_id;
			// The bundle name pads the heroine id to two digits and the costume id to three:
			// heroine 1 in costume 5 gives chr01_005.
			Assert.True(run.Logged(string.Format("AssetBundleLoad:True, name=chr{0:D2}_{1:D3}", heroin.heroin_master_id, costume)));
			Assert.NotNull(StandInPlayer.Session.Find("g_character/character/anchor/offset/chara"));
		}

		[Fact]
		public void InlineEffectPlaysItsOutClipAndEndsWhenItsGadgetIsGone()
		{
			new GameRun().Home();
			sMain main = UnityEngine.Object.FindObjectOfType<sMain>();
			Animation clips = StandInPlayer.Session.Find(gInlineEffect.GADGET_SCENE_NAME).transform.Find("levelup").GetComponent<Animation>();
			// Gives the levelup animation 0.3 s in and out clips, so both phases of the effect
			// take a known time.
			foreach (string clip in new[] { "levelup_in", "levelup_out" }) clips.AddClip(new AnimationClip { length = 0.3f }, clip);
			bool ended = false;
			main.StartCoroutine(Run(gInlineEffect.StartEffect(gInlineEffect.EffectType.LEVELUP, 0.5f), () => ended = true));
			// The order is checked in steps: the stable gadget shows while the coroutine still
			// runs, then the out clip plays, then the coroutine ends with the gadget gone.
			Assert.True(StepUntil(() => gInlineEffect.IsShowStableGadget));
			Assert.False(ended);
			Assert.True(StepUntil(() => clips.IsPlaying("levelup_out")));
			Assert.True(StepUntil(() => ended));
			Assert.False(gInlineEffect.IsValidGadget);
		}

		/// <summary>
		/// Passes each value the inner coroutine yields on to Unity's scheduler, then calls after
		/// once, when MoveNext returns false.
		/// </summary>
		static IEnumerator Run(IEnumerator inner, Action after)
		{
			while (inner.MoveNext()) yield return inner.Current;
			after();
		}

		[Fact]
		public void LoadingIndicatorShowsWhileTheRoutineCheckRequestRuns()
		{
			ToNewsPage();
			CloseWebView();
			// The ?. and == true let the check read false while the loading gadget's object does
			// not exist yet.
			Assert.True(StepUntil(() => StandInPlayer.Session.Find("g_loading_s/loadingObject")?.activeSelf == true));
			Assert.True(StepUntil(() => gBonusWindow.IsValidGadget));
			Assert.True(StepUntil(() => !StandInPlayer.Session.Find("g_loading_s/loadingObject").activeSelf));
			Assert.False(gLoadings.IsShowGadget());
		}

		[Fact]
		public void FullHitGuardIsOnWhileItsCountIsAboveZero()
		{
			var run = new GameRun().Home();
			GameObject guard = StandInPlayer.Session.Find("g_full_hit_guard/full_hit_guard");
			Assert.False(guard.activeSelf);
			// Each EnableHitGuard returns its own handle, and the guard stays on until every
			// handle is disabled: two on, then one off keeps it on, then both off turns it off.
			var one = gFullHitGuard.EnableHitGuard(UnityEngine.Object.FindObjectOfType<sMain>());
			var two = gFullHitGuard.EnableHitGuard(UnityEngine.Object.FindObjectOfType<sMain>());
			Assert.True(guard.activeSelf);
			gFullHitGuard.DisableHitGuard(one);
			Assert.True(guard.activeSelf);
			gFullHitGuard.DisableHitGuard(two);
			Assert.False(guard.activeSelf);
		}
	}
}
