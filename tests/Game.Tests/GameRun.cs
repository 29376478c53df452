using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// A fresh run of the game in the stand-in engine: a new data folder, the UI root, and the player's commands.
	public class GameRun
	{
		public readonly StandInPlayer.Session Session;
		public readonly string DataFolder;

		public GameRun(bool remote = false, string dataFolder = null)
		{
			// The game keeps Config.bytes under /data/data/<package>/files, the package being the folder above the data
			// folder: each run gets its own.
			DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"), "files");
			// A fresh run starts with the game's start-up flags cleared, as a new process would.
			foreach (var (type, field, value) in new[] { (typeof(DataManager), "_initialize", (object)false), (typeof(sMain), "_news_show", false),
				(typeof(sMain), "_begining_voice", false), (typeof(Config), "_instance", null) })
				SetStatic(type, field, value);
			// The billing plug-in's listeners end with the process too.
			OnePF.OpenIABEventManager.ClearListeners();
			Session = new StandInPlayer.Session(DataFolder, remote);
		}

		public GameRun Start(string scene)
		{
			Session.Start(scene);
			return this;
		}

		public GameRun Do(string command)
		{
			Session.Run(command);
			return this;
		}

		public bool Logged(string text) { return Engine.Log.Any(l => l.Contains(text)); }

		public int CountLogged(string text) { return Engine.Log.Count(l => l.Contains(text)); }

		public string Tree(string path = null) { return StandInPlayer.Session.Tree(path); }

		/// From the title (started here unless it is the current scene; in local mode the tutorial counted as done) to the
		/// policy page.
		public GameRun PolicyPage()
		{
			if (Application.loadedLevelName != "s_title") Start("s_title");
			if (BuildConstant.isLocalMode) Player.GetInstance().user.finished_step = gTutorial.EventUpdate.FINAL_STEP;
			return Do("wait 0.5").Do("send s_title OnStartButton");
		}

		/// From the policy page through s_loading_l to the home screen, with what it shows on entry closed.
		public GameRun Home()
		{
			return PolicyPage().Do("send __WebView__ CallOnURL " + Hook + "close").ClearHome();
		}

		/// Closes what the home screen shows on entry (the news page, the login bonus, the received items, the
		/// greeting), whichever of them this entry shows.
		public GameRun ClearHome()
		{
			if (StandInPlayer.Session.CurrentScene() == "s_webview") Do("send __WebView__ CallOnURL " + Hook + "close");
			if (gBonusWindow.GetInstance()) Do("send g_bonus_window OnWindowClose");
			if (gDialogDistribute.IsValidGadget) Do("send g_dialog_distribute OnOk");
			if (gTalkBalloon.IsPlaying()) Do("wait 1").Do("touch began 10 10").Do("touch ended 10 10").Do("wait 1");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			return this;
		}

		/// The web view's hook scheme, as sWebView holds it.
		public static string Hook
		{
			get { return (string)typeof(sWebView).GetField("HookScheme", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		public static bool StepUntil(Func<bool> done, int maxFrames = 1200)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Engine.Step();
			}
			return done();
		}

		public static string Label(string path) { return StandInPlayer.Session.Find(path).GetComponent<UILabel>().text; }

		public static void SetStatic(Type type, string field, object value)
		{
			type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
		}

		/// Makes the game-server stand-in answer api with the given reply file, the other replies as shipped.
		public GameRun Reply(string api, string json)
		{
			string folder = Path.Combine(DataFolder, "replies");
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
				foreach (string f in Directory.GetFiles(StandInPlayer.Session.Server.RepliesFolder))
					File.Copy(f, Path.Combine(folder, Path.GetFileName(f)));
				StandInPlayer.Session.Server.RepliesFolder = folder;
			}
			File.WriteAllText(Path.Combine(folder, api + ".json"), json);
			return this;
		}
	}
}
