/*
 * Records one voice held by a heroine and how often it was played; Primary keys records by
 * heroin_voice_master_id.
 */
using System;


// ヒロインが保持しているボイスのリスト
[Serializable]	// FindGameObjectsWithTypeがJavaScriptで呼び出せないのでSerializable付きにしておく
public class HeroinVoiceData : PlayerDataBase {
	public int heroin_voice_master_id;
	public int playnum;
	[JsonOption] public string getdate;	// 入手日時
	
	public override int Primary() {
		return heroin_voice_master_id;
	}
}
