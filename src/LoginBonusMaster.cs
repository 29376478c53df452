/*
 * One login bonus row: at a given login day count, it grants num of an item picked by type and id.
 */
using System;

[Serializable]
public class LoginBonusMaster : BasicMasterData 
{
    public int	loginbonus_master_id;	//(INTEGER)ログインボーナスID
    public int	login_days;		        //(INTEGER)利用日数
    public int	heroin_item_type;       //(INTEGER)貸与アイテムType 1〜ボイスID 2〜RESサイズ 3〜アイテムマスターID 4〜チケット
    public int	item_id;		        //(INTEGER)貸与アイテムマスターID
    public int	num;		            //(INTEGER)貸与アイテム数量

    /// <summary>
    /// Values 1 to 4 for the heroin_item_type field.
    /// </summary>
    [Serializable]
    public enum HeroinItemType
    {
        VOICE = 1,
        COSTUME = 2,
        ITEM = 3,
        TICKET = 4,
    }

	public LoginBonusMaster() {}
	public override int Primary(){return loginbonus_master_id;}		
}
