/*
 * Runs a scripted tutorial as a UI gadget. Init builds an ordered list of event codes, each with a
 * detail object under the same index, and swaps the player's stored data for a separate tutorial
 * set. Exec then starts a coroutine that walks the list one event at a time, and every event must
 * drive mState to END before the next one starts. Navigation taps, scene-end notices and the
 * static ActionStart, ActionEnd and SceneEnd hooks are what move a waiting event to END. ACTION
 * events expose a target collider past a guard collider, and GetResponse hands out response
 * objects built locally from an accumulated HeroinDataUpdate. UPDATE events report progress to the
 * server, and when the list ends or a request fails the original data is restored and the gadget
 * destroys itself.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Gadget that owns the tutorial's event list, its progress state and the swapped-in player data;
/// static helpers find the single instance through GadgetManager by GADGET_SCENE_NAME.
/// </summary>
[Serializable]
public class gTutorial : GadgetBase
{
	/// <summary>
	/// Key under which GadgetManager creates and looks up this gadget; every static helper below
	/// resolves the instance through it.
	/// </summary>
	public	const	string	GADGET_SCENE_NAME	= "g_tutorial";

	//----------------------------------------------
	// タイトル
	//----------------------------------------------
	[Serializable]
	public enum TutorialTitle
	{
		/// <summary>
		/// Chapter ids used by TITLE events; a value's position gives the caption number, so MAIN
		/// is shown as 01 and BIRTHDAY_INPUT as 22.
		/// </summary>
		MAIN,					/* チュートリアル	*/
		HEROIN_CHANGE,			/* ユキノチェンジ	*/
		GOTO_FUREAI_01,			/* ユキノとふれあい	*/
		FUREAI_01,				/* ふれあい		タップ	*/
		FUREAI_02,				/* ふれあい		なで		*/
		GOTO_ACTION_01,			/* アクションへ	*/
		TICKET_USE_01,			/* カードを使って	*/
		TICKET_USE_02,			/* カードを使って	*/
		TICKET_USE_03,			/* カードを使って	*/
		GOTO_TICKET_MIX,		/* ミックス説明		*/
		TICKET_MIX,				/* ミックスして		*/
		GOTO_ACTION_02,			/* アクションへ	*/
		TICKET_USE_04,			/* カードを使って	*/
		TICKET_NOT_USE,			/* カードを使って	*/
		GOTO_COSTUME_GET,		/* コスを買おう		*/
		COSTUME_GET,			/* コスを買って		*/
		GOTO_PRESENT,			/* プレゼント		*/
		PRESENT,				/* プレゼントして	*/
		GOTO_FUREAI_02,			/* ユキノとふれあい	*/
		FUREAI_03,				/* ふれあい		再度		*/
		LEVELUP,				/* レベルアップ		*/
		BIRTHDAY_INPUT,			/* 誕生日のお知らせ	*/
		/// <summary>
		/// Total chapter count (22), used as the denominator in EventTitle captions, so it must
		/// stay last.
		/// </summary>
		Count,
	};
	/// <summary>
	/// Grows by the text of every EventScene, EventNavi and EventTalk as it is constructed; nothing
	/// shown here resets it, so each Init appends the full script again.
	/// </summary>
	public	static	string	dynamicFontText	= string.Empty;

	//----------------------------------------------
	// イベント番号
	//----------------------------------------------
	[Serializable]
	public enum TutorialEvent
	{
		/// <summary>
		/// Event codes stored in mEvents; the matching detail object sits in mEventDetails under
		/// the same list index.
		/// </summary>
		TITLE,					/* [Args] TutorialTitle								*/
		SCENE,					/* [Args] string sceneName							*/
		NAVI,					/* [Args] EventNavi									*/
		TALK,					/* [Args] EventTalk									*/
		HEROIN,					/* [Args] EventHeroin(ヒロイン)						*/
		TICKET,					/* [Args] EventTicket(チケット追加/削除)			*/
		COSTUME,				/* [Args] EventCostume(コスチューム追加)			*/
		VOICE,					/* [Args] EventVoice(ボイス追加)					*/
		ITEM,					/* [Args] EventItem(アイテム(プレゼント)追加/削除)	*/
		ACTION,					/* [Args] EventAction								*/
		UPDATE,					/* [Args] EventUpdate								*/
		/// <summary>
		/// Added with null details, so mEventDetails has no entry at that index and ExecProcess
		/// must not look one up for it.
		/// </summary>
		BIRTHDAY,				/* [Args] NULL										*/
		// -----------------------------------------
	};
	//----------------------------------------------
	// 状態
	//----------------------------------------------
	[Serializable]
	public enum TutorialState
	{
		/// <summary>
		/// Progress of the current event; ExecProcess waits each frame until END and stops the
		/// whole run on ERROR.
		/// </summary>
		INIT,					/* 初期化	*/
		SCENE,					/* シーン遷移		*/
		/// <summary>
		/// NAVI means the message is typing or fully shown and waiting for a tap; NAVISKIP asks
		/// NaviProcess to show the rest at once.
		/// </summary>
		NAVI,					/* ナビ		*/
		NAVISKIP,				/* ナビスキップ		*/
		ACTION,					/* アクション		*/
		/// <summary>
		/// ACTIONTOUCH is set after the target collider is exposed; only from this state can
		/// OnActionEnd finish the event.
		/// </summary>
		ACTIONTOUCH,			/* 操作手前		*/
		END,					/* 終了		*/
		ERROR,					/* エラー	*/
	};
#region DEVDATA
	/// <summary>
	/// Step already completed on the server; ExecProcess replays events silently until it meets an
	/// UPDATE event with this step. Zero means start from the beginning.
	/// </summary>
	private	int					mFinishedStep			= 0;
#endregion
	//----------------------------------------------
	// パラメータ
	//----------------------------------------------
	public	GameObject[]				mainObjects		;
	/// <summary>
	/// Arrow pointer that CursorActive places on the current target collider; NaviActive always
	/// hides it.
	/// </summary>
	public	GameObject					cursorObject	;
	public	UILabel						titleLabel		;

	public	GameObject					naviPictureObject;
	public	UISprite					naviSprite		;
	public	UIAtlas[]					naviAtlas		;
	public	UILabel						nameLabel		;
	public	UILabel						messageLabel	;
	/// <summary>
	/// Full-screen collider that blocks touches; targets are moved to a z offset from its center so
	/// they can be touched, and dialogs disable it while they are open.
	/// </summary>
	public	BoxCollider					hitGuardCollider;
	/// <summary>
	/// Ordered event codes, boxed as ints; the list index is the event's identity and also the key
	/// into mEventDetails.
	/// </summary>
	private	ArrayList					mEvents			= new ArrayList();
	/// <summary>
	/// Detail object per event, keyed by its index in mEvents; the type depends on the event code,
	/// for example EventNavi for NAVI.
	/// </summary>
	private	Dictionary<int, System.Object>	mEventDetails	= new Dictionary<int, System.Object>();

	/// <summary>
	/// Index of the running event; -1 after Init means ready but not started, which Exec uses to
	/// refuse a second start.
	/// </summary>
	private	int							mEventIndex		= 0;
	/// <summary>
	/// Code of the running event, checked by the tap and hook handlers so they only react to their
	/// own kind of event.
	/// </summary>
	private	int							mEvent			= -1;
	/// <summary>
	/// Current TutorialState as an int; it is set to INIT for each new event and moved to END by
	/// the event's handler or by an outside hook.
	/// </summary>
	private	int							mState			= (int)TutorialState.INIT;
	/// <summary>
	/// ActionObjects found for the current ACTION event; filled by ActionProcess, given colliders
	/// by OnActionStart and cleared by OnActionEnd.
	/// </summary>
	private	ArrayList					mActObjs		= new ArrayList();
	/// <summary>
	/// Chapter of the most recent TITLE event, -1 before the first; the response builders use it to
	/// choose voices and flags.
	/// </summary>
	private	int							mTitleID		= -1;
	/// <summary>
	/// Scene named by the last SCENE event seen, skipped ones included, so that leaving skip mode
	/// can jump to where the player stopped.
	/// </summary>
	private	string						mSceneName		= string.Empty;
	/// <summary>
	/// Heroin changes summed over every ACTION event so far; created on first use and kept for the
	/// rest of the run.
	/// </summary>
	private	HeroinDataUpdate			mHeroinDataUpdate;

	//----------------------------------------------
	// デバッグ用
	//----------------------------------------------
#region DEVDATA
	[NonSerialized]
	public	static	bool			IS_DEBUG		= false;
	/// <summary>
	/// Step used in place of the caller's step when IS_DEBUG is set.
	/// </summary>
	private	static	int				DEBUG_STEP		= 0;
	/// <summary>
	/// Static, so with IS_DEBUG set the tutorial starts at most once per process.
	/// </summary>
	private	static	bool			DEBUG_PLAYED	= false;
#endregion
	//----------------------------------------------
	// 初期化フラグ
	//----------------------------------------------
	private	bool						mIsInitialized		= false;

#region DEVDATA
	//----------------------------------------------
	// プレイヤーデータ(差し替え用)
	//----------------------------------------------
	public	static	Dictionary<Type, Dictionary<int, PlayerDataBase>>	tutorial_playerdata	= new Dictionary<Type, Dictionary<int, PlayerDataBase>>();
	/// <summary>
	/// tutorial_playerdata holds the data used during the tutorial; backup_playerdata keeps what
	/// PlayerData.ChangeRootData returned when that set was swapped in, and ExecProcess swaps it
	/// back at the end.
	/// </summary>
	public	static	Dictionary<Type, Dictionary<int, PlayerDataBase>>	backup_playerdata	= new Dictionary<Type, Dictionary<int, PlayerDataBase>>();
#endregion

#region STATIC_METHOD
	//-----------------------------------------------------
	// ガジェットを開く
	//-----------------------------------------------------
	public static void ShowGadget()
	{
		// Creates the gadget if it does not exist yet and shows it when creation completes;
		// otherwise shows the existing one.
		gTutorial	w	= GetInstance();
		// 無い場合は作成して表示
		if( w == null )
		{
			// Creation completes through the callback, so Show runs after the gadget exists rather
			// than during this call.
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, delegate(GadgetBase gadget) { gadget.Show(); } );
		}
		// 有る場合は表示
		else
		{
			w.Show();
		}
	}
	/// <summary>
	/// Same as ShowGadget but runs initcb on the instance before Show, on both the create path and
	/// the existing path.
	/// </summary>
	public static void ShowGadget( Action<gTutorial> initcb )
	{
		gTutorial	w	= GetInstance();
		// 無い場合は作成して表示
		if( w == null )
		{
			// initcb receives the new gadget cast to gTutorial before it is shown; TutorialInit
			// uses this to call Init.
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, delegate(GadgetBase gadget) { initcb( gadget as gTutorial ); gadget.Show(); } );
		}
		// 有る場合は表示
		else
		{
			//----------------------------------------------
			// イベントを設定する
			//----------------------------------------------
			initcb( w as gTutorial );
			// initcb has already run on the existing instance, so Init (which ignores repeat
			// calls) sees the same instance.
			w.Show();
		}
	}

	//-----------------------------------------------------
	// ガジェット操作追加
	//-----------------------------------------------------
	public static void HideGadget( bool destroy )
	{
		// Does nothing when no tutorial gadget exists; destroy is passed on to Hide.
		gTutorial	w	= GetInstance();
		if( w != null )	w.Hide( destroy );
	}
	public static void HideGadget()
	{
		HideGadget( false );
	}

	//-----------------------------------------------------
	// ガジェット取得
	//-----------------------------------------------------
	public static gTutorial GetInstance()
	{
		// Returns null when the gadget is absent or is not a gTutorial.
		return GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME ) as gTutorial;
	}

	//----------------------------------------------
	// ガジェットの状態確認
	//----------------------------------------------
	public static bool IsValidGadget
	{
		// Asks GadgetManager about the gadget by name without fetching the instance.
		get { return GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME );}
	}

	//-----------------------------------------------------
	// ガジェットの状態確認
	//-----------------------------------------------------
	public static bool IsShowStableGadget
	{
		get
		{
			gTutorial	win	= GetInstance();
			// True only when the gadget exists, is stable and is shown.
			return	( win != null ) ?  ( win.IsStable && win.IsShow ) : false;
		}
	}
