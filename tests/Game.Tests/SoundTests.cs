/*
 * Builds a fresh GameRun for each test and checks the sound install, the driver facade and the
 * game-level SoundPlayer API. ReadyDriver steps frames until the singleton driver reports it is
 * initialized, then finds the scene object holding the lower-level driver to read its counters and
 * levels. Results are read from those getters, from the playing state and from the Engine log.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// V01-V03: the sound install, the driver facade and the game's sound API, on the shipped sound list.
	public class SoundTests
	{
		/// The folder SndDrv writes to: /data/data/<second-to-last segment of the data folder>/files/sound/.
		internal static string SoundFolder(GameRun run)
		{
			string[] parts = run.DataFolder.Split('/');
			// For a data folder of /a/pkg/files, Split gives "", "a", "pkg", "files", so
			// parts[Length - 2] is pkg and the result is /data/data/pkg/files/sound/.
			return "/data/data/" + parts[parts.Length - 2] + "/files/sound/";
		}

		static SndDrv Driver() { return GameObject.Find("NisekoiSoundDriver").GetComponent<SndDrv>(); }

		/// A fresh run whose sound driver has finished its install.
		static SndDrv ReadyDriver()
		{
			new GameRun();
			NisekoiSoundDriver n = NisekoiSoundDriver.Instance;
			StepUntil(() => n.IsInitialized(), 600);
			// Fails the test here if the install is still unfinished when StepUntil returns,
			// rather than later in the caller.
			Assert.True(n.IsInitialized());
			return Driver();
		}

		[Fact]
		public void InstallCopiesTheListedSoundsThenReportsReady()
		{
			var run = new GameRun();
			string sound = SoundFolder(run);
			run.Session.Start("boot_menu", 0);
			Assert.False(NisekoiSoundDriver.Instance.IsInitialized());
			run.Do("frames 300");
			Assert.True(File.Exists(sound + "sd_bg_title.ogg"));
			Assert.True(File.Exists(sound + "sd_se_decide.ogg"));
			Assert.True(NisekoiSoundDriver.Instance.IsInitialized());
			SndDrv sd = Driver();
			Assert.Equal(27, sd.MemLoadCnt());
			Assert.Equal(27, sd.GetSeNum());
			Assert.Equal("sd_bg_title", sd.GetBgmLabel(0));
			Assert.True(run.Logged("SdDataParam:0") && run.Logged("SdWaveParam:0"));
		}

		[Fact]
		public void FacadeSetsTheFixedVoiceLevelAndTheAppVolume()
		{
			SndDrv sd = ReadyDriver();
			NisekoiSoundDriver n = NisekoiSoundDriver.Instance;
			n.SetVoiceVolume(0.5f);
			// Passing 0.5 sets the app voice volume to 50, the fraction times 100, while the
			// driver's own voice level stays at a fixed 83.
			Assert.Equal(83, sd.GetVoiceVol());
			Assert.Equal(50, sd.GetAppVoiceVol());
			Assert.Contains("[log] SetVoiceVolume. 0.5vol", Engine.Log);
		}

		[Fact]
		public void SoundPlayerSePlaysTheLabelOfItsId()
		{
			ReadyDriver();
			int before = NisekoiSoundDriver.Instance.PlaySe("sd_se_cancel");
			SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
			// Each SE started takes the next id, so one more SE started in between.
			Assert.Equal(before + 2, NisekoiSoundDriver.Instance.PlaySe("sd_se_cancel"));
		}

		[Fact]
		public void SoundPlayerBgmIsNotRestartedForTheSameId()
		{
			ReadyDriver();
			SoundPlayer.StopBGM();
			SoundPlayer.PlayBGM(0);
			Assert.True(SoundPlayer.IsBGMPlaying());
			NisekoiSoundDriver.Instance.StopBGM(0);
			// Stopping through the driver does not clear SoundPlayer's current id of 0, so
			// PlayBGM(0) takes it as already playing and starts nothing. ReplayBGM forces the
			// restart.
			SoundPlayer.PlayBGM(0);
			Assert.False(SoundPlayer.IsBGMPlaying());
			SoundPlayer.ReplayBGM();
			Assert.True(SoundPlayer.IsBGMPlaying());
			SoundPlayer.StopBGM();
			Assert.False(SoundPlayer.IsBGMPlaying());
		}

		[Fact]
		public void JingleGoesBackToTheBgmAfterItsLength()
		{
			ReadyDriver();
			SoundPlayer.StopBGM();
			SoundPlayer.PlayJingle((int)SoundPlayer.SoundID.JINGLE_LEVEL_UP);
			Assert.True(SoundPlayer.IsBGMPlaying());
			// The level-up jingle still plays at 5.9 s and has ended by 6.1 s, so its length lies
			// between the two.
			Engine.Wait(5.9f);
			Assert.True(SoundPlayer.IsBGMPlaying());
			Engine.Wait(0.2f);
			// No BGM was current, so going back stops the jingle.
			Assert.False(SoundPlayer.IsBGMPlaying());
			SoundPlayer.PlayJingle((int)SoundPlayer.SoundID.JINGLE_LOGIN_BONUS);
			Engine.Wait(3.1f);
			Assert.False(SoundPlayer.IsBGMPlaying());
		}

		[Fact]
		public void VoicesArePlayedByMasterIdAndBySystemType()
		{
			new GameRun().Start("g_status");
			NisekoiSoundDriver n = NisekoiSoundDriver.Instance;
			StepUntil(() => n.IsInitialized(), 600);
			// Heroine 1 in mood 2: system voice 0 is master 3.
			SoundPlayer.PlaySystemVoice(0);
			Assert.Equal("voice3", SoundPlayer.voiceLabel);
			Assert.Equal(NisekoiSoundDriver.SoundState.Playing, n.GetVoiceStatus());
			// An unknown master id leaves the previous label in place.
			SoundPlayer.PlayVoice(9999);
			Assert.Equal("voice3", SoundPlayer.voiceLabel);
			SoundPlayer.PlayVoice(2);
			Assert.Contains("[log] VoicePlay. voice2", Engine.Log);
			SoundPlayer.StopVoice();
			Assert.Equal("", SoundPlayer.voiceLabel);
			Assert.Contains("[log] VoiceStop. 500ms", Engine.Log);
			Assert.Equal(NisekoiSoundDriver.SoundState.Stop, n.GetVoiceStatus());
		}
	}
}
