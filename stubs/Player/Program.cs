// Stand-in for the Unity player: makes the UI root every scene expects, loads the first scene, then reads
// commands from standard input, one per line, running frames of the stand-in engine in between.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace StandInPlayer
{
	public static class Program
	{
		public const string BootScene = "boot_menu";

		public static int Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			string scene = BootScene, data = "playerdata";
			bool remote = false;
			int frames = -1;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
				else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else if (args[i] == "--remote") remote = true;
				else if (args[i] == "--frames" && i + 1 < args.Length) frames = int.Parse(args[++i]);
				else { Console.Error.WriteLine("usage: Player [--scene NAME] [--data DIR] [--remote] [--frames N]"); return 2; }
			}
			var session = new Session(data, remote);
			session.Start(scene, frames);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (!session.Run(line)) break;
			}
			session.Stop();
			return 0;
		}
	}

	/// One run of the game: the commands of the player, usable from tests too.
	public class Session
	{
		public static readonly Dictionary<string, string> ScenesByScript = new Dictionary<string, string>
		{
			// Scene names whose script cannot be told from the name.
			{ "NisekoiIAPTest", "NisekoiPurchaseTest" },
			{ "DownloadTest", "LoadingTest" },
		};

		/// The four category tabs of a costume window: each one's button message sends OnChangeTab to the window, with
		/// the tab itself (as NGUI's UIButtonMessage passes its own object).
		static readonly string CostumeTabs = string.Join("|", Enumerable.Range(0, 4).Select(i => "tabObject" + i
			+ ": UIImageButton, BoxCollider; tabObject" + i + ": UIButtonMessage.target = ; tabObject" + i
			+ ": UIButtonMessage.functionName = OnChangeTab"));

		public static readonly Dictionary<string, string> Wiring = new Dictionary<string, string>
		{
			// What the scenes held that the game's code tells (see Engine.Wiring): array lengths by the highest index
			// it reads, objects by the paths it finds them under, the scripts it gets from them.
			["gTutorial.naviAtlas"] = "7",
			// The login-bonus window: one item slot and one stamp per day of the longest bonus cycle.
			["gBonusWindow.itemSprite"] = "9",
			["gBonusWindow.stampObject"] = "9",
			["sNaderu._target"] = "hit_box: BoxCollider 640 960",
			["gCardWindow.cardPrefab"] = "card.prefab: Card, CardTrigger, BoxCollider, UISprite, UIDragPanelContents",
			["gCardWindow.gridObject"] = "card_window/Anchor/offset/scroll_area/scroll_card/grid: UIGrid",
			// One sort button per Card.SortType (move, study, girls): OnChangeSort cycles through them.
			["gCardWindow.sortObject"] = "3",
			["gCostumeGetWindow.costumePrefab"] = "cos_get.prefab: CostumeGet",
			["gCostumeGetWindow.gridObject"] = "costume_get_window/anchor/offset/scroll_area/scroll_costume/grid: UIGrid",
			// The category tabs: costume groups 1-4 (制服, 私服, 水着, メガネ) in the get window; move, study, girls,
			// limited in the chart window.
			["gCostumeGetWindow.tabObject"] = CostumeTabs,
			["gCostumeChartWindow.tabObject"] = CostumeTabs,
			// The change window's cell: a Costume, whose collider it turns on for a costume that can be worn, and whose
			// button message (switched off while the change is sent) calls OnChangeClick.
			["gCostumeChangeWindow.costumePrefab"] = "cos.prefab: Costume, BoxCollider, UIButtonMessage;"
				+ " : UIButtonMessage.functionName = OnChangeClick",
			["Costume.costumeAtlas"] = "5",
			// The charts, by heroin_master_id - 1: heroine 1's study chart, costume 3 then (a line) costume 4.
			["gCostumeChartWindow.studyChartPrefab"] = "chart_study.prefab: Chart; : Chart.chartType = Study; : Chart.heroinID = 1;"
				+ "cos3: ChartCostume.costumeID = 3; cos4: ChartCostume.costumeID = 4;"
				+ "line: ChartLine.parent = cos3; line: ChartLine.child = cos4;"
				+ ": Chart.rootCostume = cos3",
			["CostumeGet.voiceObject"] = "3",
			["CostumeGet.costumeAtlas"] = "5",
			["gDialogDetails.costumeAtlas"] = "5",
			["sPresent"] = "present_window/anchor/offset/scroll_area/scroll_item/grid/: GridItemControl, UIGrid;"
				+ "present_window/anchor/offset/scroll_area/scroll_item/grid2/: UIGrid; present_window/anchor/offset/scroll_area/scroll_item/grid2/pre_back_tana1:",
			// The ranking rows: a grid of copies of one source row, whose bar sprite takes the rank's bar from its atlas.
			["sRanking"] = "ranking/anchor/offset/E/scroll_area/grid/: GridItemControl, UIGrid;"
				+ "ranking/bars: UIAtlas.spriteList = ranking_bar_01, ranking_bar_02, ranking_bar_03, ranking_bar_04, ranking_bar_05;"
				+ "ranking/anchor/offset/E/scroll_area/grid/sourceItemObjects0/ranking_bar_01: UISprite.atlas = ranking/bars",
			["GridItemControl.sourceItemObjects"] = "1",
			// The pack shop: one banner per open pack in a grid, whose parent the window switches off and on again.
			["gShopSelectWindow.packPrefab"] = "pack.prefab: PackBanner",
			["gShopSelectWindow.gridObject"] = "shop_select_window/anchor/offset/scroll_area/scroll_pack/grid: UIGrid",
			// The pack opening after a purchase: its steps in turn; the last (with CardPackBuy2) shows the cards.
			["sCardPackBuy.packBuyPrefab"] = "pack_open.prefab: CardPackBuy, CardPackBuy2, Animation 1",
			// Opening animations the code waits for (placeholder lengths).
			["gCircleMenu"] = "circle_menu/anchor/offset: Animation 0.3",
			["gDialogDetails"] = "dialog_details/anchor/offset: Animation 0.3",
			["gDialogRecover"] = "dialog_recover/anchor/offset: Animation 0.3",
			["gDialog2btn"] = "dialog_2btn/anchor/offset: Animation 0.3",
			// The card-use animation is on the gadget's object: its sparkle (1) and stats-rise (0) events go to the
			// gadget; the card it shows gets its ticket master on show.
			["gCardUse.animationObject"] = ": Animation 1 OnAnimationEvent@0.3(1) OnAnimationEvent@0.5(0)",
			["gCardUse.card"] = "card: Card, UISprite",
			// The present animation: its sparkle (1) and gauge-rise (0) events go to the gadget.
			["gPresentsUse.animationObject"] = ": Animation 1 OnAnimationEvent@0.3(1) OnAnimationEvent@0.5(0)",
			["sCardMix.mixPrefab"] = "mix.prefab: CardMix, Animation 1",
			// Objects the code finds by name anywhere under its own (ExtensionsModule.FindDescendant).
			["sCredit"] = "scroll_text/Label: UILabel; scroll_bar: UIScrollBar",
			["LoadingTest"] = "Progress Bar: UISlider; loading_l",
			["DemoDialog"] = "btn_yes; btn_no; btn_ok; label_index: UILabel; label_contents: UILabel",
			// The mix animation's two cards going in and the result card coming out.
			["CardMix.cardA"] = "cardA: Card, UISprite",
			["CardMix.cardB"] = "cardB: Card, UISprite",
			["CardMix.cardResult"] = "cardResult: Card, UISprite",
			// The two slots: each holds only the card put in it (named by its slot, 0 or 1) under its offset.
			["gMixSet.cardA"] = "cardA; cardA/offset/",
			["gMixSet.cardB"] = "cardB; cardB/offset/",
			// The logo's clip (shorter than the player's two settling seconds): the fade-in ends (a tap counts from then),
			// and the logo leaves at the clip's end.
			["sGarvetraLogo"] = ": Animation starting_sequence 1.5 OnFinishFadeIn@0.5(0)",
		};

		readonly bool remote;
		public TextWriter Out = Console.Out;

		/// The game-server stand-in of a remote run (the engine's WWW reaches it as http_proxy).
		public static StandInGameServer.GameServer Server;

		public Session(string dataFolder, bool remote)
		{
			this.remote = remote;
			Engine.Reset();
			Application.DataFolder = dataFolder;
			BuildConstant.isLocalMode = !remote;
			Server?.Dispose();
			Server = remote ? new StandInGameServer.GameServer(Application.streamingAssetsPath) : null;
			// The engine's WWW reaches the network only through this proxy: none in local mode.
			Environment.SetEnvironmentVariable("http_proxy", remote ? Server.ProxyUrl : null);
			foreach (var kv in ScenesByScript) Engine.SceneTable[kv.Key] = kv.Value;
			foreach (var kv in Wiring) Engine.Wiring[kv.Key] = kv.Value;
			Engine.FindObject = Find;
		}

		/// Loads the first scene, then runs that many frames, or (when negative) until it is stable.
		public void Start(string scene, int frames = -1)
		{
			Engine.SceneSetup = MakeUiRoot;
			Application.LoadLevel(scene);
			Engine.Step();
			if (frames >= 0) Engine.Frames(frames);
			else Settle();
		}

		public void Stop()
		{
			Engine.Quit();
			Server?.Dispose();
		}

		static void MakeUiRoot()
		{
			var root = new GameObject("UI Root (2D)") { tag = "MainUI" };
			root.AddComponent("UIRoot");
			var camera = new GameObject("Camera") { tag = "MainCamera" };
			camera.transform.parent = root.transform;
			camera.AddComponent<Camera>();
			camera.AddComponent("UICamera");
			var anchor = new GameObject("Anchor");
			anchor.transform.parent = camera.transform;
			new GameObject("Panel").transform.parent = anchor.transform;
		}

		/// Runs frames until the hierarchy has stayed the same for two simulated seconds (at most ten minutes).
		public void Settle()
		{
			string last = Snapshot();
			int same = 0;
			for (int i = 0; i < 36000 && same < 120; i++)
			{
				Engine.Step();
				string now = Snapshot();
				if (now == last && !Engine.IsLoading) same++;
				else { same = 0; last = now; }
			}
		}

		static string Snapshot()
		{
			var sb = new StringBuilder();
			foreach (GameObject root in Engine.Roots()) Describe(root, 0, sb, false);
			return sb.ToString();
		}

		public static GameObject Find(string path)
		{
			path = path.Trim('/');
			string rootName = path.Split('/')[0];
			foreach (GameObject root in Engine.Roots().OrderBy(r => r.activeInHierarchy ? 0 : 1))
			{
				if (root.name != rootName) continue;
				if (path.Length == rootName.Length) return SceneObject(root);
				Transform t = FindExisting(root.transform, path.Substring(rootName.Length + 1));
				if (t != null) return t.gameObject;
			}
			// Else any object whose path ends with the given one.
			foreach (GameObject root in Engine.Roots())
				foreach (Transform t in All(root.transform))
					if (PathOf(t).EndsWith("/" + path)) return t.gameObject;
			return null;
		}

		/// A scene's root holds the object with the scene's script under the same name: that one is meant.
		static GameObject SceneObject(GameObject root)
		{
			foreach (Transform c in root.transform) if (c.name == root.name) return c.gameObject;
			return root;
		}

		static Transform FindExisting(Transform t, string path)
		{
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		static IEnumerable<Transform> All(Transform t)
		{
			yield return t;
			foreach (Transform c in t) foreach (Transform d in All(c)) yield return d;
		}

		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		static void Describe(GameObject go, int depth, StringBuilder sb, bool withTypes)
		{
			sb.Append(' ', depth * 2).Append(go.activeSelf ? "+ " : "- ").Append(go.name);
			var parts = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Transform) continue;
				string info = "";
				foreach (string prop in new[] { "text", "spriteName" })
				{
					PropertyInfo p = c.GetType().GetProperty(prop, BindingFlags.Instance | BindingFlags.Public);
					FieldInfo f = p == null ? c.GetType().GetField(prop, BindingFlags.Instance | BindingFlags.Public) : null;
					object v = p != null ? SafeGet(() => p.GetValue(c)) : f?.GetValue(c);
					if (v is string s && s.Length > 0) info = " \"" + s.Replace("\n", "\\n") + "\"";
				}
				parts.Add(withTypes ? c.GetType().Name + info : info);
			}
			if (parts.Any(p => p.Length > 0)) sb.Append(" [").Append(string.Join(", ", parts.Where(p => p.Length > 0))).Append(']');
			sb.Append('\n');
			foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, sb, withTypes);
		}

		static object SafeGet(Func<object> get)
		{
			try { return get(); } catch (Exception) { return null; }
		}

		public static string Tree(string path)
		{
			var sb = new StringBuilder();
			if (string.IsNullOrEmpty(path)) foreach (GameObject root in Engine.Roots()) Describe(root, 0, sb, true);
			else
			{
				GameObject go = Find(path);
				if (go == null) return "no object at " + path + "\n";
				Describe(go, 0, sb, true);
			}
			return sb.ToString();
		}

		public static string CurrentScene()
		{
			Type sm = Type.GetType("SceneManager, Game");
			object instance = sm?.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(null);
			object scene = instance == null ? null : sm.GetMethod("GetCurrentSceneName", BindingFlags.Instance | BindingFlags.Public)?.Invoke(instance, null);
			return scene as string ?? Application.loadedLevelName;
		}

		/// Runs one command; false on quit.
		public bool Run(string line)
		{
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (w[0])
				{
					case "frames": Engine.Frames(int.Parse(w[1])); break;
					case "wait": Engine.Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
					case "send":
					{
						GameObject go = Find(w[1]);
						if (go == null) { Out.WriteLine("no object at " + w[1]); break; }
						string arg = w.Length > 3 ? string.Join(" ", w.Skip(3)) : null;
						go.SendMessage(w[2], arg, SendMessageOptions.RequireReceiver);
						Settle();
						break;
					}
					case "tap":
					{
						GameObject go = Find(w[1]);
						if (go == null) { Out.WriteLine("no object at " + w[1]); break; }
						Collider[] colliders = go.GetComponents<Collider>();
						if (!go.activeInHierarchy || colliders.Length > 0 && colliders.All(c => !c.enabled))
						{
							Out.WriteLine("not clickable: " + w[1]);
							break;
						}
						go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
						go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
						go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
						Settle();
						break;
					}
					case "touch":
					{
						var phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), w[1], true);
						var pos = new Vector2(float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture));
						Input.SetTouch(phase, pos);
						for (int i = 4; i + 1 < w.Length; i += 2)
							Input.AddTouch(phase, new Vector2(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture)));
						if (phase == TouchPhase.Began) Input.SetMouse(0, true);
						if (phase == TouchPhase.Ended) Input.SetMouse(0, false);
						Engine.Step();
						break;
					}
					case "gui":
					{
						string text = string.Join(" ", w.Skip(1));
						GUI.Press(text);
						Engine.Step();
						if (!GUI.PressPending) Settle();
						else
						{
							Out.WriteLine("no GUI button: " + text);
							GUI.Press(null);
						}
						break;
					}
					case "tree": Out.Write(Tree(w.Length > 1 ? w[1] : null)); break;
					case "scene": Out.WriteLine(CurrentScene()); break;
					case "quit": return false;
					default: Out.WriteLine("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Out.WriteLine("bad command: " + line + " (" + e.Message + ")");
			}
			return true;
		}
	}
}
