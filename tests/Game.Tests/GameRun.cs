using System;
using System.IO;
using System.Linq;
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
				type.GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);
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
	}
}
