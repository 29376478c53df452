/*
 * xUnit tests that boot the game through GameRun and check start-up and home-screen behavior
 * across runs: a config written in one run is read back by a fresh run, a PlayerPrefs flag stops a
 * repeated LTV send, the streaming-assets revision appears on two labels, a placed Player becomes
 * the instance, and a second scene change in one frame is dropped. The tests share static state
 * such as Config's _instance, PlayerPrefs and Engine.Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// What the start-up and the home screen rest on: settings file, PlayerPrefs, revision, analytics, scene changes.
	public class HomeSystemTests
	{
		[Fact]
		public void ConfigIsSavedToConfigBytesAndReadBackOnTheNextRun()
		{
			// Config.bytes lives under /data/data/<package>/files, the package being taken from persistentDataPath.
			string package = "gametests-config-" + Guid.NewGuid().ToString("N");
			string data = Path.Combine(Path.GetTempPath(), package, "files");
			try
			{
				new GameRun(dataFolder: data).Start("s_title");
				Player.GetInstance().current_heroin_id = 2;
				Assert.True(File.Exists("/data/data/" + package + "/files/Config.bytes"));

				// A second GameRun on the same data folder acts as the next launch, so the id 2
				// set above must come back from Config.bytes.
				new GameRun(dataFolder: data).Start("s_title");
				Assert.Equal(2, Config.instance.currentHeroinID);
				Assert.Contains(Engine.Log, l => l.StartsWith("[log] Config.Load() {"));
				Assert.Equal(2, Player.GetInstance().current_heroin.heroin_master_id);
			}
			finally
			{
				// Clearing the static instance keeps later tests from inheriting the config this
				// test loaded.
				SetStatic(typeof(Config), "_instance", null);
				if (Directory.Exists("/data/data/" + package)) Directory.Delete("/data/data/" + package, true);
				Directory.Delete(Path.Combine(Path.GetTempPath(), package), true);
			}
		}

		[Fact]
		public void TitleLtvFlagIsKeptInPlayerPrefsSoTheNextRunSendsNoLtv()
		{
			var first = new GameRun().Start("s_title");
			Assert.True(PlayerPrefs.HasKey("UserData#SentFoxTitleLtv"));
			Assert.Equal("0", UserData.MasterVersion);
			// The session reuses the first run's data folder, so the flag saved then must suppress
			// any second sendLtv.
			new StandInPlayer.Session(first.DataFolder, false).Start("s_title");
			Assert.True(UserData.SentFoxTitleLtv);
			Assert.DoesNotContain(Engine.Log, l => l.Contains("FoxPlugin.sendLtv"));
		}

		[Fact]
		public void RevisionFromStreamingAssetsIsShownOnTheTitleAndTheHomeScreen()
		{
			string revision = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "revision.txt"));
			Assert.NotEmpty(revision);
			new GameRun().Home();
			Assert.Equal(revision, Revision.code);
			Assert.EndsWith("- (" + revision + ")", Label("s_title/_version_label"));
			Assert.EndsWith("- (" + revision + ")", Label("g_build_constant/_label"));
		}

		[Fact]
		public void PlayerObjectAlreadyInTheSceneIsTheOneTheGameUses()
		{
			new GameRun();
			Player placed = new GameObject(Player.OBJ_NAME).AddComponent<Player>();
			Assert.Same(placed, Player.GetInstance());
			// A single root with that name shows GetInstance reused the placed object instead of
			// creating one.
			Assert.Single(Engine.Roots(), go => go.name == Player.OBJ_NAME);
		}

		[Fact]
		public void SecondSceneChangeInTheSameFrameIsDroppedWithAWarning()
		{
			new GameRun().Home();
			var ended = new List<string>();
			SceneManager manager = SceneManager.GetInstance();
			SceneManager.SceneChangeHandler onEnd = name => ended.Add(name);
			manager.OnChangeSceneEnd += onEnd;
			try
			{
				manager.ChangeScene("s_shop_menu", SceneManager.TransitionMode.Instant);
				manager.ChangeScene("s_heroin", SceneManager.TransitionMode.Instant);
				Assert.Single(Engine.Log, l => l == "[warning] !_unstable");
				// Wait(1) gives a queued second change one more frame to show up before the checks
				// below.
				StepUntil(() => manager.IsSable && ended.Count > 0);
				Engine.Wait(1);
			}
			finally
			{
				// Unsubscribing keeps the handler from outliving the test on the shared
				// SceneManager.
				manager.OnChangeSceneEnd -= onEnd;
			}
			Assert.Equal(new[] { "s_shop_menu" }, ended);
			Assert.Equal("s_shop_menu", StandInPlayer.Session.CurrentScene());
			Assert.DoesNotContain("s_heroin", Engine.LevelRequests);
		}
	}
}
