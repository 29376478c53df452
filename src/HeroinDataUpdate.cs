/*
 * Mirrors HeroinData's fields as nullable or string values, so any field can be left unset in an
 * update record. Primary returns the heroine id, or 0 when it is absent.
 */
using System;

// 女性キャラクターのマスターID。レベルと親愛度でレベルアップ
[Serializable]
public class HeroinDataUpdate : PlayerDataBase
{
	[JsonOption] public Nullable<int> heroin_master_id;	// 紐づくキャラクターデータのマスターID。
	[JsonOption] public Nullable<int> costume_id;		// 紐づく衣装の種類。
	[JsonOption] public Nullable<int> lv;
	[JsonOption] public Nullable<int> friendship_value;	// 親愛度
	[JsonOption] public Nullable<int> fureai_value;		// ふれあいポイント
	[JsonOption] public string fureai_full_recovery_date;	// ふれあいポイント
	[JsonOption] public Nullable<int> action_value;		// アクションポイント
	[JsonOption] public string action_full_recovery_date;	// アクションポイント
	[JsonOption] public Nullable<int> move_value;			// 移動力
	[JsonOption] public Nullable<int> study_value;			// 学習力
	[JsonOption] public Nullable<int> girls_value;			// 魅力
	[JsonOption] public Nullable<int> mood_type;			// 気分
	[JsonOption] public Nullable<int> fureai_count;		// ふれあい回数
	[JsonOption] public string last_fureai_date;			// 最後にふれあいした日
	[JsonOption] public string boost_move_enddate;	// 移動力上昇終了日
	[JsonOption] public Nullable<int> boost_move_item_id;			// 移動力上昇アイテム種別ID
	[JsonOption] public string boost_study_enddate;	// 学習力上昇終了日
	[JsonOption] public Nullable<int> boost_study_item_id;		// 学習力上昇アイテム種別ID
	[JsonOption] public string boost_girls_enddate;	// 魅力上昇終了日
	[JsonOption] public Nullable<int> boost_girls_item_id;		// 魅力上昇アイテム種別ID
	[JsonOption] public Nullable<int> combo_count;		// コンボによる加算処理回数
	[JsonOption] public string combo_enddate;	// 最終コンボ終了日

	public override int Primary() {
		// Falls back to 0 when the id is unset.
		return heroin_master_id.HasValue ? heroin_master_id.Value : 0;
	}
}
