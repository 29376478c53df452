/*
 * One gacha pack record keyed by ticket_pack_master_id. It gives the rate type and count for the
 * first and second ticket, plus display order and banner image. It also holds the store product
 * id, an optional price, and an open and end date.
 */
using System;

[Serializable]
public class TicketPackMaster : BasicMasterData 
{
    public int ticket_pack_master_id;       //(INTEGER)ガチャID
    public int grade1_ticket_rate_type;     //(INTEGER)通常ガチャ1枚目確率Type
    public int grade1_count;                //(INTEGER)通常ガチャ1枚目確率数
    public int grade2_ticket_rate_type;     //(INTEGER)通常ガチャ2枚目確率Type
    public int grade2_count;                //(INTEGER)通常ガチャ2枚目確率
    public int sort_priority;               //(INTEGER)表示優先順位
    public string banner_img_path;          //(TEXT)バナー画像のパス
    public string product_id;               //(TEXT)アップしているAppStoreやGooglePlayのアイテムID
    [JsonOptionAttribute]
    public int price;                       //(INTEGER)ガチャの値段
    public string opendate;                 //(TEXT)開始日時
    public string enddate;                  //(TEXT)終了日時

	public TicketPackMaster() {}
	public override int Primary(){return ticket_pack_master_id;}		
}
