/*
 * Exposes a sound driver through static calls that take integer sound IDs. Each ID is a position
 * in mSoundLabel, and the resolved label is passed to the driver for BGM, jingles or sound
 * effects. Voices are resolved either through master data or from a raw label. The persistent
 * object is created on first access, which also applies the configured volumes. The current BGM ID
 * is kept in a static field, so a jingle can restore the music that was playing before it.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class SoundPlayer : AppBehaviour{

	//! オブジェクトの名前
	[System.NonSerialized]
	public const string COMPONENT_NAME = "SoundPlayer";
	[System.NonSerialized]
	public const string OBJ_NAME = "__SoundPlayer__";

	// BGM・SEのID保持
	private string[] mSoundLabel = new string[]{
			"sd_bg_title",
			"sd_bg_event_01" ,
			"sd_bg_event_02" ,
			"sd_bg_event_03" ,
			"sd_bg_tutorial" ,
			"sd_bg_jingle_01",
			"sd_bg_jingle_02",
			"sd_bg_jingle_03",
			"sd_se_decide",
			"sd_se_error",
			"sd_se_cancel",
			"sd_se_exp_01",
			"sd_se_coin_01",
			"sd_se_coin_02",
			"sd_se_tension_01",
			"sd_se_tension_02",
			"sd_se_cardselect_01",
			"sd_se_ik_good_01",
			"sd_se_ik_bad_01",
			"sd_se_boost_01",
			"sd_se_boost_02",
			"sd_se_cardget_01",
			"sd_se_dialog_01a",
			"sd_se_dialog_01b",
			"sd_se_dialog_02",
			"sd_se_dialog_03",
			"sd_se_dialog_04",
			"sd_se_pack_01",
			"sd_se_pack_02",
			"sd_se_pack_03",
			"sd_se_mix_01",
			"sd_se_mix_02",
			"sd_se_cos_01" ,
			"sd_se_heart_00",
			"sd_se_combo_01",
	};

	//SE・BGMのID定義
	[System.Serializable]
	public enum SoundID
	{
		/// <summary>
		/// SOUND_NONE is -1 so that BGM_TITLE starts at 0; passing -1 to the BGM calls stops
		/// playback.
		/// </summary>
		SOUND_NONE = -1,						/* 音楽無し				*/

		BGM_TITLE,								/* デバッグ：タイトルBGM	*/
		BGM_LOVE_FEVER,							/* デートBGM 		　	*/
		BGM_ULTRA_COMBO,						/* デートBGM 		　	*/
		BGM_DRUMROLL,							/* チャンスタイムBGM  	*/
		BGM_TUTORIAL,							/* チュートリアルBGM  	*/

		JINGLE_COSTUME_GET,						/*コスチューム獲得*/
		JINGLE_LOGIN_BONUS,						/*ログインボーナス*/
		JINGLE_LEVEL_UP,						/*レベルアップ*/

		SE_DECIDE,								/*入る 決定音*/
		SE_ERROR,								/*エラー音*/
		SE_CANCEL,								/*キャンセル音*/
		SE_EXP_UP,								/* costじゃない			*/
		SE_UNUSE_01,							/* 未使用01				*/
		SE_PURCHASE,							/* 購入時				*/
		SE_MOOD_UP,								/* cost					*/
		SE_MOOD_DOWN,							/* cost					*/
		SE_MOVE_TICKET,							/* かす					*/
		SE_USE_TICKET,							/* えんぴつ				*/
		SE_UNUSE_02,							/* 未使用02				*/
		SE_BOOST,								/* costじゃないけど字が青 */
		SE_PARAMETER_UP,						/* firsttime			*/
		SE_GET_TICKET,							/* シーン開始時			*/
		SE_GREAT_SUCCESS,						/* chane time			*/
		SE_GET_VOICE,							/* 見送り				*/
		SE_OPEN_DIALOG,							/* ダイアログの会話前	*/
		SE_UNUSE_03,							/* 未使用03				*/
		SE_GAUGE_UP,
		SE_TICKET_PACK_BUY_01,					/*チケットパック購入01*/
		SE_TICKET_PACK_BUY_02,					/*チケットパック購入02*/
		SE_TICKET_PACK_BUY_03,					/*チケットパック購入03*/
		SE_TICKET_MIX_01,						/* ミックス			*/
		SE_TICKET_MIX_02,						/* ミックス			*/
		SE_UNUSE_05,							/* 未使用05				*/
		SE_FLOW_HEART,							/*はーとが流れるSE*/
		SE_COMBO,								/*うおおおおおの音*/
	}

	//! 内部的なオブジェクトインスタンス
	[System.NonSerialized]
	static SoundPlayer _instance = null;

	public static SoundPlayer instance {
		get{ return GetInstance();	}
	}

	static public SoundPlayer GetInstance()
	{
		if( _instance == null ) {
			GameObject _go = GameObject.Find( OBJ_NAME );
			if( _go == null ) {
				GameObject go_		= new GameObject();				//! ゲームマネージャに追加するオブジェクト

				go_.name			= OBJ_NAME;
				go_.transform.localPosition = Vector3.zero;
				go_.AddComponent( COMPONENT_NAME );

				Object.DontDestroyOnLoad (go_);

				_go = go_;
			}

			// InitVolume runs only on this first resolution.
			_instance = _go.GetComponent<SoundPlayer>();

			//! 不安定要素が見つかるため初期化
			InitVolume();
		}

		return _instance;
	}

	/// <summary>
	/// Copies the voice, SE and BGM volumes from Config into the driver and fixes master volume at
	/// 1.0.
	/// </summary>
	public static void InitVolume() {
		// サウンドドライバの初期化
		NisekoiSoundDriver n = NisekoiSoundDriver.Instance;

		// 各ボリュームの初期化
		n.SetVoiceVolume(Config.instance.voice_volume);
		n.SetSeVolume(Config.instance.se_volume);
		n.SetBGMVolume(Config.instance.bgm_volume);

		// マスターは1になります。
		NisekoiSoundDriver.Instance.SetMasterVolume(1.0f);

	}

	//変わらない変数をゲッターで渡す

	[System.NonSerialized]
	static int mBgmID = -1;
	/// <summary>
	/// Still holds the requested BGM while a jingle plays, which is what ReplayBGMAfterJingle
	/// restores.
	/// </summary>
	public static int bgmID {
		get { return mBgmID; }
	}

	[System.NonSerialized]
	static string mVoiceLabel = string.Empty;
	public static string voiceLabel {
		get { return mVoiceLabel; }
	}

	///////////////////////////////// SOUND ///////////////////////////////
	public static void PlayBGM( int soundID )
	{
		instance.SMPlayBGM( soundID );
	}
	public void SMPlayBGM( int soundID )
	{
		// Requesting the BGM that is already set does not restart it; ReplayBGM forces a restart.
		if(mBgmID != soundID) {
			mBgmID = soundID;
			this.SMReplayBGM();
		}
	}

	public static void ReplayBGM() {
		instance.SMReplayBGM();
	}
	public void SMReplayBGM ()
	{
		// Any negative ID stops the BGM instead of indexing the label table.
		if (mBgmID > -1) {
			NisekoiSoundDriver.Instance.PlayBGM(mSoundLabel[RuntimeServices.NormalizeArrayIndex(mSoundLabel, mBgmID)]);
		} else {
			NisekoiSoundDriver.Instance.StopBGM(0);
		}
	}

	/**
	* @brief 再生中かどうか
	* @return 再生中ならtrue
	*/
	public static bool IsBGMPlaying() {
		return NisekoiSoundDriver.Instance.GetGetBGMState () == NisekoiSoundDriver.SoundState.Playing ? true : false;
	}

	/**
	* @brief BGMを終了させます
	*/
	public static void StopBGM ()
	{
		instance.SMPlayBGM( -1 );
	}

	///////////////////////////////// JINGLE ///////////////////////////////
	/**
	* @brief OnetimeBGM再生用処理
	* @param :再生するBGM番号
	* @param :元のBGMにフェードバック
	*/
	public static void PlayJingle(int soundID)
	{
		PlayJingle(soundID, true);
	}
	public static void PlayJingle(int soundID, bool autoReplayBGM)
	{
		instance.SMPlayJingle(soundID, autoReplayBGM);
	}

	/**
	* @brief OnetimeBGM再生用処理
	* @param :再生するBGM番号
	* @param :元のBGMにフェードバックするかどうか
	*/
	public void SMPlayJingle(int soundID, bool autoReplayBGM)
	{
		//BGM止める
		NisekoiSoundDriver.Instance.StopBGM(0);

		//ジングル流す
		NisekoiSoundDriver.Instance.PlayBGM(mSoundLabel[RuntimeServices.NormalizeArrayIndex(mSoundLabel, soundID)]);

		//もとのBGM戻す
		if (autoReplayBGM) {
			// The jingle plays on the BGM channel with mBgmID unchanged, so the old music can be
			// replayed afterwards.
			StartCoroutine(ReplayBGMAfterJingle(soundID));
		}
	}

	IEnumerator ReplayBGMAfterJingle(int soundID)
	{
		// Waits 6 s for the costume jingle, 3 s for login bonus and 6 s for level up; any other ID
		// has no wait, so the remembered BGM restarts at once, inside the StartCoroutine call.
		float sec = 0;
		if(soundID == (int)SoundID.JINGLE_COSTUME_GET) sec = 6.0f;
		if(soundID == (int)SoundID.JINGLE_LOGIN_BONUS) sec = 3.0f;
		if(soundID == (int)SoundID.JINGLE_LEVEL_UP) sec = 6.0f;

		if (sec > 0) yield return new WaitForSeconds (sec);

		SMReplayBGM();
	}

	/**
	* @brief Jingle停止処理
	*全体のBGMが再生完了しているか、再生中
	*ジングル用のBGMを終了させる
	*/
	public static void StopJingle ()
	{
		// Clears the remembered BGM, so a pending jingle coroutine stops playback instead of
		// restoring music.
		instance.SMPlayBGM( -1 );
	}

	///////////////////////////////// SE ///////////////////////////////
	public static void PlaySE( int soundID )
	{
		instance.SMPlaySE( soundID );
	}
	public void SMPlaySE( int soundID )
	{
		NisekoiSoundDriver.Instance.PlaySe(mSoundLabel[RuntimeServices.NormalizeArrayIndex(mSoundLabel, soundID)]);
	}

	///////////////////////////////// VOICE ///////////////////////////////
	/**
	* @brief 機能モードに応じた状態のvoiceを再生する
	* @param :モードに応じたVOICEEnumのint版
	*/
	public static void PlaySystemVoice(int systemVoiceType) {
		HeroinData heroin = Player.GetInstance().current_heroin;
		System.Collections.Generic.Dictionary<int, int>[] voiceIDs = HeroinMetadata.Heroins[heroin.heroin_master_id].SystemVoiceIDs;
		// The system voice type picks a dictionary and mood_type picks the voice master ID inside
		// it; a missing mood key throws.
		int id = voiceIDs[RuntimeServices.NormalizeArrayIndex(voiceIDs, systemVoiceType)][heroin.mood_type];

		PlayVoice(id);
	}
	/**
	* @brief VOICE再生用のWRAPPER関数
	* @param :HeroinVoiceMasterのID
	*/
	public static void PlayVoice(int soundID) {
		HeroinVoiceMaster master = MasterData.FindMaster<HeroinVoiceMaster>(soundID);

		// An unknown master ID plays nothing and leaves voiceLabel unchanged.
		if (master != null) PlayVoice(master.label);

	}

	/**
	* @brief VOICE再生用ゲート
	* @param :MasterのLabel
	*/
	public static void PlayVoice( string soundLabel )
	{
		mVoiceLabel = soundLabel;
		NisekoiSoundDriver.Instance.PlayVoice(soundLabel);
	}

	/**
	* @brief VOICE停止
	*/
	public static void StopVoice ()
	{
		mVoiceLabel = string.Empty;
		NisekoiSoundDriver.Instance.StopVoice (500);
	}
}
