/*
 * Remote runs send their requests to StandInPlayer.Session.Server, which records each as its
 * method and path in Requests and answers from its replies folder. Reply swaps one API's answer to
 * provoke an error status, and BeforeReply runs before each answer to stall or count. The facts
 * drive the game to the point that sends a request, or call PLServer and NisekoiNetworkUtil
 * directly. They then check the recorded requests, Engine.Log, the dialog labels and the player's
 * data. Counts kept inside BeforeReply use Interlocked, and Requests is read under a lock.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// Remote mode: the request pipeline against the game-server stand-in (A01-A19, T06, T07).
	public class RemoteTests
	{
		static StandInGameServer.GameServer Server { get { return StandInPlayer.Session.Server; } }

		static GameRun Pet(GameRun run)
		{
			// Opens the petting scene from the friendship menu, counts five strokes and sends
			// CheckNaderu, which sends touch/do.
			run.Do("send g_under_buttons OnFriendship").Do("send s_friendship_menu OnNaderu");
			// Five strokes, as sNaderu.Process counts them on the target (the blank target has no collider to hit).
			for (int i = 0; i < 5; i++) StandInPlayer.Session.Find("s_naderu").SendMessage("OnCountNaderu", true);
			return run.Do("send s_naderu CheckNaderu");
		}

		static bool Requested(string request) { lock (Server.Requests) return Server.Requests.Contains(request); }

		[Fact]
		public void LoadingSendsGameInitStoresItsDataAndTheHomeScreenShowsIt()
		{
			var run = new GameRun(remote: true).PolicyPage().Do("send __WebView__ CallOnURL " + Hook + "close");
			// Loading sends game init and fetches the bundle index; the player, the nine login
			// bonus masters and the master version then come from the shipped replies.
			Assert.True(Requested("POST /game/game/init/") && Requested("GET /bundles/AndroidIndex.txt"));
			Assert.False(DataManager.IsLocalMaserMode);
			Assert.Equal(1, Player.GetInstance().user.player_id);
			Assert.Equal(9, MasterData.GetMasters<LoginBonusMaster>().Count());
			Assert.Equal("1", UserData.MasterVersion);
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene()); // the news, first entry of the run
			run.Do("send __WebView__ CallFromJS close");
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
			Assert.Equal("heroine1", Label("g_status/_heroinNameLabel"));
			Assert.Equal("10/10", Label("g_parameter/fureaiLabel"));
		}

		[Fact]
		public void AnUnfinishedTutorialInGameInitStartsTheTutorial()
		{
			// The shipped game_init reply, with finished_step changed from 10000 to 0.
			string init = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "replies", "game_init.json")).Replace("\"finished_step\": 10000", "\"finished_step\": 0");
			new GameRun(remote: true).Reply("game_init", init).PolicyPage().Do("send __WebView__ CallOnURL " + Hook + "close");
			Assert.True(gTutorial.isTutorial);
			Assert.Equal("s_main", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void HomeScreenPettingAndPresentSendTheirRequestsAndApplyTheReplies()
		{
			var run = new GameRun(remote: true).Home();
			Assert.True(Requested("POST /game/status/update/"));
			Assert.NotNull(PlayerData.FindData<TicketData>(6)); // the status update's new ticket

			Pet(run);
			Assert.True(Requested("POST /game/touch/do"));
			Assert.Equal("voice50 text", Label("g_talk_balloon/_textLabel"));
			// The tap closes the greeting, and 60 frames let the state settle: fureai from 10 to
			// 9, friendship to 4, ticket 4 added.
			run.Do("touch began 10 10").Do("touch ended 10 10").Do("frames 60");
			Assert.Equal("9/10", Label("g_parameter/fureaiLabel"));
			Assert.Equal(4, Player.GetInstance().current_heroin.friendship_value);
			Assert.NotNull(PlayerData.FindData<TicketData>(4));

			run.Do("send g_under_buttons OnFriendship").Do("send s_friendship_menu OnPresent").Do("send s_present OnItemClick 8")
				.Do("send g_dialog_recover OnYesClick");
			Assert.True(Requested("POST /game/item/do"));
			// The present of item 8, confirmed in the recover dialog, raises friendship from 4 to
			// 6.
			Assert.Equal(6, Player.GetInstance().current_heroin.friendship_value);
		}

		[Fact]
		public void RequestsAreSentOneAtATimeAndARetryGoesToTheTail()
		{
			new GameRun(remote: true).Start("s_title");
			int first = 0;
			// Only the first reply waits 300 ms; Interlocked keeps the count exact across calls.
			Server.BeforeReply = api => { if (Interlocked.Increment(ref first) == 1) Thread.Sleep(300); };
			var a = new ApiEhco { TestParam = 1 };
			var b = new ApiEhco { TestParam = 2 };
			bool retried = false;
			// a's first callback retries it once; the retry queues behind b, so the log numbers
			// the calls a, b, then a again.
			PLServer.Request(a, r => { if (!retried) { retried = true; a.RetryCall(); } });
			PLServer.Request(b);
			// Waits for three responses and an empty queue.
			StepUntil(() => Engine.Log.Count(l => l.Contains("resp = ")) == 3 && PLServer.CurrentRequestNum == 0);

			int Index(string text) { return Engine.Log.FindIndex(l => l.Contains(text)); }
			// Call(2) is logged only after Call(1)'s response: one request at a time.
			Assert.True(Index("Call(1) ") >= 0 && Index("Call(2) ") > Engine.Log.FindIndex(l => l.StartsWith("[log] Call(1) ") && l.Contains("resp = ")));
			Assert.Contains("\"TestParam\":2", Engine.Log[Index("Call(2) ")]);
			Assert.Contains("\"TestParam\":1", Engine.Log[Index("Call(3) ")]);
			Assert.Equal(0, PLServer.CurrentRequestNum);
			Assert.True(a.IsSuccesed && b.IsSuccesed && a.Response.TestParam == 1);
		}

		[Fact]
		public void ATimeoutShowsTheNetworkDialogAndResendsAfterItIsClosedAndTheServerClockIsKept()
		{
			var run = new GameRun(remote: true).Start("s_title");
			// TZ is saved so that both the try and the finally can put the clock back.
			string tz = Environment.GetEnvironmentVariable("TZ");
			var hold = new ManualResetEventSlim();
			int calls = 0;
			// The first reply stalls while the device clock jumps three hours ahead: more than the 150 s ApiCall allows.
			Server.BeforeReply = api =>
			{
				if (Interlocked.Increment(ref calls) > 1) return;
				// Etc/GMT-3 is three hours ahead of UTC, the POSIX sign being inverted;
				// ClearCachedData makes TimeZoneInfo.Local read it again, and the wait stalls the
				// reply for up to ten seconds until hold is set.
				Environment.SetEnvironmentVariable("TZ", "Etc/GMT-3");
				TimeZoneInfo.ClearCachedData();
				hold.Wait(10000);
			};
			try
			{
				var req = new ApiEhco { TestParam = 7 };
				// A new GameObject with NullBehaviour hosts the request's coroutine.
				var host = new GameObject("host").AddComponent<NullBehaviour>();
				host.StartCoroutine(NisekoiNetworkUtil.StartReqest(req));
				// Up to 60 frames for the network dialog to appear, then five more before reading
				// its state.
				StepUntil(() => GadgetManager.GetInstance().IsValidGadget("g_dialog_2btn"), 60);
				Engine.Frames(5);
				Assert.True(req.IsTimeout);
				Assert.True(gLoadings.IsShowGadget());
				Assert.Equal(DialogMessage.NetworkError(), Label("g_dialog_2btn/_contentsLabel"));
				// The clock is restored and the stalled reply released before OK, so the resend is
				// answered at once.
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
				hold.Set();

				run.Do("send g_dialog_2btn OnOk");
				// OK resent the request: the server saw two calls, the second succeeded, the
				// loading indicator is gone and the server time is set.
				Assert.Equal(2, calls);
				Assert.True(req.IsSuccesed && req.Response.TestParam == 7);
				Assert.False(gLoadings.IsShowGadget());
				Assert.NotEqual(DateTime.MinValue, Player.GetInstance().user.server_time);
				Assert.True(run.Logged("ServerTime refresh"));
			}
			finally
			{
				// Restores TZ and releases the server's wait even when an assertion fails; setting
				// hold a second time is harmless.
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
				hold.Set();
			}
		}

		[Fact]
		public void AnUpdateRequiredStatusShowsItsDialogAndReturnsToTheTitle()
		{
			// touch_do answers status 1001, which shows the update dialog; OK then loads s_title.
			var run = Pet(new GameRun(remote: true).Reply("touch_do", "{\"status\": 1001}").Home());
			Assert.Equal("更新されたデータがあるため、タイトルへ戻ります。", Label("g_dialog_2btn/_contentsLabel"));
			run.Do("send g_dialog_2btn OnOk");
			Assert.Equal("s_title", Engine.LevelRequests.Last());
			Assert.Equal("s_title", StandInPlayer.Session.CurrentScene());
		}

		[Fact]
		public void AMaintenanceReplyWithoutAnEndTimeShowsTheEmergencyMaintenanceText()
		{
			Pet(new GameRun(remote: true).Reply("touch_do", "{\"status\": 503}").Home());
			// 503 without end_time gives the emergency maintenance text, while the case with
			// end_time in the table below gives the timed one.
			Assert.Equal(DialogMessage.EmergencyMaintenance(), Label("g_dialog_2btn/_contentsLabel"));
		}

		[Fact]
		public void AReplyFileThatIsNotJsonShowsTheInvalidFormatDialog()
		{
			Pet(new GameRun(remote: true).Reply("touch_do", "maintenance").Home());
			Assert.Equal("通信エラーが発生しました。\n(InvalidFormat)", Label("g_dialog_2btn/_contentsLabel"));
		}

		[Fact]
		public void AnUpdateRequiredStatusFromTheHomeScreensCheckReturnsToTheTitleWithNoError()
		{
			// The same 1001 from the home screen's status update: after OK and five seconds the
			// title is up and nothing was logged as an error.
			var run = new GameRun(remote: true).Reply("status_update", "{\"status\": 1001}").Home();
			Assert.Equal("更新されたデータがあるため、タイトルへ戻ります。", Label("g_dialog_2btn/_contentsLabel"));
			run.Do("send g_dialog_2btn OnOk").Do("wait 5");
			Assert.Equal("s_title", StandInPlayer.Session.CurrentScene());
			Assert.False(run.Logged("[error]"));
		}

		[Fact]
		public void RepliesMapToStatusesAndDialogTexts()
		{
			new GameRun(remote: true).Start("s_title");
			// Sets the response directly on a fresh ApiEhco, with no network; error fills
			// WWWData.error and e is passed as the exception.
			NisekoiRequestBase Reply(string text, string error = null, Exception e = null)
			{
				var req = new ApiEhco();
				req.SetResponse(new WWWData { text = text, error = error }, e);
				return req;
			}
			// Each case is a reply, the status it must map to, whether it counts as an update
			// request and the dialog text it gives.
			var cases = new (NisekoiRequestBase req, NisekoiRequestStatus status, bool update, string text)[] {
				(Reply("{\"status\":503,\"end_time\":\"2014-01-20 12:00\"}"), NisekoiRequestStatus.MaintenanceMode, true, DialogMessage.Maintenance("2014-01-20 12:00")),
				(Reply("{\"status\":1002}"), NisekoiRequestStatus.WrongDataVersion, true, DialogMessage.UpdateToResourceNewVersion()),
				(Reply("{\"status\":1003}"), NisekoiRequestStatus.EmptyCbvVersion, true, DialogMessage.UpdateToNewVerion()),
				(Reply("{\"status\":9000,\"time_gap\":120}"), NisekoiRequestStatus.WrongClock, true, DialogMessage.WrongClockWithGap(120)),
				(Reply("{\"status\":9999}"), NisekoiRequestStatus.DuplicateDeviceId, false, "ユーザー登録に失敗しました。"),
				(Reply("{\"status\":1234}"), NisekoiRequestStatus.UnknownGameError, false, "通信エラーが発生しました。\n(ResultCode:1234)"),
				(Reply("not json"), NisekoiRequestStatus.InvalidJsonError, false, "通信エラーが発生しました。\n(InvalidFormat)"),
				(Reply(null, "404 Not Found"), NisekoiRequestStatus.HttpError, false, "通信エラーが発生しました。\n(HttpError:404)"),
				(Reply(null, "x", new ApiCall.CancelException("c", "u")), NisekoiRequestStatus.CancelError, false, "通信エラーが発生しました。\n(Cancel)"),
			};
			foreach (var c in cases)
			{
				Assert.Equal(c.status, c.req.RequestStatus);
				Assert.Equal(c.update, c.req.IsUpdateRequest);
				Assert.Equal(c.text, DialogMessage.NetworkError(c.req));
			}
			// Every request keeps the HTTP status of its error.
			foreach (NisekoiRequestBase req in new NisekoiRequestBase[] { new ApiBuyTicket(), new ApiCostumeGet(), new ApiEquipCostume(),
				new ApiStatusUpdate(), new ApiDoTutorial(), new ApiGetRanking() })
			{
				// A 500 error is set on each request type and must show as HttpError:500 in the
				// dialog.
				req.SetResponse(new WWWData { error = "500 Internal Server Error" }, null);
				Assert.Equal("通信エラーが発生しました。\n(HttpError:500)", DialogMessage.NetworkError(req));
			}
			// The maintenance case's dialog uses the maintenance title.
			gDialog2btn.OpenNetworkErrorDialog(cases[0].req, null);
			Engine.Frames(5);
			Assert.Equal(DialogTitle.Maintenance, Label("g_dialog_2btn/_titleLabel"));
		}

		[Fact]
		public void TheLocalServerAnswersUnknownRequestsWith404AndItsOwnTwoWithTheMaintenance500()
		{
			new GameRun(remote: true).Start("s_title");
			// RemoteMode false routes the requests to the local server object PLServerLocal; the
			// finally sets it back for the following facts.
			PLServer.RemoteMode = false;
			try
			{
				var echo = new ApiEhco();
				var init = new ApiInitGame();
				var test = new RequestTest.TestRequest();
				PLServer.Request(echo);
				PLServer.Request(init);
				PLServer.Request(test);
				StepUntil(() => PLServer.TotalReqestNum == 3 && PLServer.CurrentRequestNum == 0);
				Assert.True(echo.IsHttpError && echo.HttpStatus == 404);
				Assert.True(init.IsHttpError && init.HttpStatus == 500);
				Assert.True(test.IsHttpError);
				// echo gets 404, init gets 500, the log holds two 500 responses with the local
				// server's message, and the remote server received nothing.
				Assert.Equal(2, Engine.Log.Count(l => l.Contains("resp = 500 internalserver error") && l.Contains("まだメンテ中")));
				Assert.NotNull(GameObject.Find("PLServerLocal"));
				Assert.Empty(Server.Requests);
			}
			finally
			{
				PLServer.RemoteMode = true;
			}
		}

		[Fact]
		public void TheAppUpdateLinkOpensTheServerNameOnlyWhenOneIsKept()
		{
			var run = new GameRun(remote: true).Start("s_title");
			// With no ServerName kept nothing is opened; once one is set the link opens it.
			NisekoiNetworkUtil.OpenAppUpdateURL();
			Assert.False(run.Logged("OpenURL:"));
			UserData.ServerName = "http://update.example/app";
			NisekoiNetworkUtil.OpenAppUpdateURL();
			Assert.True(run.Logged("OpenURL: http://update.example/app"));
		}

		[Fact]
		public void RequestTestEchoesItsNestedFieldsAndRetriesThroughTheQueue()
		{
			var run = new GameRun(remote: true).Start("request_test");
			// The scene's retry must finish and three successes be logged; the server then saw
			// three echo posts.
			StepUntil(() => run.Logged("B:RetryFinish") && run.CountLogged("成功したらしい") == 3);
			Assert.True(run.Logged("A:Finish") && run.Logged("B:Finish"));
			Assert.Contains(Engine.Log, l => l.Contains("APIレスポンス") && l.Contains("\"test\":100") && l.Contains("3階層目"));
			Assert.Equal(3, Server.Requests.Count(r => r == "POST /game/echo/"));
		}

		[Fact]
		public void RequestTestWithoutRemoteReachesNoHost()
		{
			// Without remote mode there is no server, so both requests fail to connect.
			var run = new GameRun().Start("request_test");
			StepUntil(() => run.CountLogged("失敗したらしい") == 2);
			Assert.True(run.Logged("SetResponse Cannot connect to destination host"));
			Assert.Null(Server);
		}

		[Fact]
		public void ServerApiTestInitialisesAndTouchesThroughTheServer()
		{
			var run = new GameRun(remote: true).Start("server_api_test");
			StepUntil(() => run.CountLogged("成功したらしい") == 2);
			Assert.True(run.Logged("ApiInitGame:成功したらしい") && run.Logged("ApiDoTouch:成功したらしい"));
			// Exactly these two requests, in this order.
			Assert.Equal(new[] { "POST /game/game/init/", "POST /game/touch/do" }, Server.Requests);
		}
	}
}
