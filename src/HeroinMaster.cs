/*
 * One heroine record keyed by heroin_master_id. It holds display names, description and voice
 * actor, plus the initial costume. It also has the touch value range, five touch rates by time of
 * day and the decay time, and min and max friendship for each of four tiers. Most fields carry the
 * optional JSON marker, while opendate and enddate bound when the heroine appears.
 */
using System;

[Serializable]
public class HeroinMaster : BasicMasterData 
{
	public int	heroin_master_id;		    //(INTEGER)ヒロインID
    [JsonOptionAttribute]
    public string callname;         //(TEXT)表示用呼称
	public string	fullname;		            //(TEXT)フルネーム
	public string	description;	            //(TEXT)説明
	public string	cv;		                    //(TEXT)CV
	[JsonOptionAttribute]
	public int	initial_costume_id;		//(INTEGER)初期衣装
	[JsonOptionAttribute]
	public int	fureai_min;		//(INTEGER)ふれあい値の最小値
	[JsonOptionAttribute]
	public int	fureai_max;		//(INTEGER)ふれあい値の最大値
	[JsonOptionAttribute]
	public int	t1_friendship_value_min;		//(INTEGER)T1の通常ガチャで出現する親密度の最小値
	[JsonOptionAttribute]
	public int	t1_friendship_value_max;		//(INTEGER)T1の通常ガチャで出現する親密度の最大値
	[JsonOptionAttribute]
	public int	t2_friendship_value_min;		//(INTEGER)T2の通常ガチャで出現する親密度の最小値
	[JsonOptionAttribute]
	public int	t2_friendship_value_max;		//(INTEGER)T2の通常ガチャで出現する親密度の最大値
	[JsonOptionAttribute]
	public int	t3_friendship_value_min;		//(INTEGER)T3の通常ガチャで出現する親密度の最小値
	[JsonOptionAttribute]
	public int	t3_friendship_value_max;		//(INTEGER)T3の通常ガチャで出現する親密度の最大値
	[JsonOptionAttribute]
	public int	t4_friendship_value_min;		//(INTEGER)T4の通常ガチャで出現する親密度の最小値
	[JsonOptionAttribute]
	public int	t4_friendship_value_max;		//(INTEGER)T4の通常ガチャで出現する親密度の最大値
	[JsonOptionAttribute]
	public int	freai_rate10;		        //(INTEGER)10時以降のふれあい確率1
	[JsonOptionAttribute]
	public int	freai_rate11;		        //(INTEGER)昼休みのふれあい確率1
	[JsonOptionAttribute]
	public int	freai_rate12;		        //(INTEGER)放課後のふれあい確率1
	[JsonOptionAttribute]
	public int	freai_rate13;		        //(INTEGER)自宅平日のふれあい確率1
	[JsonOptionAttribute]
	public int	freai_rate14;		        //(INTEGER)自宅休日のふれあい確率1
    [JsonOptionAttribute]
    public int fureal_down_mintime;         //(INTEGER)ふれあい値の下落加算時間（分）
    /// <summary>
    /// Maps this field to the JSON key startdate while keeping the name opendate, the same name
    /// HeroinCostumeMaster exposes for its startdate.
    /// </summary>
    [JsonFieldAttribute("startdate", false, false)]
    public string opendate;                       //(TEXT)出現開始日時
    public string enddate;                        //(TEXT)出現終了日時

	public HeroinMaster() {}
	public override int Primary(){return heroin_master_id;}		
}
