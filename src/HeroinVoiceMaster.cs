using System;

/// <summary>
/// Voice line record keyed by voice id. voice_get_type follows VoiceGetType, and mood_need uses 1
/// to 3 for moods and 4 for no condition.
/// </summary>
[Serializable]
public class HeroinVoiceMaster : BasicMasterData 
{
	public int	heroin_voice_master_id;                         //(INTEGER)ヒロインボイスマスターID
	public int	heroin_costume_master_id;              //(INTEGER)	ヒロイン衣装ID
	public int	sentence_no;		                      //(INTEGER)セリフ番号
	public string	voice_name;		                      //(TEXT)	ボイスファイル名
	public string	voice_text;		                      //(TEXT)	セリフ
	public string	label;		                          //(TEXT)	表示ラベル
	public int	heroin_master_id;                 	  //(INTEGER)ヒロインマスターID
	public int	album_id;                     		  //(INTEGER)アルバムマスターID
	public int	voice_get_type;                   	  //(INTEGER)ボイス取得タイプ	
	// ボイス取得タイプ	1：図鑑から取得　2：ふれあい会話から取得
	// 　3：貸借のうちから取得　4：誕生日に取得
	public int	mood_need;                        	  //(INTEGER)獲得条件となる機嫌 1：怒り　2：普通　3：ごきげん　4：条件なし
	public int general_voice_flag;		              // (INTEGER)ふつうか条件付きかを判別するFlag　1でたしたら通知アイコン表示
	public int	move_need;		                      //(INTEGER)運動ボイスの場合の必要能力値
	public int	study_need;	                      	  //(INTEGER)勉強ボイスの場合の必要能力値
	public int	girls_need;		                      //(INTEGER)女子力ボイスの場合の必要能力値
    [JsonOptionAttribute]
    public string startdate;                     //(TEXT)出現開始日時
    [JsonOptionAttribute]
    public string enddate;                       //(TEXT)出現終了日時
	
	public HeroinVoiceMaster() {}
	public override int Primary(){return heroin_voice_master_id;}		
}
