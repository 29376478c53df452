/*
 * One heroine costume record, keyed by heroin_costume_master_id. It holds the stat needed and the
 * equip bonus for each of the three parameter kinds, and a link to an album. Image path, group and
 * the start and end dates carry the optional JSON marker.
 */
using System;

[Serializable]
public class HeroinCostumeMaster : BasicMasterData 
{
	public int	heroin_costume_master_id;		//(INTEGER)ヒロイン衣装ID
    [JsonOptionAttribute]
	public int	resource_txt;		            //(INTEGER)リソース
	public int	heroin_master_id;           	//(INTEGER)ヒロインマスターID
	public string	name;		                //(TEXT)	名前
	public int	move_need;	                	//(INTEGER)運動衣装の場合の必要能力値
	public int	study_need;		                //(INTEGER)勉強衣装の場合の必要能力値
	public int	girls_need;		                //(INTEGER)女子力衣装の場合の必要能力値（計算上使われます、調整の場合は差し替えます）
	public int	move_equip_bonus;	        	//(INTEGER)運動衣装着用時の運動ボーナス
	public int	study_equip_bonus;	            //(INTEGER)勉強衣装着用時の勉強性ボーナス
	public int	girls_equip_bonus;	            //(INTEGER)女子力衣装着用時の女子力ボーナス
    public int costume_type;                     //(INTEGER)1：区別データ　通常1  ぎぶそんは別番号
    public int	album_id;		                //(INTEGER)アルバムID
    [JsonOptionAttribute]
    public string costume_img_path;                 //(TEXT)衣装画像のファイルパス
    [JsonOptionAttribute]
    public int costume_group;                     //(INTEGER)衣装グループ
    [JsonOptionAttribute]
    public string startdate;                     //(TEXT)出現開始日時
    [JsonOptionAttribute]
    public string enddate;                       //(TEXT)出現終了日時

	public HeroinCostumeMaster() {}
	public override int Primary(){return heroin_costume_master_id;}		
    /// <summary>
    /// Read-only alias for startdate. It gives this record the same opendate name that HeroinMaster
    /// and ShopMaster map to the startdate key.
    /// </summary>
    public string opendate
    {
        get { return startdate; }
    }
}
