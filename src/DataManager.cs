using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Startup loader for master tables and player data. Mode flags are fixed by the first Init call.
/// </summary>
[Serializable]
public class DataManager
{
    [NonSerialized]
    static	bool		_initialize;
	[NonSerialized]
    static	bool		_local_master_mode;
	[NonSerialized]
    static	bool		_dummy_data_mode;

	public static	bool	IsLocalMaserMode {
		get {
			string	message = "DataManager. not initialize it.";
			// Reading the mode before Init throws instead of returning a default.
			if(!(_initialize)) { throw new Boo.Lang.Runtime.AssertionFailedException( message ); }
			return _local_master_mode;
		}
	}

	public static	bool	IsDummyDataMode {
		get {
			string	message = "DataManager. not initialize it.";
			if(!(_initialize)) { throw new Boo.Lang.Runtime.AssertionFailedException( message ); }
			return _dummy_data_mode;
		}
	}
	
	[NonSerialized]
	static	string	LOCALDTA_PATH = "dummy/";

	public static void	Init(	bool local_master_mode,
							bool dummy_data_mode
						)
	{
		// Later calls are ignored, even with different flags.
		if (_initialize) return;

		string	message = "リモートモード時はダミーデータは使用できません";
		// Dummy data requires local masters; that combination throws before any state is set.
		if (!local_master_mode) {
			if (dummy_data_mode) throw new Boo.Lang.Runtime.AssertionFailedException( message );
		}

        _local_master_mode = local_master_mode;
		// Masters must be loaded before CreateDatas, which reads ItemMaster in dummy mode.
		if (local_master_mode) {
			// マスタは独自のものを使用する
			LoadLocalMasterDatas();
		}

		_dummy_data_mode = dummy_data_mode;

        CreateDatas();
        _initialize = true;
    }

	static void	LoadLocalMasterDatas()
	{
		string	message = "LoadLocalMasterData";
		Debug.Log( message );
		
		// マスターデータクリア
		MasterData.Reset();
		
		// ヒロイン(システムマスター)
		message = "LoadLocalMasterData: HeroinMaster";
		Debug.Log( message );
		// HeroinMaster
		{
			// Paths are resource-relative under LOCALDTA_PATH, so this reads
			// "dummy/heroin_master".
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "heroin_master" );
			MasterData.SetMasters<HeroinMaster>( arrayOfHashtable, null );
		}
		
