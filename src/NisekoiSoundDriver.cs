/*
 * Wraps a SndDrv component in a singleton that is created on first use and kept across scene
 * loads. The Instance getter finds or creates a GameObject named after this type, attaches this
 * component and runs Init, which adds SndDrv to the same object. Every later call goes through sd,
 * so Init must have run first. Each volume setter pairs a fixed channel level with an application
 * level scaled from 0–1 to 0–100. The download install records two counts and checks completion
 * against their sum.
 */
using System;
using System.Text;

[Serializable]
public class NisekoiSoundDriver : UnityEngine.MonoBehaviour
{
	[NonSerialized] private static NisekoiSoundDriver instance;
	
	/// <summary>
	/// Assigned only by Init; every method below calls through it, so nothing works before Instance
	/// has been read once.
	/// </summary>
	SndDrv sd;
	/// <summary>
	/// Number reported by MemLoadCnt just before the last install request; the baseline for
	/// IsInstallCompleted.
	/// </summary>
	int loadedCnt;
	/// <summary>
	/// Number returned by SoundInstall for the last request; added to loadedCnt to get the target
	/// count.
	/// </summary>
	int requestCnt;
	
	// SDKのステータス
	[Serializable]
	public enum SoundState {
		Stop = 0,	// 待機状態
		Playing,	// 再生中
	}
	
	// ２重初期化防止
	public static NisekoiSoundDriver Instance {
		get {
			// Creation runs only while instance is null, so Init and AddComponent happen once per
			// process. A component already on a found object is reused rather than added twice.
			if(instance == null) {
				var obj = UnityEngine.GameObject.Find(typeof(NisekoiSoundDriver).ToString());
				if(obj == null) {
					obj = new UnityEngine.GameObject();
					obj.name = typeof(NisekoiSoundDriver).ToString();
				}
				instance = obj.GetComponent<NisekoiSoundDriver>();
				if(instance == null)
					instance = obj.AddComponent<NisekoiSoundDriver>();
				instance.Init();
				UnityEngine.Object.DontDestroyOnLoad(obj);
			}
			return instance;
		}
	}
	
	/// <summary>
	/// SndDrv is added to this component's own GameObject, so it shares the DontDestroyOnLoad
	/// lifetime set in Instance.
	/// </summary>
	protected void Init() {
		sd = gameObject.AddComponent<SndDrv>();
	}

	public bool IsInitialized()
	{
		// Only a return value of exactly 1 counts as initialized; any other value gives false.
		return (sd.SndInitComplete() == 1);
	}

	//-------------------BGM再生---------------------
	// BGMの状態を取得する
	public SoundState GetGetBGMState() {
		// The raw status integer is cast to SoundState, where 0 maps to Stop and 1 to Playing. Any
		// other value passes through as an unnamed enum value.
		return (SoundState)sd.BgmStatus();
	}

	// ボイスの状態を取得する
	public SoundState GetVoiceStatus() {
		return (SoundState)sd.VoiceStatus();
	}

	// BGMを再生する
	public void PlayBGM(string label) {
		sd.BgmPlay(label);
	}

	// BGMを停止する
	public void StopBGM(int ms) {
		sd.BgmStop(ms);
	}

	// BGMのボリュームを設定する
	public void SetBGMVolume(float vol) {
		sd.SetBgmVol(56);	// これは固定で良い
		// The float is scaled to an integer percentage and truncated, so 0.5 gives 50 and 0.999
		// gives 99.
		sd.SetAppBgmVol((int)(vol * 100.0f));
	}

	//-------------------ボイス---------------------
	// ボイスを再生する
	public void PlayVoice(string label) {
		UnityEngine.Debug.Log(new StringBuilder().Append("VoicePlay. ").Append(label).ToString());

		sd.VoicePlay(label);
	}

	// ボイスを停止する
	public void StopVoice(int ms) {
		sd.VoiceStop(ms);
		
		UnityEngine.Debug.Log(new StringBuilder().Append("VoiceStop. ").Append(ms).Append("ms").ToString());
	}

	// ボイスの音量を設定する
	public void SetVoiceVolume(float vol) {
		sd.SetVoiceVol(83);	// これは固定で良い
		// Scaled as in SetBGMVolume: for example 0.25 becomes 25.
		sd.SetAppVoiceVol((int)(vol * 100.0f));
		
		UnityEngine.Debug.Log(new StringBuilder().Append("SetVoiceVolume. ").Append(vol).Append("vol").ToString());
	}
	
	//-------------------SE再生---------------------
	// SEを再生する
	public int PlaySe(string label) {
		return sd.SePlay(label);
	}

	// SEを停止する
	public void StopSe(int id, int ms) {
		sd.SeStop(id, ms);
	}

	// SEのボリュームを設定する
	public void SetSeVolume(float vol) {
		sd.SetSeVol(59);	// これは固定で良い
		// Same scaling as the other channels; the fixed channel level is set before the
		// application level on every call.
		sd.SetAppSeVol((int)(vol * 100.0f));
	}
	
	//-------------------その他音の調整---------------------
	// 全体音量を設定する
	public void SetMasterVolume(float vol) {
		// Only this call scales the master level; no fixed level is paired with it.
		sd.SetMasterVol((int)(vol * 100.0f));
	}
	
	//-------------------DL追加コンテンツ---------------------
	// DL追加コンテンツをインストールする
	public void InstallDownloadContents() {
		UnityEngine.Debug.Log("InstallDownloadContents.");

		// The load count is read before the install is requested, so IsInstallCompleted can wait
		// for the count to grow by exactly requestCnt.
		loadedCnt = sd.MemLoadCnt();
		requestCnt = sd.SoundInstall();
		
		UnityEngine.Debug.Log(new StringBuilder().Append("InstallDownloadContents. ").Append(loadedCnt).Append(", ").Append(requestCnt).ToString());
	}

	// DL追加コンテンツのインストール状況を取得する
	public bool IsInstallCompleted() {
		// For example, with loadedCnt 12 and requestCnt 5, this is true only once MemLoadCnt
		// reports 17. A count that overshoots also reads as not complete.
		return (sd.MemLoadCnt() == loadedCnt + requestCnt);
	}
}
