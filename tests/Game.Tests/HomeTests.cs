using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// From the title through the policy page and s_loading_l to the home screen (s_main) and what it shows.
	public class HomeTests
	{
		internal static string Hook
		{
			get { return (string)typeof(sWebView).GetField("HookScheme", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		internal static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
		}

		/// A new run of the game (sMain's once-per-run flags cleared) at the title, with the tutorial marked as done
		/// (the tutorial is another issue's walk), up to the policy page; on the given data folder if one is given.
		internal static GameRun ToPolicyPage(string dataFolder = null)
		{
			SetStatic(typeof(sMain), "_news_show", false);
			SetStatic(typeof(sMain), "_begining_voice", false);
			var run = new GameRun(dataFolder: dataFolder).Start("s_title");
			Player.GetInstance().user.finished_step = gTutorial.EventUpdate.FINAL_STEP;
			return run.Do("wait 0.5").Do("send s_title OnStartButton");
		}

		/// Closes the web page through its hook URL without running further frames.
		internal static void CloseWebView()
		{
			GameObject.Find("__WebView__").SendMessage("CallOnURL", Hook + "close");
		}

		/// Up to the home screen: the policy page and, on the first entry of a run, the news page are closed.
		internal static GameRun ToHome(string dataFolder = null)
		{
			var run = ToPolicyPage(dataFolder).Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			Assert.Equal(GameSettings.WEBVIEW_URL_NEWS, sWebView.ToAccessUrl);
			return run;
		}

		internal static bool StepUntil(Func<bool> done, int maxFrames = 1200)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Engine.Step();
			}
			return done();
		}

		internal static UILabel Label(string path) { return StandInPlayer.Session.Find(path).GetComponent<UILabel>(); }

		/// Closes the news page, up to the routine check's windows.
		static GameRun ThroughRoutineCheck(GameRun run)
		{
			return run.Do("send __WebView__ CallOnURL " + Hook + "close");
		}

		/// The home screen at rest: the routine check's windows closed and the greeting tapped away.
		internal static GameRun AtRest()
		{
			var run = ToHome().Do("send __WebView__ CallOnURL " + Hook + "close")
				.Do("send g_bonus_window OnWindowClose").Do("send g_dialog_distribute OnOk");
			run.Do("wait 0.6").Do("touch began 10 10").Do("frames 2");
			Assert.False(gTalkBalloon.IsPlaying());
			return run;
		}

		[Fact]
		public void PolicyPageClosedByItsHookGoesThroughLoadingToTheHomeScreen()
		{
			var run = ToPolicyPage();
			run.Do("send __WebView__ CallOnURL http://example.invalid/other");
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			GameObject policyView = GameObject.Find("__WebView__");
			run.Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.False(policyView);
			Assert.Equal(new[] { "s_webview", "s_loading_l", "s_main" }, Engine.LevelRequests.SkipWhile(l => l != "s_webview").Take(3));
		}

		[Fact]
		public void HomeScreenShowsTheCurrentHeroineFromTheMasters()
		{
			ToHome();
			HeroinData heroin = Player.GetInstance().current_heroin;
			Assert.Equal(MasterData.GetMaster<HeroinMaster>(heroin.heroin_master_id).fullname, Label("g_status/_heroinNameLabel").text);
			Assert.Equal(heroin.lv.ToString(), Label("g_status/_heroinLvLabel").text);
			Assert.Equal(heroin.fureai_max + "/" + heroin.fureai_max, Label("g_parameter/fureaiLabel").text);
			Assert.Equal(heroin.action_max + "/" + heroin.action_max, Label("g_parameter/actionLabel").text);
		}

		[Fact]
		public void RoutineCheckShowsTheLoginBonusThenTheReceivedItemsThenTheGreeting()
		{
			var run = ThroughRoutineCheck(ToHome());
			Assert.Equal("9日連続中！", Label("g_bonus_window/messageLabel1").text);
			Assert.True(UnityEngine.Object.FindObjectOfType<gBonusWindow>().stampObject.All(s => s.activeSelf));

			run.Do("send g_bonus_window OnWindowClose");
			Assert.False(gBonusWindow.IsValidGadget);
			Assert.Equal(new[] { "テスト１", "アイテム１ 一個", "アイテム２ 一個", "テスト２", "アイテム１ 一個", "アイテム２ 一個" },
				Enumerable.Range(0, 6).Select(i => Label(string.Format("scroll_text/offset/label_{0:D4}", i)).text));

			run.Do("send g_dialog_distribute OnOk");
			Assert.False(gDialogDistribute.IsValidGadget);
			HeroinData heroin = Player.GetInstance().current_heroin;
			var greeting = MasterData.FindMaster<HeroinVoiceMaster>(HeroinMetadata.Heroins[heroin.heroin_master_id].SystemVoiceIDs[0][heroin.mood_type]);
			Assert.Equal(greeting.voice_text, Label("g_talk_balloon/_textLabel").text);
			Assert.True(run.Logged("VoicePlay. " + greeting.label));
		}

		[Fact]
		public void LoginBonusWindowWithoutOneSlotPerDayShowsNoLabels()
		{
			var run = ToHome();
			Engine.Wiring.Remove("gBonusWindow.itemSprite");
			run.Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.True(run.Logged("Wrogn args."));
			Assert.Equal("", Label("g_bonus_window/messageLabel1").text ?? "");
		}

		[Fact]
		public void TalkBalloonClosesOnATapOnlyAfterHalfASecond()
		{
			var run = ThroughRoutineCheck(ToHome()).Do("send g_bonus_window OnWindowClose");
			GameObject.Find("g_dialog_distribute").SendMessage("OnOk");
			Assert.True(StepUntil(() => gTalkBalloon.IsPlaying()));
			run.Do("touch began 10 10");
			Assert.True(gTalkBalloon.IsPlaying());
			run.Do("wait 0.6").Do("touch began 10 10").Do("frames 2");
			Assert.False(gTalkBalloon.IsPlaying());
		}

		[Fact]
		public void HintBannerOpensAfterTenIdleSecondsAndClosesOnATap()
		{
			var run = AtRest().Do("wait 9.5");
			Assert.False(gNavigation.IsPlaying());
			run.Do("wait 1");
			Assert.True(gNavigation.IsPlaying());
			Assert.NotEmpty(Label("g_navigation/_textLabel").text);
			run.Do("touch began 10 10").Do("frames 2");
			Assert.False(gNavigation.IsPlaying());
		}

		[Fact]
		public void UnderButtonShopWaitsForTheRoutineCheckThenGoesToTheShopMenu()
		{
			// The routine check holds a hit guard while its windows are open.
			var run = ToHome().Do("send __WebView__ CallOnURL " + Hook + "close").Do("send g_under_buttons OnShop");
			Assert.DoesNotContain("s_shop_menu", Engine.LevelRequests);
			run.Do("send g_bonus_window OnWindowClose").Do("send g_dialog_distribute OnOk").Do("send g_under_buttons OnShop");
			Assert.DoesNotContain("s_shop_menu", Engine.LevelRequests);
			run.Do("touch began 10 10").Do("frames 2").Do("send g_under_buttons OnShop");
			Assert.Equal("s_shop_menu", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void StatusLevelUpShowsTheEffectAndDialogThenTheNextLevel()
		{
			var run = AtRest();
			HeroinData heroin = Player.GetInstance().current_heroin;
			var next = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin.heroin_master_id, heroin.lv + 1);
			heroin.friendship_value = next.need_friendship_value;
			heroin.lv = next.heroin_lv;
			gStatus status = gStatus.GetInstance();
			status.StartCoroutine(status.StartEffect());
			Assert.True(StepUntil(() => gDialog2btn.IsShowStableGadget));
			Assert.Equal((next.heroin_lv - 1).ToString(), Label("g_status/_heroinLvLabel").text);
			run.Do("send g_dialog_2btn OnOk");
			Assert.Equal(next.heroin_lv.ToString(), Label("g_status/_heroinLvLabel").text);
			Assert.False(status.IsEffect);
		}

		[Fact]
		public void ParameterLabelEasesToTheNewValueOnForceUpdate()
		{
			var run = AtRest();
			Player.GetInstance().current_heroin.move_value = 30;
			gParameter.ForceUpdate();
			run.Do("frames 1");
			Assert.NotEqual("30", Label("g_parameter/moveLabel").text);
			run.Do("wait 3");
			Assert.Equal("30", Label("g_parameter/moveLabel").text);
		}

		[Fact]
		public void CharacterShowsTheEquippedCostumesBundle()
		{
			var run = AtRest();
			HeroinData heroin = Player.GetInstance().current_heroin;
			int costume = Player.GetInstance().GetEquipCosutumeData(heroin.heroin_master_id).heroin_costume_master_id;
			Assert.True(run.Logged(string.Format("AssetBundleLoad:True, name=chr{0:D2}_{1:D3}", heroin.heroin_master_id, costume)));
			Assert.NotNull(StandInPlayer.Session.Find("g_character/character/anchor/offset/chara"));
		}

		[Fact]
		public void InlineEffectEndsWhenItsGadgetIsGone()
		{
			AtRest();
			sMain main = UnityEngine.Object.FindObjectOfType<sMain>();
			bool ended = false;
			main.StartCoroutine(Run(gInlineEffect.StartEffect(gInlineEffect.EffectType.LEVELUP, 0.5f), () => ended = true));
			Assert.True(StepUntil(() => gInlineEffect.IsShowStableGadget));
			Assert.False(ended);
			Assert.True(StepUntil(() => ended));
			Assert.False(gInlineEffect.IsValidGadget);
		}

		static IEnumerator Run(IEnumerator inner, Action after)
		{
			while (inner.MoveNext()) yield return inner.Current;
			after();
		}

		[Fact]
		public void LoadingIndicatorShowsWhileTheRoutineCheckRequestRuns()
		{
			ToHome();
			CloseWebView();
			Assert.True(StepUntil(() => StandInPlayer.Session.Find("g_loading_s/loadingObject")?.activeSelf == true));
			Assert.True(StepUntil(() => gBonusWindow.IsValidGadget));
			Assert.True(StepUntil(() => !StandInPlayer.Session.Find("g_loading_s/loadingObject").activeSelf));
			Assert.False(gLoadings.IsShowGadget());
		}

		[Fact]
		public void FullHitGuardIsOnWhileItsCountIsAboveZero()
		{
			var run = AtRest();
			GameObject guard = StandInPlayer.Session.Find("g_full_hit_guard/full_hit_guard");
			Assert.False(guard.activeSelf);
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
