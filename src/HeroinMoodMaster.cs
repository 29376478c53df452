/*
 * One mood row for a given heroine and mood type, keyed by heroin_mood_master_id. It holds a
 * starting count and ten touch value rates in separate fields rate0 through rate9, not an array.
 * It also holds the minutes after the user's last mood change before the mood moves down.
 */
using System;

[Serializable]
public class HeroinMoodMaster : BasicMasterData 
{
	public int	heroin_mood_master_id;         //(INTEGER)ヒロイン機嫌テーブルID
	public int	heroin_master_id;              //(INTEGER)ヒロインマスターID
	public int	mood_type;		               //(INTEGER)機嫌Type（荒れてる、ふつう、ごきげん、デレデレの４種類）
	public int	start_count;		           //(INTEGER)１回目（初期値でOK）
	public int	rate0;		                   //(INTEGER)10個のふれあい値レート
	public int	rate1;		                   //(INTEGER)10個のふれあい値レート
	public int	rate2;		                   //(INTEGER)10個のふれあい値レート
	public int	rate3;		                   //(INTEGER)10個のふれあい値レート
	public int	rate4;		                   //(INTEGER)10個のふれあい値レート
	public int	rate5;		                   //(INTEGER)10個のふれあい値レート
	public int	rate6;		                   //(INTEGER)10個のふれあい値レート
	public int	rate7;		                   //(INTEGER)10個のふれあい値レート
	public int	rate8;		                   //(INTEGER)10個のふれあい値レート
	public int	rate9;		                   //(INTEGER)10個のふれあい値レート
	public int mood_down_minutes;                 //(INTEGER)ユーザ機嫌最終変更から、機嫌下がり移動までに要する時間(分)
	
	public HeroinMoodMaster() {}
	public override int Primary(){return heroin_mood_master_id;}		
}
