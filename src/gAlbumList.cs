/*
 * Shows a window that lists one heroine's voice albums. Each cell shows how many of that album's
 * voices the player has unlocked out of the album's total, and a header shows the sum for all
 * listed albums. Static helpers find the single instance through GadgetManager by scene name; if
 * it is missing they create it, and they run any init callback before Show. Open passes the
 * heroine id and a selection callback into Init. Init rebuilds the grid from AlbumMaster,
 * HeroinVoiceMaster and the player's voices only when the heroine changes. Clicking a cell hands
 * that album's id to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

[System.Serializable]
public class gAlbumList : GadgetBase {
	
	#region = Constants =====================================
	
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_album_list";	// ガジェットのメソッドライブラリ名
	[System.NonSerialized] private const string ANIMATION_OBJ_PATH        = "system_voice_window/anchor/offset";	// アニメーションを管理するオブジェクトのパス
	[System.NonSerialized] private const string CLONE_CELL_NAME_FORMAT    = "voice_group_{0:D4}";	// 複製するセルの名前フォーマット
	[System.NonSerialized] private const string GRID_OBJ_PATH             = "system_voice_window/anchor/offset/scroll_area/scroll_voice/grid";	// グリッド開放数を管理するオブジェクトのパス
	[System.NonSerialized] private const string NUM_LABEL_NAME            = "label_num";	// 獲得数を管理するラベルの名前
	[System.NonSerialized] private const string NUM_LABEL_FORMAT          = "{0:D2}/{1:D2}";	// 獲得数を管理するラベルのフォーマット
	[System.NonSerialized] private const string VOICE_LABEL_NAME          = "label_voice_name";	// 音声名を管理するラベルの名前
	[System.NonSerialized] private const string TOTAL_NUM_LABEL_PATH      = "system_voice_window/anchor/offset/label_got_num";	// 最大音声数を管理するラベルのパス
	[System.NonSerialized] private const string TOTAL_NUM_LABEL_FORMAT    = "獲得数 {0:D2}/{1:D2}";	// 最大音声数を管理するラベルのフォーマット

	[System.NonSerialized] public const string ALBUM_TEXT_UNLOCK_CHAR    = "？";	// 未解放のテキスト

	#endregion	// Constants
	#region = Variables =====================================
	
	/// <summary>
	/// Starts at 0, so the first Init with any nonzero heroine id builds the grid. An Init with id
	/// 0 on a fresh instance leaves the grid untouched.
	/// </summary>
	private int					_heroin_master_id;			// マスターID _ HeroinMaster
	private CompilerGenerated.AlbumSelectCallback	_select_callback;			// 選択時のコールバック

	/// <summary>
	/// Template cells that UIUtil renames and clones into grid cells; CLONE_CELL_NAME_FORMAT pads
	/// the number to four digits, so 5 becomes voice_group_0005.
	/// </summary>
	[System.NonSerialized] private static readonly string[] TEMPLATE_NAMES = {"system_voice0","system_voice1"};

	#endregion	// Variables
	#region = GadgetMethod = ================================

	// -------------------------------------
	/// <summary>
	/// ガジェットを表示します
	/// </summary>
	public static void ShowGadget() {
		gAlbumList gadget = gAlbumList.GetInstance();
		if( gadget == null ) {
			// Show is deferred to the creation callback, so it runs on the gadget object that
			// GadgetManager hands back.
			GadgetManager.GetInstance().CreateGadget( gAlbumList.GADGET_SCENE_NAME, delegate( GadgetBase created ){
				created.Show();
			} );
		} else {
			gadget.Show();
		}
	}
	
	// -------------------------------------
	/// <summary>
	/// ガジェットを表示します
	/// </summary>
	/// <param name="initcb">初期化処理</param>
	public static void ShowGadget( CompilerGenerated.AlbumListInitCallback initcb ) {
		gAlbumList gadget = gAlbumList.GetInstance();
		if( gadget == null ) {
			GadgetManager.GetInstance().CreateGadget( gAlbumList.GADGET_SCENE_NAME, delegate( GadgetBase created ){
				// The init callback runs before Show in both branches, so Init's grid is built
				// before the in-animation starts.
				initcb( created as gAlbumList );
				created.Show();
			} );
		} else {
			initcb( gadget as gAlbumList );
			gadget.Show();
		}
	}
	
	// -------------------------------------
	/// <summary>
	/// ガジェットを非表示します
	/// </summary>
	/// <param name="destroy">削除フラグ</param>
	public static void HideGadget( bool destroy ) {
		gAlbumList gadget = gAlbumList.GetInstance();
		if( gadget != null ) {
			gadget.Hide( destroy );
		}
	}
	
	// -------------------------------------
	/// <summary>
	/// ガジェットを非表示します(余韻表示)
	/// </summary>
	public static void HideGadget() {
		// Passes false, so the object is kept; Close and OnWindowClose pass true instead.
		gAlbumList.HideGadget(false);
	}
	
	// -------------------------------------
	/// <summary>
	/// ガジェットを取得します
	/// </summary>
	/// <returns>ガジェットのオブジェクト</returns>
	public static gAlbumList GetInstance() {
        return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gAlbumList;
	}
	
	// -------------------------------------
	/// <summary>
	/// オブジェクトが存在するか確認します
	/// </summary>
	/// <returns>true:存在/false:存在しない</returns>
	public static bool IsValidGadget{
		get{
			return GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME );
		}
	}
	
	// -------------------------------------
	/// <summary>
	/// ガジェット が存在(安定)しているかを取得する
	/// </summary>
	/// <returns>
	/// true:存在(安定)している/false:存在(安定)していない
	/// </returns>
	public static bool IsShowStableGadget {
		get {
			var gadget = GetInstance();
			// True only when the gadget exists, is stable and is showing.
			return gadget != null && gadget.IsStable && gadget.IsShow;
		}
	}

	/// <summary>
	/// ゲッター _ ガジェットのメソッドライブラリ名
	/// </summary>
	/// <returns>ガジェットのメソッドライブラリ名</returns>
	public override string GetGadgetName() {
		return GADGET_SCENE_NAME;
	}
	
	// -------------------------------------
	/// <summary>
	/// ウィンドウを開きます。
	/// </summary>
	/// <param name="heroin_master_id">ヒロインのID _ for HeroinMaster</param>
	/// <param name="select_call">選択時コールバック</param>
	public static void Open( int heroin_master_id, CompilerGenerated.AlbumSelectCallback select_call ) {
		// The closure captures both arguments and applies them to either a newly created or an
		// existing instance.
		var initcb = new CompilerGenerated.AlbumListInitCallback( delegate(gAlbumList gadget) {
			gadget.Init( heroin_master_id, select_call );
		} );
		gAlbumList.ShowGadget( initcb );
	}
	
	// -------------------------------------
	/// <summary>
	/// ウィンドウを閉じます。
	/// </summary>
	public static void Close() {
		gAlbumList.HideGadget( true );
	}
	
	#endregion	// GadgetMethod For Scene
	#region = GadgetBase ====================================
	
	// -------------------------------------
	/// <summary>
	/// アニメーションを制御するオブジェクトを取得
	/// </summary>
	/// <returns>
	/// アニメーションを制御するオブジェクト
	/// </returns>
	private GameObject	GetAnimationObject()
	{
		Transform		offset;						// アニメーションを管理するオブジェクト
		offset			= gameObject.transform.Find( ANIMATION_OBJ_PATH );
		// If ANIMATION_OBJ_PATH is not under this object, Find returns null and this line throws
		// NullReferenceException.
		return offset.gameObject;
	}
	
	// -------------------------------------
	/// <summary>
	/// 外部シーン単体でガジェットシーンを表示する場合の初期化
	/// </summary>
	public override void InitGadgetDummyScene() {
		// Uses heroine 1 and a null selection callback, then starts the in-animation directly
		// instead of going through ShowGadget.
		Init( 1, null );
		StartCoroutine( StartShow() );
	}

	/// <summary>
	/// A costume counts as open if the player already owns it; otherwise its master must exist and
	/// the current date must lie between opendate and enddate.
	/// </summary>
	private bool IsCostumeOpen( int heroin_costume_master_id ) {
		var g = PlayerData.FindData<HeroinCostumeData>(heroin_costume_master_id);
		if(g != null) { 
			return true;
		}
		var m = MasterData.FindMaster<HeroinCostumeMaster>(heroin_costume_master_id);
		return (m != null) && DateUtil.IsDateInsideNow(m.opendate, m.enddate);		
	}

	// -------------------------------------
	/// <summary>
	/// ガジェットを初期化します。
	/// </summary>
	/// <param name="heroin_master_id">ヒロインのID _ for HeroinMaster</param>
	/// <param name="select_call">選択時コールバック</param>
	private void Init( int heroin_master_id, CompilerGenerated.AlbumSelectCallback select_call ) {
		// The callback is replaced on every call, even when the heroine is unchanged and the grid
		// built earlier is kept.
		_select_callback = select_call;
		// =============================
		// 異なるヒロインの時は再設定する
		if( _heroin_master_id != heroin_master_id ) {
			// 変数の初期化
			var masters = MasterData.GetMastersDictionary<AlbumMaster>();		// アルバムデータ
			// Fetched only when the heroine differs from the last build; these three sources feed
			// the per-album counts below.
			var voices = MasterData.GetMastersDictionary<HeroinVoiceMaster>();	// ボイスデータ
			var player = Player.GetInstance().voices;							// プレイヤーの解放情報取得
			var album_dict = new Dictionary<int, AlbumMaster>();
			var album_total = new Dictionary<int, int>();
			var album_got = new Dictionary<int, int>();
			var albums = new List();
			// =============================
			// AlbumMasterDBを整形する
			foreach( var it in masters ) {
				var album = it.Value as AlbumMaster;
				// Keeps only albums of the requested heroine, keyed by album id for lookup, with
				// their ids collected for ordering.
				if( album.heroin_master_id != heroin_master_id ){	// ヒロインが異なる場合は除外
					continue;
				}
				album_dict.Add( album.album_master_id, album );
				albums.Add( album.album_master_id );	// アルバムのIDを取得する
			}
			// =============================
			// HeroinVoiceDBを整形する
			foreach( var it in voices ) {
				var voice = it.Value as HeroinVoiceMaster;
				// A voice with album_id 0 belongs to no album and is left out of all counts.
				if( (voice.heroin_master_id != heroin_master_id) || (voice.album_id == 0) ){	// ヒロインが異なるかアルバム出現対象外の場合は除外
					continue;
				}
				int album_id		= 0;
				// Counts voices per album: for example, three voices in album 7 give a total of 3.
				if( album_total.TryGetValue( voice.album_id, out album_id) ){	// 最大数を生成する
					album_total[voice.album_id]		= album_id + 1;
				} else {
					album_total.Add( voice.album_id, 1 );
				}
				int voice_got = 0;
				PlayerDataBase pdata = null;
				// A voice counts as unlocked when its master id is a key in the player's voice
				// dictionary; the stored value is not read.
				if( player.TryGetValue( voice.heroin_voice_master_id, out pdata ) ){
					voice_got = 1;
				}
				// Reset before reuse as the counter for the unlocked count. If two of album 7's
				// three voices are unlocked, its cell reads "02/03".
				album_id			= 0;
				if( album_got.TryGetValue( voice.album_id, out album_id) ){	// 取得数を生成する
					album_got[voice.album_id]		= album_id + voice_got;
				} else {
					album_got.Add( voice.album_id, voice_got );
				}
			}
			// =============================
			// 並び替え
			albums.Sort();

			//// グリッド操作
			var grid_obj = gameObject.transform.Find( GRID_OBJ_PATH );
			var grid	= grid_obj.gameObject;
			// Templates are renamed before any cell is fetched by index below.
			UIUtil.RenameTemplates( grid, TEMPLATE_NAMES, CLONE_CELL_NAME_FORMAT );	// テンプレートをリネームする 音声パターン
			// グリッド構築
			int i				= 0;
			int total			= 0;
			int got				= 0;
			// The ids were sorted ascending just before this, so cells appear in album id order.
			foreach( int id in albums ) {
				AlbumMaster album	= null;
				if( !album_dict.TryGetValue( id, out album ) ) {
					continue;
				}
				string voice_name	= album.name;
				// A costume id of 0 means the album has no costume condition. An album whose
				// costume is not open is skipped entirely: it gets no cell, uses no index and adds
				// nothing to the header totals.
				if( album.heroin_costume_master_id != 0 ) {
					if( !IsCostumeOpen(album.heroin_costume_master_id)) {
						continue;
					}
				}
				int total_n = 0;
				// An album with no counted voices keeps 0 here and in got_n, so its cell reads
				// "00/00".
				album_total.TryGetValue( id, out total_n );
				int got_n	= 0;
				album_got.TryGetValue( id, out got_n );

				// Post-increment fills cells 0, 1, 2 … with no gaps. After the loop, i equals the
				// number of cells shown, and the cells beyond it are then hidden.
				var grid_obj_n	= UIUtil.GetGridCellObject( grid, i++, TEMPLATE_NAMES, CLONE_CELL_NAME_FORMAT ); // 検査込み
				UIUtil.SetLabelText( grid_obj_n, NUM_LABEL_NAME, string.Format( NUM_LABEL_FORMAT, got_n, total_n ) );	// 枚数
				UIUtil.SetLabelText( grid_obj_n, VOICE_LABEL_NAME, voice_name );	// アルバム名

				// シーン制御
				var on_click = new CompilerGenerated.ClickCallableFactory(delegate(int clicked_id) {
					return new CallbackCallable(() => {	// アルバムボタンが押された時
						this.OnItemClick( clicked_id );
					});
				});
				TriggerCallable.SetMessageTrigger( grid_obj_n, on_click( id ));

				grid_obj_n.SetActive( true );	// 表示する

				// Totals add up only the albums that got a cell; the header label shows them as
				// "got/total" once the loop ends.
				total		= total + total_n;	// 合計数
				got			= got + got_n;	// 取得数
			}
			// 総合枚数を更新
			UIUtil.SetLabelText( gameObject, TOTAL_NUM_LABEL_PATH, string.Format( TOTAL_NUM_LABEL_FORMAT, got, total ) );
			// 使用しないオブジェクトを非表示にする
			UIUtil.HideOverGridCellObjects( grid, i, CLONE_CELL_NAME_FORMAT );
			// オブジェクトの配置位置を修正する
			UIUtil.DoRepositionGrid( grid );
			// =============================
			// ヒロインIDを保存する
			_heroin_master_id	= heroin_master_id;
		}
	}
	
	// -------------------------------------
	/// <summary>
	/// 表示アニメーション開始
	/// </summary>
	/// <returns>シーケンス</returns>
	protected override IEnumerator StartShow() {
		// The coroutine finishes only when the in-animation on the animation object has finished.
		yield return StartCoroutine( UIUtil.StartInAnimation( GetAnimationObject() ) );	// アニメーションを終了する
	}
	
	// -------------------------------------
	/// <summary>
	/// 非表示アニメーション開始
	/// </summary>
	/// <returns>シーケンス</returns>
	protected override IEnumerator StartHide() {
		// The coroutine finishes only when the out-animation has finished.
		yield return StartCoroutine( UIUtil.StartOutAnimation( GetAnimationObject() ) );	// アニメーションを終了する
	}

	#endregion	// GadgetBase
	#region = Public interfaces =============================
	#endregion	// Public interfaces
	#region = UI Events =====================================
	
	// -------------------------------------
	/// <summary>
	/// ウィンドウ閉じる時
	/// </summary>
	public void OnWindowClose() {
		// Hides and destroys the window, the same as Close.
		this.Hide(true);
	}
	
	// -------------------------------------
	/// <summary>
	/// 項目がクリックされた時
	/// </summary>
	/// <param name="id">
	/// アルバム情報のユニークID
	/// </param>
	public void OnItemClick( int id ) {
		Debug.Log("OnItemClick: " + id);
		// Uses the callback from the most recent Init call.
		_select_callback( id );
	}

	#endregion	// UI Events
}
