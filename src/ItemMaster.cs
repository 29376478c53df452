using System;

/// <summary>
/// Item record keyed by item id. ItemID below names the fixed item ids the client refers to
/// directly.
/// </summary>
[Serializable]
public class ItemMaster : BasicMasterData 
{
	public int	item_master_id;		                             //(INTEGER)	アイテムID
	public int	item_type;		                                 //(INTEGER)	アイテムType
	public string	name;		                                     //(TEXT)	アイテム名
	public string	description;	                                 //(TEXT)	アイテム説明
    [JsonOptionAttribute]
	public int	item_parameter_type;	                         //(INTEGER)	サポートアイテムのパラメータType
	public int	parameter_values;	                             //(INTEGER)	サポートアイテムの増減数値
	public int	timelimit;		                                 //(INTEGER)	使用期限
	public bool	available_flag;		                                 //(INTEGER)	使用可否
    [JsonOptionAttribute]
    public int sort_priority;                                    //(INTEGER)    表示優先度

    /// <summary>
    /// Values must match item_master_id in the data. Renumbering them breaks item lookups.
    /// </summary>
    [Serializable]
    public enum ItemID
    {
        FureaiRecoveryHalf = 1,  //ふれあい回復量半減
        FureaiRecovery = 2,      //ふれあい大幅回復
        ActionRecoveryHalf = 3,  //行動力回復半減
        ActionRecovery = 4,      //行動力大幅回復
        MoveBoostS = 5,          //運動ブースト小
        StudyBoostS = 6,         //勉強ブースト小
        GirlsBoostS = 7,         //女子力ブースト小
        MoodChange4 = 8,         //ギャルゲージMAXまで進める
        MoodChange3 = 9,         //ギャルゲージ機嫌普通帯中央まで進める
        MoodChange2 = 10,        //ギャルゲージ機嫌やや良好帯中央まで進める
        MoodChange1 = 11,        //ギャルゲージ機嫌良好帯中央まで進める
        MoveBoostL = 12,         //運動ブースト大
        StudyBoostL = 13,        //勉強ブースト大
        GirlsBoostL = 14,        //女子力ブースト大
    }

	public ItemMaster() {}
	public override int Primary(){return item_master_id;}		
}
