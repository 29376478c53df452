/*
 * One affection level row for a given heroine and level, giving the stat cap, the action cap and
 * the friendship value tied to that level.
 */
using System;

[Serializable]
public class HeroinLevelMaster : BasicMasterData 
{
	public int	heroin_lv_master_id;                                	//(INTEGER)ヒロイン好感度管理ID
	public int	heroin_master_id;		 			                	//(INTEGER)ヒロインマスターID
	public int	heroin_lv;		                                        //(INTEGER)好感度レベル
	public int	parameter_value_max;		                                //(INTEGER)能力値の最大値
	public int	action_max;	                                        //(INTEGER)行動力MAX値
    public int need_friendship_value;                                   //(INTEGER)立ち絵差分解放に必要な親密度の値
	
    /// <summary>
    /// Scans every loaded record in turn and returns the first that matches both heroine and level.
    /// Returns null if none match or none are loaded. If two records share the pair, dictionary
    /// order decides which one is returned.
    /// </summary>
    public static HeroinLevelMaster GetFromHeroinIdAndLv(int heroin_master_id, int heroin_lv)
    {
        foreach(HeroinLevelMaster master in MasterData.GetMasters(typeof(HeroinLevelMaster)))
        {
            if (master.heroin_master_id == heroin_master_id && master.heroin_lv == heroin_lv)
            {
                return master;
            }
        }
        return null;
    }
	
	public HeroinLevelMaster() {}
	public override int Primary(){return heroin_lv_master_id;}		
}