#endregion

	//----------------------------------------------
	// オーバーライド
	//----------------------------------------------
	public override string GetGadgetName()
	{
		// Ties this instance to the same name the static helpers use for lookup.
		return GADGET_SCENE_NAME;
	}

	//----------------------------------------------
	// チュートリアル初期化
	//----------------------------------------------
	public static void TutorialInit( int step )
	{
		// デバッグ機能
		if( IS_DEBUG )
		{
			// In debug mode a second call is ignored once the tutorial has been started.
			if( DEBUG_PLAYED )	return;

			// The debug step replaces the caller's step, so a test can start at any step.
			step	= DEBUG_STEP;
			DEBUG_PLAYED	= true;
		}

		// Init runs inside the show callback, so it completes before the gadget is shown;
		// TutorialExec must be called afterwards to begin playback.
		ShowGadget( delegate( gTutorial gb ) { gb.Init( step ); } );
	}

	//----------------------------------------------
	// チュートリアル実行
	//----------------------------------------------
	public static void TutorialExec()
	{
		// Ignored when no gadget exists; Exec in turn ignores calls before Init or after playback
		// has begun.
		gTutorial	w	= GetInstance();
		if( w )	w.Exec();
	}

	//----------------------------------------------
	// プロパティ
	//----------------------------------------------
	public static bool isTutorial
	{
		get { return IsTutorial(); }
	}

	//----------------------------------------------
	// チュートリアル実行中確認
	//----------------------------------------------
	public static bool IsTutorial()
	{
		// The tutorial counts as running for as long as the gadget exists, shown or hidden.
		return ( GetInstance() != null );
	}
	//----------------------------------------------
	// TitleID取得
	//----------------------------------------------
	public static int titleID
	{
		get
		{
			gTutorial	w	= GetInstance();
			// -1 when no tutorial gadget exists, the same value mTitleID has before the first
			// TITLE event.
			return ( w ) ? ( w.GetTitleID() ) : ( -1 );
		}
	}
	public int GetTitleID()
	{
		return mTitleID;
	}
	//----------------------------------------------
	// HeroinDataUpdate取得
	//----------------------------------------------
	public static HeroinDataUpdate heroinDataUpdate
	{
		get
		{
			gTutorial	w	= GetInstance();
			return ( w ) ? ( w.GetHeroinDataUpdate() ) : ( null );
		}
	}
	public HeroinDataUpdate GetHeroinDataUpdate()
	{
		// Hands out the accumulated update only while the current event is an ACTION; for every
		// other event code it returns null.
		return ( (int)mEvents[mEventIndex] == (int)TutorialEvent.ACTION ) ? ( mHeroinDataUpdate ) : ( null );
	}

	//----------------------------------------------
	// 初期化
	//----------------------------------------------
	public void Init( int step )
	{
		// Runs once per instance; later calls, with any step, leave the built list and data
		// untouched.
		if( !mIsInitialized )
		{
			// ナビを非表示
			NaviActive( false );

			// プレイヤーデータ
			MakePlayerData();

			//----------------------------------------------
			// システムデータ
			//----------------------------------------------
			Config.instance.currentHeroinID			= 0;

			//----------------------------------------------
			// イベント仕込み
			//----------------------------------------------
			mEvents.Clear();

			//----------------------------------------------
			// タイトル(オープニング)
			//----------------------------------------------
			AddEvent( TutorialEvent.TALK, new EventTalk( "「ザクシャ　イン　ラブ」" ) );
			// Opening lines play as TALK events, which hide the navigation panel and use
			// gNavigation instead.
			AddEvent( TutorialEvent.TALK, new EventTalk( "「あなたは「錠」を」" ) );
			AddEvent( TutorialEvent.TALK, new EventTalk( "「私は「鍵」を」" ) );
			AddEvent( TutorialEvent.TALK, new EventTalk( "「肌身離さず、ずっと大切に持っていよう」" ) );
			AddEvent( TutorialEvent.TALK, new EventTalk( "「…いつか私達が大きくなって再会したら…」" ) );
			AddEvent( TutorialEvent.TALK, new EventTalk( "「この「鍵」でその中の物を取り出すから。そしたら…」" ) );
			AddEvent( TutorialEvent.TALK, new EventTalk( "………" ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.MAIN ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "？？？", "ふむふむ…" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "？？？", "おぬし約束の女の子を見つけたいのか…" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "？？？", "よかろう！わらわが手助けしてやるぞ！" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "？？？", "わらわか？" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "わらわは………神様じゃ！" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "…まあ、あまり気にするな。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "さっそくじゃが、まずは気になる女の子を選んでみるのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "むむ？…\nおぬし彼女がおるのじゃろう？" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "せっかくじゃ、その娘を呼んでみるのじゃ。" ) );

			// Every UPDATE event reports its step to the server; these numbers are the values that
			// mFinishedStep and the step argument of Init are compared with.
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 10 ) );
			//----------------------------------------------
			// ヒロイン切り替え
			//----------------------------------------------
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.HEROIN_CHANGE ) );
			// The first number picks an entry of naviAtlas and the second string a sprite in it;
			// constructors without them hide the picture.
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0 , "tutorial_01", "矢印に従って画面をタップして彼女を呼ぶのじゃ。" ) );
			// Each UNDER_BUTTON or CIRCLE_DIALOG action is followed by the SCENE event it leads
			// to, so that ExecProcess waits for that scene to finish opening.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_HEROIN ) );
			// Completes when SceneEnd reports the scene, or at once if it is already current.
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_heroin" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.CIRCLE_DIALOG_HEROIN_01 ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_main" ) );
			// Sets the current heroin id; when steps are skipped, Init's scan and ExecProcess
			// replay this assignment as well.
			AddEvent( TutorialEvent.HEROIN, new EventHeroin( 1 ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 20 ) );


			//----------------------------------------------
			// ふれあい
			//----------------------------------------------
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_FUREAI_01 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_01", "このように、女の子を選択するのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_02", "次は「ふれあい」じゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_02", "矢印に従ってタップして進むのじゃ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_FUREAI ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_friendship_menu" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.CIRCLE_DIALOG_FUREAI ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_naderu" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 30 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.FUREAI_01 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_02", "ここでは呼び出している女の子と「ふれあい」が出来るぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_02", "女の子の事を知るには「ふれあい」が一番じゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_11", "「ふれあい」をするには、女の子にタッチじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_11", "女の子が喋りだしたら成功じゃぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_11", "タッチの方法は２つあるのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_11", "１つめが「タップ」じゃ。女の子を「タップ」してみるがいい。" ) );
			// The third argument is added to the running heroin values: starting from the values
			// built in MakePlayerData, friendship goes from 0 to 7 and fureai from 10 to 9.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.FUREAI_NADERU, "", "{\"friendship_value\":7, \"fureai_value\":-1}" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 40 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.FUREAI_02 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_12", "その調子じゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 2, "tutorial_12", "「ふれあい」が成功すると左上のふれあい力のゲージが減っていくから注意するんじゃぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_13", "２つめの方法は「なでる」じゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_13", "好きなだけ「なでなで」してみるといい。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.FUREAI_NADERU, "", "{\"friendship_value\":7, \"fureai_value\":-1}" ) );
			// Gives ticket data id 1, master id 1, into the tutorial data; the touch response for
			// FUREAI_02 sets NewTicketFlag to match.
			AddEvent( TutorialEvent.TICKET, new EventTicket(		1,	1, true ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_main"	) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 50 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_ACTION_01 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 6, "tutorial_25", "「タップ」でも「なでる」でも、好きな方で「ふれあう」と良いぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 6, "tutorial_25", "どちらでも何かしら反応は返してくれるからのう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_24", "先ほどの「ふれあい」で「行動チケット」が手に入ったのう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_24", "「行動チケット」が手に入ったときは右上に表示されるぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_03", "次は「行動チケット」の使い方を教えよう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_03", "矢印に従って移動するのじゃ。" ) );

			//----------------------------------------------
			//アクションへいって　チケットを使う
			//----------------------------------------------
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_ACTION ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_action_menu" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 60 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.TICKET_USE_01 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_04", "さっき手に入れた「行動チケット」が下に表示されておるな。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_04", "タップして使ってみるのじゃ。" ) );
			// After the two touches the sums are friendship 14 and fureai 8; this action adds
			// friendship 1, action -1 (10 to 9), move 2 and study 1.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_USE, "" , "{\"friendship_value\":1, \"action_value\":-1, \"move_value\":2, \"study_value\":1}" ) );
			// Removes ticket data id 1 again, so each ticket's lifetime spans its own use.
			AddEvent( TutorialEvent.TICKET, new EventTicket(		1,	1, false ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_main"	) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 70 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.TICKET_USE_02 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_05", "成功じゃ！" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_05", "「行動チケット」の効果で女の子の「パラメータ」が増えたぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_05", "「パラメータ」とは左側の数字のことじゃ。" ) );

			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_04", "わらわから、何枚か「行動チケット」をプレゼントするぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_04", "左側の「行動チケット」を使ってみるのじゃ。" ) );

			AddEvent( TutorialEvent.TICKET, new EventTicket(		2,	2, true ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_action_menu"	) );

			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_USE, "" , "{\"friendship_value\":1, \"action_value\":-1, \"move_value\":2, \"girls_value\":1}" ) );
			AddEvent( TutorialEvent.TICKET, new EventTicket(		2,	2, false ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_main"	) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 80 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.TICKET_USE_03 ) );

			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "次は「コンボ」の説明じゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "「行動チケット」に女の子の絵柄が描かれているじゃろ？" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "使用する「行動チケット」の絵柄をそろえると、「コンボ」が発生することがあるのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "コンボ中は右上に表示が出るから、目印にするとよいぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "「コンボ」が発生すると「パラメータ」の上昇にボーナスがつく「大成功」になりやすくなるぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "「コンボ」が大きくなれば発生確率も大きくなるのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "ほれ、左側の同じ絵柄の「行動チケット」を使ってみるがよい。" ) );

			// The mTitleID set just before this is TICKET_USE_03, which makes the ticket response
			// report a great success.
			AddEvent( TutorialEvent.TICKET, new EventTicket(		3,	13, true ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_action_menu"	) );
			// The second argument overwrites combo fields instead of adding to them, while the
			// third is added as before.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_USE, "{\"combo_count\":5, \"combo_enddate\":\"2100-01-01 00:00:00\"}" , "{\"friendship_value\":1, \"action_value\":-1, \"move_value\":2, \"study_value\":8, \"girls_value\":4}" ) );
			AddEvent( TutorialEvent.TICKET, new EventTicket(		3,	13, false ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_main"	) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 90 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_TICKET_MIX ) );

			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "「コンボ」発生じゃ！" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_14", "本当ならもう少し「行動チケット」が必要なんじゃが、今回は出血大サービスじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_06", "ふむ…\n「行動チケット」が２枚あるのう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_06", "ついでに「チケットミックス」の説明をするかの。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_06", "矢印に従って移動するのじゃ。" ) );

			//----------------------------------------------
			// チケットミックス
			//----------------------------------------------
			AddEvent( TutorialEvent.TICKET, new EventTicket(	4,	 1, true ) );
			// Two tickets are given for the mix; they are removed after the mix and replaced by
			// data id 6 with master id 10, the same master id GetMixTicketResponse returns.
			AddEvent( TutorialEvent.TICKET, new EventTicket(	5,	57, true ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_SHOP ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_shop_menu" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.CIRCLE_DIALOG_TICKET_MIX ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_card_mix" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 100 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.TICKET_MIX ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_15", "「チケットミックス」では、２枚の「行動チケット」を混ぜて１枚の「行動チケット」にするのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_15", "２枚の絵柄が違えば、どちらかの絵柄になるぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_15", "運が良いと選んだチケットより良い物になる。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_15", "まあ、まれに逆もあるようじゃが…。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_15", "手持ちの２枚を使って「チケットミックス」をしてみるのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_15", "何が出てくるか楽しみじゃのう…。" ) );
			// Two TICKET_MIX_SELECT actions in a row, one for each ticket chosen from the same
			// grid.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_MIX_SELECT ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_MIX_SELECT ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_MIX ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_MIX_END ) );
			AddEvent( TutorialEvent.TICKET, new EventTicket(	4,	 1, false ) );
			AddEvent( TutorialEvent.TICKET, new EventTicket(	5,	57, false ) );
			// Added after the mix events, so the ticket produced by the mix is present in the
			// tutorial data before the next ticket-use step.
			AddEvent( TutorialEvent.TICKET, new EventTicket(	6,	10, true ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_main"	) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 110 ) );

			//----------------------------------------------
			// ミックスしたチケットを試してみよう
			//----------------------------------------------
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_ACTION_02 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_03", "さっきより良いチケットになったぞ！" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_03", "さっそく、手に入れたチケットを使ってみるのじゃ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_ACTION ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_action_menu" ) );

			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 120 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.TICKET_USE_04 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_16", "先ほどの「コンボ」の効果が残っておるのう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_16", "「コンボ」は、絵柄の違う「行動チケット」を使うか、１時間経過することで途切れてしまうのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_16", "注意するのじゃぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 3, "tutorial_16", "それでは、先ほど「チケットミックス」で作った「行動チケット」を使ってみるのじゃ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.TICKET_USE, "" , "{\"friendship_value\":1, \"action_value\":-1, \"move_value\":6, \"study_value\":3, \"girls_value\":2}" ) );
			AddEvent( TutorialEvent.TICKET, new EventTicket(	6,	10, false ) );
			AddEvent( TutorialEvent.SCENE, new EventScene(	"s_main"	) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 130 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.TICKET_NOT_USE ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_17", "左の「パラメータ」が赤くなっておるのに気づいておるか？" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_17", "これは「パラメータ」が上限に達した証じゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_17", "上限になると「行動チケット」を使っても「パラメータ」はそれ以上上がらんのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_17", "上限になってしまったら、「ヒロインレベル」をあげて上限を上げるか、" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_17", "新しい「コス」をゲットして「パラメータ」を消費することをオススメするぞ。" ) );

			//----------------------------------------------
			// 新コスをゲットしてみよう。
			//----------------------------------------------
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 140 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_COSTUME_GET ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_07", "今回は、新しい「コス」をゲットするとしよう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_07", "矢印に従って移動するのじゃ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_COSTUME ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_costume_menu" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.CIRCLE_DIALOG_COSTUME_GET ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_costume_get_window" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 150 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.COSTUME_GET ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_18", "「コス」をゲットする方法じゃが、「コスチャート」に沿って順番にゲットしていくのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_18", "今回はあまり説明できんが、「コスチャート」ではどんな「コス」が手に入るか確認もできるから、" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_18", "後で見ておくとよいぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_19", "今回は「制服　夏服」をゲットじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_19", "ゲットしたら、続けて「チェンジ」もするのじゃ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.COSTUME_GET ) );
			// Adds costume master 4 to the tutorial data before the buy and equip dialogs,
			// matching the costume_id 4 sent with the change dialog.
			AddEvent( TutorialEvent.COSTUME, new EventCostume( 4 ) );
			// The buy dialog subtracts 2 from move, and the equip dialog then overwrites
			// costume_id with 4.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.COSTUME_GET_DIALOG, "", "{\"move_value\":-2}" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.COSTUME_CHANGE_DIALOG, "{\"costume_id\":4}", "" ) );
			// Adds voice master 100 with one play to the tutorial data.
			AddEvent( TutorialEvent.VOICE, new EventVoice( 100 ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_main" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 160 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_PRESENT ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_08", "このように「パラメータ」を消費して「コス」をゲットするのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 1, "tutorial_08", "次は女の子をハートをつかむ秘訣…「プレゼント」のあげ方を教えるぞ！" ) );

			//----------------------------------------------
			// プレゼント
			//----------------------------------------------
			AddEvent( TutorialEvent.ITEM, new EventItem( 1, 9, true ) );
			// The present item (data id 1, master id 9) is added just before heading to the
			// present screen.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_FUREAI ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_friendship_menu" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.CIRCLE_DIALOG_PRESENT ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_present" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 170 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.PRESENT ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_20", "ここでは、おぬしが今持っているアイテムが表示されるぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_20", "女の子にあげる事で効果を発揮する物ばかりじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_20", "サービスで「ごきげんなプレゼント」を入れておいたぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 4, "tutorial_20", "「ごきげんなプレゼント」を女の子に渡してみるのじゃ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.PRESENT_SELECT ) );
			// Overwrites mood_type with 3; GetDoItemResponse reads this value back with .Value.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.PRESENT_DIALOG, "{\"mood_type\":3}", "" ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_main" ) );

			//----------------------------------------------
			// ふれあい
			//----------------------------------------------
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 180 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.GOTO_FUREAI_02 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_02", "どうじゃ？\n女の子の「機嫌」が見るからに良くなったじゃろう。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 0, "tutorial_02", "「機嫌」も良くなったところで「ふれあい」をしてみるといいぞ。" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.UNDER_BUTTON_FUREAI ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_friendship_menu" ) );
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.CIRCLE_DIALOG_FUREAI ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_naderu" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 190 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.FUREAI_03 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 6, "tutorial_25", "最初に教えた通り「ふれあい」をしてみるのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 6, "tutorial_25", "「機嫌」や「コス」が変われば、「ふれあい」の反応も変わってくるぞ。" ) );
			// Overwrites level, fureai, action and mood, then adds 7 to friendship; the touch
			// response for FUREAI_03 sets LevelUpFlag, which leads into the LEVELUP_DIALOG event
			// below.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.FUREAI_NADERU, "{\"lv\":2, \"fureai_value\":10, \"action_value\":10, \"mood_type\":4}" , "{\"friendship_value\":7}" ) );
			AddEvent( TutorialEvent.VOICE, new EventVoice( 102 ) );
			// Level-up dialog action; the touch response for FUREAI_03 has set LevelUpFlag.
			AddEvent( TutorialEvent.ACTION, new EventAction( ( int )TutorialAction.LEVELUP_DIALOG ) );
			AddEvent( TutorialEvent.SCENE, new EventScene( "s_main" ) );
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 200 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.LEVELUP ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_21", "「レベルアップ」すると「行動力」と「ふれあい力」が最大まで回復するのじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_21", "もちろん女の子の「パラメータ」の上限も増えるし、機嫌も１段階良くなるのじゃ！" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_22", "むむ…！\nなんだか「デレデレ」になってしまったのう…。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_22", "「デレデレ」になると「ふれあい」の反応が違うのはもちろんの事、「レベルアップ」もしやすくなるぞ！" ) );

			//---------------------------------------------
			// 終了
			//---------------------------------------------
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 210 ) );
			AddEvent( TutorialEvent.TITLE, new EventTitle( ( int )TutorialTitle.BIRTHDAY_INPUT ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "これにて説明はおしまいじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "最後に、おぬしの誕生日を教えてくれるか？" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( "誕生日になると、女の子からの祝いの言葉が貰えるまじないをかけておいてやろう。" ) );
			// Opens the birthday dialog; this event has no details.
			AddEvent( TutorialEvent.BIRTHDAY, null );


			// Last numbered step in the list; on success ExecProcess then sends
			// EventUpdate.FINAL_STEP.
			AddEvent( TutorialEvent.UPDATE, new EventUpdate( 220 ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_23", "うむ、心得た。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_23", "今までのは練習じゃからな、女の子の「パラメータ」はゼロに戻ってしまうぞ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_23", "…そんな顔をするな。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_23", "仕方ない、代わりに役立つ「アイテム」をわらわからプレゼントじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_23", "色々な女の子とふれあい、行動を共にすれば、きっと「約束の女の子」も見つかる………はずじゃ。" ) );
			AddEvent( TutorialEvent.NAVI, new EventNavi( 5, "tutorial_23", "では、がんばるのじゃぞ。" ) );

			//----------------------------------------------
			// ステップ調整。
			//----------------------------------------------
			if( step > 0 )
			{
				// Runs forward from 0 to the end, since i starts at 0 and n is a count so d is 1.
				// Only the current heroin id is replayed here; the loop stops at the UPDATE event
				// whose step matches, and if none matches it scans the whole list.
				for( int i = 0, n = mEvents.Count, d = ( i > n ) ? ( -1 ) : ( 1 ) ; i != n ; i += d )
				{
					int			ev	= (int)mEvents[i];
					if( ev == (int)TutorialEvent.HEROIN )
					{
						// The last HEROIN event before the matching step wins, for example step 20
						// leaves the heroin id at 1.
						EventHeroin	evHeroin	= (EventHeroin)mEventDetails[i];
						Config.instance.currentHeroinID			= evHeroin.heroinID;
					}
					if( ev == (int)TutorialEvent.UPDATE )
					{
						// Only UPDATE events carry a step; the break leaves later heroin events
						// unapplied.
						EventUpdate	evUpdate	= (EventUpdate)mEventDetails[i];

						// ステップが同じだったら終了
						if( evUpdate.step == step )	break;
					}
				}
			}

			// ExecProcess reads this to decide whether to start in skip mode.
			mFinishedStep		= step;
			// -1 marks the list as built but not started; Exec sets it to 0.
			mEventIndex			= -1;
			// Set last, so a failure above would leave Init able to run again.
			mIsInitialized	= true;
		}
	}

	//----------------------------------------------
	// プレイヤーデータ生成
	//----------------------------------------------
	public void MakePlayerData()
	{
		// Rebuilds the tutorial data set from scratch: the current user, one fresh heroin per
		// known heroin, a default costume for each, and empty voice, item and ticket tables. The
		// set then replaces the root data through PlayerData.ChangeRootData, and the previous root
		// is stored in backup_playerdata for ExecProcess to restore.
		tutorial_playerdata.Clear();
		//---------------------------
		// ユーザー
		//---------------------------
		tutorial_playerdata[ typeof( UserData ) ]	= new Dictionary<int, PlayerDataBase>();
		// The user entry is keyed by its Primary value, so the tutorial table holds the object
		// read from Player.GetInstance().user.
		tutorial_playerdata[ typeof( UserData ) ][ Player.GetInstance().user.Primary() ]	= Player.GetInstance().user;

		//---------------------------
		// ヒロイン
		//---------------------------
		tutorial_playerdata[ typeof( HeroinData ) ]	= new Dictionary<int, PlayerDataBase>();
		// Every heroin starts at level 1 with fureai and action 10, mood 2 and all progress values
		// and dates cleared.
		foreach( HeroinMetadata heroin in HeroinMetadata.Heroins.Values )
		{
			HeroinData	data	= new HeroinData();
			data.heroin_master_id					= heroin.HeroinMasterID;
			// Uses the default costume id from the heroin metadata, which is also the costume
			// added to the costume table below.
			data.costume_id							= heroin.DevDefaultCostumeMasterID;
			data.lv									= 1;
			data.friendship_value					= 0;
			data.fureai_value						= 10;
			data.fureai_full_recovery_date			= null;
			data.action_value						= 10;
			data.action_full_recovery_date			= null;
			data.move_value							= 0;
			data.study_value						= 0;
			data.girls_value						= 0;
			// Initial mood 2; the present and the final touch later overwrite it with 3 and 4.
			data.mood_type							= 2;
			data.fureai_count						= 0;
			data.last_fureai_date					= null;
			data.boost_move_enddate					= null;
			data.boost_move_item_id					= 0;
			data.boost_study_enddate				= null;
			data.boost_study_item_id				= 0;
			data.boost_girls_enddate				= null;
			data.boost_girls_item_id				= 0;
			data.combo_count						= 0;
			data.combo_enddate						= null;

			// After this loop, key 0 is given a null entry; 0 is also the heroin id Init assigns
			// to currentHeroinID before any HEROIN event.
			tutorial_playerdata[ typeof( HeroinData ) ][ data.Primary() ]	= data;
		}
		// ダミーのHeroinDataを作る
		tutorial_playerdata[ typeof( HeroinData ) ][ 0 ]	= null;

		//---------------------------
		// ヒロインコス
		//---------------------------
		tutorial_playerdata[ typeof( HeroinCostumeData ) ]	= new Dictionary<int, PlayerDataBase>();
		// One costume entry per heroin, each with its default costume and equipnum 0.
		foreach( HeroinMetadata heroin in HeroinMetadata.Heroins.Values )
		{
			HeroinCostumeData	costume	= new HeroinCostumeData();
			// Keyed by costume.Primary(); entries whose default costume ids are equal would share
			// one key.
			costume.heroin_costume_master_id		= heroin.DevDefaultCostumeMasterID;
			costume.equipnum						= 0; 

			tutorial_playerdata[ typeof( HeroinCostumeData ) ][ costume.Primary() ]	= costume;
		}

		//---------------------------
		// ヒロインボイス
		//---------------------------
		tutorial_playerdata[ typeof( HeroinVoiceData ) ]	= new Dictionary<int, PlayerDataBase>();

		//---------------------------
		// アイテム
		//---------------------------
		tutorial_playerdata[ typeof( ItemData ) ]	= new Dictionary<int, PlayerDataBase>();

		//---------------------------
		// カード
		//---------------------------
		tutorial_playerdata[ typeof( TicketData ) ]	= new Dictionary<int, PlayerDataBase>();

		//---------------------------
		// プレイヤーデータ変更
		//---------------------------
		backup_playerdata	= PlayerData.ChangeRootData( tutorial_playerdata );
	}

	//----------------------------------------------
	// 実行
	//----------------------------------------------
	public void Exec()
	{
		// Exec does nothing until Init has built the list.
		if( !mIsInitialized )	return;
		// A second call after playback has started is ignored.
		if( mEventIndex >= 0 )	return;		// 実行済み

		// Leaves the -1 ready state so that later calls are ignored.
		mEventIndex		= 0;
		mTitleID		= -1;
		// The starting scene is kept so that leaving skip mode can tell whether a scene change is
		// needed.
		string	curSceneName		= SceneManager.GetInstance().GetCurrentSceneName();
		mSceneName		= curSceneName;

		// BGM
		SoundPlayer.PlayBGM( (int)SoundPlayer.SoundID.BGM_TUTORIAL );
		
		// ExecProcess waits one frame, then runs each event in order, starting in skip mode when
		// mFinishedStep is nonzero; after the list it restores the data, reports the final step
		// and leaves the scene.
		StartCoroutine( ExecProcess( curSceneName ) );
	}

	//----------------------------------------------
	// 実行処理
	//----------------------------------------------
	private IEnumerator ExecProcess( string curSceneName )
	{
		//----------------------------------------------
		// 次の1フレームで開始(描画してから開始する)
		//----------------------------------------------
		yield return null;

		//----------------------------------------------
		// チュートリアル済みのステップまで飛ばす
		//----------------------------------------------
		bool	skipFlag	= mFinishedStep != 0;

		//----------------------------------------------
		// イベントを一つずつ累積的に実行する
		//----------------------------------------------
		for( ; mEventIndex < mEvents.Count ; ++mEventIndex )
		{
			//----------------------------------------------
			// イベント番号取得・状態を開始状態に戻す
			//----------------------------------------------
			mEvent			= (int)mEvents[ mEventIndex ];
			// Each event starts from INIT; in skip mode it is forced to END right below, so
			// handlers that do nothing while skipping let the loop move on at once.
			mState			= (int)TutorialState.INIT;
			{
				// Logs the code of each event as it is reached.
				Debug.Log("***** tutorial event : " + mEvent);
			}

			//----------------------------------------------
			// スキップ
			//----------------------------------------------
			if( skipFlag )
			{
				//----------------------------------------------
				// スキップ
				//----------------------------------------------
				mState	= (int)TutorialState.END;
			}
			//----------------------------------------------
			// タイトル
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.TITLE )
			{
				//----------------------------------------------
				// タイトル表示からスタート
				//----------------------------------------------
				EventTitle	evTitle	= (EventTitle)mEventDetails[ mEventIndex ];
				// mTitleID is updated even while skipping, so the response builders see the right
				// chapter after skip mode ends.
				mTitleID	= evTitle.title;

				//----------------------------------------------
				// スキップ
				//----------------------------------------------
				if( !skipFlag )
				{
					// Shows the caption, for example "01/22" for MAIN, and finishes the event
					// immediately.
					if( titleLabel != null )		titleLabel.text	= evTitle.caption;
					mState			= (int)TutorialState.END;
				}
			}
			//----------------------------------------------
			// シーン移動イベント
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.SCENE )
			{
				EventScene	evScene	= (EventScene)mEventDetails[ mEventIndex ];
				// Recorded in skip mode too, so the last scene before the resume point is known.
				mSceneName		= evScene.sceneName;
				if( !skipFlag )
				{
					// Only a different scene triggers a change and a wait; if it is already
					// current the event ends at once.
					if( evScene.sceneName != SceneManager.GetInstance().GetCurrentSceneName() )
					{
						SceneManager.GetInstance().ChangeScene( evScene.sceneName, SceneManager.TransitionMode.Instant );
						// OnSceneEnd moves this state to END when the new scene reports that it
						// has finished.
						mState		= (int)TutorialState.SCENE;
					}
					else
					{
						mState		= (int)TutorialState.END;
					}
				}
			}
			//----------------------------------------------
			// ナビゲーション
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.NAVI && !skipFlag )
			{
				// NaviProcess leaves the state at NAVI; the loop below then waits until
				// OnNaviClick sets END.
				EventNavi	evNavi	= (EventNavi)mEventDetails[ mEventIndex ];

				//----------------------------------------------
				// 表示
				//----------------------------------------------
				NaviActive( true );

				//----------------------------------------------
				// セリフ処理
				//----------------------------------------------
				yield return StartCoroutine( NaviProcess( evNavi ) );
			}
			//----------------------------------------------
			// セリフのみ
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.TALK && !skipFlag )
			{
				// TalkProcess waits while gNavigation plays and then sets END itself.
				EventTalk	evTalk	= (EventTalk)mEventDetails[ mEventIndex ];

				//----------------------------------------------
				// 非表示
				//----------------------------------------------
				NaviActive( false );

				//----------------------------------------------
				// セリフ処理
				//----------------------------------------------
				yield return StartCoroutine( TalkProcess( evTalk ) );
			}
			//----------------------------------------------
			// ヒロイン
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.HEROIN )
			{
				//----------------------------------------------
				// スキップ
				//----------------------------------------------
				if( !skipFlag )
				{
					// When playing normally nothing is applied here, since Init's scan has already
					// set the heroin id.
					mState			= (int)TutorialState.END;
				}
				else
				{
					EventHeroin		evHeroin			= (EventHeroin)mEventDetails[ mEventIndex ];
					// While skipping, the heroin switch is replayed so the data matches the resume
					// point.
					Config.instance.currentHeroinID		= evHeroin.heroinID;
				}
			}
			//----------------------------------------------
			// チケット
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.TICKET )
			{
				EventTicket	evTicket	= (EventTicket)mEventDetails[ mEventIndex ];
				// Applied in skip mode as well, so the tutorial's ticket table is rebuilt up to
				// the resume point.
				if( evTicket.isGet )
				{
					TicketData	ticket	= new TicketData();
					ticket.ticket_data_id			= evTicket.dataID;
					ticket.ticket_master_id			= evTicket.masterID;
					// A status of 1 is also what the item and mix-ticket paths set on their new
					// data.
					ticket.status					= 1;
					
					// Adds a ticket with the data id and master id given in the event.
					PlayerData.AddData< TicketData >( ticket );
				}
				else
				{
					// Removal uses only the data id from the event.
					PlayerData.RemoveData< TicketData >( evTicket.dataID );
				}

				// Ticket changes finish at once; the same holds for costume, voice and item
				// events.
				mState			= (int)TutorialState.END;
			}
			//----------------------------------------------
			// コスチューム
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.COSTUME )
			{
				EventCostume	evCostume	= (EventCostume)mEventDetails[ mEventIndex ];
				HeroinCostumeData	costume	= new HeroinCostumeData();
				costume.heroin_costume_master_id		= evCostume.masterID;
				costume.equipnum						= 0;
				// Costume, voice and item events always add; EventItem's isGet flag is not read
				// here.
				PlayerData.AddData< HeroinCostumeData >( costume );

				mState			= (int)TutorialState.END;
			}
			//----------------------------------------------
			// ボイス
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.VOICE )
			{
				EventVoice	evVoice	= (EventVoice)mEventDetails[ mEventIndex ];
				HeroinVoiceData	voice	= new HeroinVoiceData();
				voice.heroin_voice_master_id			= evVoice.masterID;
				// A new voice is recorded with one play.
				voice.playnum							= 1;
				PlayerData.AddData< HeroinVoiceData >( voice );
				mState			= (int)TutorialState.END;
			}
			//----------------------------------------------
			// アイテム
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.ITEM )
			{
				EventItem	evItem	= (EventItem)mEventDetails[ mEventIndex ];
				ItemData	item	= new ItemData();
				item.item_data_id				= evItem.dataID;
				item.item_master_id				= evItem.masterID;
				item.status						= 1;
				// Added with status 1, like tickets.
				PlayerData.AddData< ItemData >( item );

				mState			= (int)TutorialState.END;
			}
			//----------------------------------------------
			// チュートリアル操作
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.ACTION )
			{
				//----------------------------------------------
				// 操作体取得
				//----------------------------------------------
				EventAction	evAction	= (EventAction)mEventDetails[ mEventIndex ];
				{
					// Logs the action id before it is prepared.
					Debug.Log("***** tutorial action : " + evAction.action);
				}

				//----------------------------------------------
				// ヒロインデータUpdate用データ作成
				//----------------------------------------------
				bool	isCalc	= HeroinDataUpdateCalc( evAction );

				//----------------------------------------------
				// スキップ
				//----------------------------------------------
				if( !skipFlag )
				{
					//----------------------------------------------
					// 非表示
					//----------------------------------------------
					NaviActive( false );

					//----------------------------------------------
					// アクション動作
					//----------------------------------------------
					yield return StartCoroutine( ActionProcess( evAction ) );
				}
				else
				{
					//----------------------------------------------
					// データUpdate
					//----------------------------------------------
					if( isCalc )	PlayerData.UpdateData< HeroinData >( mHeroinDataUpdate );
				}
			}
			//----------------------------------------------
			// 更新
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.UPDATE )
			{
				// When playing, UpdateProcess sends the step and sets END or ERROR; while
				// skipping, the only work is to look for the resume point.
				EventUpdate	evUpdate	= (EventUpdate)mEventDetails[ mEventIndex ];
				// Runs before the detail check below, so this branch ends skip mode only when the
				// step equals mFinishedStep.
				if( !skipFlag ) yield return StartCoroutine( UpdateProcess( evUpdate ) );
				else
				{
					//----------------------------------------------
					// 更新したステップまで到達したらスキップ解除
					//----------------------------------------------
					if( evUpdate.step == mFinishedStep )
					{
						//----------------------------------------------
						// スキップ解除
						//----------------------------------------------
						skipFlag				= false;

						// Jumps to the scene named by the last SCENE event passed while skipping,
						// unless the tutorial started there.
						if( curSceneName != mSceneName ) SceneManager.GetInstance().ChangeScene( mSceneName, SceneManager.TransitionMode.Instant );

						// Refreshes the status and parameter displays so they show the data
						// rebuilt while skipping.
						gStatus	status	= gStatus.GetInstance();
						if( status ) status.RefreshAll();
						gParameter.ForceUpdate();
					}
				}
			}
			//----------------------------------------------
			// 誕生日の入力
			//----------------------------------------------
			if( mEvent == (int)TutorialEvent.BIRTHDAY && !skipFlag )
			{
				// BirthdayProcess sets END once the dialog closes.
				yield return StartCoroutine( BirthdayProcess() );
			}

			//----------------------------------------------
			// エラー
			//----------------------------------------------
			if( mState == (int)TutorialState.ERROR )
			{
				// Only UpdateProcess sets ERROR, after a failed request; breaking leaves mState at
				// ERROR so the code below goes to the title scene.
				break;
			}

			//----------------------------------------------
			// 終了状態になるまで待機
			//----------------------------------------------
			while( mState != (int)TutorialState.END )	yield return null;
		}
		//----------------------------------------------
		// 内容を現在のデータに戻す
		//----------------------------------------------
		PlayerData.ChangeRootData( backup_playerdata );

		//----------------------------------------------
		// ステップを更新
		//----------------------------------------------
		if( mState == (int)TutorialState.END )
		{
			// Sent only when the last event ended with END; a failure here sets ERROR, which then
			// picks the title scene below.
			EventUpdate	finUpdate	= new EventUpdate( EventUpdate.FINAL_STEP );
			// The data swap has already been undone above, so this request runs with the player's
			// real data.
			yield return StartCoroutine( UpdateProcess( finUpdate ) );
		}

		//----------------------------------------------
		// 遷移
		//----------------------------------------------
		if( mState != (int)TutorialState.ERROR ) SceneManager.GetInstance().ChangeScene( "s_loading_l", SceneManager.TransitionMode.CleanInstant );
		else SceneManager.GetInstance().ChangeScene( "s_title", SceneManager.TransitionMode.CleanInstant );

		//----------------------------------------------
		// チュートリアルの破棄
		//----------------------------------------------
		SoundPlayer.StopBGM();
		// Hides and destroys the gadget, so GetInstance returns null and IsTutorial is false
		// afterwards.
		Hide( true );
	}

	//----------------------------------------------
	// イベント追加
	//----------------------------------------------
	private void AddEvent( TutorialEvent ev, System.Object details )
	{
		// ArrayList.Add returns the new element's index, which becomes the key for the details.
		int		index	= mEvents.Add( (int)ev );
		// Null details are not stored, so a lookup for such an event would find no key.
		if( details != null )	mEventDetails.Add( index, details );
	}

	//----------------------------------------------
	// イベント：シーン終了
	//----------------------------------------------
	public static void SceneEnd()
	{
		// Static entry point called when a scene finishes; ignored when no tutorial exists.
		gTutorial	w	= GetInstance();
		if( w ) w.OnSceneEnd();
	}
	public void OnSceneEnd()
	{
		// Only a SCENE event that actually started a change is finished; other events ignore the
		// call.
		if( mEvent == (int)TutorialEvent.SCENE && mState == (int)TutorialState.SCENE ) mState = (int)TutorialState.END;
	}

	//----------------------------------------------
	// ナビゲーション表示更新
	//----------------------------------------------
	private void NaviActive( bool value )
	{
		// Only objects whose active state differs are toggled; missing entries are skipped.
		foreach( GameObject obj in mainObjects )
		{
			if( obj && ( obj.activeSelf != value ) ) obj.SetActive( value );
		}

		// Every change of the navigation panel also hides the cursor.
		if( cursorObject )	cursorObject.SetActive( false );
	}

	//----------------------------------------------
	// ナビゲーション処理
	//----------------------------------------------
	private IEnumerator NaviProcess( EventNavi evNavi )
	{
		//----------------------------------------------
		// ナビゲーション初期化
		//----------------------------------------------
		if( naviPictureObject && naviSprite )
		{
			// A negative atlas index or an empty sprite name hides the picture instead of using
			// naviAtlas.
			if( evNavi.atlasIndex < 0 || string.IsNullOrEmpty( evNavi.spriteName ) )
			{
				naviPictureObject.SetActive( false );
			}
			else
			{
				// naviAtlas must have an entry for each index the events use, 0 to 6 in this list.
				naviSprite.atlas			= naviAtlas[evNavi.atlasIndex];
				naviSprite.spriteName		= evNavi.spriteName;
				naviSprite.MakePixelPerfect();
				naviPictureObject.SetActive( true );
			}
		}
		// Events built without a name get a fixed speaker name from their constructor.
		if( nameLabel != null )			nameLabel.text	= evNavi.name;

		//----------------------------------------------
		// メッセージ送り
		//----------------------------------------------
		if( messageLabel != null )
		{
			// NAVI lets OnNaviClick act on this event while the text is typing.
			mState		= (int)TutorialState.NAVI;
			int	length		= 0;
			messageLabel.text		= string.Empty;
			// The label is cleared and drawn empty for one frame before typing starts.
			yield return null;
			// Ends when the label text equals the whole message; the state is left at NAVI, so
			// ExecProcess still waits for a tap.
			while( !IsNaviMessageEnd( evNavi.message ) )
			{
				// A tap during typing jumps straight to the full message and returns to NAVI.
				if( mState == (int)TutorialState.NAVISKIP )
				{
					mState		= (int)TutorialState.NAVI;
					length		= evNavi.message.Length;
				}
				else
				{
					// One character every 0.05 seconds, so a 20-character message takes about one
					// second; the clamp keeps Substring within bounds.
					if( ++length > evNavi.message.Length ) length	= evNavi.message.Length;
				}
				// The label shows the first length characters of the message.
				messageLabel.text	= evNavi.message.Substring( 0, length );
				// Typing speed is set by this wait, not by the frame rate.
				yield return new WaitForSeconds( 0.05f );
			}
		}
		else
		{
			// Without a message label the state stays at INIT.
			yield return null;
		}
	}

	//----------------------------------------------
	// メッセージ確認
	//----------------------------------------------
	private bool IsNaviMessageEnd( string msg )
	{
		// True when the label is missing or already shows the whole message.
		return ( messageLabel != null && !messageLabel.text.Equals( msg ) ) ? false : true;
	}

	//----------------------------------------------
	// タッチに反応する
	//----------------------------------------------
	public void OnNaviClick()
	{
		// Taps count only while a NAVI event is waiting or typing.
		if( mEvent == (int)TutorialEvent.NAVI && mState == (int)TutorialState.NAVI )
		{
			SoundPlayer.PlaySE( (int)SoundPlayer.SoundID.SE_DECIDE );

			EventNavi	evNavi	= (EventNavi)mEventDetails[ mEventIndex ];
			// The first tap during typing completes the text; a tap on the finished text ends the
			// event.
			if( IsNaviMessageEnd( evNavi.message ) )	mState		= (int)TutorialState.END;
			else										mState		= (int)TutorialState.NAVISKIP;
		}
	}

	//----------------------------------------------
	// セリフ処理
	//----------------------------------------------
	private IEnumerator TalkProcess( EventTalk evTalk )
	{
		// The text is played by gNavigation rather than by this gadget's labels.
		gNavigation.OpenNavigation( evTalk.text );
		yield return null;
		while( gNavigation.IsPlaying() )	yield return null;

		// Ends after gNavigation stops playing, at least one frame after opening.
		mState		= (int)TutorialState.END;
	}

	/// <summary>
	/// Details of a TITLE event: the chapter id and its ready-made caption.
	/// </summary>
	[Serializable]
	public class EventTitle
	{
		private	int		mTitle		= -1;
		private	string	mCaption	= string.Empty;

		public EventTitle( int _title )
		{
			mTitle		= -1;
			mCaption	= string.Empty;

			mTitle			= _title;
			// Numbers the chapter from 1 out of TutorialTitle.Count with two digits, so TICKET_MIX
			// (10) gives 11/22.
			mCaption		= string.Format( "チュートリアル {0:d2}/{1:d2}", _title+1, (int)TutorialTitle.Count );
		}
		public int title{ get{ return mTitle;} }
		public string caption{ get{ return mCaption; } }
	}
	/// <summary>
	/// Details of a SCENE event: the scene to show.
	/// </summary>
	[Serializable]
	public class EventScene
	{
		private	string		mSceneName		= string.Empty;

		public EventScene( string _sceneName )
		{
			mSceneName		= string.Empty;

			mSceneName			= _sceneName;
			// Scene names are appended to dynamicFontText as well.
			gTutorial.dynamicFontText	= gTutorial.dynamicFontText + _sceneName;
		}

		public string sceneName{ get{ return mSceneName;} }
	}

	/// <summary>
	/// Details of a NAVI event: picture atlas index and sprite, speaker name and message.
	/// </summary>
	[Serializable]
	public class EventNavi
	{
		private	int		mAtlasIndex		= -1;		// アトラスインデックス
		private	string	mSpriteName;
		private	string	mName			= string.Empty;
		private	string	mMessage		= string.Empty;

		/// <summary>
		/// Full form; the message is also appended to dynamicFontText.
		/// </summary>
		public EventNavi( int _atlasIndex, string _spriteName, string _name, string _message )
		{
			mAtlasIndex	= -1;
			mName		= string.Empty;
			mMessage	= string.Empty;

			mAtlasIndex		= _atlasIndex;
			mSpriteName		= _spriteName;
			mName			= _name;
			mMessage		= _message;
			gTutorial.dynamicFontText	= gTutorial.dynamicFontText + _message;
		}
		/// <summary>
		/// Picture and message with a fixed speaker name.
		/// </summary>
		public EventNavi( int _atlasIndex, string _spriteName, string _message )
		{
			mAtlasIndex	= -1;
			mName		= string.Empty;
			mMessage	= string.Empty;

			mAtlasIndex		= _atlasIndex;
			mSpriteName		= _spriteName;
			// The same fixed name is used by the message-only constructor.
			mName			= "神様";
			mMessage		= _message;
			gTutorial.dynamicFontText	= gTutorial.dynamicFontText + _message;
		}
		/// <summary>
		/// Named speaker without a picture: atlas index -1 and null sprite make NaviProcess hide
		/// the picture.
		/// </summary>
		public EventNavi( string _name, string _message )
		{
			mAtlasIndex	= -1;
			mName		= string.Empty;
			mMessage	= string.Empty;

			mAtlasIndex		= -1;
			mSpriteName		= null;
			mName			= _name;
			mMessage		= _message;
			gTutorial.dynamicFontText	= gTutorial.dynamicFontText + _message;
		}
		/// <summary>
		/// Message only: no picture and the fixed speaker name.
		/// </summary>
		public EventNavi( string _message )
		{
			mAtlasIndex	= -1;
			mName		= string.Empty;
			mMessage	= string.Empty;

			mAtlasIndex		= -1;
			mSpriteName		= null;
			mName			= "神様";
			mMessage		= _message;
			gTutorial.dynamicFontText	= gTutorial.dynamicFontText + _message;
		}

		public int atlasIndex{ get{ return mAtlasIndex;} }
		public string spriteName{ get{ return mSpriteName; } }
		public string name{ get{ return mName; } }
		public string message{ get{ return mMessage; } }
	};
	/// <summary>
	/// Details of a TALK event: text played by gNavigation; it is also appended to dynamicFontText.
	/// </summary>
	[Serializable]
	public class EventTalk
	{
		private	string		mText		= string.Empty;

		public EventTalk( string _text )
		{
			mText	= string.Empty;

			mText		= _text;
			gTutorial.dynamicFontText	= gTutorial.dynamicFontText + _text;
		}

		public string text{ get{ return mText; } }
	}
	/// <summary>
	/// Details of a HEROIN event: the id assigned to Config.instance.currentHeroinID.
	/// </summary>
	[Serializable]
	public class EventHeroin
	{
		private	int		mHeroinID		= -1;

		public EventHeroin( int _heroinID )
		{
			mHeroinID		= _heroinID;
		}

		public int heroinID{ get{ return mHeroinID;} }
	}
	/// <summary>
	/// Details of a TICKET event: data id, master id, and whether to add (true) or remove by data
	/// id (false).
	/// </summary>
	[Serializable]
	public class EventTicket
	{
		private	int		mDataID		= -1;
		private	int		mMasterID	= -1;
		private	bool	mIsGet		= true;

		public EventTicket( int _dataID, int _masterID, bool _isGet )
		{
			mDataID		= _dataID;
			mMasterID	= _masterID;
			mIsGet		= _isGet;
		}

		public int dataID{ get{ return mDataID;} }
		public int masterID{ get{ return mMasterID;} }
		public bool isGet{ get{ return mIsGet;} }
	}
	/// <summary>
	/// Details of a COSTUME event: the costume master id to add.
	/// </summary>
	[Serializable]
	public class EventCostume
	{
		private	int		mMasterID	= -1;

		public EventCostume( int _masterID )
		{
			mMasterID	= _masterID;
		}

		public int masterID{ get{ return mMasterID;} }
	}
	/// <summary>
	/// Details of a VOICE event: the voice master id to add.
	/// </summary>
	[Serializable]
	public class EventVoice
	{
		private	int		mMasterID	= -1;

		public EventVoice( int _masterID )
		{
			mMasterID	= _masterID;
		}

		public int masterID{ get{ return mMasterID;} }
	}
	/// <summary>
	/// Details of an ITEM event; ExecProcess adds the item and does not read isGet.
	/// </summary>
	[Serializable]
	public class EventItem
	{
		private	int		mDataID		= -1;
		private	int		mMasterID	= -1;
		private	bool	mIsGet		= true;

		public EventItem( int _dataID, int _masterID, bool _isGet )
		{
			mDataID		= _dataID;
			mMasterID	= _masterID;
			mIsGet		= _isGet;
		}

		public int dataID{ get{ return mDataID;} }
		public int masterID{ get{ return mMasterID;} }
		public bool isGet{ get{ return mIsGet;} }
	}
	/// <summary>
	/// Target of an ACTION event; EventAction.Init maps each value to the collider paths and cursor
	/// flags used for it.
	/// </summary>
	[Serializable]
	public enum TutorialAction
	{
		UNDER_BUTTON_HEROIN,				/* 左	したメニュー	【ヒロイン】	*/
		UNDER_BUTTON_COSTUME,				/* 左	したメニュー	【コスチューム】	*/
		UNDER_BUTTON_FUREAI,				/* 中	したメニュー	【ふれあい】	*/
		UNDER_BUTTON_ACTION,				/* 右	したメニュー	【アクション】	*/
		UNDER_BUTTON_SHOP,					/* 右	したメニュー	【ショップ】		*/
		//----------------------------------------------
		CIRCLE_DIALOG_HEROIN_01,			/* 丸メニュー【ヒロイン】			*/
		CIRCLE_DIALOG_COSTUME_GET,			/* 丸メニュー【新コス】				*/
		CIRCLE_DIALOG_FUREAI,				/* 丸メニュー【ふれあい】			*/
		CIRCLE_DIALOG_PRESENT,				/* 丸メニュー【プレゼント】			*/
		CIRCLE_DIALOG_TICKET_MIX,			/* 丸メニュー【チケットミックス】	*/
		//----------------------------------------------
		FUREAI_NADERU,							/* ふれあい【なでる】				*/
		//----------------------------------------------
		TICKET_USE,							/* アクション【チケット使う】		*/
		TICKET_MIX_SELECT,					/* アクション【ミックス選択】		*/
		TICKET_MIX,							/* アクション【ミックスする】		*/
		TICKET_MIX_END,						/* アクション【ミックス演出】		*/
		COSTUME_GET,						/* アクション【新コスを選択】		*/
		COSTUME_GET_DIALOG,					/* アクション【新コス買う】			*/
		COSTUME_CHANGE_DIALOG,				/* アクション【新コス着る】			*/
		PRESENT_SELECT,						/* アクション【プレゼント選択】		*/
		PRESENT_DIALOG,						/* アクション【プレゼントあげる】	*/
		LEVELUP_DIALOG,						/* アクション【レベルアップ】		*/
		//----------------------------------------------
	}

	/// <summary>
	/// Details of an ACTION event: the action id, optional overwrite and add values for the heroin,
	/// the object paths to expose and how the cursor behaves.
	/// </summary>
	[Serializable]
	public class EventAction
	{
		private	int			mAction					= -1;
		private	HeroinDataUpdate	mHeroinDataUpdate	= null;
		private	HeroinDataUpdate	mHeroinDataCalc		= null;
		private	ArrayList	mColliderPaths	= new ArrayList();
		private	bool		mIsCursorVisible	= true;
		private	bool		mIsCursorBottom		= false;
		private	bool		mIsAutoStart		= false;

		/// <summary>
		/// _updateJson holds values to overwrite and _calcJson values to add; an empty or null
		/// string leaves that part null.
		/// </summary>
		public EventAction( int _action, string _updateJson, string _calcJson )
		{
			mAction				= -1;
			mColliderPaths		= new ArrayList();
			mIsCursorVisible	= true;

			mAction				= _action;
			mHeroinDataUpdate	= null;
			// Parsed once here, so the same values are applied each time HeroinDataUpdateCalc sees
			// this event.
			if( !string.IsNullOrEmpty( _updateJson ) ) mHeroinDataUpdate = JsonUtil.BuildFromString<HeroinDataUpdate>( _updateJson );
			mHeroinDataCalc		= null;
			if( !string.IsNullOrEmpty( _calcJson ) ) mHeroinDataCalc = JsonUtil.BuildFromString<HeroinDataUpdate>( _calcJson );
			// Runs last, once the action id is set, because the path table depends on it.
			Init();
		}
		public EventAction( int _action )
		{
			mAction				= -1;
			mColliderPaths		= new ArrayList();
			mIsCursorVisible	= true;

			mAction				= _action;
			mHeroinDataUpdate	= null;
			mHeroinDataCalc		= null;
			Init();
		}

		public int action{ get{ return mAction; } }
		public HeroinDataUpdate heroinDataUpdate{ get{ return mHeroinDataUpdate; } }
		public HeroinDataUpdate heroinDataCalc{ get{ return mHeroinDataCalc; } }
		public ArrayList colliderPaths{ get{ return mColliderPaths; } }
		public bool isCursorVisible{ get{ return mIsCursorVisible; } }
		public bool isCursorBottom{ get{ return mIsCursorBottom; } }
		public bool isAutoStart{ get{ return mIsAutoStart; } }

		/// <summary>
		/// Builds the object paths and flags for the action. isAutoStart makes ActionProcess expose
		/// the target at once; actions without it wait for a call to ActionStart. isCursorBottom
		/// puts the arrow at the bottom edge and turns it over.
		/// </summary>
		private void	Init()
		{
			mColliderPaths.Clear();
			mIsCursorVisible	= true;
			mIsCursorBottom		= false;
			mIsAutoStart		= false;

			// 下したメニュー押すだけ
			if( action == (int)TutorialAction.UNDER_BUTTON_HEROIN )
			{
				mColliderPaths.Add( "g_under_buttons/bottom_buttons/Anchor/offset/btn_a" );
				// Bottom-menu buttons start at once; the circle-menu entries below wait for
				// ActionStart.
				mIsAutoStart	= true;
			}
			if( action == (int)TutorialAction.UNDER_BUTTON_COSTUME )
			{
				mColliderPaths.Add( "g_under_buttons/bottom_buttons/Anchor/offset/btn_b" );
				mIsAutoStart	= true;
			}
			if( action == (int)TutorialAction.UNDER_BUTTON_FUREAI )
			{
				mColliderPaths.Add( "g_under_buttons/bottom_buttons/Anchor/offset/btn_c" );
				mIsAutoStart	= true;
			}
			if( action == (int)TutorialAction.UNDER_BUTTON_ACTION )
			{
				mColliderPaths.Add( "g_under_buttons/bottom_buttons/Anchor/offset/btn_d" );
				mIsAutoStart	= true;
			}
			if( action == (int)TutorialAction.UNDER_BUTTON_SHOP )
			{
				mColliderPaths.Add( "g_under_buttons/bottom_buttons/Anchor/offset/btn_e" );
				mIsAutoStart	= true;
			}

			// Circle-menu entries keep the default flags: cursor visible, on top, waiting for
			// ActionStart.
			if( action == (int)TutorialAction.CIRCLE_DIALOG_HEROIN_01 )
			{
				mColliderPaths.Add( "g_circle_menu/circle_menu/anchor/offset/a/btn_0" );
			}
			if( action == (int)TutorialAction.CIRCLE_DIALOG_COSTUME_GET )
			{
				mColliderPaths.Add( "g_circle_menu/circle_menu/anchor/offset/c/btn_6" );

			}
			if( action == (int)TutorialAction.CIRCLE_DIALOG_FUREAI )
			{
				mColliderPaths.Add( "g_circle_menu/circle_menu/anchor/offset/a/btn_2" );

			}
			if( action == (int)TutorialAction.CIRCLE_DIALOG_PRESENT )
			{
				mColliderPaths.Add( "g_circle_menu/circle_menu/anchor/offset/c/btn_3" );

			}
			if( action == (int)TutorialAction.CIRCLE_DIALOG_TICKET_MIX )
			{
				mColliderPaths.Add( "g_circle_menu/circle_menu/anchor/offset/f/btn_9" );
			}
			//----------------------------------------------
			// ふれあい
			//----------------------------------------------
			if( action == (int)TutorialAction.FUREAI_NADERU )			// ふれあい【なでる】				
			{
				mColliderPaths.Add( "s_naderu/hit_box" );
				// Stroking and the mix effect screen need no arrow, so the cursor is hidden for
				// them.
				mIsCursorVisible	= false;
				mIsAutoStart		= true;
			}

			//----------------------------------------------
			// アクションボタン押す
			//----------------------------------------------
			if( action == (int)TutorialAction.TICKET_USE )				// アクション【チケット使う】		
			{
				// A grid path; OnActionStart picks the first child with an enabled collider as the
				// target.
				mColliderPaths.Add( "g_card_window/card_window/Anchor/offset/scroll_area/scroll_card/grid" );
				mIsAutoStart		= true;
			}
			if( action == (int)TutorialAction.TICKET_MIX_SELECT )		// アクション【ミックス選択】		
			{
				mColliderPaths.Add( "g_card_window/card_window/Anchor/offset/scroll_area/scroll_card/grid" );
				mIsAutoStart		= true;
			}
			if( action == (int)TutorialAction.TICKET_MIX )		// アクション【ミックスする】		
			{
				mColliderPaths.Add( "g_mix_set/mix_set/offset/Image Button" );
				mIsAutoStart		= true;
			}
			if( action == (int)TutorialAction.TICKET_MIX_END )		// アクション【ミックス演出】		
			{
				mColliderPaths.Add( "s_card_mix/touch_screen/anchor/screen" );
				mIsCursorVisible	= false;
				mIsAutoStart		= true;
			}
			if( action == (int)TutorialAction.COSTUME_GET )			// アクション【新コスを選択】		
			{
				// Targets the get button of one fixed costume slot in the list.
				mColliderPaths.Add( "g_costume_get_window/costume_get_window/anchor/offset/scroll_area/scroll_costume/grid/cos_1_0004/btn_get" );
				mIsAutoStart		= true;
			}
			if( action == (int)TutorialAction.COSTUME_GET_DIALOG )		// アクション【新コス買う】			
			{
				mColliderPaths.Add( "g_dialog_cosget/dialog_cosget/anchor/offset/btn_yes" );
				// Dialog buttons get the arrow from below and also wait for ActionStart.
				mIsCursorBottom		= true;
			}
			if( action == (int)TutorialAction.COSTUME_CHANGE_DIALOG )	// アクション【新コス着る】			
			{
				mColliderPaths.Add( "g_dialog_details/dialog_details/anchor/offset/btn_yes" );
				mIsCursorBottom		= true;
			}
			if( action == (int)TutorialAction.PRESENT_SELECT )			// アクション【プレゼント選択】		
			{
				mColliderPaths.Add( "s_present/present_window/anchor/offset/scroll_area/scroll_item/grid/item_slotx_0000/btn_hit" );
				mIsAutoStart		= true;
			}
			if( action == (int)TutorialAction.PRESENT_DIALOG )			// アクション【プレゼントあげる】	
			{
				mColliderPaths.Add( "g_dialog_recover/dialog_recover/anchor/offset/btn_yes" );
				mIsCursorBottom		= true;
			}
			if( action == (int)TutorialAction.LEVELUP_DIALOG )			// アクション【レベルアップ】		
			{
				mColliderPaths.Add( "g_dialog_2btn/dialog_2btn/anchor/offset/btn_ok" );
				mIsCursorBottom		= true;
			}
		}
	}

	/// <summary>
	/// Details of an UPDATE event: the step number reported to the server.
	/// </summary>
	[Serializable]
	public class EventUpdate
	{
		/// <summary>
		/// Step sent once the whole list has finished; also the upper bound of a valid step.
		/// </summary>
		[NonSerialized]
		public	const	int		FINAL_STEP	= 10000;
		public	int		mStep		= -1;

		public EventUpdate( int _step )
		{
			mStep		= -1;
			// Steps outside 1 to FINAL_STEP become -1, for example EventUpdate(0) stores -1.
			if( _step > 0 && _step <= FINAL_STEP ) mStep = _step;
		}

		public int step{ get{ return mStep; } }
	}

	/// <summary>
	/// One exposed target: the object found by path, the object whose collider is moved, and that
	/// collider's original z.
	/// </summary>
	[Serializable]
	public class ActionObject
	{
		public	GameObject	obj;
		public	GameObject	colObj;
		public	float		z;
	}

	//----------------------------------------------
	// チュートリアル分岐状態
	//----------------------------------------------
	private IEnumerator UpdateProcess( EventUpdate evUpdate )
	{
		//----------------------------------------------
		// サーバチュートリアルスキップ
		//----------------------------------------------
		if( IS_DEBUG )
		{
			// In debug mode nothing is sent and the step counts as done after one frame.
			mState		= (int)TutorialState.END;
			yield return null;
			yield break;
		}

		//----------------------------------------------
		// サーバ送信
		//----------------------------------------------
		ApiDoTutorial	request	= new ApiDoTutorial();
		// Sends only the step number; the server reply supplies the finished step and any item
		// updates.
		request.Step			= evUpdate.step;
		// Waits for the request to finish before reading IsSuccesed.
		yield return StartCoroutine( NisekoiNetworkUtil.StartReqest( request ) );

		// In local master mode a successful request gets a response that simply echoes the step
		// with no items.
		if( DataManager.IsLocalMaserMode && request.IsSuccesed )
		{
			var response = new ApiDoTutorial.SvResponse();
			response.Result = true;
			response.FinishedStep = evUpdate.step;
			response.ItemDataUpdate = null;
			request.SetDebugResponse( response );
		}

		// On success the user's finished step and any returned items are applied, and the event
		// ends.
		if( request.IsSuccesed )
		{
			if( request.IsSuccesed )
			{
				var result = request.Response;
				// The user's finished_step is set from the response.
				Player.GetInstance().user.finished_step	= result.FinishedStep;
				if( result.ItemDataUpdate != null )
				{
					// Item updates are applied through PlayerData, which during the tutorial is
					// the swapped-in data.
					foreach( ItemData itemData in result.ItemDataUpdate ) PlayerData.UpdateData< ItemData >( itemData );
				}
			}
			// END lets ExecProcess move to the next event.
			mState		= (int)TutorialState.END;
		}
		else
		{
			// On failure the panel is hidden and the guard disabled so the error dialog can be
			// touched.
			NaviActive( false );

			if( hitGuardCollider ) hitGuardCollider.enabled	= false;
			// Waits for the error dialog to close before reporting the failure.
			gDialog2btn.OpenNetworkErrorDialog( request, null );
			yield return StartCoroutine( gDialog2btn.StartCloseWait() );
			// ERROR makes ExecProcess stop the list and go to the title scene.
			mState			= (int)TutorialState.ERROR;
		}
	}

	//----------------------------------------------
	// チュートリアル誕生日状態
	//----------------------------------------------
	private IEnumerator BirthdayProcess()
	{
		// The panel is hidden and the guard turned off while the birthday dialog is open, then the
		// guard is restored.
		NaviActive( false );

		if( hitGuardCollider ) hitGuardCollider.enabled	= false;
		gTutorialBirthday.OpenDialog();
		yield return StartCoroutine( gTutorialBirthday.StartCloseWait() );
		// The guard comes back before the event ends, so the next event starts with it enabled.
		if( hitGuardCollider ) hitGuardCollider.enabled	= true;

		// END follows the dialog closing, however it was closed.
		mState		= (int)TutorialState.END;
	}

	//----------------------------------------------
	// チュートリアル操作処理
	//----------------------------------------------
	private IEnumerator ActionProcess( EventAction evAction )
	{
		// Results from the previous action are dropped before new targets are looked up.
		mActObjs.Clear();

		//----------------------------------------------
		// リストアップ
		//----------------------------------------------
		{
			Debug.Log("***** tutorial action process");
		}
		// Waits one frame so a scene opened by the previous event can create its objects.
		yield return null;

		// Targets are collected only when a guard collider exists; otherwise the list stays empty.
		if( hitGuardCollider != null )
		{
			// Goes through the paths in order, since d is 1.
			for( int i = 0, n = evAction.colliderPaths.Count, d = ( i > n ) ? ( -1 ) : ( 1 ) ; i != n ; i += d )
			{
				Transform		tf	= null;
				// Polls once per frame until the path resolves, so a target that never appears
				// keeps this coroutine waiting.
				while( !tf )
				{
					yield return null;
					// Paths are resolved from this gadget's parent, so they are relative to the
					// same root as the gadget.
					tf		= gameObject.transform.parent.Find( (string)evAction.colliderPaths[i] );
				}
				if( tf.gameObject )
				{
					ActionObject	actObj	= new ActionObject();
					actObj.obj				= tf.gameObject;
					mActObjs.Add( actObj );
				}
			}
		}
		{
			Debug.Log("***** tutorial action process action");
		}

		// ACTION lets OnActionStart act on this event.
		mState		= (int)TutorialState.ACTION;

		// Auto-start actions expose their target at once; the others wait for ActionStart.
		if( evAction.isAutoStart ) OnActionStart();
	}

		
	/// <summary>
	/// Folds an action's values into mHeroinDataUpdate and returns true when the action has any.
	/// Overwrite values replace a field; add values are added to the field's current value or, when
	/// that value is zero or unset, become it. For example, friendship 14 with add 1 becomes 15.
	/// </summary>
	private bool HeroinDataUpdateCalc( EventAction evAction )
	{
		// Actions with neither part leave the running update unchanged and return false, so
		// nothing is applied while skipping.
		if( evAction.heroinDataUpdate != null || evAction.heroinDataCalc != null )
		{
			//----------------------------------------------
			// 新しい物ならば新規で作成
			//----------------------------------------------
			if( mHeroinDataUpdate == null )
			{
				// On first use the running update is seeded from the current heroin, which is the
				// tutorial data at this point.
				HeroinData		data				= Player.GetInstance().current_heroin;
				// Built from an empty JSON object, so every field not copied below keeps its
				// default.
				mHeroinDataUpdate = JsonUtil.BuildFromString<HeroinDataUpdate>( "{}" );
				mHeroinDataUpdate.heroin_master_id		= data.heroin_master_id;
				mHeroinDataUpdate.lv					= data.lv;
				mHeroinDataUpdate.friendship_value		= data.friendship_value;
				mHeroinDataUpdate.fureai_value			= data.fureai_value;
				mHeroinDataUpdate.action_value			= data.action_value;
				mHeroinDataUpdate.move_value			= data.move_value;
				mHeroinDataUpdate.study_value			= data.study_value;
				mHeroinDataUpdate.girls_value			= data.girls_value;
				mHeroinDataUpdate.mood_type				= data.mood_type;
				mHeroinDataUpdate.fureai_count			= data.fureai_count;
				mHeroinDataUpdate.combo_count			= data.combo_count;
			}
			// Reflection over public instance fields means any field added to HeroinDataUpdate
			// takes part without changes here.
			FieldInfo[]	fields	= mHeroinDataUpdate.GetType().GetFields( BindingFlags.Public | BindingFlags.Instance );
			foreach( FieldInfo field in fields )
			{
				// Read before the overwrite below, so when both parts set the same field the
				// addition starts from the value held before this action.
				System.Object	fieldUpdate		= field.GetValue( mHeroinDataUpdate );
				// mHeroinDataUpdateの処理
				if( evAction.heroinDataUpdate != null )
				{
					System.Object	fieldEv			= field.GetValue( evAction.heroinDataUpdate );
					// Zero and false count as unset, so an overwrite cannot set a field to 0 or
					// false.
					if( IsValidValue( fieldEv ) ) field.SetValue( mHeroinDataUpdate, fieldEv );
				}
				// mHeroinDataCalcの処理
				if( evAction.heroinDataCalc != null )
				{
					System.Object	fieldEv			= field.GetValue( evAction.heroinDataCalc );
					if( IsValidValue( fieldEv ) )
					{
						// Both values must be ints, as every add value in the list is; unset or
						// zero fields take the added value directly.
						if( IsValidValue( fieldUpdate ) )
						{
							// For example, fureai 10 with add -1 becomes 9.
							int	result	= (int)fieldUpdate;
							result	+= (int)fieldEv;
							field.SetValue( mHeroinDataUpdate, result );
						}
						else field.SetValue( mHeroinDataUpdate, fieldEv );
					}
				}
			}
			// True tells ExecProcess there is something to apply while skipping.
			return true;
		}
		return false;
	}

	//----------------------------------------------
	// 値の有効確認
	//----------------------------------------------
	private static bool IsValidValue( System.Object value )
	{
		// Null, false and integer zero count as unset; any other value, including strings, counts
		// as set.
		if( value == null )		return false;
		if( value is bool )		return (bool)value;
		if( value is int )		return ( (int)value != 0 );
		return true;
	}

	/// <summary>
	/// Moves an object's collider to depth z and returns the old depth; a BoxCollider is used
	/// before a SphereCollider. With neither, or a null object, it changes nothing and returns 0.
	/// </summary>
	private float SetColliderZ( GameObject obj, float z )
	{
		float		result	= 0;
		if( obj != null )
		{
			// Only the z of the collider center changes; x and y stay as they were.
			BoxCollider		col	= obj.GetComponent< BoxCollider >();
			if( col )
			{
				result			= col.center.z;
				col.center		= new Vector3( col.center.x, col.center.y, z );
			}
			else
			{
				SphereCollider		scol	= obj.GetComponent< SphereCollider >();
				if( scol )
				{
					result				= scol.center.z;
					scol.center			= new Vector3( scol.center.x, scol.center.y, z );
				}
			}
		}
		// The caller keeps this value and passes it back later to restore the collider.
		return result;
	}

	public void CursorActive( bool isVisible )
	{
		CursorActive( isVisible, false );
	}
	/// <summary>
	/// Shows or hides the arrow; when showing, it is placed on the first target's collider, at the
	/// top edge or at the bottom edge.
	/// </summary>
	public void CursorActive( bool isVisible, bool isBottom )
	{
		if( cursorObject )
		{
			if( isVisible )
			{
				//----------------------------------------------
				// 座標設定
				//----------------------------------------------
				if( mActObjs.Count > 0 )
				{
					// Only the first target is used, even when an action has several.
					ActionObject	actObj	= (ActionObject)mActObjs[0];
					if( actObj.colObj && actObj.colObj.collider )
					{
						Collider	col			= actObj.colObj.collider;
						// Half the collider's height, upward or downward.
						float		bottom		= ( isBottom ) ? ( -0.5f ) : ( 0.5f );
						// For a collider whose bounds center is at y 1.0 with height 0.4, the
						// arrow goes to y 1.2, or to 0.8 when placed at the bottom.
						cursorObject.transform.position	= col.bounds.center + new Vector3( 0, col.bounds.size.y*bottom, 0.0f );
					}
				}
				else	cursorObject.transform.position		= Vector3.zero;

				// When placed at the bottom the arrow is turned 180 degrees so it points up at the
				// target.
				if( isBottom ) cursorObject.transform.localRotation	= Quaternion.Euler( 0.0f, 0.0f, 180.0f );
				else cursorObject.transform.localRotation	= Quaternion.Euler( Vector3.zero );
			}

			// Hiding skips the placement and only deactivates the arrow.
			cursorObject.SetActive( isVisible );
		}
	}

	//----------------------------------------------
	// イベント：ユーザー操作開始
	//----------------------------------------------
	public static void ActionStart()
	{
		gTutorial	w	= GetInstance();
		if( w ) w.OnActionStart();
	}
	/// <summary>
	/// Exposes the current action's targets and shows the arrow; it works only for an ACTION event
	/// in the ACTION state, so repeat calls do nothing.
	/// </summary>
	public void OnActionStart()
	{
		//----------------------------------------------
		// 操作予定のコライダーを露出させる
		//----------------------------------------------
		if( mEvent == (int)TutorialEvent.ACTION && mState == (int)TutorialState.ACTION )
		{
			// Logs the action id when the target is exposed.
			EventAction	evAction	= (EventAction)mEventDetails[ mEventIndex ];
			{
				Debug.Log("***** tutorial action start : " + evAction.action);
			}
			foreach( ActionObject actObj in mActObjs )
			{
				//----------------------------------------------
				// UIGridの場合は子を追加する
				//----------------------------------------------
				if( actObj.obj.GetComponent< UIGrid >() != null )
				{
					// For a grid the first child, in order, that has an enabled collider becomes
					// the target; if none has one, colObj stays null and the depth change does
					// nothing.
					for( int i = 0, n = actObj.obj.transform.childCount, d = ( i > n ) ? ( -1 ) : ( 1 ) ; i != n ; i += d )
					{
						GameObject	colObj	= actObj.obj.transform.GetChild(i).gameObject;
						// Children without a collider, or with a disabled one, are passed over.
						if( colObj && colObj.collider && colObj.collider.enabled )
						{
							actObj.colObj	= colObj;
							break;
						}
					}
				}
				else
				{
					// Objects other than grids are moved themselves.
					actObj.colObj	= actObj.obj;
				}

				//----------------------------------------------
				// ガードコライダーを外す
				//----------------------------------------------
				if( hitGuardCollider != null )
				{
					// The target is moved to ten units below the guard's center z, and its old
					// depth is kept for OnActionEnd.
					actObj.z	= SetColliderZ( actObj.colObj, hitGuardCollider.center.z - 10 );
				}
			}
			//----------------------------------------------
			// カーソル表示
			//----------------------------------------------
			CursorActive( evAction.isCursorVisible, evAction.isCursorBottom );

			{
				Debug.Log("***** tutorial action start touch");
			}
			// ACTIONTOUCH lets OnActionEnd finish the event.
			mState		= (int)TutorialState.ACTIONTOUCH;
		}
	}

	//----------------------------------------------
	// イベント：ユーザー操作終了
	//----------------------------------------------
	public static void ActionEnd()
	{
		// -1 accepts the end of any action.
		ActionEnd( -1 );
	}
	public static void ActionEnd( int action )
	{
		gTutorial	w	= GetInstance();
		if( w ) w.OnActionEnd( action );
	}
	/// <summary>
	/// Puts the targets back to their old depths, hides the arrow and finishes the event; it works
	/// only in the ACTIONTOUCH state.
	/// </summary>
	public void OnActionEnd( int action )
	{
		//----------------------------------------------
		// 操作予定だったコライダーを埋没させる
		//----------------------------------------------
		if( mEvent == (int)TutorialEvent.ACTION && mState == (int)TutorialState.ACTIONTOUCH )
		{
			//----------------------------------------------
			// 操作体取得
			//----------------------------------------------
			if( action >= 0 )
			{
				EventAction	evAction	= (EventAction)mEventDetails[ mEventIndex ];
				// An end reported for a different action is ignored and the event keeps waiting.
				if( evAction.action != action )	return;
			}

			{
				Debug.Log("***** tutorial action end");
			}

			//----------------------------------------------
			// コライダーを戻す
			//----------------------------------------------
			foreach( ActionObject actObj in mActObjs )
			{
				// Restores each collider to the depth saved in OnActionStart.
				SetColliderZ( actObj.colObj, actObj.z );
			}
			// Cleared so the next action starts with no targets.
			mActObjs.Clear();

			//----------------------------------------------
			// カーソル非表示
			//----------------------------------------------
			CursorActive( false );

			// END lets ExecProcess go on to the next event.
			mState		= (int)TutorialState.END;
		}
	}

	//----------------------------------------------
	// カーソル非表示
	//----------------------------------------------
	public static void		ActionCursorDeactive()
	{
		// Hides the arrow without ending the action.
		gTutorial	w	= GetInstance();
		if( w ) w.CursorActive( false );
	}

	//----------------------------------------------
	// サーバレスポンス
	//----------------------------------------------
	public static NisekoiResponseBase GetResponse()
	{
		// Null when no tutorial exists.
		gTutorial	w	= GetInstance();
		return	( w ) ? ( w.GetActionResponse() ) : ( null );
	}

	//----------------------------------------------
	// サーバレスポンス
	//----------------------------------------------
	public NisekoiResponseBase	GetActionResponse()
	{
		// Responses exist only while the current event is an ACTION.
		if( (int)mEvents[mEventIndex] != (int)TutorialEvent.ACTION ) return null;

		EventAction	evAction	= (EventAction)mEventDetails[ mEventIndex ];
		// Each action that has a result gets its own response builder; every one of them except
		// the ticket mix carries the running heroin update.
		if( evAction.action == (int)TutorialAction.FUREAI_NADERU )				return GetDoTouchResponse();
		if( evAction.action == (int)TutorialAction.TICKET_USE )					return GetDoTicketResponse();
		if( evAction.action == (int)TutorialAction.TICKET_MIX )					return GetMixTicketResponse();
		if( evAction.action == (int)TutorialAction.COSTUME_GET_DIALOG )			return GetCostumeGetResponse();
		if( evAction.action == (int)TutorialAction.COSTUME_CHANGE_DIALOG )		return GetEquipCostumeResponse();
		if( evAction.action == (int)TutorialAction.PRESENT_DIALOG )				return GetDoItemResponse();
		// Actions such as menu buttons and selections have no response.
		return null;
	}

	//----------------------------------------------
	// ふれあい
	//----------------------------------------------
	public ApiDoTouch.SvResponse GetDoTouchResponse()
	{
		// Touch result carrying the running heroin update; the voice and the flags depend on the
		// current chapter.
		ApiDoTouch.SvResponse		sv_response	= new ApiDoTouch.SvResponse();
		sv_response.Result             = true;
		sv_response.HeroinData         = null;
		sv_response.HeroinDataUpdate   = mHeroinDataUpdate;
		sv_response.LevelUpFlag        = false;
		sv_response.VoiceData          = null;
		sv_response.HeroinVoiceDataUpdate = null;
		sv_response.NewTicketFlag      = false;
		sv_response.TicketDataUpdate   = null;
		// Each touch chapter plays its own voice; only FUREAI_03 marks it as new, matching the
		// VOICE 102 event that follows it.
		if( mTitleID == (int)TutorialTitle.FUREAI_01 )
		{
			sv_response.VoiceData                     = new SvPlayVoice();
			sv_response.VoiceData.PlayVoiceId         = 50;
			sv_response.VoiceData.NewFlag             = false;
			sv_response.VoiceData.PlayVoiceText       = string.Empty;
		}
		if( mTitleID == (int)TutorialTitle.FUREAI_02 )
		{
			sv_response.VoiceData                     = new SvPlayVoice();
			sv_response.VoiceData.PlayVoiceId         = 52;
			sv_response.VoiceData.NewFlag             = false;
			sv_response.VoiceData.PlayVoiceText       = string.Empty;
		}
		if( mTitleID == (int)TutorialTitle.FUREAI_03 )
		{
			sv_response.VoiceData                     = new SvPlayVoice();
			sv_response.VoiceData.PlayVoiceId         = 102;
			sv_response.VoiceData.NewFlag             = true;
			sv_response.VoiceData.PlayVoiceText       = string.Empty;
		}


		// Matches the ticket that the event list adds after the second touch.
		if( mTitleID == (int)TutorialTitle.FUREAI_02 ) sv_response.NewTicketFlag      = true;
		// The last touch reports a level-up, which leads into the level-up dialog action that
		// follows.
		if( mTitleID == (int)TutorialTitle.FUREAI_03 ) sv_response.LevelUpFlag        = true;

		return sv_response;
	}

	//----------------------------------------------
	// アクション
	//----------------------------------------------
	public ApiDoTicket.SvResponse GetDoTicketResponse()
	{
		// Ticket use result carrying the running heroin update.
		ApiDoTicket.SvResponse		sv_response	= new ApiDoTicket.SvResponse();
		sv_response.Result                = true;
		sv_response.LevelUpFlag           = false;
		sv_response.GreateSuccessFlg      = false;
		sv_response.HeroinData            = null;
		sv_response.HeroinDataUpdate      = mHeroinDataUpdate;

		// Only the combo ticket use in chapter TICKET_USE_03 reports a great success.
		if( mTitleID == (int)TutorialTitle.TICKET_USE_03 ) sv_response.GreateSuccessFlg      = true;

		return sv_response;
	}
	public ApiMixTicket.SvResponse GetMixTicketResponse()
	{
		// Mix result with a single ticket whose data id is left at its default.
		ApiMixTicket.SvResponse		sv_response	= new ApiMixTicket.SvResponse();
		sv_response.TicketDataUpdate      = new TicketData[1];
		sv_response.TicketDataUpdate[0]   = new TicketData();
		// Master id 10 matches the ticket the event list adds after the mix.
		sv_response.TicketDataUpdate[0].ticket_master_id	= 10;
		sv_response.TicketDataUpdate[0].status			= 1;
		
		return sv_response;
	}

	//----------------------------------------------
	// コスチューム取得
	//----------------------------------------------
	public ApiCostumeGet.SvResponse GetCostumeGetResponse()
	{
		// Costume purchase result; the move value reduced by the event is carried in the running
		// update.
		ApiCostumeGet.SvResponse	sv_response	= new ApiCostumeGet.SvResponse();
		sv_response.HeroinData             = null;
		// Carries the running update, which by now includes the move -2 from the buy dialog.
		sv_response.HeroinDataUpdate       = mHeroinDataUpdate;
		sv_response.HeroinCostumeDataUpdate = null;
		sv_response.HeroinVoiceDataUpdate  = null;

		return sv_response;
	}

	//----------------------------------------------
	// 着る
	//----------------------------------------------
	public ApiEquipCostume.SvResponse GetEquipCostumeResponse()
	{
		// Equip result carrying the running update, which has costume_id 4 set.
		ApiEquipCostume.SvResponse	sv_response	= new ApiEquipCostume.SvResponse();
		sv_response.HeroinData             = null;
		sv_response.HeroinDataUpdate       = mHeroinDataUpdate;
		// Reported as the costume's first equip.
		sv_response.FirstEquip             = true;

		return sv_response;
	}

	//----------------------------------------------
	// アイテム
	//----------------------------------------------
	public ApiDoItem.SvResponse GetDoItemResponse()
	{
		// Item use result carrying the running update, with a HeroinData that has only its mood
		// set.
		ApiDoItem.SvResponse		sv_response	= new ApiDoItem.SvResponse();
		sv_response.Result                 = true;
		sv_response.HeroinData             = null;
		sv_response.HeroinDataUpdate       = mHeroinDataUpdate;
		sv_response.HeroinVoiceDataUpdate  = null;
		sv_response.LevelUpFlag            = false;
		sv_response.VoiceData              = null;
		// Replaces the null set two lines above with a fresh HeroinData.
		sv_response.HeroinData			   = new HeroinData();
		// .Value requires mood_type to be set; the running update is seeded with the heroin's mood
		// and the present dialog overwrites it with 3.
		sv_response.HeroinData.mood_type   = mHeroinDataUpdate.mood_type.Value;

		return sv_response;
	}
}
