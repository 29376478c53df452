/*
 * One card mix rule, keyed by id: two input card types and rarities, the resulting rarity, and its
 * probability.
 */
using System;

[Serializable]
public class CardMixMaster : BasicMasterData 
{
	public int id;		            //(INTEGER)PRIMARY KEY
	public int card_type_1;			//(INTEGER)配合条件1枚目カードTypeID
	public int card_type_2;			//(INTEGER)配合条件2枚目カードTypeID
	public int card_rare_1;			//(INTEGER)配合条件1枚目カードレアリティ
	public int card_rare_2;			//(INTEGER)配合条件2枚目カードレアリティ
	public int mix_rare;			//(INTEGER)配合結果レアリティ
	public int card_prob;			//(INTEGER)配合結果確率
	
	public CardMixMaster() {}
	public override int Primary(){return id;}		
}
