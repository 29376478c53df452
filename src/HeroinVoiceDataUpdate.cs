/*
 * The voice record with nullable fields so each can be left unset; Primary falls back to 0 when
 * the voice id is absent.
 */
using System;


// ヒロインが保持しているボイスのリスト
[Serializable]	// FindGameObjectsWithTypeがJavaScriptで呼び出せないのでSerializable付きにしておく
public class HeroinVoiceDataUpdate : PlayerDataBase {
	[JsonOption] public Nullable<int> heroin_voice_master_id;
	[JsonOption] public Nullable<int> playnum;
	[JsonOption] public string getdate;	// 入手日時
	
	public override int Primary() {
		return heroin_voice_master_id.HasValue ? heroin_voice_master_id.Value : 0;
	}
}
