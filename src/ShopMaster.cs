using System;

/// <summary>
/// Shop offer keyed by shop id. The data key startdate maps to opendate, and product_id is the
/// store product.
/// </summary>
[Serializable]
public class ShopMaster : BasicMasterData
{
    public int	shop_master_id;     //(INTEGER)	ショップID
    [JsonOptionAttribute]
    public int	item_master_id;		//(INTEGER)	アイテムID
    [JsonOptionAttribute]
    public int	item_num;		    //(INTEGER)	個数
    public string	name;		    //(TEXT)	ショップ名
    public string	description;	//(TEXT)	ショップ説明
    public string	icon_img_path;  //(TEXT)	アイコン画像パス
    public int	sort_priority;	    //(INTEGER)	表示優先順位
    [JsonOptionAttribute]
    public bool	available_flag;     //(INTEGER)	使用可否
    public string product_id;   //(TEXT)    プロダクトＩＤ
    [JsonFieldAttribute("startdate",false,false)]
    public string opendate; //(TEXT)	開始日
    public string enddate;  //(TEXT)	終了日

	public ShopMaster() {}
	public override int Primary(){return shop_master_id;}		
}
