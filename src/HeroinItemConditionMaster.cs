/*
 * One unlock rule for a heroine, keyed by its own id: the item granted, given by type and id, and
 * the condition item, also given by type and id, that the rule depends on.
 */
using System;

[Serializable]
public class HeroinItemConditionMaster : BasicMasterData 
{
	public int	heroin_item_condition_master_id;		//(INTEGER)アイテム解放条件ID
	public int	heroin_master_id;           	//(INTEGER)ヒロインマスターID
	public int	heroin_item_type;		 		//(INTEGER)何を解放するか？1：ボイスID　2：RESサイズ　3：アイテムマスターID
	public int	heroin_item_master_id;		    //(INTEGER)返却アイテムID
	public int	condition_item_type;        	//(INTEGER)条件となるアイテムマスターの区別 1：ボイスID　2：RESサイズ　3：アイテムマスターID
	public int	condition_item_id;		        //(INTEGER)条件となるアイテムID
	
	public HeroinItemConditionMaster() {}
	public override int Primary(){return heroin_item_condition_master_id;}		
}
