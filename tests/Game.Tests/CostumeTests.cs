using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// Costume menu, change, get, chart, favourites and the voice album, from the home screen in local mode.
	public class CostumeTests
	{
		/// The home screen of a fresh run, the tutorial counted as done (the tests' own setup).
		static CostumeRun Home()
		{
			var run = new CostumeRun();
			run.Home();
			return run;
		}

		static HeroinData Heroine { get { return Player.GetInstance().current_heroin; } }

		static bool Active(string path) { return StandInPlayer.Session.Find(path).activeSelf; }

		[Fact]
		public void CostumeMenuLeadsToEachOfItsFourWindowsAndCancelsHome()
		{
			var run = Home();
			foreach (var pick in new[] { ("btn_5", "s_costume_change_window", "g_costume_change_window"),
				("btn_6", "s_costume_get_window", "g_costume_get_window"), ("btn_7", "s_voice_album", "g_album_list"),
				("btn_8", "s_costume_chart_window", "g_costume_chart_window") })
			{
				run.Menu(pick.Item1);
				Assert.Equal(pick.Item2, StandInPlayer.Session.CurrentScene());
				run.Press(pick.Item3, "OnWindowClose");
				Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			}
			run.ClearHome().Do("send g_under_buttons OnCostume").Do("send g_circle_menu OnOutCircleClick");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void GettingACostumeAsksForStatsSpendsThemAndOffersToWearIt()
		{
			var run = Home().Menu("btn_6");
			// Three exchanges: costumes 1 and 4 under the first tab (制服), costume 2 under the second (私服).
			Assert.True(Active("grid/cos_1_0001") && Active("grid/cos_1_0004") && !Active("grid/cos_1_0002"));
			run.Tap("g_costume_get_window/tabObject1");
			Assert.True(!Active("grid/cos_1_0001") && !Active("grid/cos_1_0004") && Active("grid/cos_1_0002"));
			run.Do("send g_costume_get_window OnChangeTab g_costume_get_window/tabObject0");
			Assert.True(Active("grid/cos_1_0001") && !Active("grid/cos_1_0002"));

			// Costume 4 needs 2 move; the heroine has none.
			run.Press("grid/cos_1_0004", "OnGetClick");
			Assert.Equal(DialogMessage.EmptyParameter(), gDialog2btn.GetInstance()._contentsLabel.GetComponent<UILabel>().text);
			run.Press("g_dialog_2btn", "OnOk");
			Assert.Null(PlayerData.FindData<HeroinCostumeData>(4));

			Heroine.move_value = 5; // as if raised by action tickets
			run.Press("grid/cos_1_0004", "OnGetClick");
			Assert.Equal("5", gDialogCosget.GetInstance().beforeMoveLabel.text);
			Assert.Equal("3", gDialogCosget.GetInstance().afterMoveLabel.text);
			run.Press("g_costume_get_window", "OnWindowClose"); // not while a dialog is open
			Assert.NotNull(gCostumeGetWindow.GetInstance());
			run.Press("g_dialog_cosget", "OnYesClick");
			Assert.NotNull(PlayerData.FindData<HeroinCostumeData>(4));
			Assert.Equal(3, Heroine.move_value);

			// The equip offer: yes wears it, and the character is reloaded in it.
			Assert.True(gDialogDetails.GetInstance().yesButton.activeSelf);
			run.Press("g_dialog_details", "OnYesClick");
			Assert.Equal(4, Heroine.costume_id);
			Assert.True(run.Logged("AssetBundleLoad:True, name=chr01_004"));
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void GettingAVoiceOfAnOwnedCostumeKeepsItAndClosesTheWindow()
		{
			var run = Home();
			PlayerData.SetData(new HeroinCostumeData { heroin_costume_master_id = 4 }); // owned, as after the exchange
			run.Menu("btn_6").Press("grid/cos_1_0004", "OnGetClick");
			Assert.StartsWith("costume4の", gDialogCosget.GetInstance().contentsLabel.text); // its first voice, 100
			Assert.Contains("ボイスを", gDialogCosget.GetInstance().contentsLabel.text);
			run.Press("g_dialog_cosget", "OnYesClick");
			Assert.NotNull(PlayerData.FindData<HeroinVoiceData>(100));
			Assert.Null(gDialogDetails.GetInstance());
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void ChangingCostumeAsksThenWearsItAndMovesTheEquippedMark()
		{
			var run = Home();
			// Costume 1 got through the get window; its equip offer declined.
			run.Menu("btn_6").Press("grid/cos_1_0001", "OnGetClick").Press("g_dialog_cosget", "OnYesClick");
			run.Press("g_dialog_details", "OnNoClick");
			Assert.Equal(3, Heroine.costume_id);

			run.Menu("btn_5");
			Assert.True(Active("gridObject/cos_0003/equipObject") && !Active("gridObject/cos_0001/equipObject"));
			Assert.False(StandInPlayer.Session.Find("gridObject/cos_0004").GetComponent<Collider>().enabled); // not owned
			run.Press("gridObject/cos_0003", "OnChangeClick"); // worn already: nothing
			Assert.Null(gDialogDetails.GetInstance());
			run.Tap("gridObject/cos_0001").Press("g_dialog_details", "OnNoClick");
			Assert.Equal(3, Heroine.costume_id);
			run.Tap("gridObject/cos_0001").Press("g_dialog_details", "OnYesClick");
			Assert.Equal(1, Heroine.costume_id);
			Assert.False(run.Logged("component name:UIButtonMessage")); // switched off on the cell while the change is sent
			Assert.True(run.Logged("AssetBundleLoad:True, name=chr01_001"));
			Assert.Equal("00/28", Label("g_status/_voiceLabel")); // the voices of costume 1
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());

			run.Menu("btn_5");
			Assert.True(Active("gridObject/cos_0001/equipObject") && !Active("gridObject/cos_0003/equipObject"));
			Assert.Null(StandInPlayer.Session.Find("gridObject/cos_0005")); // neither owned nor on sale
		}

		[Fact]
		public void FavouriteCostumeIsSavedSortedFirstAndReadBack()
		{
			var run = Home().Menu("btn_6");
			Assert.True(Position("cos_1_0001") < Position("cos_1_0004"));
			run.Tap("grid/cos_1_0004/favoriteCheckBox");
			string file = Path.Combine(Application.persistentDataPath, "CostumeFavorite.bytes");
			Assert.True(File.Exists(file));
			Assert.True(Position("cos_0_0004") < Position("cos_1_0001"));

			// A new start reads the file (the table in memory emptied, as in a new process).
			SetStatic(typeof(CostumeFavorite), "favohash", new Hashtable());
			run.Press("g_costume_get_window", "OnWindowClose").Menu("btn_6");
			Assert.True(StandInPlayer.Session.Find("grid/cos_0_0004/favoriteCheckBox").GetComponent<UICheckbox>().isChecked);
			run.Tap("grid/cos_0_0004/favoriteCheckBox");
			Assert.NotNull(StandInPlayer.Session.Find("grid/cos_1_0004"));
			Assert.False(CostumeFavorite.GetFavo(2)); // the exchange row of costume 4

			// A fully collected row (costume 1 owned, no voice chained to it) takes its box too.
			PlayerData.SetData(new HeroinCostumeData { heroin_costume_master_id = 1 });
			run.Press("g_costume_get_window", "OnWindowClose").Menu("btn_6").Tap("grid/cos_1_0001/favoriteCheckBox");
			Assert.True(CostumeFavorite.GetFavo(4));
			run.Tap("grid/cos_0_0001/favoriteCheckBox");
			Assert.False(CostumeFavorite.GetFavo(4));
			Assert.NotNull(StandInPlayer.Session.Find("grid/cos_1_0001"));
		}

		static float Position(string cell) { return StandInPlayer.Session.Find("grid/" + cell).transform.localPosition.x; }

		[Fact]
		public void CostumeChartShowsTheStudyChartAndACostumesDetails()
		{
			var run = Home().Menu("btn_8");
			Assert.Null(run.Chart()); // the first tab has no chart for this heroine
			run.Tap("g_costume_chart_window/tabObject1");
			ChartCostume[] nodes = run.Chart().GetComponentsInChildren<ChartCostume>();
			ChartCostume owned = nodes.Single(n => n.costumeID == 3), next = nodes.Single(n => n.costumeID == 4);
			Assert.True(owned.transform.Find("foot1").gameObject.activeSelf);
			Assert.True(next.transform.Find("cos_get").gameObject.activeSelf && !next.transform.Find("cos_lock").gameObject.activeSelf);

			run.Press(next.gameObject, "OnCostumeClick");
			gDialogDetails details = gDialogDetails.GetInstance();
			Assert.Equal("costume4", details.subtitleLabel.text);
			Assert.True(details.okButton.activeSelf && !details.yesButton.activeSelf && !details.noButton.activeSelf);
			run.Press("g_dialog_details", "OnOkClick").Press("g_costume_chart_window", "OnWindowClose");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void VoiceAlbumCountsVoicesPerAlbumAndPlaysAGotOne()
		{
			var run = Home();
			PlayerData.SetData(new HeroinVoiceData { heroin_voice_master_id = 100 }); // got, as through the get window
			run.Menu("btn_7");
			Assert.Equal("00/34", Label("voice_group_0000/label_num"));
			Assert.Equal("01/02", Label("voice_group_0001/label_num"));
			Assert.Null(StandInPlayer.Session.Find("grid/voice_group_0002")); // album4: its costume neither owned nor on sale
			Assert.Equal("獲得数 01/36", Label("system_voice_window/anchor/offset/label_got_num"));

			run.Tap("voice_group_0001");
			Assert.Equal("voice100 text", Label("voice_cell_00000/label_b"));
			Assert.Equal(new string('？', "voice102 text".Length), Label("voice_cell_00001/label_b"));
			Assert.False(StandInPlayer.Session.Find("voice_cell_00001/voice_btn").GetComponent<BoxCollider>().enabled);
			run.Tap("voice_cell_00000/voice_btn");
			Assert.True(run.Logged("VoicePlay. voice100"));

			run.Do("send g_voice_album OnWindowClose");
			Assert.NotNull(gAlbumList.GetInstance());
			run.Do("send g_album_list OnWindowClose");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}
	}

	/// A run of the costume windows (what their scenes hold comes from the player's scene wiring table); actions
	/// that may open one run their frames here.
	public class CostumeRun : GameRun
	{
		/// A costume-menu button (btn_5 change, btn_6 get, btn_7 album, btn_8 chart) from the home screen.
		public CostumeRun Menu(string button)
		{
			ClearHome();
			return Do("send g_under_buttons OnCostume").Tap(button);
		}

		public new CostumeRun Do(string command)
		{
			base.Do(command);
			return this;
		}

		public CostumeRun Press(string path, string method, object arg = null)
		{
			GameObject go = StandInPlayer.Session.Find(path);
			Assert.True(go != null, "no object at " + path);
			return Press(go, method, arg);
		}

		public CostumeRun Press(GameObject go, string method, object arg = null)
		{
			go.SendMessage(method, arg, SendMessageOptions.RequireReceiver);
			for (int i = 0; i < 240; i++) Engine.Step();
			return this;
		}

		/// The NGUI click; refused when every collider of the object is off.
		public CostumeRun Tap(string path)
		{
			GameObject go = StandInPlayer.Session.Find(path);
			Collider[] colliders = go.GetComponents<Collider>();
			Assert.False(colliders.Length > 0 && colliders.All(c => !c.enabled), "not clickable: " + path);
			return Press(go, "OnClick");
		}

		public GameObject Chart()
		{
			Transform scroll = gCostumeChartWindow.GetInstance().scrollObject.transform;
			return scroll.childCount > 0 ? scroll.GetChild(0).gameObject : null;
		}
	}
}
