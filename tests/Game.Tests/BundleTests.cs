/*
 * Checks how the asset bundle loader fetches, caches, saves and unloads the bundles shipped under
 * StreamingAssets/bundles, both through the game's own scenes and by calling the loader directly.
 * Each test first builds a GameRun, whose data folder and log the assertions read back. Tests that
 * drive the loader themselves set its URL root to the shipped folder and create it from a small
 * index built by Index before asking for bundles. They then advance the engine with Engine.Frames
 * so the loader's coroutines and callbacks can run before anything is checked.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// T04 and V04-V06: the bundle index and bundles shipped in StreamingAssets/bundles, and the placeholder sound bundle among them.
	public class BundleTests
	{
		static string ShippedRoot { get { return "file://" + Application.streamingAssetsPath + "/bundles/"; } }

		/// <summary>
		/// Builds an index at revision 1 with one entry per given name, carrying that name's
		/// revision; Index(("chr01_003", 1)) gives a single entry, chr01_003 at revision 1, which
		/// is the form Create takes below.
		/// </summary>
		static AssetBundleInfoRoot Index(params (string name, int revision)[] bundles)
		{
			var root = new AssetBundleInfoRoot { revision = 1 };
			foreach (var b in bundles) root.Set(b.name, new AssetBundleInfo { revision = b.revision });
			return root;
		}

		[Fact]
		public void DownloadTestFromTheBootMenuCachesTheBundlesAndShowsTheHeroine()
		{
			var run = new GameRun();
			run.Session.Start("boot_menu", 0);
			run.Do("send boot_menu DownloadTest");
			Assert.Equal("DownloadTest", StandInPlayer.Session.CurrentScene());
			// The download leaves a local index file in the run's own data folder, and the
			// bundle's name must appear in it as a quoted string.
			string idx = File.ReadAllText(Path.Combine(run.DataFolder, "localSoundTestIndex.idx"));
			Assert.Contains("\"chr01_003\"", idx);
			// The cache is keyed by the URL MakeBundleURL builds, so the check must use that URL
			// with the revision the index gives, 1.
			Assert.True(Caching.IsVersionCached(AssetBundleLoader.MakeBundleURL("chr01_003"), 1));
			Assert.True(run.Logged("successed? True"));
			Assert.NotNull(StandInPlayer.Session.Find("DownloadTest/chr01_003(Clone)"));
			Assert.False(StandInPlayer.Session.Find("DownloadTest/loading_l").activeSelf);
			Assert.True(run.Logged("InstallDownloadContents. "));
		}

		[Fact]
		public void RemoteDownloadTestRetriesTheIndexOnceAFrame()
		{
			var run = new GameRun(remote: true);
			AssetBundleLoader.SetBundleURLRoot(null); // unset, as in a new process
			run.Session.Start("boot_menu", 0);
			run.Do("send boot_menu DownloadTest");
			// The errors are counted only after the menu command, so the check below measures just
			// what the ten frames add.
			int errors = run.CountLogged("[error]");
			run.Do("frames 10");
			Assert.Equal(errors + 10, run.CountLogged("[error]")); // the index URL has no root: one failed try a frame
			Assert.False(run.Session.Run("quit"));
		}

		[Fact]
		public void LoaderReportsAMissingBundleAndLoadsNothingFromIt()
		{
			new GameRun().Start("g_status");
			AssetBundleLoader.SetBundleURLRoot(ShippedRoot);
			AssetBundleLoader.Create(Index(("chr01_003", 1)));
			// A nullable result lets Assert.False and Assert.True fail when the callback never
			// ran, since null passes neither.
			bool? result = null;
			AssetBundleLoader.Instance.LoadBundle("no_such_bundle", ok => result = ok);
			// Three frames give the loader's coroutine time to report through the callback before
			// the result is read.
			Engine.Frames(3);
			Assert.False(result);
			Assert.Null(AssetBundleLoader.Instance.Load<GameObject>("no_such_bundle", "no_such_bundle"));
			AssetBundleLoader.Instance.LoadBundle("chr01_003", ok => result = ok);
			Engine.Frames(3);
			Assert.True(result);
			Assert.NotNull(AssetBundleLoader.Instance.Load<GameObject>("chr01_003", "chr01_003"));
			// Once the bundle is destroyed, a Load by the same names must give null, so nothing
			// stays reachable from it.
			AssetBundleLoader.Instance.DestroyBundle("chr01_003");
			Assert.Null(AssetBundleLoader.Instance.Load<GameObject>("chr01_003", "chr01_003"));
		}

		[Fact]
		public void SoundBundleEntriesAreWrittenWhenNewerOrMissing()
		{
			var run = new GameRun();
			var www = new WWW(ShippedRoot + "sound_download_01.unity3d");
			// The WWW request is stepped until it is done, because its assetBundle is read on the
			// next line.
			StepUntil(() => www.isDone);
			AssetBundle bundle = www.assetBundle;
			AssetBundleInfo info = JsonUtil.BuildFromString<AssetBundleInfoRoot>(
				File.ReadAllText(Application.streamingAssetsPath + "/bundles/AndroidIndex.txt")).Get("sound_download_01");
			// An empty AssetBundleInfo stands for a bundle never saved before, so the first
			// SaveAudio below must write the install file.
			var old = new AssetBundleInfo();
			string file = SoundTests.SoundFolder(run) + "install/sdinstall_download_01_1.txt";
			try
			{
				bool? saved = null;
				IEnumerator save = AssetBundleLoader.SaveAudio(bundle, old, info, "sdinstall_download_01", ok => saved = ok);
				// The save enumerator is driven to its end by hand, with no engine frames in
				// between, so its callback has already run when the assertion reads saved.
				while (save.MoveNext()) { }
				Assert.True(saved);
				Assert.Equal("sd_bg_download_01,B\n", File.ReadAllText(file));
				// Same revision and the file there: nothing is read from the bundle.
				int warnings = run.CountLogged("exists?");
				save = AssetBundleLoader.SaveAudio(bundle, info, info, "sdinstall_download_01", ok => saved = ok);
				while (save.MoveNext()) { }
				Assert.True(saved);
				Assert.Equal(warnings, run.CountLogged("exists?"));
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void LoadingWritesTheSoundBundleAndTheNextStartOnTheSameDataDownloadsNothing()
		{
			var run = new GameRun().Home();
			string sound = SoundTests.SoundFolder(run);
			// On a fresh data folder the start logs nine downloads; the second run below reuses
			// the same folder and must log none, while still installing the download contents.
			Assert.Equal(9, run.CountLogged("[log] download "));
			Assert.True(File.Exists(sound + "sd_bg_download_01.ogg"));
			Assert.True(File.Exists(sound + "install/sdinstall_download_01_1.txt"));
			Assert.True(run.Logged("InstallDownloadContents. "));
			run = new GameRun(dataFolder: run.DataFolder).Home();
			Assert.Equal(0, run.CountLogged("[log] download "));
			Assert.True(run.Logged("InstallDownloadContents. "));
		}

		[Fact]
		public void AtlasIconTakesTheBundleAtlasAndSprite()
		{
			new GameRun().Start("g_status");
			AssetBundleLoader.SetBundleURLRoot(ShippedRoot);
			AssetBundleLoader.Create(Index(("items0_atlas", 1)));
			var icon = new GameObject("icon");
			UISprite sprite = icon.AddComponent<UISprite>();
			var loader = new AssetBundleAtlasLoader();
			// The path names the bundle first and the sprite after the slash, so the sprite must
			// end up as item2 taken from the items0_atlas bundle.
			AssetBundleLoader.Instance.StartCoroutine(loader.StartLoadAndSetAtlasSprite(icon, "items0_atlas/item2"));
			Engine.Frames(5);
			Assert.Contains("[log] AssetBundleLoad:True, name=items0_atlas", Engine.Log);
			Assert.Equal("item2", sprite.spriteName);
			Assert.NotNull(sprite.atlas.GetSprite("item2"));
			// The finish step is started on the same loader instance, and the two frames let it
			// log the unloading of the atlas bundle.
			AssetBundleLoader.Instance.StartCoroutine(loader.StartFinishProcess());
			Engine.Frames(2);
			Assert.Contains("[log] UnloadBundle. items0_atlas", Engine.Log);
		}
	}
}
