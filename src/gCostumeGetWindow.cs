/*
 * A Unity gadget window that lists the costumes and voices the current heroine can exchange for,
 * sorted into tabs, and runs the exchange-then-equip flow. StartMain builds one grid cell per
 * eligible condition master row, then opens the lowest group's tab, which hides cells of other
 * groups and rebuilds the row decorations. Tapping a cell checks the heroine's three stats and
 * only sets mState; UpdateMain polls mState each frame to open the matching dialog once. Dialog
 * callbacks either return to CosSelect or start request coroutines that update player data, and
 * every request path ends in GetClose, which hides and destroys the window.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------------------------------------------------------
// ゲットウインドウ.
//----------------------------------------------------------------------------------------
[Serializable]
public class gCostumeGetWindow : GadgetBase
{
	/// <summary>
	/// Key used with GadgetManager to create, look up, check and destroy this window.
	/// </summary>
	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_costume_get_window";

	/// <summary>
	/// The three *Dialog states are requests that UpdateMain turns into an open dialog before
	/// switching to DialogWait. ApiWait covers requests in flight, and Close is set by GetClose.
	/// </summary>
	public enum CosGetState : int
	{
		CosSelect,
		CheckGetDialog,
		EmptyStatusDialog,
		CostumeChangeDialog,
		ApiWait,
		DialogWait,
		Close,
	}
	public GameObject  animationObject;
	public GameObject  closeObject;
	/// <summary>
	/// Index i of this array maps to costume_group i+1 in ChangeActiveTab, and a cell's group minus
	/// one is used as its tab index.
	/// </summary>
	public GameObject[] tabObject;

	//----------------------------------------------------------------------------------------
	// 静的関数.
	//----------------------------------------------------------------------------------------
	public static void ShowGadget()
	{
		// When no instance exists, creation is asynchronous and Show runs in the creation
		// callback; otherwise the existing window is reused.
		var instance = GetInstance();
		if (instance == null)
		{
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME,
			(gadget) => {
				gadget.Show();
			});
		}else{
			instance.Show();
		}
	}
	/// <summary>
	/// initcb runs before Show in both branches, so setup done there is in place before the show
	/// animation starts.
	/// </summary>
	public static void ShowGadget(Action<gCostumeGetWindow> initcb)
	{
		var instance = GetInstance();
		if (instance == null)
		{
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME,
			(gadget) => {
				initcb(gadget as gCostumeGetWindow);
				gadget.Show();
			});
		}else{
			initcb(instance);
			instance.Show();
		}
	}
	/// <summary>
	/// Does nothing when no window instance exists.
	/// </summary>
	public static void HideGadget(bool destroy)
	{
		var instance = GetInstance();
		if (instance != null){
			instance.Hide(destroy);
		}
	}
	public static void HideGadget()
	{
		HideGadget(false);
	}
	public static gCostumeGetWindow GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gCostumeGetWindow;
	}
	public static bool IsValidGadget
	{
		get { return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME); }
	}
	/// <summary>
	/// False when no instance exists; otherwise both IsStable and IsShow must hold.
	/// </summary>
	public static bool IsShowStableGadget
	{
		get{
			var instance = GetInstance();
			if (instance != null){
				return instance.IsStable && instance.IsShow;
			}
			return false;
		}
	}
	//----------------------------------------------------------------------------------------
	// 継承関数.
	//----------------------------------------------------------------------------------------
	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}
	protected override IEnumerator StartShow()
	{
		// オープンアニメ.
		Animation animation = animationObject.GetComponent<Animation>();
		// QueueMode.PlayNow starts the clip immediately, and the loop keeps the show coroutine
		// alive until the animation stops, so gTutorial.SceneEnd is called only after the window
		// has fully opened.
		animation.PlayQueued("cos_window_in", QueueMode.PlayNow);
		while (animation.isPlaying)
		{
			yield return null;
		}
		gTutorial.SceneEnd();
	}

	protected override IEnumerator StartHide()
	{
		// クローズアニメ.
		Animation animation = animationObject.GetComponent<Animation>();
		// Same wait as StartShow, so hiding completes only after the close clip finishes.
		animation.PlayQueued("cos_window_out", QueueMode.PlayNow);
		while (animation.isPlaying)
		{
			yield return null;
		}
	}
	//----------------------------------------------------------------------------------------
	// 静的関数.
	//----------------------------------------------------------------------------------------
	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}
	/// <summary>
	/// Cell picked in CosGet; the dialogs, the request coroutines and the local response builders
	/// all read it. A cancel does not clear it.
	/// </summary>
	protected CostumeGet mSelectCostume = null;

	/// <summary>
	/// OnWindowClose and CosGet act only in CosSelect, so taps during a dialog or request are
	/// ignored.
	/// </summary>
	CosGetState mState = CosGetState.CosSelect;
	public CosGetState state{ get {return mState;}}

	public override void AwakeMain()
	{
		base.AwakeMain();

		// Routes the close button's clicks to OnWindowClose on this object, adding a
		// UIButtonMessage if the button lacks one.
		if (closeObject)
		{
			UIButtonMessage uIButtonMessage = closeObject.GetComponent<UIButtonMessage>();
			if (!uIButtonMessage){
				uIButtonMessage = closeObject.AddComponent<UIButtonMessage>();
			}
			uIButtonMessage.target = this.gameObject;
			uIButtonMessage.functionName = "OnWindowClose";
		}
		//お気に入りロード.
		CostumeFavorite.Load();
	}

	// 開始処理用関数.
	public override void StartMain()
	{
		base.StartMain();

		// CostumeObjCreate returns the lowest costume_group-1 among the kept cells, or -1 if none
		// were kept. For example, cells in groups 3 and 2 give 1, which opens tab 1. Out-of-range
		// values fall back to tab 0.
		int pageindex = CostumeObjCreate();
		mState = CosGetState.CosSelect;
		if (pageindex < 0 || pageindex >= tabObject.Length){ pageindex = 0; }

		// Guards an empty tab array and an unassigned tab slot; with either, no filter runs and
		// every cell stays visible.
		if (tabObject.Length > 0 && tabObject[pageindex]){ ChangeActiveTab(tabObject[pageindex]); }
	}

	public override void UpdateMain()
	{
		base.UpdateMain();

		// The open dialog is only requested when no instance of that dialog type exists. Switching
		// to DialogWait first stops the next frame from opening it again.
		if (mState == CosGetState.CheckGetDialog && !gDialogCosget.GetInstance())
		{
			mState = CosGetState.DialogWait;
			gDialogCosget.OpenDialog(DialogTitle.CostumeGet,
				Player.GetInstance().current_heroin,
				mSelectCostume,
				new CallbackCallable(CheckGet_OnYes),
				new CallbackCallable(CheckGet_OnNo));
		}
		// Opened when a stat requirement failed; its single button leads back to CosSelect through
		// EmptyStatus_OnOk.
		if (mState == CosGetState.EmptyStatusDialog && !gDialog2btn.GetInstance())
		{
			mState = CosGetState.DialogWait;
			gDialog2btn.Open1btnDialog(DialogTitle.CostumeGet,
				DialogMessage.EmptyParameter(),
				new CallbackCallable(() =>{
					EmptyStatus_OnOk();
				}));
		}
		// Asks whether to equip the just-obtained costume; the yes branch starts the equip request
		// and the no branch closes the window.
		if (mState == CosGetState.CostumeChangeDialog && !gDialogDetails.GetInstance())
		{
			mState = CosGetState.DialogWait;
			gDialogDetails.OpenDialog(DialogTitle.CostumeChange, (int)mSelectCostume.costumeID,
				new CallbackCallable(() =>{
					CostumeChange_OnYes();
				}),
				new CallbackCallable(() =>{
					CostumeChange_OnNo();
				}));
		}
	}

	//----------------------------------------------------------------------------------------
	// タブ変更.
	//----------------------------------------------------------------------------------------
	private void ChangeActiveTab(GameObject obj)
	{
		// The chosen tab's button is disabled so it reads as current and can't be pressed again,
		// while the others are enabled. A tab without UIImageButton is skipped, so choosing it
		// leaves pageindex at -1 and nothing is filtered.
		int pageindex = -1;
		for (int index = 0;index < tabObject.Length; index++)
		{
			UIImageButton uIImageButton = tabObject[index].GetComponent<UIImageButton>();
			if (uIImageButton){
				if (tabObject[index] == obj){
					uIImageButton.isEnabled = false;
					pageindex = index;
				}else{
					uIImageButton.isEnabled = true;
				}
			}
		}
		if (pageindex < 0){ return; }

		// Tab index i filters group i+1; indices beyond 3 do no filtering.
		if (pageindex == 0){ CostumeObjFilter(1); } // 制服.
		if (pageindex == 1){ CostumeObjFilter(2); } // 私服.
		if (pageindex == 2){ CostumeObjFilter(3); } // 水着.
		if (pageindex == 3){ CostumeObjFilter(4); } // メガネ.
	}
	public void OnChangeTab(GameObject obj)
	{
		ChangeActiveTab(obj);
	}
	//----------------------------------------------------------------------------------------
	// 衣装プレハブ作成.
	//----------------------------------------------------------------------------------------
	private int CostumeObjCreate()
	{
		int pageindex = -1;
		// 現在の彼女のグリッドに表示するものをクリア.
		CostumeObjClear();

		// 現在の彼女を取得.
		HeroinData currHeroinData = Player.GetInstance().current_heroin;
		HeroinCostumeMaster currentHeroinCostumeMaster = MasterData.FindMaster<HeroinCostumeMaster>(currHeroinData.costume_id);

		// データ生成.
		Dictionary<int, BasicMasterData> itemConditions
			= MasterData.GetMastersDictionary<HeroinItemConditionMaster>();
		// Every condition master row is scanned, and only rows for the current heroine's
		// heroin_master_id are considered.
		foreach (HeroinItemConditionMaster itemCondition in itemConditions.Values)
		{
			if (itemCondition.heroin_master_id != currHeroinData.heroin_master_id){ continue; }

			// For rows with heroin_item_type 1, the listed target is condition_item_id, and only
			// rows whose condition_item_type is 2 are kept.
			int tocostume_id = itemCondition.condition_item_id;

			// ヒロインで補正
			if (itemCondition.heroin_item_type == 1)
			{
				if (itemCondition.condition_item_type != 2){
					continue;
				}
			}else{
				// 交換しない使用する追加情報定義を持っていたら表示しない.
				bool calcCondition = false;
				// A row of another type is hidden when some type-1 row uses this row's item (same
				// type and id) as its condition; otherwise its own heroin_item_master_id is the
				// target.
				foreach(HeroinItemConditionMaster calcConditionData in itemConditions.Values)
				{
					if (calcConditionData.condition_item_type == itemCondition.heroin_item_type
					 && calcConditionData.condition_item_id == itemCondition.heroin_item_master_id
					 && calcConditionData.heroin_item_type == 1
					){
						calcCondition = true;
						break;
					}
				}
				if (calcCondition){
					continue;
				}
				tocostume_id = itemCondition.heroin_item_master_id;
			}
			// During the tutorial only the entry whose target id is 4 is listed.
			if (gTutorial.isTutorial && tocostume_id != 4){
				continue;
			}

			// 変更先の条件チェック
			bool condition = true;
			// Rows with heroin_item_type 2 that target the same costume are prerequisites. A
			// condition type of 1 needs the voice data owned, and a type of 2 needs the costume
			// data owned. Any missing one hides the entry, and other condition types are not
			// checked.
			foreach(HeroinItemConditionMaster condConditionData in itemConditions.Values)
			{
				if (condConditionData.heroin_item_type == 2 && condConditionData.heroin_item_master_id == tocostume_id){
					if (condConditionData.condition_item_type == 1 && PlayerData.FindData<HeroinVoiceData>(condConditionData.condition_item_id) == null){
						condition =  false;
						break;
					}
					if (condConditionData.condition_item_type == 2 && PlayerData.FindData<HeroinCostumeData>(condConditionData.condition_item_id) == null){
						condition = false;
						break;
					}
				}
			}
			if (!condition){
				continue;
			}

			// 変更先のヒロインコスチューム取得.
			HeroinCostumeMaster toHeroinCostumeMaster 
				= MasterData.FindMaster<HeroinCostumeMaster>(tocostume_id);
			if(toHeroinCostumeMaster == null){ continue;}

			// 表示期間のチェック
			if (!DateUtil.IsDateInsideNow(toHeroinCostumeMaster.opendate, toHeroinCostumeMaster.enddate))
			{
				continue;
			}

			GameObject cosGet = (GameObject)GameObject.Instantiate(costumePrefab);
			if (cosGet && gridObject)
			{
				// The name encodes the favorite flag and costume id, and the sorted UIGrid orders
				// children by name, so this sets the display order.
				cosGet.name = CosGetObjName(toHeroinCostumeMaster.heroin_costume_master_id, itemCondition.heroin_item_condition_master_id);
				cosGet.transform.parent = gridObject.transform;
				// Copying the prefab's local transform after reparenting keeps each cell placed as
				// authored relative to the grid.
				cosGet.transform.localPosition = costumePrefab.transform.localPosition;
				cosGet.transform.localRotation = costumePrefab.transform.localRotation;
				cosGet.transform.localScale = costumePrefab.transform.localScale;
				cosGet.layer = gridObject.layer;
				bool validCosGet = false;
				CostumeGet costumeGet = cosGet.GetComponent<CostumeGet>();
				if (costumeGet)
				{
					costumeGet.onCostumeGet = CosGet;
					costumeGet.onCostumeFavorite = CosFavorite;

					if (gTutorial.isTutorial)
					{
						costumeGet.favorite = false;
					}else{
						costumeGet.favorite = CostumeFavorite.GetFavo(itemCondition.heroin_item_condition_master_id) ;
					}
					// SetCostume's result decides whether the cell stays. A rejected cell is
					// unparented before Destroy because Destroy is deferred to the end of the
					// frame and the grid would otherwise still count it.
					validCosGet = costumeGet.SetCostume(toHeroinCostumeMaster, itemCondition, currentHeroinCostumeMaster);
				}
				if (!validCosGet)
				{
					cosGet.transform.parent = null;
					GameObject.Destroy(cosGet);
				}else{
					// Keeps the smallest group index among the kept cells; see StartMain.
					if (pageindex < 0 || (toHeroinCostumeMaster.costume_group-1) < pageindex)
					{
						pageindex = (toHeroinCostumeMaster.costume_group-1);
					}
				}
			}
		}
		return pageindex;
	}

	private void CostumeObjClear()
	{
		if (gridObject)
		{
			// Unparenting is what ends this loop: Destroy is deferred, so without it childCount
			// would never drop and the loop would not exit.
			while (gridObject.transform.childCount > 0)
			{
				GameObject	gameobject = gridObject.transform.GetChild(0).gameObject;
				gameobject.transform.parent = null;
				GameObject.Destroy(gameobject);
			}
		}
	}
	//----------------------------------------------------------------------------------------
	// グループ別表示用フィルタリング.
	//----------------------------------------------------------------------------------------
	private void CostumeObjFilter(int cosgroup)
	{
		// 一度グリッドの作り直し.
		GameObject		gameobject = null;
		// Row decorations are rebuilt for each filter; unparenting lets the loop end, as in
		// CostumeObjClear.
		while (gridLineObject.transform.childCount > 0)
		{
			gameobject = gridLineObject.transform.GetChild(0).gameObject;
			gameobject.transform.parent = null;
			GameObject.Destroy(gameobject);
		}
		int	childCount = 0;
		if (gridObject)
		{
			// Cells of other groups are deactivated rather than destroyed, so switching tabs only
			// toggles them. childCount counts only the visible matches.
			for (int index = 0; index < gridObject.transform.childCount; index++)
			{
				gameobject = gridObject.transform.GetChild(index).gameObject;
				CostumeGet costumeGet = gameobject.GetComponent<CostumeGet>();
				if (costumeGet){
					if (costumeGet.master.costume_group == cosgroup)
					{
						gameobject.SetActive(true);
						childCount++;
						UIGrid uIGrid     = gridObject.GetComponent<UIGrid>();
						UIGrid uIGridLine = gridLineObject.GetComponent<UIGrid>();
						if (uIGrid && uIGridLine)
						{
							// A new row decoration starts every maxPerLine visible cells, or one
							// per cell when maxPerLine is 0. With maxPerLine 3 and 7 matches, rows
							// start at counts 1, 4 and 7, giving three rows.
							if (uIGrid.maxPerLine == 0 || (childCount-1)%uIGrid.maxPerLine == 0)
							{
								// 新たな行を生成.
								GameObject costumeLine = (GameObject)GameObject.Instantiate(costumeLinePrefab);
								if (costumeLine && gridLineObject)
								{
									costumeLine.transform.parent = gridLineObject.transform;
									costumeLine.transform.localPosition = costumeLinePrefab.transform.localPosition;
									costumeLine.transform.localRotation = costumeLinePrefab.transform.localRotation;
									costumeLine.transform.localScale = costumeLinePrefab.transform.localScale;
									costumeLine.layer = gridLineObject.layer;
									GameObject costumeLineOffset = costumeLine.transform.FindChild("offset/cos_line").gameObject;
									if (uIGridLine && costumeLineOffset)
									{
										Vector3 linePosition = costumeLineOffset.transform.localPosition;
										// Moves the row's cos_line child down by half of the row
										// grid's cell height.
										linePosition.y = -uIGridLine.cellHeight / 2;
										costumeLineOffset.transform.localPosition = linePosition;
									}
								}
							}
						}
					}else{
						gameobject.SetActive(false);
					}
				}
			}
		}
		if (this.draggablePanel)
		{
			// Resets the scroll panel after the visible cells change, using 1 as the horizontal
			// reset position.
			draggablePanel.relativePositionOnReset.x = 1;
			draggablePanel.ResetPosition();
		}


		// グリッドのリフレッシュ.
		GridReflesh();
	}
	//----------------------------------------------------------------------------------------
	// 操作ボタンの有効/無効.
	//----------------------------------------------------------------------------------------
	AppBehaviour.SafeProc	mHitGuard = null;
	/// <summary>
	/// Passing false takes a hit guard once and keeps its handle, and passing true releases it. The
	/// null checks make repeated calls with the same value do nothing.
	/// </summary>
	public void UnderButtonEnabled(bool value)
	{
		// 操作無効.
		if (value)
		{
			// ガード無効.
			if (mHitGuard != null){
				gUnderButtons.DisableHitGuard(mHitGuard);
				mHitGuard = null;
			}
		}else{
			// ガード有効.
			if (mHitGuard == null){
				mHitGuard = gUnderButtons.EnableHitGuard(this);
			}
		}
	}
	//----------------------------------------------------------------------------------------
	// ウインドウを閉じる.
	//----------------------------------------------------------------------------------------
	public void OnWindowClose()
	{
		// Closing is allowed only in CosSelect, so it is blocked while a dialog is open or a
		// request is running.
		if (mState != CosGetState.CosSelect){ return; }

		GetClose();
	}
	//----------------------------------------------------------------------------------------
	// オブジェクト名.
	//----------------------------------------------------------------------------------------
	private string CosGetObjName(int costumeID, int conditionID)
	{
		//	cos_お気に入りソート用(0:あり1:なし)_costume_id
		int favSort = 1;
		if (!gTutorial.isTutorial)
		{
			if (CostumeFavorite.GetFavo(conditionID) ){ favSort = 0; }
		}
		return string.Format("cos_{0:d1}_{1:d4}", favSort, costumeID);
	}
	//----------------------------------------------------------------------------------------
	// グリッドのリフレッシュ.
	//----------------------------------------------------------------------------------------
	private void GridReflesh()
	{
		// 作成後リフレッシュ.
		if (gridObject)
		{
			// Setting sorted and repositionNow makes each grid re-sort by name and lay out again
			// on its next update.
			UIGrid uIGrid = gridObject.GetComponent<UIGrid>();
			if (uIGrid)
			{
				uIGrid.sorted = true;
				uIGrid.repositionNow = true;
			}
		}
		if (gridLineObject)
		{
			UIGrid uIGrid = gridLineObject.GetComponent<UIGrid>();
			if (uIGrid)
			{
				uIGrid.sorted = true;
				uIGrid.repositionNow = true;
			}
		}

	}

	//----------------------------------------------------------------------------------------
	// 服装お気に入り変更.
	//----------------------------------------------------------------------------------------
	public GameObject  gridObject;
	/// <summary>
	/// Template cloned into gridObject for each listed entry.
	/// </summary>
	public GameObject  costumePrefab;
	public UIDraggablePanel  draggablePanel;
	public GameObject  gridLineObject;
	/// <summary>
	/// Template cloned into gridLineObject for each row decoration.
	/// </summary>
	public GameObject  costumeLinePrefab;
	/// <summary>
	/// Saves the flag, renames the cell because its sort key changed, then refreshes so the cell
	/// moves to its new place.
	/// </summary>
	private void CosFavorite(CostumeGet cos, bool favo)
	{
		CostumeFavorite.SetFavo(cos.conditionID, favo);

		//	お気に入りのソート情報が変わるので名前変更.
		cos.name  = CosGetObjName((int)cos.costumeID, cos.conditionID);

		GridReflesh();
	}

	//----------------------------------------------------------------------------------------
	// 衣装を選択.
	//----------------------------------------------------------------------------------------
	private void CosGet(CostumeGet cos)
	{
		// Under buttons are disabled before either dialog is requested; both cancel paths
		// re-enable them through GetCancel.
		if (mState != CosGetState.CosSelect){ return; }

		UnderButtonEnabled(false);

		mSelectCostume = cos;
		HeroinData heroin = Player.GetInstance().current_heroin;
		// All three stats must reach the costume's needs, and equal values pass; any shortfall
		// shows the empty-parameter dialog instead.
		if (heroin.move_value >= cos.needMove
		&&  heroin.study_value >= cos.needStudy
		&&  heroin.girls_value >= cos.needGirls)
		{
			// 条件を満たしていたらさらに確認して交換.
			CheckGet();
		}else{
			// 一つでも交換条件を満たさなかったらダイアログ表示.
			EmptyStatus();
		}
	}
	//----------------------------------------------------------------------------------------
	// 交換と交換後の装着のダイアログを表示する.
	//----------------------------------------------------------------------------------------
	private void CheckGet()
	{
		// Only the state changes here; UpdateMain opens the dialog on its next frame.
		gTutorial.ActionEnd(15); // 交換ダイアログ表示タイミングで進む.
		// ダイアログ表示.
		mState = CosGetState.CheckGetDialog;
	}
	private void CheckGet_OnYes()
	{
		// 操作を無効にする.
		mState = CosGetState.ApiWait;
		// This guard is held by CheckGetRequest and released at its end on every path.
		AppBehaviour.SafeProc hitguard = gUnderButtons.EnableHitGuard(this);
		// ボタン系を無効にする.
		UIUtil.EachChildObject(gridObject, (cell) => {
			GameObject btn_getobj = UIUtil.GetChildObject(cell, "btn_get");
			UIUtil.SetColliderEnable(btn_getobj, false);
			UIUtil.SetComponentEnable<UIButtonMessage>(btn_getobj, false);
			if (mSelectCostume.gameObject != btn_getobj){
				UIUtil.SetComponentEnable<KDEUIButtonSound>(btn_getobj, false);
			}
		});

		StartCoroutine(CheckGetRequest(hitguard));
	}
	/// <summary>
	/// In the tutorial nothing is sent: the status is forced to success and the response comes from
	/// gTutorial. In local master mode the request is still sent, then its response is replaced by
	/// CostumeGetResponse.
	/// </summary>
	private IEnumerator CheckGetRequest(AppBehaviour.SafeProc hitguard)
	{
		// 交換リクエスト処理.
		ApiCostumeGet request = new ApiCostumeGet();
		request.HeroinItemType = mSelectCostume.getType;
		request.HeroinItemMasterId = mSelectCostume.getID;
		if (gTutorial.isTutorial){
			request.SetDebugStatus(NisekoiRequestStatus.Succesed);
			request.SetDebugResponse((ApiCostumeGet.SvResponse)gTutorial.GetResponse());
		}else{
			yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
			if (DataManager.IsLocalMaserMode){
				request.SetDebugResponse(CostumeGetResponse(request));
			}
		}
		if (request.IsSuccesed)
		{
			// 成功レスポンスからヒロインとその時変更したコスチュームを特定し更新.
			ApiCostumeGet.SvResponse resonse = request.Response;
			// The tutorial skips saving costume and voice data, but the heroine update below is
			// still applied.
			if (!gTutorial.isTutorial){
				if (resonse.HeroinCostumeDataUpdate != null){
					PlayerData.SetData<HeroinCostumeData>(resonse.HeroinCostumeDataUpdate);
				}
				if (resonse.HeroinVoiceDataUpdate != null){
					PlayerData.SetData<HeroinVoiceData>(resonse.HeroinVoiceDataUpdate);
					gStatus.GetInstance().RefreshVoice();
				}
			}
			if (resonse.HeroinDataUpdate != null){
				// When the update lacks heroin_master_id, the id is copied from the response's
				// HeroinData before the update is applied.
				if (!resonse.HeroinDataUpdate.heroin_master_id.HasValue){
					Debug.LogWarning("HeroinDataUpdate heroin_master_id not HasValue");
					resonse.HeroinDataUpdate.heroin_master_id = resonse.HeroinData.heroin_master_id;
				}
				PlayerData.UpdateData<HeroinData>(resonse.HeroinDataUpdate);
			}

			// 交換が成功したら装着するか確認のダイアログ表示.
			if (mSelectCostume.getType == 2){
				CostumeChange();
			}
		}
		if (request.IsSuccesed){
			gParameter.ForceUpdate();
			gStatus.GetInstance().RefreshVoice();

			if (mSelectCostume.getType == 2) SoundPlayer.PlayJingle((int)SoundPlayer.SoundID.JINGLE_COSTUME_GET);
			if (mSelectCostume.getType == 1){ // ボイスチェンジは装着前に閉じる.
				SoundPlayer.PlayJingle((int)SoundPlayer.SoundID.JINGLE_LOGIN_BONUS);
				GetClose();
			}
		}else{
			// On failure, an error dialog is shown and closed; an update-required request returns
			// to the title scene, otherwise the window closes.
			gDialog2btn.OpenNetworkErrorDialog(request, null);
			yield return StartCoroutine(gDialog2btn.StartCloseWait());
			if (request.IsUpdateRequest){
				sTitle.ChangeScene();
			}else{
				GetClose();
			}
		}
		// Reached after every branch, so the request guard is always released.
		gUnderButtons.DisableHitGuard(hitguard);
	}

	private void CheckGet_OnNo()
	{
		// Returns to CosSelect with the under buttons enabled; nothing was exchanged.
		GetCancel();
	}
	//----------------------------------------------------------------------------------------
	// 交換時に足りないパラメーターのダイアログを表示する.
	//----------------------------------------------------------------------------------------
	private void EmptyStatus()
	{
		// ダイアログ表示.
		mState = CosGetState.EmptyStatusDialog;
	}
	private void EmptyStatus_OnOk()
	{
		// Same cancel as declining the exchange.
		GetCancel();
	}
	//----------------------------------------------------------------------------------------
	// 交換後の装着ダイアログを表示する.
	//----------------------------------------------------------------------------------------
	private void CostumeChange()
	{
		gTutorial.ActionEnd(16); // 着替え用ダイアログ表示タイミングで進む.
		// ダイアログ表示.
		mState = CosGetState.CostumeChangeDialog;
	}
	// 装着ダイアログ->OK.
	private void CostumeChange_OnYes()
	{
		// CostumeChange is only reached when getType is 2, so in the shown flow this check always
		// holds.
		if (mSelectCostume.getType == 2)
		{
			// 操作を無効にする.
			mState = CosGetState.ApiWait;
			AppBehaviour.SafeProc hitguard = gUnderButtons.EnableHitGuard(this);
			StartCoroutine(CostumeChangeRequest(hitguard));
		}
	}
	private IEnumerator CostumeChangeRequest(AppBehaviour.SafeProc hitguard)
	{
		// The equip request names the current heroine and the chosen costume; tutorial and local
		// master mode are handled as in CheckGetRequest.
		HeroinData heroin = Player.GetInstance().current_heroin;
		ApiEquipCostume request = new ApiEquipCostume();
		request.HeroinMasterId       = heroin.heroin_master_id;
		request.HeroinCostumeMasterId    = (int)mSelectCostume.costumeID;
		bool first_equip = false;
		if (gTutorial.isTutorial){
			request.SetDebugStatus(NisekoiRequestStatus.Succesed);
			request.SetDebugResponse((ApiEquipCostume.SvResponse)gTutorial.GetResponse());
		}else{

			yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
			if (DataManager.IsLocalMaserMode){
				request.SetDebugResponse(EquipCostumeResponse(request));
			}
		}
		if (request.IsSuccesed)
		{
			ApiEquipCostume.SvResponse response = request.Response;
			if (!response.HeroinDataUpdate.heroin_master_id.HasValue){
				Debug.LogWarning("HeroinDataUpdate heroin_master_id not HasValue");
				response.HeroinDataUpdate.heroin_master_id = response.HeroinData.heroin_master_id;
			}
			PlayerData.UpdateData<HeroinData>(response.HeroinDataUpdate);
			// FirstEquip from the response is passed to the character's costume refresh.
			first_equip = response.FirstEquip;
		}
		if (request.IsSuccesed)
		{
			gCharacter character = gCharacter.GetInstance();
			if (character){
				// Waits for the character's costume refresh before refreshing the voice and
				// closing.
				yield return StartCoroutine(character.StartCostumeRefresh(first_equip));
			}
			gStatus.GetInstance().RefreshVoice();
		}else{
			gDialog2btn.OpenNetworkErrorDialog(request, null);
			yield return StartCoroutine(gDialog2btn.StartCloseWait());
			if (request.IsUpdateRequest){
				sTitle.ChangeScene();
			}
		}
		// Runs after success and failure alike: the guard is released, the tutorial step ends and
		// the window closes, even after a title scene change was requested.
		gUnderButtons.DisableHitGuard(hitguard);
		gTutorial.ActionEnd(17); // 着替えダイアログ終了で遷移.
		GetClose();
	}
	private void CostumeChange_OnNo()
	{
		// Declining to equip still keeps the costume obtained by the exchange.
		GetClose();
	}
	//----------------------------------------------------------------------------------------
	// キャンセル.
	//----------------------------------------------------------------------------------------
	private void GetCancel()
	{
		// Unlike GetClose, this keeps the window open and allows a new selection.
		UnderButtonEnabled(true);
		mState = CosGetState.CosSelect;
	}
	//----------------------------------------------------------------------------------------
	// 終了.
	//----------------------------------------------------------------------------------------
	private void GetClose()
	{
		UnderButtonEnabled(true);
		mState = CosGetState.Close;
		// Passing true to Hide destroys the window once hidden, so the next ShowGadget creates it
		// again.
		Hide(true);
	}



	//----------------------------------------------------------------------------------------
	// 服装交換通信.
	//----------------------------------------------------------------------------------------
	private ApiCostumeGet.SvResponse CostumeGetResponse(ApiCostumeGet request)
	{
		ApiCostumeGet.SvResponse apiResponse = new ApiCostumeGet.SvResponse();
		apiResponse.HeroinData = null;
		apiResponse.HeroinDataUpdate = JsonUtil.BuildFromString<HeroinDataUpdate>("{}");
		apiResponse.HeroinCostumeDataUpdate = null;
		apiResponse.HeroinVoiceDataUpdate = null;

		if (request.HeroinItemType == 2)
		{ // 服装
			apiResponse.HeroinCostumeDataUpdate  = JsonUtil.BuildFromString<HeroinCostumeData>("{}");
			apiResponse.HeroinCostumeDataUpdate.heroin_costume_master_id   = (int)request.HeroinItemMasterId;
		}
		if (request.HeroinItemType == 1)
		{ // 声
			apiResponse.HeroinVoiceDataUpdate   = JsonUtil.BuildFromString<HeroinVoiceData>("{}");
			apiResponse.HeroinVoiceDataUpdate.heroin_voice_master_id    = (int)request.HeroinItemMasterId;
		}
		// 送信時のヒロイン.
		HeroinData currentHeroinData = Player.GetInstance().current_heroin;
		// Values are read when the response is built, after the request has finished.
		apiResponse.HeroinDataUpdate.heroin_master_id   = currentHeroinData.heroin_master_id;
		apiResponse.HeroinDataUpdate.move_value         = currentHeroinData.move_value   - mSelectCostume.needMove;
		apiResponse.HeroinDataUpdate.study_value        = currentHeroinData.study_value  - mSelectCostume.needStudy;
		apiResponse.HeroinDataUpdate.girls_value        = currentHeroinData.girls_value  - mSelectCostume.needGirls;

		return apiResponse;
	}

	//----------------------------------------------------------------------------------------
	// 服装着装通信.
	//----------------------------------------------------------------------------------------
	private ApiEquipCostume.SvResponse EquipCostumeResponse(ApiEquipCostume request)
	{
		// Local equip response. FirstEquip is true only when owned costume data is found with
		// equipnum 0; a missing record gives false.
		ApiEquipCostume.SvResponse apiResponse = new ApiEquipCostume.SvResponse();
		apiResponse.HeroinData = null;
		apiResponse.HeroinDataUpdate = JsonUtil.BuildFromString<HeroinDataUpdate>("{}");

		apiResponse.HeroinDataUpdate.heroin_master_id = request.HeroinMasterId;
		apiResponse.HeroinDataUpdate.costume_id       = request.HeroinCostumeMasterId;
		apiResponse.FirstEquip = false;
		HeroinCostumeData costumeData = PlayerData.FindData<HeroinCostumeData>(request.HeroinCostumeMasterId);
		if (costumeData != null && costumeData.equipnum == 0){
			apiResponse.FirstEquip = true;
		}

		return apiResponse;
	}}
