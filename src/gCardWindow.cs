/*
 * Shows the player's action tickets as a scrollable, sortable row of cards and handles a chosen
 * card in one of two modes: using it on the current heroin, or placing it into one of two mix
 * slots. A static scene value, set before the gadget is created, picks the mode and its sprites,
 * and a static result tells callers how the window closed. In Action mode, choosing a card moves
 * mState through confirmation dialogs that LateUpdate opens. The window then hides, sends
 * ApiDoTicket and chains the combo, success and card-use effects before the ticket is removed and
 * the window is shown again or destroyed. Per-heroin combo counts, ticket types and expiry times
 * are cached in arrays that the server result and the local response both write.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class gCardWindow : GadgetBase
{
	[System.NonSerialized]
	public const string GADGET_SCENE_NAME = "g_card_window";

	// オブジェクト
	public GameObject animationObject1;
	public GameObject animationObject2;
	public GameObject animationObject3;
	public GameObject animationObject4;
	public GameObject leftAnchorObject;
	public GameObject rightAnchorObject;
	bool mIsActionCardObjCreated = false;
	bool mIsFirstUpdate = true;
	public UISprite arrowRightSprite;
	public UISprite arrowLeftSprite;
	public UISprite frameSprite;
	public UISprite frameBackSprite;

	// シーン定義
	CardWindowState mState = CardWindowState.Init;
	
	/// <summary>
	/// Static, so the mode outlives any one instance; InitScene reads it only once, during
	/// AwakeMain.
	/// </summary>
	[System.NonSerialized]
	static CardWindowScene mScene = CardWindowScene.Action;
	
	/// <summary>
	/// Static and reset to Close by InitScene; it is changed to Item only when the player accepts
	/// the empty-action dialog.
	/// </summary>
	[System.NonSerialized]
	static CardWindowResult mResult = CardWindowResult.Close;
	
	public enum CardWindowResult
	{
		Close,
		Present,
		Item,
		Mix,
	}

	public enum CardWindowScene
	{
		Action,
		Mix,
	}

	enum CardWindowState
	{
		Init,
		CardSelect,
		CheckUseDialog,
		ParameterLimitOverDialog,
		CheckRecoverItemDialog,
		EmptyActionNumDialog,
		DialogWait,
		PresentWait,
		HideWait,
		
		ComboAnimation,
		SuccessAnimation,
		CardUseAnimation,
		CardUseAnimationEnd,
		
		Close,
	}

	// ソート
	public GameObject[] sortObject;

	// コンボ演出オブジェクト
	public GameObject[] comboObject;
	/// <summary>
	/// All three arrays are indexed by heroin_master_id and sized by InitCombo to the largest
	/// master id plus one; a heroin type of -1 means no ticket type is recorded for that heroin.
	/// </summary>
	int[] mComboCount;
	int[] mComboHeroinType;
	System.DateTime[] mComboEndTime;

	// カード配置情報
	public GameObject gridObject;
	public GameObject cardPrefab;
	public GameObject dragPanelContentsObject;
	public GameObject draggablePanelObject;
	UIDraggablePanel draggablePanel;
	/// <summary>
	/// X position of the drag panel when the grid was last laid out; LateUpdate measures drag
	/// distance from it, and draggablePanelLastX holds the previous frame's position.
	/// </summary>
	float draggablePanelX = 0f;
	float draggablePanelLastX = 0f;

	/// <summary>
	/// Non-null only while the grid is disabled; it is released by ActionCardObjEnabled(true) or by
	/// OnChangeSceneEnd.
	/// </summary>
	AppBehaviour.SafeProc mHitGuard;

	// 選択情報
	bool mObjEnabled = true;
	protected Card mSelectCard;
	Card mActCard;
	GameObject mActCardObj;

	SuccessLevel mSuccessLevel = SuccessLevel.Success;
	ComboLevel mComboLevel = ComboLevel.None;
	float mBonusRate = 0f;
	/// <summary>
	/// Gains per stat for the ticket being used; CardActionProcess sets them and the parameter and
	/// shining effects read them.
	/// </summary>
	int mPlusMove = 0;
	int mPlusStudy = 0;
	int mPlusGirls = 0;
	bool mAnimationOpened = false;

	// エフェクト
	public GameObject shiningEffectPrefab;
	bool mIsEffectPlaying = false;

	// レコメンドアイテム
	int mRecoverItemID = 0;
	int mRecoverItemNum = 0;
	string mRecoverItemName = string.Empty;

	// パラメータ上限
	int mParameterLimit = 0;

	// ミックス
	Card[] mMixCards = new Card[2];
	GameObject[] mMixCardObjs = new GameObject[2];

	/// <summary>
	/// If no instance exists, the gadget is created through GadgetManager and shown in the creation
	/// callback; otherwise the existing instance is shown at once.
	/// </summary>
	public static void ShowGadget()
	{
		var gadget = GetInstance();
		if (gadget == null) {
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (gdt) => {
				gdt.Show();
			});
		} else {
			gadget.Show();
		}
	}

	/// <summary>
	/// In both branches the init callback runs before Show, so it can set up fields before
	/// StartShow reads them.
	/// </summary>
	public static void ShowGadget(System.Action<gCardWindow> initcb)
	{
		var gadget = GetInstance();
		
		if (gadget == null) {
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (gdt) => {
				initcb(gdt as gCardWindow);
				gdt.Show();
			});
		} else {
			initcb(gadget as gCardWindow);
			gadget.Show();
		}
	}
	
	public static void HideGadget(bool destroy)
	{
		var gadget = GetInstance();
		if (gadget != null) {
			gadget.Hide(destroy);
		}
	}

	public static void HideGadget()
	{
		HideGadget(false);
	}

	/// <summary>
	/// Returns null when nothing is registered under the scene name or when the registered object
	/// is not a gCardWindow.
	/// </summary>
	public static gCardWindow GetInstance()
	{
		var gadget = GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME);
		
		return gadget as gCardWindow;
	}
	
	public static bool IsValidGadget {
		get {
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}
	
	/// <summary>
	/// True only when an instance exists, is stable and is shown; StartShow uses the same test on
	/// gMixSet before it allows card selection in Mix mode.
	/// </summary>
	public static bool IsShowStableGadget {
		get {
			gCardWindow gadget = GetInstance();
			return (gadget != null) && gadget.IsStable && gadget.IsShow;
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	protected override IEnumerator StartShow()
	{	
		// Card objects are built only on the first show of this instance. Later shows, such as the
		// one after a ticket is used, keep the existing grid and only re-sort it.
		if (!mIsActionCardObjCreated) {
			mIsActionCardObjCreated = true;
			ActionCardObjCreate();
		}

		// デフォルトのソート指定を反映
		ChangeSort(defaultSortType);

		// Each animation object that is present plays its in-clip, and the loop below waits until
		// every clip that was started has stopped; missing objects are skipped.
		Animation animation1 = null;
		if (animationObject1) {
			animation1 = animationObject1.GetComponent<Animation>();
			animation1.Play("card_window_in");
		}
		
		Animation animation2 = null;
		if (animationObject2) {
			animation2 = animationObject2.GetComponent<Animation>();
			animation2.Play("sort_button_in");
		}
		
		Animation animation3 = null;
		if (animationObject3) {
			animation3 = animationObject3.GetComponent<Animation>();
			animation3.Play("card_window_in");
		}

		Animation animation4 = null;
		if (animationObject4) {
			animation4 = animationObject4.GetComponent<Animation>();
			animation4.Play("card_window_in");
		}
		
		while (((animation1 != null) && animation1.isPlaying) || ((animation2 != null) && animation2.isPlaying) || ((animation3 != null) && animation3.isPlaying) || ((animation4 != null) && animation4.isPlaying)) yield return null;

		// ミックスのときGadgetの起動を待つ
		if (mScene == CardWindowScene.Mix) {
			while (!gMixSet.IsShowStableGadget) yield return null;
		}

		// ドラッグ位置の初期化
		if (draggablePanelObject) {
			// Sets the baseline for LateUpdate's drag sound, so a scroll made during the
			// in-animation does not count as a move.
			draggablePanelX = draggablePanelObject.transform.localPosition.x;
			draggablePanelLastX = draggablePanelX;
		}

		// OnCardSelect accepts taps only from this point on.
		mState = CardWindowState.CardSelect;
		gTutorial.SceneEnd();
	}
	
	protected override IEnumerator StartHide()
	{
		// Mirrors StartShow with the out-clips. The hide is complete only after every started clip
		// has stopped, which is what CardActionProcess waits for through IsStable.
		Animation animation1 = null;
		if (animationObject1) {
			animation1 = animationObject1.GetComponent<Animation>();
			animation1.Play("card_window_out");
		}

		Animation animation2 = null;
		if (animationObject2) {
			animation2 = animationObject2.GetComponent<Animation>();
			animation2.Play("sort_button_out");
		}
		
		Animation animation3 = null;
		if (animationObject3) {
			animation3 = animationObject3.GetComponent<Animation>();
			animation3.Play("card_window_out");
		}
		
		Animation animation4 = null;
		if (animationObject4) {
			animation4 = animationObject4.GetComponent<Animation>();
			animation4.Play("card_window_out");
		}
		
		while (((animation1 != null) && animation1.isPlaying) || ((animation2 != null) && animation2.isPlaying) || ((animation3 != null) && animation3.isPlaying) || ((animation4 != null) && animation4.isPlaying)) yield return null;
	}

	public static void DestroyGadget()
	{
		var gadget = GadgetManager.GetInstance();
		gadget.DestroyGadget(GADGET_SCENE_NAME);
	}

	// メイン実行部
	public override void AwakeMain()
	{
		base.AwakeMain();

		mState = CardWindowState.Init;

		// ソートボタン
		for (int i = 0; i < sortObject.Length; i++) {
			// Every sort button sends OnChangeSort to this object when clicked; the button index
			// order is relied on by ChangeSort.
			var button = sortObject[i].gameObject.AddComponent<UIButtonMessage>();
			if (button) {
				button.target = gameObject;
				button.functionName = "OnChangeSort";
			}
		}

		if (draggablePanelObject) {
			draggablePanel = draggablePanelObject.GetComponent<UIDraggablePanel>();
		}

		// Sprite choice is made here from the static mScene, so a scene set after the gadget has
		// woken does not change its sprites.
		InitScene();
	}

	// 開始時の実行
	public override void StartMain()
	{
		base.StartMain();
	}
	
	// 常時実行
	public override void UpdateMain()
	{
		base.UpdateMain();

		// Runs once, on the first update. It widens the clip area to fit between the two anchors
		// and moves the panel so the clip's left edge lines up.
		if (mIsFirstUpdate) {
			mIsFirstUpdate = false;
			if (draggablePanelObject) {
				var panel = draggablePanelObject.GetComponent<UIPanel>();
				if (panel && leftAnchorObject && rightAnchorObject) {
					var scrollWidth = rightAnchorObject.transform.localPosition.x - leftAnchorObject.transform.localPosition.x;
					// Example: anchors at -400 and 400 give a scroll width of 800 and a clip width
					// of 710. The clip centre then becomes 710/2 - 60 = 295, and the panel is
					// moved to x = -295.
					var rangeWidth = scrollWidth - 90;
					var rect = panel.clipRange;
					rect.z = rangeWidth;
					panel.clipRange = rect;

					var posX = panel.clipRange.z / 2 - 60;
					rect = panel.clipRange;
					rect.x = posX;
					panel.clipRange = rect;

					var x = -panel.clipRange.x;
					var pos = draggablePanelObject.transform.localPosition;
					pos.x = x;
					draggablePanelObject.transform.localPosition = pos;
				}
			}
		}
	}

	public override void DestroyMain()
	{
		// Removes the grid cards before the base teardown runs.
		ActionCardObjClear();

		base.DestroyMain();
	}
	
	public override void OnChangeSceneEnd()
	{
		// Releases the bottom-button hit guard if a scene change happens while the grid is
		// disabled.
		if (mHitGuard != null) {
			gUnderButtons.DisableHitGuard(mHitGuard);
			mHitGuard = null;
		}
	}
	
	public static object scene {
		set {
			// Unboxes to CardWindowScene, so the value must be that enum or its underlying int;
			// any other boxed type throws InvalidCastException.
			mScene = (CardWindowScene)value;
		}
	}
	
	void InitScene()
	{
		// テクスチャ
		string[][] spriteName = {
			new string[]{ "koudou_arrow_01", "mix_arrow_01" },
			new string[]{ "koudou_arrow_02", "mix_arrow_02" },
			new string[]{ "koudou_frame", "mix_frame" },
			new string[]{ "mix_back_orange", "mix_back_yellow" },
		};
		// Column 0 of each row is used for Action and column 1 for Mix, following the enum values.
		if (arrowRightSprite) arrowRightSprite.spriteName = spriteName[0][(int)mScene];
		if (arrowLeftSprite) arrowLeftSprite.spriteName = spriteName[1][(int)mScene];
		if (frameSprite) frameSprite.spriteName = spriteName[2][(int)mScene];
		if (frameBackSprite) frameBackSprite.spriteName = spriteName[3][(int)mScene];

		// 戻り値初期化
		mResult = CardWindowResult.Close;
	}

	public static CardWindowResult result {
		get {
			return mResult;
		}
	}

	/// <summary>
	/// Static, so the last chosen sort order is reapplied by StartShow the next time any instance
	/// is shown.
	/// </summary>
	[System.NonSerialized]
	static Card.SortType defaultSortType = Card.SortType.Move;

	// ソート変更
	void ChangeSort(Card.SortType sortType)
	{
		for (int i = 0; i < sortObject.Length; i++) {
			// Only the button whose index equals the sort type stays visible, so sortObject must
			// be ordered like Card.SortType.
			sortObject[i].SetActive((int)sortType == i);
		}
		defaultSortType = sortType;

		ActionCardObjSord((int)sortType);
	}
	
	// ソート変更ボタン
	public void OnChangeSort()
	{
		if (mObjEnabled) {
			// Steps to the next sort type and wraps around. Example: with three buttons and type
			// 2, the next value 3 is at least 3, so it falls back to Move.
			var sortType = (Card.SortType)((int)defaultSortType + 1);
			if ((int)sortType >= sortObject.Length) {
				sortType = Card.SortType.Move;
			}
			ChangeSort(sortType);
		}
	}

	// コンボ
	void InitCombo()
	{
		// The arrays are built only once; after that they are kept up to date by GetComboLevel and
		// CardActionProcess rather than reloaded.
		if (mComboCount == null) {
			// 初期化
			var dictionary = MasterData.GetMastersDictionary<HeroinMaster>();
			int heroin_num = 0;
			foreach (HeroinMaster master in dictionary.Values) {
				// The size is the largest heroin_master_id plus one. Example: ids 1, 2 and 5 give
				// six entries, and ids with no HeroinData keep count 0 and MinValue.
				if (heroin_num < master.heroin_master_id + 1) {
					heroin_num = master.heroin_master_id + 1;
				}
			}
			mComboCount = new int[heroin_num];
			mComboEndTime = new System.DateTime[heroin_num];
			mComboHeroinType = new int[heroin_num];
			for (int i = 0; i < heroin_num; i++) {
				mComboCount[i] = 0;
				mComboHeroinType[i] = -1;
				mComboEndTime[i] = System.DateTime.MinValue;
				
				var heroin = PlayerData.FindData<HeroinData>(i);
				if (heroin != null) {
					mComboCount[i] = heroin.combo_count;
					mComboEndTime[i] = DateUtil.Parse(heroin.combo_enddate, mComboEndTime[i]);
				}
			}
		}
	}

	public enum ComboLevel
	{
		None, // 0
		Combo, // 1
		MegaCombo, // 2
		UltraCombo, // 3
	}

	public enum SuccessLevel
	{
		Success, // 0
		GreatSuccess, // 1
	}

	/// <summary>
	/// An expired combo is reset first, so the next ticket starts the count again at 1.
	/// </summary>
	ComboLevel GetComboLevel(bool isCalc)
	{
		// Indexes the combo arrays with the current heroin's master id, which InitCombo sized to
		// cover every id in the master data.
		InitCombo();
		
		// 有効期限になってしまったコンボ情報を修正
		HeroinData heroin = Player.GetInstance().current_heroin;
		int index = heroin.heroin_master_id;
		if (mComboCount[index] > 0) {
			System.DateTime now = DateUtil.DateTimeFromServerNow;
			// Only a running streak is checked. Once server time passes its end, the count, type
			// and end time are cleared in the cache.
			if (now > mComboEndTime[index]) {
				mComboCount[index] = 0;
				mComboHeroinType[index] = -1;
				mComboEndTime[index] = System.DateTime.MinValue;
			}
		}
		
		// このアクションカードで強制的にコンボ状態にして計算
		if (isCalc) {
			// A ticket of the same heroin_type as the last one extends the streak, and any other
			// type restarts it at 1. Example: a count of 4 with a matching type becomes 5. Either
			// way the streak then lasts one hour from server now.
			if (mComboHeroinType[index] == mActCard.master.heroin_type) {
				mComboCount[index] += 1;
			} else {
				mComboCount[index] = 1;
			}
			mComboHeroinType[index] = mActCard.master.heroin_type;
			mComboEndTime[index] = DateUtil.DateTimeFromServerNow.AddHours(1);
		}

		var mood_type = Player.GetInstance().current_heroin.mood_type;
		// The level comes from the current mood and the cached count, which may have just been
		// reset or raised above.
		return CalcComboLevel(mood_type, mComboCount[index]);
	}
	
	public static ComboLevel CalcComboLevel(int mood_type, int combo_count, string combo_enddate)
	{
		System.DateTime endDate = DateUtil.Parse(combo_enddate, System.DateTime.MinValue);
		// An end date earlier than server now means the streak has expired, so None is returned
		// without reading the count.
		if (endDate < DateUtil.DateTimeFromServerNow)
			return ComboLevel.None;
		
		return CalcComboLevel(mood_type, combo_count);
	}
	
	public static ComboLevel CalcComboLevel(int mood_type, int combo_count)
	{
		// Each row holds the minimum count for that level: column 0 is for the usual mood and
		// column 1 for mood type 4.
		int[][] comboLevel = new int[][] {
			new int[]{  0,  0 },
			new int[]{  5,  3 },
			new int[]{ 10,  6 },
			new int[]{ 15,  9 },
		};
		int x = 0;
		if (mood_type == 4) x = 1;

		var result = ComboLevel.None;
		// Row 0 is skipped and the thresholds rise, so the last row met wins. Example: count 7
		// gives MegaCombo with mood 4 (thresholds 3 and 6), but only Combo otherwise (threshold
		// 5). Counts below the first threshold, including 0, give None.
		for (int i = 1; i < comboLevel.Length; i++) {
			if (combo_count >= comboLevel[i][x]) {
				result = (ComboLevel)i;
			}
		}
		return result;
	}
	
	// アクションカードをオブジェクト化
	void ActionCardObjCreate()
	{
		// 古いカードを削除
		ActionCardObjClear();

		// 順番に再生成
		var cards = Player.GetInstance().actioncards;
		// Tickets with status 0, and tickets whose master is missing, get no card. Each card keeps
		// the prefab's local transform under the grid and takes the grid's layer, and its select
		// and snap callbacks point back to this window.
		foreach (TicketData data in cards.Values) {
			if (data.status == 0) {
				continue;
			}
			var master = MasterData.FindMaster<TicketMaster>(data.ticket_master_id);
			if (master == null) {
				continue;
			}
			GameObject cardObj = (GameObject)Instantiate(cardPrefab);
			if (cardObj && gridObject) {
				cardObj.name = string.Empty;
				cardObj.transform.parent = gridObject.transform;
				cardObj.transform.localPosition = cardPrefab.transform.localPosition;
				cardObj.transform.localRotation = cardPrefab.transform.localRotation;
				cardObj.transform.localScale = cardPrefab.transform.localScale;
				cardObj.layer = gridObject.layer;
				var cd = cardObj.GetComponent<Card>();
				if (cd) {
					cd.master = master;
					cd.data = data;
				}
				var ct = cardObj.GetComponent<CardTrigger>();
				if (ct) {
					ct.onCardSelect = OnCardSelect;
					ct.onCardSnapFinish = OnCardSnapFinish;
				}
				if (draggablePanel) {
					var cardContents = cardObj.GetComponent<UIDragPanelContents>();
					if (cardContents) {
						cardContents.draggablePanel = draggablePanel;
						// During the tutorial the cards cannot be dragged, so the scroll position
						// stays where the tutorial expects it.
						if (gTutorial.isTutorial) cardContents.enabled = false;
					}
				}
			}
		}
	}
	
	// アクションカードをオブジェクト解放
	void ActionCardObjClear()
	{
		// 古いカードを削除
		if (gridObject) {
			// Each child is detached before Destroy because Destroy only takes effect at the end
			// of the frame; without detaching, childCount would never drop and this loop would not
			// end.
			while (gridObject.transform.childCount > 0) {
				GameObject obj = gridObject.transform.GetChild(0).gameObject;
				obj.transform.parent = null;
				Destroy(obj);
			}
		}
	}
	
	// アクションカードをソート
	void ActionCardObjSord(int type)
	{
		ActionCardObjSord(type, true);
	}
	
	// アクションカードをソート
	void ActionCardObjSord(int type, bool isall)
	{
		if (gridObject) {
			for (int i = 0; i < gridObject.transform.childCount; i++) {
				GameObject obj = gridObject.transform.GetChild(i).gameObject;
				Card card = Card.Get(obj);
				// The isall flag passed in the short overload is true; it is forwarded to each
				// card's SetSortName.
				if (card) card.SetSortName((Card.SortType)type, isall);
			}
		}
		
		if (draggablePanel) {
			// ClipContentのOffsetを再初期化
			draggablePanel.relativePositionOnReset.y = 1;
			draggablePanel.ResetPosition();
		}

		// Re-lays out the grid and rebases the drag-sound position.
		GridReflesh();
	}
	
	// アクションカードの有効切り替え
	void ActionCardObjEnabled(bool value)
	{
		// While disabled, the grid cards ignore taps and drags and a bottom-button hit guard is
		// held. The null checks keep at most one guard alive and release it exactly once.
		mObjEnabled = value;
		if (dragPanelContentsObject) dragPanelContentsObject.collider.enabled = value;
		if (gridObject) {
			for (int i = 0; i < gridObject.transform.childCount; i++) {
				var obj = gridObject.transform.GetChild(i).gameObject;
				var card = Card.Get(obj);
				if (card) card.SetEnabled(value);
				UIUtil.SetComponentEnable<CardTrigger>(obj, value);
			}
		}
		
		if (value) {
			if (mHitGuard != null) {
				gUnderButtons.DisableHitGuard(mHitGuard);
				mHitGuard = null;
			}
		} else {
			if (mHitGuard == null) {
				mHitGuard = gUnderButtons.EnableHitGuard(this);
			}
		}
	}
	
	// アクションカードをリフレッシュ
	void GridReflesh()
	{
		if (gridObject) {
			var grid = gridObject.GetComponent<UIGrid>();
			if (grid) {
				// Setting repositionNow makes UIGrid lay out its children again on its next
				// update, sorted, so hidden or removed cards close their gaps.
				grid.sorted = true;
				grid.repositionNow = true;
			}
		}
		if (draggablePanelObject) {
			// Repositioning can move the panel, so the baseline is taken again; otherwise
			// LateUpdate would treat the jump as a drag and play the move sound.
			draggablePanelX = draggablePanelObject.transform.localPosition.x;
			draggablePanelLastX = draggablePanelX;
		}
	}

	void OnCardSelect(GameObject obj)
	{
		// Taps are ignored unless the grid is idle, which blocks a second selection while a dialog
		// or effect is running.
		if (mState != CardWindowState.CardSelect) {
			return;
		}
		
		mSelectCard = Card.Get(obj);
		if (mScene == CardWindowScene.Action) {

			gTutorial.ActionCursorDeactive();

			var heroin = Player.GetInstance().current_heroin;

			// With action points left, the heroin's level row sets mParameterLimit. The dialog is
			// raised only if a stat the card raises (rank not 0) is already at or above that
			// limit; otherwise the card is used at once. Example: limit 100, move_value 100 and a
			// move rank of 2 lead to the dialog.
			if (heroin.GetActionValueWithRecoveryDate() > 0) {
			
				// パラメータ上限
				
				mParameterLimit = 0;
				bool flg = false;
				var dictionary = MasterData.GetMastersDictionary<HeroinLevelMaster>();
				if (dictionary != null) {
					foreach (HeroinLevelMaster master in dictionary.Values) {
						if (master.heroin_master_id == heroin.heroin_master_id && master.heroin_lv == heroin.lv) {
							mParameterLimit = master.parameter_value_max;
							if (master.parameter_value_max <= heroin.move_value && mSelectCard.master.move_rank != 0) flg = true;
							if (master.parameter_value_max <= heroin.study_value && mSelectCard.master.study_rank != 0) flg = true;
							if (master.parameter_value_max <= heroin.girls_value && mSelectCard.master.girls_rank != 0) flg = true;
							break;
						}
					}
				}

				if (flg) {
					ParameterLimitOver();
				} else {
					ActCardSet();
				}

			} else {

				// With no action points, item 4 is offered first, then item 3. If the player holds
				// neither, the empty-action dialog is shown instead.
				mRecoverItemID = 4;
				mRecoverItemNum = Player.GetInstance().GetItemCount(mRecoverItemID);
				if (mRecoverItemNum > 0) {
					CheckRecoverItem();

				} else {
					mRecoverItemID = 3;
					mRecoverItemNum = Player.GetInstance().GetItemCount(mRecoverItemID);
					if (mRecoverItemNum > 0) {
						CheckRecoverItem();
						
					} else {
						EmptyActionNum();
					}
				}

			}

		} else if (mScene == CardWindowScene.Mix) {

			// In Mix mode a tap places the card into the next free slot.
			MixCardSet();
			
		} else {
			CardCancel();
		}
	}
	
	/// <summary>
	/// Unlike a tap, a card dropped by dragging in Action mode always asks for confirmation before
	/// it is used.
	/// </summary>
	void OnCardSnapFinish(GameObject obj)
	{
		mSelectCard = Card.Get(obj);
		if (mScene == CardWindowScene.Action) {
			CheckUse();
		} else {
			CardCancel();
		}
	}

	void CardCancel()
	{
		// Returns the card to its grid position, re-enables the grid and reopens selection.
		if (mSelectCard) {
			// カードが重なりでバックした場合にmSelectCardがCardSnapFinishで設定されてるので対策
			if (mSelectCard.trigger) mSelectCard.trigger.CardCancel();
		}
		mSelectCard = null;
		ActionCardObjEnabled(true);

		mState = CardWindowState.CardSelect;
	}

	/// <summary>
	/// Runs every frame, whatever the state: it updates the combo badge, plays the drag sound and
	/// advances any state that waits on a dialog or an effect.
	/// </summary>
	public void LateUpdate()
	{
		// コンボ演出
		var heroin = Player.GetInstance().current_heroin;
		int index = heroin.heroin_master_id;
		ComboLevel comboLevel = GetComboLevel(false);

		for (int i = 0; i < comboObject.Length; i++) {

			if (comboObject[i]) {

				bool flg = false;
				// At most one combo object is active: the one whose index equals the current
				// level, and only in Action mode while the streak has not expired.
				if (mScene == CardWindowScene.Action && i == (int)comboLevel) {
					if (DateUtil.DateTimeFromServerNow < mComboEndTime[index]) {
						flg = true;
					}
				}
				comboObject[i].SetActive(flg);
			}
		}

		// ドラッグ音
		if (mState == CardWindowState.CardSelect && draggablePanelObject && gridObject) {
			var grid = gridObject.GetComponent<UIGrid>();
			if (grid) {
				// A sound plays whenever the drag crosses a cell boundary. Example: with a
				// baseline of 0 and a cell width of 100, a move from -90 to -110 changes the
				// floored index from -1 to -2.
				var lastIndex = Mathf.FloorToInt((draggablePanelLastX - draggablePanelX) / grid.cellWidth);
				var nowIndex = Mathf.FloorToInt((draggablePanelObject.transform.localPosition.x - draggablePanelX) / grid.cellWidth);
				if (lastIndex != nowIndex) {
					SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_MOVE_TICKET);
				}
				draggablePanelLastX = draggablePanelObject.transform.localPosition.x;
			}
		}
		
		// Each dialog state waits until no two-button dialog is open, then opens its own and
		// switches to DialogWait so it opens only once. The Yes and No callbacks decide the next
		// state.
		if (mState == CardWindowState.CheckUseDialog) {
			if (gDialog2btn.GetInstance() == null) {
				mState = CardWindowState.DialogWait;
				gDialog2btn.OpenDialog(DialogTitle.Caution, "このチケットを使用しますか？", new CallbackCallable(CheckUse_OnYes), new CallbackCallable(CheckUse_OnNo));
			}
			
		} else if (mState == CardWindowState.ParameterLimitOverDialog) {
			if (gDialog2btn.GetInstance() == null) {
				mState = CardWindowState.DialogWait;
				gDialog2btn.OpenDialog(DialogTitle.Caution, DialogMessage.TicketUseParameterLimitOver(), new CallbackCallable(ParameterLimitOver_OnYes), new CallbackCallable(ParameterLimitOver_OnNo));
			}
			
		} else if (mState == CardWindowState.CheckRecoverItemDialog) {
			if (gDialog2btn.GetInstance() == null) {
				mState = CardWindowState.DialogWait;
				gDialog2btn.OpenDialog(DialogTitle.ActionPower, DialogMessage.EmptyActionPowerToPresent(mRecoverItemName), new CallbackCallable(CheckRecoverItem_OnYes), new CallbackCallable(CheckRecoverItem_OnNo));
			}
			
		} else if (mState == CardWindowState.EmptyActionNumDialog) {
			if (gDialog2btn.GetInstance() == null) {
				mState = CardWindowState.DialogWait;
				gDialog2btn.OpenDialog(DialogTitle.ActionPower, DialogMessage.EmptyActionPowerToShop(), new CallbackCallable(EmptyActionNum_OnYes), new CallbackCallable(EmptyActionNum_OnNo));
			}

		} else if (mState == CardWindowState.CardUseAnimation) {
			// First waits until gCardUse reports that it is playing. After that, it moves to
			// CardUseAnimationEnd once playback has stopped and no parameter-up effect is still
			// running, which ends CardUseAnimationProcess.
			if (mAnimationOpened) {
				if (!gCardUse.IsPlaying() && !mIsEffectPlaying) {
					mState = CardWindowState.CardUseAnimationEnd;
				}
			}
			else {
				mAnimationOpened = gCardUse.IsPlaying();
			}
		}
	}
	
	void ActCardSet()
	{
		// Input is locked and the grid card is hidden. A copy parented to the window then snaps
		// from the grid card's pose to the world origin at double size.
		ActionCardObjEnabled(false);

		mActCard = mSelectCard;
		mActCard.SetVisible(false);
		mActCardObj = null;

		GridReflesh();

		GameObject cardObj = (GameObject)Instantiate(cardPrefab);
		if (cardObj) {
			cardObj.name = "card";
			cardObj.transform.parent = gameObject.transform;
			cardObj.transform.position = Vector3.zero;
			cardObj.transform.rotation = mActCard.gameObject.transform.rotation;
			cardObj.transform.localScale = mActCard.gameObject.transform.localScale;
			cardObj.layer = gameObject.layer;
			var ct = cardObj.GetComponent<CardTrigger>();
			if (ct) {
				var cd = cardObj.GetComponent<Card>();
				if (cd) {
					cd.master = mActCard.master;
					cd.data = mActCard.data;
					// The existing comment explains the depth of 0.
					cd.depth = 0; // カード画像だから
				}
				ct.cardTransform.position = mActCard.gameObject.transform.position;
				ct.cardTransform.rotation = mActCard.gameObject.transform.rotation;
				ct.cardTransform.localScale = mActCard.gameObject.transform.localScale;
				// When the copy lands, the server step begins; Hide below starts the out-animation
				// at the same time.
				ct.onCardSnapFinish = (snapObj) => OnCardActionSnapFinish();
				ct.CardSnap(cardObj.transform.position, new Vector3(2.0f, 2.0f, 1));
			}
			mActCardObj = cardObj;
		}

		Hide();
	}
	
	void OnCardActionSnapFinish()
	{
		// A full-screen hit guard covers the request until the first result animation starts.
		AppBehaviour.SafeProc proc = gFullHitGuard.EnableHitGuard(this);
		
		mState = CardWindowState.HideWait;
		
		StartCoroutine(CardActionProcess(proc));
	}

	/// <summary>
	/// Waits for the out-animation to finish, then sends the ticket request. The tutorial gets a
	/// canned successful response, and local master mode replaces the response with doTicket's
	/// result.
	/// </summary>
	IEnumerator CardActionProcess(AppBehaviour.SafeProc proc)
	{
		while (!IsStable) yield return null;
		
		// 直接サーバーを叩く
		var heroin = Player.GetInstance().current_heroin;
		int startMood = heroin.mood_type;
		
		var request = new ApiDoTicket();
		
		// リクエスト
		request.HeroinMasterId = heroin.heroin_master_id;
		request.TicketDataId = mActCard.data.ticket_data_id;

		if (gTutorial.isTutorial) {
			request.SetDebugStatus(NisekoiRequestStatus.Succesed);
			request.SetDebugResponse((ApiDoTicket.SvResponse)gTutorial.GetResponse());
		}
		else {
			yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
			if (DataManager.IsLocalMaserMode) {
				request.SetDebugResponse(doTicket(request));
			}
		}
		
		// On success, the returned update is applied to the player data, the combo cache is synced
		// to the stored heroin, and each gain is recomputed as the stat's rise over its value
		// before the request.
		if (request.IsSuccesed) {
			
			var apiresult = request.Response;

			// Stops automatic parameter recovery before the new values are applied.
			gParameter.AutoRecoveryStop();

			int prev_girls = heroin.girls_value;
			int prev_study = heroin.study_value;
			int prev_move = heroin.move_value;

			// 返ってきた値で更新
			if (apiresult.HeroinDataUpdate != null) {
				
				// HeroinMasterIdが返ってこない場合の回避
				if (apiresult.HeroinDataUpdate.heroin_master_id.HasValue == false) {
					Debug.LogWarning("HeroinDataUpdate heroin_master_id not HasValue");
					apiresult.HeroinDataUpdate.heroin_master_id = heroin.heroin_master_id;
				}
				
				PlayerData.UpdateData<HeroinData>(apiresult.HeroinDataUpdate);
			}

			if (!gTutorial.isTutorial) {
				// Outside the tutorial, the mood and last contact date are copied from the
				// response only when the mood has changed.
				if (startMood != apiresult.HeroinData.mood_type) {
					// 機嫌が正常に戻っているのをプレイヤーに演出する為に意図的にずらす
					heroin.mood_type = apiresult.HeroinData.mood_type; 
					heroin.last_fureai_date = apiresult.HeroinData.last_fureai_date;
				}
				startMood = gCharacter.GetInstance().CalcMoodType(heroin);
			}
			
			// コンボ結果を補正
			mComboCount[heroin.heroin_master_id] = heroin.combo_count;
			mComboHeroinType[heroin.heroin_master_id] = mActCard.master.heroin_type;
			mComboEndTime[heroin.heroin_master_id] = DateUtil.Parse(heroin.combo_enddate, mComboEndTime[heroin.heroin_master_id]);
			// Expiry is applied here too, so a streak that already ended gives None and skips the
			// combo effect.
			mComboLevel = GetComboLevel(false);

			if (apiresult.GreateSuccessFlg) {
				mSuccessLevel = SuccessLevel.GreatSuccess;
			} else {
				mSuccessLevel = SuccessLevel.Success;
			}

			// Gains are clamped at zero. Example: girls_value from 40 to 52 gives 12, and a stat
			// that did not rise gives 0.
			mPlusGirls = System.Math.Max(0, heroin.girls_value - prev_girls);
			mPlusStudy = System.Math.Max(0, heroin.study_value - prev_study);
			mPlusMove  = System.Math.Max(0, heroin.move_value - prev_move);
		}

		if (request.IsSuccesed) {
			// Each step starts the next one before releasing its own guard, so there is never a
			// frame where input is open between steps.
			if (mComboLevel > 0) {
				ComboAnimationPlay();
			} else {
				SuccessAnimationPlay();
			}
			gFullHitGuard.DisableHitGuard(proc);
		}
		else {
			// On failure, the copy card is removed and the error dialog is awaited. The scene then
			// changes to the title if the request needs an update, or otherwise to s_main.
			Destroy(mActCardObj);
			gFullHitGuard.DisableHitGuard(proc);
			gDialog2btn.OpenNetworkErrorDialog(request, null);
			yield return StartCoroutine(gDialog2btn.StartCloseWait());
			if (request.IsUpdateRequest) {
				sTitle.ChangeScene();
			} else {
				SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
			}
		}
	}
	
	ApiDoTicket.SvResponse doTicket(ApiDoTicket request)
	{
		// female_boost is fixed true, so the level-up test depends only on the friendship check.
		bool female_boost = true;
		
		// コンボ状態を計算
		mComboLevel = GetComboLevel(true);
		
		// 成功率
		int[] successRate = new int[]{ 20, 30, 40, 50 };
		mSuccessLevel = SuccessLevel.Success;
		// The chance of a great success rises with the combo level: 20, 30, 40 and 50 percent for
		// None to UltraCombo.
		if (Random.Range(0, 100) < successRate[(int)mComboLevel]) {
			mSuccessLevel = SuccessLevel.GreatSuccess;
		}
		
		// 希少度修正率
		int[][] incRate = new int[][]{
			new int[]{   0,  50 },
			new int[]{  50, 100 },
			new int[]{ 100, 150 },
			new int[]{ 150, 200 },
		};
		// Example: MegaCombo with a great success reads 150, so the rate is (100 + 150) / 100 =
		// 2.5; None with a plain success gives 1.0.
		mBonusRate = (100 + incRate[(int)mComboLevel][(int)mSuccessLevel]) / 100.0f;
		
		var heroin = PlayerData.FindData<HeroinData>(request.HeroinMasterId);
		// Looks up the ticket's master through the ticket's data entry, which must still exist
		// here.
		var ticket = MasterData.FindMaster<TicketMaster>(PlayerData.FindData<TicketData>(request.TicketDataId).ticket_master_id);
		var now = DateUtil.DateTimeFromServerNow;
		
		var response = new ApiDoTicket.SvResponse();
		response.Result = true;
		response.LevelUpFlag = false;
		response.GreateSuccessFlg = false;
		response.HeroinData = heroin;
		response.HeroinDataUpdate = JsonUtil.BuildFromString<HeroinDataUpdate>("{}");
		
		// APを消費して、フレを1上げる
		heroin.AddActionValue(-1);
		// One action point is spent on the heroin object directly, while the friendship gain of
		// one goes only into the update that the caller applies.
		response.HeroinDataUpdate.friendship_value = heroin.friendship_value + 1;
		
		// レベルアップ
		var nextLevelMaster = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin.heroin_master_id, heroin.lv + 1);
		// Levels up once the new friendship reaches the next level's requirement, and refills
		// action points to that level's action_max. The highest level has no next row.
		if (female_boost && response.HeroinDataUpdate.friendship_value.HasValue && nextLevelMaster != null && nextLevelMaster.need_friendship_value <= response.HeroinDataUpdate.friendship_value.Value) {
			response.LevelUpFlag = true;
			response.HeroinDataUpdate.lv = nextLevelMaster.heroin_lv;
			heroin.FureaiRecoveryFull();
			heroin.ActionRecoveryFull(); // レベルアップで回復
		}
		
		// パラメータ上限
		int setParamMove = 0;
		int setParamStudy = 0;
		int setParamGirls = 0;
		
		int addParam;
		System.DateTime endDate;
		
		// A stat rises only while it is below mParameterLimit. Example: a rank worth 3 at rate 2.5
		// gives ceil(7.5) = 8, and an active boost for that stat doubles it to 16.
		if (heroin.move_value < mParameterLimit) {
			addParam = TicketMaster.RankToNum(ticket.move_rank);
			addParam = (int)Mathf.Ceil(addParam * mBonusRate);
			endDate = DateUtil.Parse(heroin.boost_move_enddate, System.DateTime.MinValue);
			if ((endDate != System.DateTime.MinValue) && (now <= endDate)) {
				addParam = addParam * 2;
			}
			mPlusMove = addParam;
			setParamMove = heroin.move_value + mPlusMove;
			response.HeroinDataUpdate.move_value = setParamMove;
		}
		else {
			mPlusMove = 0;
		}
		
		if (heroin.study_value < mParameterLimit) {
			addParam = TicketMaster.RankToNum(ticket.study_rank);
			addParam = (int)Mathf.Ceil(addParam * mBonusRate);
			endDate = DateUtil.Parse(heroin.boost_study_enddate, System.DateTime.MinValue);
			if ((endDate != System.DateTime.MinValue) && (now <= endDate)) {
				addParam = addParam * 2;
			}
			mPlusStudy = addParam;
			setParamStudy = heroin.study_value + mPlusStudy;
			response.HeroinDataUpdate.study_value = setParamStudy;
		}
		else {
			mPlusStudy = 0;
		}
		
		if (heroin.girls_value < mParameterLimit) {
			addParam = TicketMaster.RankToNum(ticket.girls_rank);
			addParam = (int)Mathf.Ceil(addParam * mBonusRate);
			endDate = DateUtil.Parse(heroin.boost_girls_enddate, System.DateTime.MinValue);
			if ((endDate != System.DateTime.MinValue) && (now <= endDate)) {
				addParam = addParam * 2;
			}
			mPlusGirls = addParam;
			setParamGirls = heroin.girls_value + mPlusGirls;
			response.HeroinDataUpdate.girls_value = setParamGirls;
		}
		else {
			mPlusGirls = 0;
		}
		
		if (mSuccessLevel == SuccessLevel.GreatSuccess) response.GreateSuccessFlg = true;
		
		// The streak written here comes from the GetComboLevel(true) call above, so it includes
		// this ticket.
		response.HeroinDataUpdate.combo_count = mComboCount[heroin.heroin_master_id];
		response.HeroinDataUpdate.combo_enddate = mComboEndTime[heroin.heroin_master_id].ToString();
		
		return response;
	}

	void ComboAnimationPlay()
	{
		AppBehaviour.SafeProc proc = gFullHitGuard.EnableHitGuard(this);
		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_COMBO);

		mState = CardWindowState.ComboAnimation;
		
		// Indexed by mComboLevel. Entry 0 is never read, because this path runs only when the
		// level is above None.
		var effectTable = new object[] { -1, gInlineEffect.EffectType.COMBO, gInlineEffect.EffectType.MEGA_COMBO, gInlineEffect.EffectType.ULTRA_COMBO };
		
		StartCoroutine(ComboAnimationProcess(proc, effectTable));
	}

	IEnumerator ComboAnimationProcess(AppBehaviour.SafeProc proc, object[] effectTable)
	{
		// Waits for the combo effect, then hands over to the success effect.
		yield return StartCoroutine(gInlineEffect.StartEffect((gInlineEffect.EffectType)(effectTable[(int)mComboLevel]), 0));
		
		SuccessAnimationPlay();
		gFullHitGuard.DisableHitGuard(proc);
	}

	void SuccessAnimationPlay()
	{
		AppBehaviour.SafeProc proc = gFullHitGuard.EnableHitGuard(this);
		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_USE_TICKET);
		// The system voice depends on whether the result was a great success.
		if (mSuccessLevel == SuccessLevel.GreatSuccess) {
			SoundPlayer.PlaySystemVoice(SystemVoiceType.RESULT_GOOD);
		} else {
			SoundPlayer.PlaySystemVoice(SystemVoiceType.RESULT_NORMAL);
		}

		mState = CardWindowState.SuccessAnimation;
		
		// Indexed by mSuccessLevel: 0 is Success and 1 is GreatSuccess.
		var effectTable = new gInlineEffect.EffectType[] { gInlineEffect.EffectType.SUCCESS, gInlineEffect.EffectType.GREAT_SUCCESS };
		
		StartCoroutine(SuccessAnimationProcess(proc, effectTable));
	}

	IEnumerator SuccessAnimationProcess(AppBehaviour.SafeProc proc, gInlineEffect.EffectType[] effectTable)
	{
		yield return StartCoroutine(gInlineEffect.StartEffect(effectTable[(int)mSuccessLevel], 0));
		
		CardUseAnimationPlay();
		gFullHitGuard.DisableHitGuard(proc);
	}

	void CardUseAnimationPlay()
	{
		// Resets the flags that LateUpdate uses to detect the start and end of the card-use
		// effect.
		mState = CardWindowState.CardUseAnimation;
		mAnimationOpened = false;
		
		AppBehaviour.SafeProc proc = gFullHitGuard.EnableHitGuard(this);
		
		mIsEffectPlaying = false;

		// The flying copy card is destroyed on the card-use gadget's first update, when that
		// gadget's own card takes its place.
		gCardUse.onFirstUpdate = () => {
			if (mActCardObj) Destroy(mActCardObj);
		};
		gCardUse.onShiningEffect = CompilerGenerated.ShiningEffectAdapter.Adapt(new SceneEventHandler(OnShiningEffectPlay));
		// The parameter-up callback adds the gains to the parameter display and holds the end of
		// the effect until any status effect finishes.
		gCardUse.onParamUpEffect = OnParamUpEffectPlay;
		gCardUse.PlayGadget(mActCard.master.ticket_master_id);
		
		StartCoroutine(CardUseAnimationProcess(proc));
	}

	IEnumerator CardUseAnimationProcess(AppBehaviour.SafeProc proc)
	{
		// Skips one frame before polling for the end state.
		yield return null;

		while (mState != CardWindowState.CardUseAnimationEnd) yield return null;
		
		// The card-use gadget is destroyed before the ticket is removed and the window is shown
		// again.
		gCardUse.DestroyGadget();
		endActionCard();
		gFullHitGuard.DisableHitGuard(proc);
	}
	
	void OnShiningEffectPlay()
	{
		gParameter gadget = gParameter.GetInstance();
		if (!gadget) return;
		// One shining particle is made for each stat with a positive gain, so up to three. Each
		// starts within 0.3 of the origin, is started 0.05 s after the previous one and flies to
		// that stat's particle on the parameter gadget.
		var positions = new Vector3[3];
		int index = 0;
		if (mPlusMove > 0) positions[index++] = gadget.moveParticle.gameObject.transform.position;
		if (mPlusStudy > 0) positions[index++] = gadget.studyParticle.gameObject.transform.position;
		if (mPlusGirls > 0) positions[index++] = gadget.girlsParticle.gameObject.transform.position;
		for (int i = 0; i < index; i++) {
			GameObject obj = (GameObject)Instantiate(shiningEffectPrefab);
			if (obj) {
				obj.name = "shining_effect";
				obj.transform.parent = gameObject.transform;
				obj.transform.position = new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f), shiningEffectPrefab.transform.position.z);
				obj.transform.rotation = shiningEffectPrefab.transform.rotation;
				obj.transform.localScale = shiningEffectPrefab.transform.localScale;
				obj.layer = gameObject.layer;

				var mover = obj.AddComponent<ObjectMover>();
				if (mover) {
					mover.SetActive(0.0f + (0.05f * i));
					mover.SetMove(0.2f + (0.05f * i), positions[i], 0.2f);
					mover.SetDestroy(0.5f);
					mover.Play();
				}
			}
		}
	}
	
	void OnParamUpEffectPlay()
	{
		// Set before the counters rise, so LateUpdate cannot end the card-use state while the
		// status effect is still pending.
		mIsEffectPlaying = true;
		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_PARAMETER_UP);

		gParameter gadget = gParameter.GetInstance();
		if (gadget) {
			gadget.IncMoveNum(mPlusMove);
			gadget.IncStudyNum(mPlusStudy);
			gadget.IncGirlsNum(mPlusGirls);
			gParameter.ForceUpdate();
		}
		
		StartCoroutine(StatusEffectProcess());
	}

	/// <summary>
	/// Waits for the status gadget's effect only if one is pending; then it clears the flag that
	/// holds LateUpdate.
	/// </summary>
	IEnumerator StatusEffectProcess()
	{
		gStatus statusGadget = gStatus.GetInstance();
		if (statusGadget && statusGadget.IsEffect) {
			yield return StartCoroutine(statusGadget.StartEffect());
		}
		
		mIsEffectPlaying = false;
	}
	
	void endActionCard()
	{
		// カード削除
		PlayerData.RemoveData<TicketData>(mActCard.data.ticket_data_id);
		// Both the ticket record and its hidden grid card are removed before the grid is laid out
		// again.
		Destroy(mActCard.gameObject);

		// カードを再配置
		GridReflesh();

		var nowHeroin = Player.GetInstance().current_heroin;
		
		// アクション値が 0 になった場合はボイスを再生
		if (nowHeroin.GetActionValueWithRecoveryDate() <= 0) {
			SoundPlayer.PlaySystemVoice(SystemVoiceType.POWER_EMPTY);
		}

		gTutorial.ActionEnd(11);

		// カードがまだあるか
		int ticket_num = Player.GetInstance().GetTicketCount();
		// With tickets left, the window is shown again with the existing grid and selection
		// re-enabled; with none left, the gadget is destroyed.
		if (ticket_num > 0) {
			mState = CardWindowState.Init;
			Show();
			ActionCardObjEnabled(true);
		} else {
			mState = CardWindowState.Close;
			DestroyGadget();
		}
	}
	
	void CheckUse()
	{
		mState = CardWindowState.CheckUseDialog;
	}
	
	void CheckUse_OnYes()
	{
		// If mSelectCard has been cleared meanwhile, the choice falls back to a cancel.
		if (mSelectCard) ActCardSet();
		else CardCancel();
	}
	
	void CheckUse_OnNo()
	{
		CardCancel();
	}
	
	void ParameterLimitOver()
	{
		mState = CardWindowState.ParameterLimitOverDialog;
	}
	
	void ParameterLimitOver_OnYes()
	{
		if (mSelectCard) ActCardSet();
		else CardCancel();
	}
	
	void ParameterLimitOver_OnNo()
	{
		CardCancel();
	}
	
	void CheckRecoverItem()
	{
		mRecoverItemName = string.Empty;
		// Uses the item's name in the dialog text, or an empty name if the item master is missing.
		var item = MasterData.FindMaster<ItemMaster>(mRecoverItemID);
		if (item != null) mRecoverItemName = item.name;
		mState = CardWindowState.CheckRecoverItemDialog;
	}
	
	void CheckRecoverItem_OnYes()
	{
		// The present process calls CardCancel when it finishes, which returns the window to card
		// selection.
		mState = CardWindowState.PresentWait;
		StartCoroutine(RecoverItemPresentProcess());
	}

	IEnumerator RecoverItemPresentProcess()
	{
		yield return StartCoroutine(Player.GetInstance().StartPresentProcess(mRecoverItemID, new CallbackCallable(CardCancel)));
	}
	
	void CheckRecoverItem_OnNo()
	{
		// Declining closes and destroys the window and leaves mResult at Close.
		mState = CardWindowState.Close;
		Hide(true);
	}
	
	void EmptyActionNum()
	{
		mState = CardWindowState.EmptyActionNumDialog;
	}
	
	void EmptyActionNum_OnYes()
	{
		mState = CardWindowState.Close;
		// Sets the result to Item before the window closes and is destroyed, so callers can see
		// that the player accepted.
		mResult = CardWindowResult.Item;
		Hide(true);
	}
	
	void EmptyActionNum_OnNo()
	{
		mState = CardWindowState.Close;
		Hide(true);
	}

	/// <summary>
	/// Called from outside on the current instance; nothing happens if no window exists.
	/// </summary>
	public static void OnMixSetActive()
	{
		var obj = GetInstance();
		if (obj) obj.MixInit();
	}

	public void MixInit()
	{
		// Clears both slots without destroying any placed copies, then refreshes the mix button
		// and its label.
		for (int i = 0; i < mMixCards.Length; i++) {
			mMixCards[i] = null;
		}
		for (int i = 0; i < mMixCardObjs.Length; i++) {
			mMixCardObjs[i] = null;
		}

		SetMixStartButtonEnabled();
	}

	int NextCardIndex()
	{
		// Returns the first empty slot, or -1 when both slots are filled, which makes MixCardSet
		// ignore the tap.
		int result = -1;
		for (int i = 0; i < mMixCards.Length; i++) {
			if (!mMixCards[i]) {
				result = i;
				break;
			}
		}
		return result;
	}

	void MixCardSet()
	{
		int index = NextCardIndex();
		if (index < 0) return;

		gTutorial.ActionCursorDeactive();
		// The grid stays disabled until the copy reaches its slot and OnCardMixSnapFinish turns it
		// back on.
		ActionCardObjEnabled(false);

		GameObject root = null;
		var mix = gMixSet.GetInstance();
		if (mix) {
			// Slot 0 uses cardA's offset child and slot 1 uses cardB's.
			if (index == 0) root = mix.cardA.transform.FindChild("offset").gameObject;
			if (index == 1) root = mix.cardB.transform.FindChild("offset").gameObject;
		}

		mMixCards[index] = mSelectCard;
		// The chosen grid card cannot be picked again while it sits in a slot.
		mMixCards[index].CanSelect(false);

		GridReflesh();

		GameObject obj = (GameObject)Instantiate(cardPrefab);
		if (obj) {
			// The copy is named after its slot index; OnCardMixCancel parses that name to find
			// which slot to clear.
			obj.name = index.ToString();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = root.transform.localPosition;
			obj.transform.localRotation = root.transform.localRotation;
			obj.transform.localScale = root.transform.localScale;
			obj.layer = root.layer;
			var ct = obj.GetComponent<CardTrigger>();
			if (ct) {
				var cd = obj.GetComponent<Card>();
				if (cd) {
					cd.master = mSelectCard.master;
					cd.data = mSelectCard.data;
				}
				ct.cardTransform.position = mMixCards[index].gameObject.transform.position;
				ct.cardTransform.rotation = mMixCards[index].gameObject.transform.rotation;
				ct.cardTransform.localScale = mMixCards[index].gameObject.transform.localScale;
				// The placed copy reacts to a tap, which removes it from its slot.
				ct.triggerType = CardTrigger.TriggerType.Tap;
				ct.onCardSelect = OnCardMixCancel;
				ct.onCardSnapFinish = OnCardMixSnapFinish;
				ct.CardSnap(root.transform.position, root.transform.localScale);

				SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_DECIDE);
			}
			mMixCardObjs[index] = obj;
			
			SetMixStartButtonEnabled();
		}
	}

	void OnCardMixCancel(GameObject obj)
	{
		// Destroys the slot's copy, lets its grid card be chosen again, then refreshes the grid
		// and the button state.
		int index = int.Parse(obj.name);
		if (index < 0) return;

		SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_CANCEL);

		if (mMixCardObjs[index]) {
			Destroy(mMixCardObjs[index]);
			mMixCardObjs[index] = null;
		}

		if (mMixCards[index]) {
			mMixCards[index].CanSelect(true);
			mMixCards[index] = null;
		}

		GridReflesh();
		SetMixStartButtonEnabled();
	}

	void OnCardMixSnapFinish(GameObject obj)
	{
		// Re-enables the grid once the copy has landed in its slot.
		ActionCardObjEnabled(true);

		gTutorial.ActionEnd(12);
	}

	void SetMixStartButtonEnabled()
	{
		gMixSet mix = gMixSet.GetInstance();
		if (mix) {
			// ミックスボタンのアクティブ設定
			int hold = 0;
			bool enabled = true;
			// The start button is enabled only when every slot holds a copy. Example: with one
			// copy placed the count is 1, the button stays off and the label asks for card 2.
			for (int i = 0; i < mMixCardObjs.Length; i++) {
				if (mMixCardObjs[i]) hold += 1;
				else enabled = false;
			}
			if (mix.mixStartButton) mix.mixStartButton.isEnabled = enabled;
			if (mix.mixNavigateLabel) {
				if (hold < 2) {
					mix.mixNavigateLabel.text = (hold + 1) + "枚目を選んでください";
				} else {
					mix.mixNavigateLabel.text = "ミックスするを押してください";
				}
			}
		}
	}
}
