/*
 * Drives the logo and title scenes through GameRun and checks what they cause. It reads the level
 * requests that Engine records, the data mode and the master and player-data counts after the
 * title, and the voice log, current scene and web-view address after the start button.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SceneTests
	{
		[Fact]
		public void LogoLoadsTheTitleOnceItsAnimationIsOver()
		{
			new GameRun().Start("s_garvetra_logo");
			Assert.Equal(new[] { "s_garvetra_logo", "s_title" }, Engine.LevelRequests.Take(2));
		}

		[Fact]
		public void LogoTakesATapOnlyAfterItsFadeIn()
		{
			var run = new GameRun();
			run.Session.Start("s_garvetra_logo", 0);
			// The first tap comes during the fade-in and must be ignored. The half-second wait
			// lets the fade finish before the second tap is taken.
			run.Do("frames 10").Do("touch ended 10 10").Do("frames 2");
			Assert.DoesNotContain("s_title", Engine.LevelRequests);
			run.Do("wait 0.5").Do("touch ended 10 10");
			Assert.Equal(new[] { "s_garvetra_logo", "s_title" }, Engine.LevelRequests);
		}

		[Fact]
		public void TitleLoadsTheLocalMastersAndDummyData()
		{
			new GameRun().Start("s_title");
			Assert.True(DataManager.IsLocalMaserMode);
			Assert.Equal(2, MasterData.GetMasters<HeroinMaster>().Count());
			Assert.Equal(30, PlayerData.GetDatasToArray<TicketData>().Length);
		}

		[Fact]
		public void TitleStartButtonPlaysAVoiceAndOpensThePolicyPage()
		{
			var run = new GameRun().Start("s_title").Do("wait 0.5").Do("send s_title OnStartButton");
			Assert.True(run.Logged("VoicePlay. V"));
			Assert.Equal("s_webview", StandInPlayer.Session.CurrentScene());
			Assert.Equal(GameSettings.WEBVIEW_URL_USE_POLICY, sWebView.ToAccessUrl);
		}
	}
}
