/*
 * One album record of master data, stored and looked up by album_master_id, which Primary returns;
 * costume_id carries the optional JSON marker.
 */
using System;

[Serializable]
public class AlbumMaster : BasicMasterData 
{
    public int	album_master_id;        //(INTEGER)アルバム管理ID
    public string name;		            //(TEXT)	名前
    [JsonOptionAttribute]
    public int	costume_id;		            //(INTEGER)衣装ID
    public int heroin_master_id;    //(INTEGER)ヒロインマスターID
    public int heroin_costume_master_id;    //(INTEGER)ヒロイン衣装マスターID
	
	public AlbumMaster() {}
	public override int Primary(){return album_master_id;}		
}
