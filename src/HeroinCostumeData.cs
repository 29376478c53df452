/*
 * Records one costume held by a heroine; Primary keys it by heroin_costume_master_id.
 */
using System;


// ヒロインが保持している衣装リスト
[Serializable]
public class HeroinCostumeData : PlayerDataBase {
	public int heroin_costume_master_id;	// ヒロイン衣装Master挿入時に発行されるID	
	public int equipnum;
	
	public override int Primary() {
		return heroin_costume_master_id;
	}
}
