/*
 * Shows weekly point rankings for each heroine, for the current week and the previous week.
 * PreStartScene hides the view, wires up the two week buttons and starts LoadRanking. LoadRanking
 * fetches both weeks from the server and builds a RankingData for each. Once loading has
 * succeeded, UpdateMain shows the view and calls Refresh a single time. Refresh draws the heroine
 * icons, the summary text and the ranking grid from _selected_page and _selected_rank; the week
 * and heroine callbacks change those fields and call Refresh again. In local master mode the view
 * is only shown and nothing is loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using NisekoiNetwork;

/// <summary>
/// ランキングシーンの進行を扱うサブクラス(MonoBehaviour)
/// </summary>
[System.Serializable]
public class sRanking : SceneBase
{
	[System.NonSerialized]
	public const string SCENE_NAME = "s_ranking";

	[System.NonSerialized]
	private const Int32 HEROIN_MAX_COUNT = 5;

	[System.NonSerialized]
	private const string BASE_RANKING_OBJECT_PATH = "ranking";
	[System.NonSerialized]
	private const string YOUR_SCORE_LABEL_PATH = "ranking/anchor/offset/D/label_";
	[System.NonSerialized]
	private const string RANKING_GRID_PATH = "ranking/anchor/offset/E/scroll_area/grid";
	[System.NonSerialized]
	private const string RANK_SCROLLBAR_PATH = "ranking/anchor/offset/E/scroll_bar";

	[System.NonSerialized]
	private const string RANK_LABEL_OBJECT_NAME = "label_a";
	[System.NonSerialized]
	private const string POINT_LABEL_OBJECT_NAME = "label_b";

	/// <summary>
	/// Icon slots are filled by sorted position, not by heroine id, so slot 1 holds the heroine
	/// with the most points in the selected week.
	/// </summary>
	[System.NonSerialized]
	private static readonly string[] HEROIN_ICON_OBJECT_PATHS = {
		"ranking/anchor/offset/C/1",
		"ranking/anchor/offset/C/2",
		"ranking/anchor/offset/C/3",
		"ranking/anchor/offset/C/4",
		"ranking/anchor/offset/C/5",
	};
	[System.NonSerialized]
	private const string HEROIN_FACE_OBJECT_NAME = "ranking_face_01_01";
	[System.NonSerialized]
	private const string RANK_TEXT_FORMAT = "{0}位 PT";
	[System.NonSerialized]
	private const string POINT_TEXT_FORMAT = "{0}";
	/// <summary>
	/// The arguments are total, your points and your rank, so the rank uses placeholder {2} even
	/// though it is printed before the points.
	/// </summary>
	[System.NonSerialized]
	private const string YOUR_INFO_TEXT_FMT = "全体合計 PT: {0}\nあなたの順位: {2}位\nあなたの PT: {1}";
	[System.NonSerialized]
	private const string YOUR_INFO_TEXT_NO_RANK_FMT = "全体合計 PT: {0}\nあなたの順位: - 位\nあなたの PT: {1}";

	[System.NonSerialized]
	private static readonly string[] HEROIN_SELECT_ARROW_PATHS = {
		"ranking/anchor/offset/D/1",
		"ranking/anchor/offset/D/2",
		"ranking/anchor/offset/D/3",
		"ranking/anchor/offset/D/4",
		"ranking/anchor/offset/D/5",
	};

	[System.NonSerialized]
	private static readonly string[] WEEK_SELECT_BUTTON_PATHS = {
		"ranking/anchor/offset/B/btn_0",
		"ranking/anchor/offset/B/btn_1",
	};

	[System.NonSerialized]
	private static readonly string[] BAR_LABEL_OBJECT_NAMES = {
		"ranking_bar_01",
		"ranking_bar_02",
		"ranking_bar_03",
	};

	[System.NonSerialized]
	private static readonly string[] BAR_TOP_RANK_SPRITE_NAMES = {
		"ranking_bar_01",
		"ranking_bar_02",
		"ranking_bar_03",
	};
	/// <summary>
	/// Rows below the top three alternate between these two sprites according to their row
	/// position.
	/// </summary>
	[System.NonSerialized]
	private static readonly string[] BAR_NORMAL_RANK_SPRITE_NAMES = {
		"ranking_bar_05",
		"ranking_bar_04",
	};

	/// <summary>
	/// Dark text goes on the top three bars and white text on all other bars.
	/// </summary>
	[System.NonSerialized]
	private static readonly UnityEngine.Color RANK_TOP_TEXT_COLOR = new Color( 0x41 / 255.0f, 0x26 / 255.0f, 0x1f / 255.0f );
	[System.NonSerialized]
	private static readonly UnityEngine.Color RANK_NORMAL_TEXT_COLOR = new Color( 0xff / 255.0f, 0xff / 255.0f, 0xff / 255.0f );
	/// <summary>
	/// Indexed by heroin_master_id rather than by position, so slot 0 is null and ids 1 to 5 map to
	/// faces; ids must stay within that range.
	/// </summary>
	[System.NonSerialized]
	private static readonly string[] HEROIN_NORMAL_FACE_SPRITE_NAMES = {
		null,
		"ranking_face_01_01",
		"ranking_face_02_01",
		"ranking_face_03_01",
		"ranking_face_04_01",
		"ranking_face_05_01",
	};
	[System.NonSerialized]
	private static readonly string[] HEROIN_PRESSED_FACE_SPRITE_NAMES = {
		null,
		"ranking_face_01_02",
		"ranking_face_02_02",
		"ranking_face_03_02",
		"ranking_face_04_02",
		"ranking_face_05_02",
	};

	# region ランキングデータ

	[System.Serializable]
	public class RankingHeroinData
	{
		public HeroinMaster heroin_master;
		public SvRankingHeroin response_data;
	}

	[System.Serializable]
	public class RankingData
	{
		/// <summary>
		/// Keeps only heroines whose master exists and whose open period covers the server's
		/// current time, ordered by descending TotalPoint, so heroins can hold fewer than five
		/// entries.
		/// </summary>
		public RankingData(SvRankingWeek week, DateTime begin_date, DateTime end_date)
		{
			this.heroins = new RankingHeroinData[HEROIN_MAX_COUNT];

			SvRankingHeroin[] datas = new SvRankingHeroin[]{
				week.Heroin1,
				week.Heroin2,
				week.Heroin3,
				week.Heroin4,
				week.Heroin5,
			};

			var list = new List<RankingHeroinData>();

			total_rank = 0;
			var now_date = DateUtil.DateTimeFromServerNow;
			for ( int i = 0; i < HEROIN_MAX_COUNT; i++ )
			{
				var heroin_master = MasterData.FindMaster<HeroinMaster>( i + 1 );
				// Summed before the open-period check, so the entries of excluded heroines still
				// count; total_rank is only used to decide whether a week has any data.
				total_rank += datas[i].Ranking.Length;
				if ( (heroin_master != null) && DateUtil.IsDateInsideNow( heroin_master.opendate, heroin_master.enddate ) )
				{
					var data = new RankingHeroinData();
					data.heroin_master = heroin_master;
					data.response_data = datas[i];
					list.Add( data );
				}
			}

			// ポイント降順
			list.Sort( ( lhs, rhs ) => rhs.response_data.TotalPoint - lhs.response_data.TotalPoint );
			this.heroins = list.ToArray();
		}

		public RankingHeroinData[] heroins;
		public int total_rank;
	}
	# endregion ランキングデータ

	# region UNITY_EVENT
	public override void PreStartScene()
	{
		if ( DataManager.IsLocalMaserMode )
		{
			UIUtil.SetChildActive( this.gameObject, BASE_RANKING_OBJECT_PATH, true );
			return;
		}

		UIUtil.SetChildActive( this.gameObject, BASE_RANKING_OBJECT_PATH, false );

		// The factory returns a separate closure for each index, so each week button calls
		// OnChangePage with its own page.
		Func<int, Action> set_message_trigger_by_week = ( int v_idx ) => {
			return ( ) => OnChangePage( v_idx );
		};

		this._init_load = false;
		this._init_refresh = false;

		// 初期状態ではボタンのコライダーを無効にしておく
		GameObject week0_button_object = UIUtil.GetChildObject( this.gameObject, WEEK_SELECT_BUTTON_PATHS[ 0 ] );
		GameObject week1_button_object = UIUtil.GetChildObject( this.gameObject, WEEK_SELECT_BUTTON_PATHS[ 1 ] );
		// Week 0 is the page selected after loading, so its button starts unclickable;
		// OnChangePage keeps this rule that the selected week cannot be clicked.
		UIUtil.SetColliderEnable( week0_button_object, false );
		UIUtil.SetColliderEnable( week1_button_object, true );

		UIUtil.SetChildActive( this.gameObject, BASE_RANKING_OBJECT_PATH, false );

		TriggerCallable.SetMessageTrigger( week0_button_object, new CallbackCallable(set_message_trigger_by_week( 0 )) );
		TriggerCallable.SetMessageTrigger( week1_button_object, new CallbackCallable(set_message_trigger_by_week( 1 )) );


		// The week 1 button is passed in so LoadRanking can hide it when last week has no entries.
		this.StartCoroutine( this.LoadRanking( week1_button_object ) );
	}

	private IEnumerator LoadRanking( GameObject week1_button_object )
	{
		// 週間ランキングの取得
		var request = new ApiGetRanking();
		yield return this.StartCoroutine( NisekoiNetworkUtil.StartReqest( request ) );
		if ( request.IsSuccesed )
		{
			var response = request.Response;

			// Page 0 is this week, and rank 0 is the heroine with the most points.
			this._selected_page = 0;
			this._selected_rank = 0;

			// 現在の日付から今週と先週の期間を算出
			// 週間ランキングの更新日は 月曜 0:00 のため、月曜から区切る
			DateTime now_date = DateUtil.DateTimeFromServerNow;
			DateTime this_week_begin = new DateTime( now_date.Year, now_date.Month, now_date.Day );
			// Gives the number of days since Monday: Sunday 0 gives (0+6)%7 = 6, Monday 1 gives 0,
			// Wednesday 3 gives 2, so subtracting it lands on Monday 0:00 of the current week.
			int day_sub = (((int)(this_week_begin.DayOfWeek)) + (7 - 1)) % 7; // DayOfWeek は 日->月->火->...->土 となる
			this_week_begin = this_week_begin.AddDays( 0 - day_sub );
			DateTime this_week_end = this_week_begin.AddDays( 7 );

			// Last week covers the seven days that end where this week begins.
			DateTime last_week_begin = this_week_begin.AddDays( -7 );
			DateTime last_week_end = this_week_begin;

			// 今週、先週の期間をし、データを展開
			Debug.Log( "this_week_begin:" + this_week_begin.ToString( "u" ) );
			Debug.Log( "this_week_end:" + this_week_end.ToString( "u" ) );
			Debug.Log( "last_week_begin:" + last_week_begin.ToString( "u" ) );
			Debug.Log( "last_week_end:" + last_week_end.ToString( "u" ) );

			this._datas[ 0 ] = new RankingData( response.ThisWeek, this_week_begin, this_week_end );
			this._datas[ 1 ] = new RankingData( response.LastWeek, last_week_begin, last_week_end );

			// If last week has no ranking entries at all, its button is hidden so that page cannot
			// be selected.
			if ( this._datas[ 1 ].total_rank <= 0 )
			{
				week1_button_object.SetActive( false );
			}

			// UpdateMain checks this flag and draws the first view on a later frame.
			this._init_load = true;
		}
		else
		{
			// エラーダイアログを表示してメインに飛ばす
			gDialog2btn.OpenNetworkErrorDialog( request, null );
			yield return this.StartCoroutine( gDialog2btn.StartCloseWait() );

			// Update requests return to the title scene, and any other failure returns to the
			// menu.
			if ( request.IsUpdateRequest )
			{
				sTitle.ChangeScene();
			}
			else
			{
				SceneManager.GetInstance().ChangeScene( "s_menu", SceneManager.TransitionMode.Instant );
			}
		}
	}

	public override void UpdateMain()
	{
		// _init_refresh makes this block run once, so the view is revealed and drawn a single time
		// after loading.
		if ( this._init_load && !this._init_refresh )
		{
			this._init_refresh = true;
			UIUtil.SetChildActive( this.gameObject, BASE_RANKING_OBJECT_PATH, true );
			this.Refresh();
		}
	}
	# endregion UNITY_EVENT


	# region ユーザメソッド
	/// <summary>
	/// Rebuilds the whole view from the current selection, so callers set _selected_page or
	/// _selected_rank first. The selected week must contain at least _selected_rank + 1 heroines.
	/// </summary>
	private void Refresh()
	{
		float scroll_value = 0.0f;
		var ranking_data = this._datas[ this._selected_page ].heroins[ this._selected_rank ].response_data;

		// ヒロインアイコン
		Func<int, Action> set_message_trigger_by_heroin = ( int v_idx ) => {
			return ( ) => OnChangeHeroin( v_idx );
		};

		int heroin_count = 0;
		foreach ( var heroin_data in this._datas[ this._selected_page ].heroins )
		{
			// s_idx is a new local on each iteration, so each icon's callback keeps its own
			// position.
			int s_idx = heroin_count++;
			var button_object = UIUtil.GetChildObject( this.gameObject, HEROIN_ICON_OBJECT_PATHS[ s_idx ] );
			int heroin_master_id = heroin_data.heroin_master.heroin_master_id;
			string normal_face_sprite = HEROIN_NORMAL_FACE_SPRITE_NAMES[ heroin_master_id ];
			string pressed_face_sprite = HEROIN_PRESSED_FACE_SPRITE_NAMES[ heroin_master_id ];

			var button = button_object.GetComponent<UIImageButton>();
			button.normalSprite = normal_face_sprite;
			button.hoverSprite = normal_face_sprite;
			button.pressedSprite = pressed_face_sprite;
			button.normalSprite = normal_face_sprite;
			button.isEnabled = false;
			button.isEnabled = true;

			button_object.SetActive( true );
			TriggerCallable.SetMessageTrigger( button_object, new CallbackCallable(set_message_trigger_by_heroin( s_idx )) );

			// 構成顔矢印
			if ( this._selected_rank == s_idx )
			{
				UIUtil.SetChildActive( this.gameObject, HEROIN_SELECT_ARROW_PATHS[ s_idx ], true );
			}
			else
			{
				UIUtil.SetChildActive( this.gameObject, HEROIN_SELECT_ARROW_PATHS[ s_idx ], false );
			}
		}
		// Slots beyond the number of open heroines are hidden along with their arrows; with three
		// heroines, slots 4 and 5 are hidden.
		for ( ; heroin_count < HEROIN_MAX_COUNT; )
		{
			int i = heroin_count++;
			var button_object = UIUtil.GetChildObject( this.gameObject, HEROIN_ICON_OBJECT_PATHS[ i ] );
			button_object.SetActive( false );

			// 構成顔矢印
			UIUtil.SetChildActive( this.gameObject, HEROIN_SELECT_ARROW_PATHS[ i ], false );
		}

		// 全体情報
		String format = "";
		// A user with no points gets a dash instead of a rank.
		if ( ranking_data.YourPoint > 0 )
		{
			format = string.Format( YOUR_INFO_TEXT_FMT, ranking_data.TotalPoint, ranking_data.YourPoint, ranking_data.YourRank );
		}
		else
		{
			format = string.Format( YOUR_INFO_TEXT_NO_RANK_FMT, ranking_data.TotalPoint, ranking_data.YourPoint );
		}
		UIUtil.SetLabelText( this.gameObject, YOUR_SCORE_LABEL_PATH, format );

		// ランキング Grid
		GridItemControl grid = GridItemControl.GetControl( this.gameObject, RANKING_GRID_PATH );
		grid.Initialize();

		// 順位処理は相対評価
		// 同点は同順位とし、次の順位はその人数分飛ばす
		// 評価順位
		int rank_counter = 0;
		int rank_count = 0;
		int last_point = 0;
		foreach ( var point in ranking_data.Ranking )
		{
			rank_counter++;

			if ( rank_counter == 1 || last_point != point )
			{
				rank_count = rank_counter;
			}
			last_point = point;

			var rank_object = grid.CreateButtonObject();

			string rank_text = string.Format( RANK_TEXT_FORMAT, rank_count );
			string point_text = string.Format( POINT_TEXT_FORMAT, point );

			UIUtil.SetLabelText( rank_object, RANK_LABEL_OBJECT_NAME, rank_text );
			UIUtil.SetLabelText( rank_object, POINT_LABEL_OBJECT_NAME, point_text );

			// ランクによって色違い
			GameObject bar_object = UIUtil.GetChildObjectFromPathArray( rank_object, BAR_LABEL_OBJECT_NAMES );
			string bar_sprite_name = null;
			Color bar_text_color = new Color();
			// Top bars are chosen by displayed rank, so rows tied for third still get the
			// third-place bar: points 100, 90, 80, 80 all use top sprites.
			if ( rank_count <= BAR_TOP_RANK_SPRITE_NAMES.Length )
			{
				bar_sprite_name = BAR_TOP_RANK_SPRITE_NAMES[ rank_count - 1 ];
				bar_text_color = RANK_TOP_TEXT_COLOR;
			}
			else
			{
				// Other rows alternate by position: row 4 gives (4-3)%2 = 1 and ranking_bar_04,
				// and row 5 gives 0 and ranking_bar_05. Reaching this branch means rank_counter is
				// at least 4, so the index is never negative.
				int bar_sprite_index = rank_counter - BAR_TOP_RANK_SPRITE_NAMES.Length;
				bar_sprite_index %= BAR_NORMAL_RANK_SPRITE_NAMES.Length;
				bar_sprite_name = BAR_NORMAL_RANK_SPRITE_NAMES[ bar_sprite_index ];
				bar_text_color = RANK_NORMAL_TEXT_COLOR;
			}

			UIUtil.SetLabelColor( rank_object, RANK_LABEL_OBJECT_NAME, bar_text_color );
			UIUtil.SetSpriteName( bar_object, bar_sprite_name );

			rank_object.SetActive( true );
		}

		grid.DoReposition();
		// The scroll bar is set back to 0 after each redraw.
		UIUtil.SetScrollBarValue( this.gameObject, RANK_SCROLLBAR_PATH, (int)scroll_value );
	}
	# endregion ユーザメソッド



	# region コールバック

	public void OnCloseClick()
	{
		SceneManager.GetInstance().ChangeScene( "s_menu", SceneManager.TransitionMode.Instant );
	}

	/// <summary>
	/// Choosing a different week resets the selection to position 0, the heroine with the most
	/// points that week, and leaves only the other week's button clickable. Clicking the week
	/// already shown does nothing.
	/// </summary>
	public void OnChangePage( int page_idx )
	{
		// 週を切り替えた際に選択するグラフをランキング順位一番高いヒロインに移す
		Debug.Log( "OnChangePage: " + page_idx );

		if ( this._selected_page == page_idx )
		{
			return;
		}
		this._selected_page = page_idx;
		this._selected_rank = 0;

		// ボタンの enable を更新
		for ( int i = 0; i < WEEK_SELECT_BUTTON_PATHS.Length; i++ )
		{
			bool is_enabled = ( this._selected_page != i );
			UIUtil.SetColliderEnable( this.gameObject, WEEK_SELECT_BUTTON_PATHS[ i ], is_enabled );

			// UIButtonIImageコンポーネントの更新
			UIUtil.UpdateImageButton( this.gameObject, WEEK_SELECT_BUTTON_PATHS[ i ] );
		}

		this.Refresh();
	}

	/// <summary>
	/// rank_idx is the icon's position in the sorted list, not a heroine id.
	/// </summary>
	public void OnChangeHeroin( int rank_idx )
	{
		// 切り替え
		Debug.Log( "OnChangeHeroin: " + rank_idx );

		if ( this._selected_rank == rank_idx )
		{
			return;
		}
		this._selected_rank = rank_idx;

		this.Refresh();
	}


	# endregion コールバック

	/// <summary>
	/// Index into _datas: 0 is this week and 1 is last week.
	/// </summary>
	private int _selected_page;
	/// <summary>
	/// Position within the selected week's heroins, which are sorted by points.
	/// </summary>
	private int _selected_rank;
	/// <summary>
	/// Two slots that LoadRanking fills; both stay null until the request succeeds.
	/// </summary>
	private RankingData[] _datas;
	private bool _init_load;
	private bool _init_refresh;


	public sRanking()
	{
		this._datas = new RankingData[2];
	}
}