		// ヒロインレベル(システムマスター)
		message = "LoadLocalMasterData: HeroinLevelMaster";
		Debug.Log( message );
		// HeroinLevelMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "heroin_level_master");
			MasterData.SetMasters<HeroinLevelMaster>( arrayOfHashtable, null);
		}

		// 着せ替え(システムマスター)
		message = "LoadLocalMasterData: HeroinCostumeMaster";
		Debug.Log( message );
		// HeroinCostumeMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "heroin_costume_master");
			MasterData.SetMasters<HeroinCostumeMaster>( arrayOfHashtable, null);
		}
		
		// 着せ替え選択肢(システムマスター)
		message = "LoadLocalMasterData: HeroinItemConditionMaster";
		Debug.Log( message );
		// HeroinItemConditionMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "heroin_item_condition_master");
			MasterData.SetMasters<HeroinItemConditionMaster>( arrayOfHashtable, null);
		}
		
		// ボイス(システムマスター)
		message = "LoadLocalMasterData: HeroinVoiceMaster";
		Debug.Log( message );
		// HeroinVoiceMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "heroin_voice_master");
			MasterData.SetMasters<HeroinVoiceMaster>( arrayOfHashtable, null);
		}
		
		// ふれあい(システムマスター)
		message = "LoadLocalMasterData: HeroinMoodMaster";
		Debug.Log( message );
		// HeroinMoodMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "heroin_mood_master");
			MasterData.SetMasters<HeroinMoodMaster>( arrayOfHashtable, null);
		}
		
		// メインアイテム情報(システムマスター)
		message = "LoadLocalMasterData: ItemMaster";
		Debug.Log( message );
		// ItemMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "item_master");
			MasterData.SetMasters<ItemMaster>( arrayOfHashtable, null);
		}
		
		// チケット(システムマスター)
		message = "LoadLocalMasterData: TicketMaster";
		Debug.Log( message );
		// TicketMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "ticket_master");
			MasterData.SetMasters<TicketMaster>( arrayOfHashtable, null);
		}
		
		// アルバム情報(システムマスター)
		message = "LoadLocalMasterData: AlbumMaster";
		Debug.Log( message );
		// AlbumMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "album_master");
			MasterData.SetMasters<AlbumMaster>( arrayOfHashtable, null);
		}
		
		// チケットパック(システムマスター)
		message = "LoadLocalMasterData: TicketPackMaster";
		Debug.Log( message );
		// TicketPackMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "ticket_pack_master");
			MasterData.SetMasters<TicketPackMaster>( arrayOfHashtable, null);
		}
		
		// ショップ情報(システムマスター)
		message = "LoadLocalMasterData: ShopMaster";
		Debug.Log( message );
		// ShopMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "shop_master");
			MasterData.SetMasters<ShopMaster>( arrayOfHashtable, null);
		}
		
		// ログインボーナス(システムマスター)
		message = "LoadLocalMasterData: LoginBonusMaster";
		Debug.Log( message );
		// LoginBonusMaster
		{
			Hashtable[]  	arrayOfHashtable = CsvUtil.LoadFromResource( LOCALDTA_PATH + "loginbonus_master");
			MasterData.SetMasters<LoginBonusMaster>( arrayOfHashtable, null);
		}

		message = "LoadLocalMasterData End";
		Debug.Log( message );
	}

	//--------------------------------------------
	// プレイヤ情報(PlayerData)
	//--------------------------------------------
	static	void	CreateDatas()
	{
		if(!(_dummy_data_mode)) {
			Debug.Log("CreateDatas");
		} else {
			Debug.Log("CreateDatas(dummy)");
		}

		//--------------------------------------------
		// 初期値・リモート共通
		//--------------------------------------------
		// ユーザーデータ
		UserData uds = null;
		string path = "PlayerDataTest.bytes";
		if (PlayerData.Load(path))
		{
			Debug.Log("playerdata load sccess! path=" + path);
			uds = PlayerData.FindData<UserData>(0);
		}
		if (uds == null)
		{
			Debug.Log("playerdata create");
			// Fresh defaults only when no saved UserData was loaded; DateTime.MinValue marks times as unset.
			uds = new UserData();
			uds.player_id = 0;
			uds.device_id = null;
			uds.tutorial_flag = 0x0;
			uds.loginbonusflag = 0x0;
			uds.server_time = DateTime.MinValue;
			uds.request_time = DateTime.MinValue;
			PlayerData.SetData<UserData>(uds);
		}
		
		//--------------------------------------------
		// 初期値(ローカルデータによる設定)
		//--------------------------------------------
		if (_local_master_mode) {
			Debug.Log("CreateDatas: Initialize HeroinCostumeData");
			
			// Every heroine starts at level 1 with zero stats and owns her dev default costume.
			// This runs only with local masters.
			foreach( HeroinMetadata _hmeta in HeroinMetadata.Heroins.Values ) {
				// ヒロイン
				HeroinMetadata	hmeta = _hmeta as HeroinMetadata;
				HeroinData	hd = new HeroinData();
				hd.heroin_master_id = hmeta.HeroinMasterID;
				// The equipped costume and the owned costume record share this ID, so the starting
				// outfit counts as owned.
				hd.costume_id = hmeta.DevDefaultCostumeMasterID;
				hd.lv = 1;
				hd.friendship_value = 0;
				hd.fureai_value = 10;
				hd.action_value = 10;
				hd.move_value = 0;
				hd.study_value = 0;
				hd.girls_value = 0;
				hd.mood_type = 2;
				hd.fureai_count = 0;
				hd.combo_count = 0;
				hd.combo_enddate = null;
				hd.last_fureai_date = null;
				hd.boost_move_enddate = null;
				hd.boost_move_item_id = 0;
				hd.boost_study_enddate = null;
				hd.boost_study_item_id = 0;
				hd.boost_girls_enddate = null;
				hd.boost_girls_item_id = 0;
				hd.fureai_full_recovery_date = null;
				hd.action_full_recovery_date = null;
				PlayerData.SetData<HeroinData>(hd);
				
				// コスチューム
				HeroinCostumeData	hcd = new HeroinCostumeData();
				hcd.heroin_costume_master_id = hmeta.DevDefaultCostumeMasterID;
				hcd.equipnum = 0;
				PlayerData.SetData<HeroinCostumeData>(hcd);
			}
		}

		//--------------------------------------------
		// デバッグ用
		//--------------------------------------------
		if (_dummy_data_mode) {
			Debug.Log("CreateDatas: Dummy ItemDatas");
			
			// Item data IDs are assigned from 1 in master order, one item per ItemMaster row.
			int	data_id = 1;
			foreach( ItemMaster m in MasterData.GetMasters<ItemMaster>() ) {
				
				// アイテム情報
				ItemData	item = new ItemData();
				item.item_master_id = m.item_master_id;
				item.item_data_id = data_id++;
				item.status = 1;
				item.getdate = DateTime.Now;
				PlayerData.SetData<ItemData>(item);
			}
		}
		
		//--------------------------------------------
		// デバッグ用
		//--------------------------------------------
		if (_dummy_data_mode) {
			Debug.Log("CreateDatas: Dummy TicketDatas");
			
			// 登録関数
			Action<int,int>	registTicket =
				delegate(int data_id , int master_id ) {
					// チケット情報
					TicketData	ticket = new TicketData();
					ticket.ticket_data_id = data_id;
					ticket.ticket_master_id = master_id;
					ticket.status = 1;
					ticket.getdate = DateTime.Now;
					PlayerData.SetData<TicketData>(ticket);
				};
			
			// システムマスターのチケット分
			registTicket( 1,1 );
			registTicket( 2,2 );
			registTicket( 3,3 );
			registTicket( 4,4 );
			registTicket( 5,5 );
			registTicket( 6,6 );
			registTicket( 7,7 );
			registTicket( 8,8 );
			registTicket( 9,9 );
			registTicket( 10,10 );
			registTicket( 11,21 );
			registTicket( 12,22 );
			registTicket( 13,23 );
			registTicket( 14,24 );
			registTicket( 15,25 );
			registTicket( 16,26 );
			registTicket( 17,27 );
			registTicket( 18,28 );
			registTicket( 19,29 );
			registTicket( 20,30 );
			registTicket( 21,41 );
			registTicket( 22,42 );
			registTicket( 23,43 );
			registTicket( 24,44 );
			registTicket( 25,45 );
			registTicket( 26,46 );
			registTicket( 27,47 );
			registTicket( 28,48 );
			registTicket( 29,49 );
			registTicket( 30,50 );
		}

		//--------------------------------------------
		Debug.Log("CreateDatas End");
	}
}
