using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// The tutorial (V17, G33) and the player's birthday (G34, V16).
	public class TutorialTests
	{
		static string WalkFile([CallerFilePath] string here = "")
		{
			return Path.Combine(Path.GetDirectoryName(here), "tutorial_walk.txt");
		}

		static void ResetHomeScreen()
		{
			// A fresh start of the app: the home screen has not shown the news nor greeted yet.
			foreach (string name in new[] { "_news_show", "_begining_voice" }) SetStatic(typeof(sMain), name, false);
			sMain.ResetCheckTicks();
		}

		[Fact]
		public void TheWalkFromTheTitleDoesEveryStepRestoresTheDataAndEndsOnTheHomeScreen()
		{
			ResetHomeScreen();
			var run = new GameRun().Start("s_title");
			var steps = new List<int>();
			foreach (string raw in File.ReadAllLines(WalkFile()))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				run.Do(line.Replace("HOOK", Hook));
				int step = Player.GetInstance().user.finished_step;
				if (step != (steps.Count > 0 ? steps.Last() : 0)) steps.Add(step);
			}

			// tutorial/do/ steps 10 … 220, then the final step.
			Assert.Equal(Enumerable.Range(1, 22).Select(i => i * 10).Append(gTutorial.EventUpdate.FINAL_STEP), steps);
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.False(gTutorial.isTutorial);
			Assert.Equal(1, Engine.Log.Count(l => l == "[log] Gadget Awake. g_tutorial"));
			// The data swapped out for the tutorial is back: the dummy tickets, both heroines.
			Assert.Equal(30, Player.GetInstance().GetTicketCount());
			Assert.Equal(2, Player.GetInstance().heroins.Count);
			// After the tutorial: s_loading_l, loaded once, then the home screen.
			int back = Engine.LevelRequests.LastIndexOf("s_loading_l");
			Assert.Equal("s_main", Engine.LevelRequests[back + 1]);
			Assert.NotEqual("s_loading_l", Engine.LevelRequests[back - 1]);
			Assert.Equal(0, run.CountLogged("[error]"));
		}

		[Fact]
		public void APlayerWhoStoppedAfterAStepGoesOnFromTheNextTitle()
		{
			var run = new GameRun().Start("s_title");
			Player.GetInstance().user.finished_step = 200;
			run.Do("send s_title OnStartButton").Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.Contains("\"チュートリアル 21/22\"", run.Tree("g_tutorial/titleLabel"));
			Assert.Contains("「レベルアップ」すると", run.Tree("g_tutorial/messageLabel"));
			// The heroine picked in the skipped part is the current one again.
			Assert.Equal(1, Config.instance.currentHeroinID);
		}

		/// The birthday step of the tutorial, opened by itself: month and day typed, then OK.
		static GameRun OpenBirthday()
		{
			var run = new GameRun().Start("s_title");
			gTutorialBirthday.OpenDialog();
			return run.Do("wait 1");
		}

		static Hashtable SavedConfig()
		{
			return MsgPackUtil.Unpack(File.ReadAllBytes(Config.GetFileName()));
		}

		[Fact]
		public void AValidBirthdayIsSavedToTheConfigFile()
		{
			var run = OpenBirthday();
			run.Do("send g_tutorial_birthday/monthInput OnInput 2").Do("send g_tutorial_birthday/dayInput OnInput 29")
				.Do("tap g_tutorial_birthday/okButton");
			Assert.False(gTutorialBirthday.IsValidGadget);
			Hashtable saved = SavedConfig();
			Assert.Equal(2, Convert.ToInt32(saved["birthday_mm"]));
			Assert.Equal(29, Convert.ToInt32(saved["birthday_dd"]));
		}

		[Fact]
		public void AnInvalidBirthdayShowsTheErrorAndKeepsTheInputOpen()
		{
			var run = OpenBirthday();
			Config.instance.birthday_mm = 0;
			Config.Save();
			run.Do("send g_tutorial_birthday/monthInput OnInput 2").Do("send g_tutorial_birthday/dayInput OnInput 30")
				.Do("tap g_tutorial_birthday/okButton");
			Assert.Contains("誕生日が不正です。\n再設定してください。", run.Tree("g_dialog_2btn/_contentsLabel").Replace("\\n", "\n"));
			Assert.True(gTutorialBirthday.IsValidGadget);
			Assert.Equal(0, Convert.ToInt32(SavedConfig()["birthday_mm"]));
		}

		[Fact]
		public void OnThePlayersBirthdayTheHomeScreenGreetsWithTheBirthdayVoice()
		{
			ResetHomeScreen();
			var run = new GameRun().Start("s_title");
			Config.instance.birthday_mm = DateTime.Now.Month;
			Config.instance.birthday_dd = DateTime.Now.Day;
			Config.instance.currentHeroinID = 1;
			Player.GetInstance().user.finished_step = gTutorial.EventUpdate.FINAL_STEP;
			string close = "send __WebView__ CallOnURL " + Hook + "close";
			// Title → policy → s_main, which opens the news page first; then the login bonus and the rewards.
			run.Do("send s_title OnStartButton").Do(close).Do(close)
				.Do("tap g_bonus_window/closeObject").Do("send g_dialog_distribute OnOk");
			HeroinVoiceMaster birthday = MasterData.GetMaster<HeroinVoiceMaster>(HeroinMetadata.Heroins[1].SystemBirthdayVoiceId);
			Assert.Contains("\"" + birthday.voice_text + "\"", run.Tree("g_talk_balloon/_textLabel"));
			Assert.True(run.Logged("VoicePlay. " + birthday.label));
		}
	}
}
