/*
 * Records one item owned by the user, with its kind, status and acquisition time; Primary keys
 * records by the per-item item_data_id.
 */
using System;

//　ユーザーが保持するアイテムデータ
// アイテムに期限が付いており、期限切れでステータスが変化する
[Serializable]
public class ItemData : PlayerDataBase {
	public int item_data_id;	// ：アイテムに一意に付けられたID
	public int item_master_id;	// ：アイテム種別マスターのID。ここから付与効果を参照する
	public int status;			// ：　アイテムの消費状態。0=期限切れ、1=未消化、2=使用済み、3=期限前未消化
	/// <summary>
	/// The JsonName attribute names this field "date", unlike its C# name.
	/// </summary>
	[JsonName("date")] public DateTime getdate;	// ：アイテム取得日時。並び変えに使用できる。

	public override int Primary() {
		return item_data_id;
	}
}
