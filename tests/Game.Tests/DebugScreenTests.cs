/*
 * Starts debug and demo scenes or single gadgets on their own and checks what they log, request or
 * show. The checks cover the boot menu's startup calls and level chain, a dialog demo, a JSON
 * self-test, the debug player view, the ticket mix export, a panel's preview data, the fade, three
 * effects, the debug window and two info labels. Each test builds a fresh GameRun and reads
 * Engine.Log, Engine.LevelRequests or label text afterwards. The fade check steps the engine
 * against the wall clock, with a five-second limit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// T01-T03, T08, T09, S23 and the effect and debug gadgets G29-G32, G35-G37.
	public class DebugScreenTests
	{
		[Fact]
		public void BootMenuWaitsForTheSoundDriverThenGoesToTheLogo()
		{
			// Start runs boot_menu until it settles. The plugin lines in the log, with their
			// "[log] " prefix cut off, must be exactly these three calls in this order.
			var run = new GameRun().Start("boot_menu");
			Assert.Equal(new[] { "FoxPlugin.sendStartSession()", "FoxPlugin.sendConversion(\"default\")", "FoxPlugin.sendLtv(1488)" },
				Engine.Log.Where(l => l.Contains("FoxPlugin.")).Select(l => l.Substring("[log] ".Length)));
			Assert.True(run.Logged("SetVoiceVolume. 1vol"));
			// Without any input, the boot goes on from the menu to the logo scene and then to the
			// title, and the level requests record that order.
			Assert.Equal(new[] { "boot_menu", "s_garvetra_logo", "s_title" }, Engine.LevelRequests);
			// Collects the BootMenuItem attributes on the menu's non-public instance methods.
			// Their indexes, once sorted, must be exactly 2 through 9, each appearing once.
			var items = typeof(BootMenu).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
				.Select(m => m.GetCustomAttribute<BootMenuItemAttribute>()).Where(a => a != null).ToList();
			Assert.Equal(Enumerable.Range(2, 8), items.Select(a => a.Index).OrderBy(i => i));
		}

		[Fact]
		public void BootMenuStartMainItemLoadsTheMainScene()
		{
			var run = new GameRun();
			// The scene is started through the session with a second argument of 0 rather than
			// through Start. After StartMain, a single Engine.Step leaves only the menu and the
			// main scene in the level requests.
			run.Session.Start("boot_menu", 0);
			StandInPlayer.Session.Find("boot_menu").SendMessage("StartMain");
			Engine.Step();
			Assert.Equal(new[] { "boot_menu", "s_main" }, Engine.LevelRequests);
		}

		[Fact]
		public void DemoDialogWaitsForEachDialogInTurn()
		{
			var run = new GameRun().Start("demo_dialog_test");
			Assert.Equal("Title", Label("DemoDialog/label_index"));
			// Yes on the first dialog logs its result but not the last-result line, and the index
			// label moves to the next dialog. Only the no on the second dialog logs the last
			// result.
			run.Do("tap btn_yes");
			Assert.True(run.Logged("r = Yes"));
			Assert.False(run.Logged("Dialog.LastResult"));
			Assert.Equal("title-title", Label("DemoDialog/label_index"));
			run.Do("tap btn_no");
			Assert.True(run.Logged("Dialog.LastResult = No"));
		}

		[Fact]
		public void JsonSelfTestRoundTripsTheNullableField()
		{
			new GameRun().Start("json_util_test");
			var lines = Engine.Log.Where(l => l.StartsWith("[log] ")).ToList();
			// The self-test logs an empty message first. The three lines after it are the object
			// serialized with the nullable field null, the value 1, and the object serialized
			// again with the field set and Piyo true.
			int first = lines.IndexOf("[log] ");
			Assert.True(first >= 0);
			Assert.Contains("\"nullable\":null", lines[first + 1]);
			Assert.Equal("[log] 1", lines[first + 2]);
			Assert.Contains("\"nullable\":1", lines[first + 3]);
			Assert.Contains("\"Piyo\":true", lines[first + 3]);
		}

		[Fact]
		public void DebugPlayerViewMirrorsTheDataEverySixtyOneFrames()
		{
			new GameRun().Start("g_status");
			DebugPlayerView.Init();
			DebugPlayerView view = DebugPlayerView.Instance;
			// For the first 60 frames after Init, the view has copied nothing. The 61st frame
			// fills its heroine and ticket arrays to the current counts.
			Engine.Frames(60);
			Assert.Empty(view._heroin_datas);
			Engine.Frames(1);
			Assert.Equal(Player.GetInstance().heroins.Count, view._heroin_datas.Length);
			Assert.Equal(PlayerData.GetDatas<TicketData>().Count, view._ticket_datas.Length);
		}

		[Fact]
		public void TicketMixTableHasEveryUnorderedPairOnce()
		{
			var run = new GameRun();
			TicketMasterUtil.SaveTicketMixMasterData();
			// The table is written into the run's data folder. Its 465 lines must also number 465
			// once duplicates are dropped, so no line appears twice.
			string[] lines = File.ReadAllLines(Path.Combine(run.DataFolder, "ticketmix_master.txt"));
			Assert.Equal(465, lines.Length);
			Assert.Equal("1,1,1,1,1,1", lines[0]);
			Assert.Equal(465, lines.Distinct().Count());
		}

		[Fact]
		public void PanelLoadedAloneShowsItsPreviewData()
		{
			var run = new GameRun().Start("g_dialog_distribute");
			// Tree renders the gadget's object tree as text, and both quoted preview strings must
			// appear in it.
			string tree = run.Tree("g_dialog_distribute");
			Assert.Contains("\"テスト１\"", tree);
			Assert.Contains("\"テスト２\"", tree);
		}

		[Fact]
		public void FadeScreenReachesFullAlpha()
		{
			var run = new GameRun().Start("g_fade_screen");
			run.Do("send g_fade_screen Show");
			// The fade runs on the wall clock (one second).
			DateTime until = DateTime.Now.AddSeconds(5);
			while (!run.Logged("End show gadget. name:g_fade_screen") && DateTime.Now < until) Engine.Step();
			// The loop above waits up to five real seconds for the end-of-show line. Once it
			// stops, the panel's alpha must be exactly one.
			Assert.Equal(1f, StandInPlayer.Session.Find("g_fade_screen/fade_screen").GetComponent<UIPanel>().alpha);
		}

		[Theory]
		[InlineData("g_levelup")]
		[InlineData("g_success")]
		[InlineData("g_combo")]
		public void EffectDestroysItselfAfterItsAnimation(string gadget)
		{
			var run = new GameRun().Start(gadget);
			// Each effect logs its Awake. By the time Start has settled, the manager no longer
			// holds it as a valid gadget.
			Assert.True(run.Logged("Gadget Awake. " + gadget));
			Assert.False(GadgetManager.GetInstance().IsValidGadget(gadget));
		}

		[Fact]
		public void DebugWindowOpensOnThreeFingersAndPlaysTheListedVoice()
		{
			var run = new GameRun().Start("g_debug");
			Assert.False(StandInPlayer.Session.Find("g_debug/debugWindow").activeSelf);
			// Three touches beginning together in one frame open the window, and the same gesture
			// closes it again.
			run.Do("touch began 100 100 200 100 300 100").Do("frames 1");
			Assert.True(StandInPlayer.Session.Find("g_debug/debugWindow").activeSelf);
			// Play logs no voice until the sound test is entered. After entering it, one step left
			// selects voice509, and that is the voice played.
			run.Do("send g_debug OnSoundTestPlay");
			Assert.False(run.Logged("VoicePlay."));
			run.Do("send g_debug OnSoundTest").Do("send g_debug OnSoundTestLeft");
			Assert.Equal("voice509", Label("g_debug/soundLabel"));
			run.Do("send g_debug OnSoundTestPlay");
			Assert.True(run.Logged("VoicePlay. voice509"));
			run.Do("touch began 100 100 200 100 300 100").Do("frames 1");
			Assert.False(StandInPlayer.Session.Find("g_debug/debugWindow").activeSelf);
		}

		[Fact]
		public void DebugInfoAndBuildLabelsAreFilled()
		{
			new GameRun().Start("g_debug_info");
			HeroinData h = Player.GetInstance().current_heroin;
			// The info label begins with the current heroine's friendship value and touch count.
			Assert.StartsWith("FV=" + h.friendship_value + ", FC=" + h.fureai_count + ", FR=", Label("g_debug_info/_label"));
			new GameRun().Start("g_build_constant");
			// The build label is a fixed text followed by the revision code in brackets.
			Assert.Equal("aaaaa 1.0.1(14-01-19 18:24) - (" + Revision.code + ")", Label("g_build_constant/_label"));
		}
	}
}
