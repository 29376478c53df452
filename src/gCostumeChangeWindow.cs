/*
 * Shows a window listing the current heroine's costumes and lets the player equip one through a
 * server request. Static helpers find or create the single instance by its scene name through
 * GadgetManager, and StartShow and StartHide play the in and out animations. StartMain fills the
 * grid from master data. A tapped costume moves mState to CheckChangeDialog, and UpdateMain then
 * opens the confirm dialog. A yes answer runs EquipCostume as a coroutine, which sends the
 * request, applies the result, refreshes the character and closes the window whether the request
 * succeeded or not.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable()]
public class gCostumeChangeWindow : GadgetBase
{
	[Serializable()]
	private enum CosChangeState {
		CosSelect,
		CheckChangeDialog,
		ChangeOkDialog,
		DialogWait,
		ApiWait,
		Close
	}
	private CosChangeState mState = CosChangeState.CosSelect;

	[NonSerialized()] public const string GADGET_SCENE_NAME = "g_costume_change_window";
	public GameObject animationObject;

	public GameObject closeObject;


	public GameObject gridObject;
	public GameObject costumePrefab;
	public UIDraggablePanel draggablePanel;

	public GameObject gridLineObject;
	public GameObject costumeLinePrefab;



	public static void ShowGadget()
	{
		gCostumeChangeWindow gadget = GetInstance();
		
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				delegate(GadgetBase g)
				{
					g.Show();
				});
		} else {
			gadget.Show();
		}
	}

	/// <summary>
	/// initcb runs before Show in both branches, so callers can set up the window before its
	/// in-animation starts.
	/// </summary>
	public static void ShowGadget(Action<gCostumeChangeWindow> initcb)
	{
		gCostumeChangeWindow gadget = GetInstance();
		
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				delegate(GadgetBase g)
				{
					initcb(g as gCostumeChangeWindow);
					g.Show();
				});
		} else {
			initcb(gadget as gCostumeChangeWindow);
			gadget.Show();
		}
	}
	
	public static void HideGadget(bool destroy)
	{
		gCostumeChangeWindow gadget = GetInstance();
		
		if(gadget != null) {
			gadget.Hide(destroy);
		}
	}
	
	public static void HideGadget()
	{
		HideGadget(false);
	}
	
	public static gCostumeChangeWindow GetInstance()
	{
		return GadgetManager.GetInstance().GetGadgetObject (GADGET_SCENE_NAME) as gCostumeChangeWindow;
	}
	
	public static bool IsValidGadget {
		get {
			return GadgetManager.GetInstance ().IsValidGadget (GADGET_SCENE_NAME);
		}
	}
	
	public static bool IsShowStableGadget {
		get {
			gCostumeChangeWindow gadget = GetInstance ();
			// True only when an instance exists and is both stable and shown.
			return (gadget != null && gadget.IsStable && gadget.IsShow);
		}
	}
	
	public override string GetGadgetName ()
	{
		return GADGET_SCENE_NAME;
	}
	
	protected override IEnumerator StartShow ()
	{
		Animation anim = animationObject.GetComponent<Animation> ();
		// PlayNow starts the clip at once, and the loop keeps the show step running until the
		// animation stops.
		anim.PlayQueued ("cos_window_in", QueueMode.PlayNow);
		
		while (anim.isPlaying) {
			yield return null;
		}
	}
	
	protected override IEnumerator StartHide ()
	{
		Animation anim = animationObject.GetComponent<Animation> ();
		anim.PlayQueued ("cos_window_out", QueueMode.PlayNow);
		
		while (anim.isPlaying) {
			yield return null;
		}
	}
	
	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget(GADGET_SCENE_NAME);
	}


	private CosChangeState state {
		get {
			return mState;
		}
	}

	public override void AwakeMain()
	{
		base.AwakeMain();

		// Reuses an existing UIButtonMessage or adds one, so a click on the close object sends
		// OnWindowClose to this gadget.
		if (closeObject) {
			UIButtonMessage message_cmpnt = closeObject.GetComponent<UIButtonMessage>();
			if( ! message_cmpnt ) message_cmpnt = closeObject.AddComponent<UIButtonMessage>();
			message_cmpnt.target = gameObject;
			message_cmpnt.functionName = "OnWindowClose";
		}
	}

	public override void StartMain()
	{
		base.StartMain();

		// The grid is rebuilt on each start, and selection begins again from CosSelect.
		CostumeObjCreate();

		mState = CosChangeState.CosSelect;
	}
	

	public override void UpdateMain()
	{
		base.UpdateMain();

		// The dialog is opened here rather than in the tap handler, and it waits while another
		// gDialogDetails instance is open. Switching to DialogWait first makes sure it opens only
		// once.
		if (mState == CosChangeState.CheckChangeDialog) {
			if(gDialogDetails.GetInstance() == null) {
				mState = CosChangeState.DialogWait;
				gDialogDetails.OpenDialog(DialogTitle.CostumeChange,
				                          mSelectCostume.costumeID,
				                          new CallbackCallable(CheckChange_OnYes),
				                          new CallbackCallable(CheckChange_OnNo));
			}
		}
	}

	/// <summary>
	/// Creates one cell for each costume master of the current heroine. An owned costume is always
	/// listed with its player data; an unowned one is listed with null data only while it is within
	/// its open and end dates.
	/// </summary>
	private void CostumeObjCreate()
	{
		// クリアー
		CostumeObjClear();

		var current_heroin = Player.GetInstance().current_heroin;
		var costumesDictionary = Player.GetInstance().costumes;
		var master_dictionary = MasterData.GetMastersDictionary<HeroinCostumeMaster>();
		foreach(HeroinCostumeMaster master_data in master_dictionary.Values)
		{
			if(master_data.heroin_master_id != current_heroin.heroin_master_id)
				continue;

			// 取得データ
			HeroinCostumeData data = null;
			if (costumesDictionary.ContainsKey(master_data.heroin_costume_master_id)) {
				data = costumesDictionary[master_data.heroin_costume_master_id] as HeroinCostumeData;
			} else {
				if(! DateUtil.IsDateInsideNow(master_data.opendate, master_data.enddate)) {
					continue;
				}
			}

			// 要素表示
			GameObject obj = Instantiate(costumePrefab) as GameObject;
			if( obj && gridObject )
			{
				// Ids are padded to four digits, so id 12 gives "cos_0012".
				obj.name = "cos_" + master_data.heroin_costume_master_id.ToString("d4");

				obj.transform.parent = gridObject.transform;
				obj.transform.localPosition = costumePrefab.transform.localPosition;
				obj.transform.localRotation = costumePrefab.transform.localRotation;
				obj.transform.localScale = costumePrefab.transform.localScale;
				
				obj.layer = gridObject.layer;

				// コスチューム
				Costume cos = obj.GetComponent<Costume>();
				if(cos) {
					cos.onCostumeChange = CosChange;
					cos.SetCostume(master_data, data);
				}

				// ドラッグパネル
				if(draggablePanel) {
					UIDragPanelContents panelCont = obj.GetComponent<UIDragPanelContents>();
					if(panelCont)
						panelCont.draggablePanel = draggablePanel;
				}
				
				UIGrid grid = gridObject.GetComponent<UIGrid>();
				UIGrid grid_line = gridLineObject.GetComponent<UIGrid>();
				// childCount minus one is the new cell's index, so with maxPerLine 3 the cells at
				// 0, 3 and 6 each add a row line. With maxPerLine 0, every cell adds one.
				if(grid && grid_line)
				if( grid.maxPerLine == 0 || ((gridObject.transform.childCount-1) % grid.maxPerLine) == 0 )
				{
					GameObject Liobj = Instantiate(costumeLinePrefab) as GameObject;
					if( Liobj && gridLineObject )
					{
						Liobj.transform.parent = gridLineObject.transform;
						Liobj.transform.localPosition = costumeLinePrefab.transform.localPosition;
						Liobj.transform.localRotation = costumeLinePrefab.transform.localRotation;
						Liobj.transform.localScale = costumeLinePrefab.transform.localScale;
						
						Liobj.layer = gridLineObject.layer;



						GameObject offsetObj = Liobj.transform.FindChild("offset/cos_line").gameObject;
						if(grid_line && offsetObj)
						{
							// The line is moved up by half a line-grid cell, so a cellHeight of
							// 200 puts it at y -100.
							var h = - grid_line.cellHeight/2;
							var v = offsetObj.transform.localPosition;
							v.y = h;
							offsetObj.transform.localPosition = v;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Each child is unparented before Destroy, because Destroy only takes effect at frame end.
	/// Unparenting drops childCount at once, so the loop ends and the row count in CostumeObjCreate
	/// starts from zero.
	/// </summary>
	private void CostumeObjClear()
	{
		if( gridObject )
		{
			GameObject obj;
			while(gridObject.transform.childCount > 0)
			{
				obj = gridObject.transform.GetChild(0).gameObject;
				obj.transform.parent = null;
				Destroy(obj);
			}
		} 
	}

	public void OnWindowClose()
	{
		mState = CosChangeState.Close;

		Hide(true);
	}

	protected Costume mSelectCostume;
	/// <summary>
	/// The selection is stored even for an equipped costume, but tapping that costume opens no
	/// dialog.
	/// </summary>
	private void CosChange(Costume cos)
	{
		mSelectCostume = cos;

		if(cos.isEquip)
			return;

		CheckChange();
	}
	private void CheckChange()
	{
		mState = CosChangeState.CheckChangeDialog;
	}
	/// <summary>
	/// The hit guard and the disabled colliders, button sounds and button message keep taps away
	/// from the grid while the request runs. The guard is handed to EquipCostume, which releases
	/// it.
	/// </summary>
	private void CheckChange_OnYes()
	{
		mState = CosChangeState.ApiWait;

		var hit_guard = gUnderButtons.EnableHitGuard(this);

		UIUtil.DisableColliderAndButtonSoundForChild (gridObject, mSelectCostume.gameObject);
		UIUtil.SetColliderEnable(mSelectCostume.gameObject, false);
		UIUtil.SetComponentEnable<UIButtonMessage>(mSelectCostume.gameObject, false);


		this.StartCoroutine( EquipCostume(hit_guard) );
	}
	private IEnumerator EquipCostume(AppBehaviour.SafeProc hit_guard)
	{
		var current_heroin = Player.GetInstance().current_heroin;	
		
		// コスチューム変更アクション
		var request = new ApiEquipCostume();
		
		// REQ
		request.HeroinMasterId = current_heroin.heroin_master_id;
		request.HeroinCostumeMasterId = mSelectCostume.costumeID;
		
		var first_equip = false;

		// レスポンス
		yield return this.StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
		// In local master mode the change is applied to the local player directly; otherwise the
		// server's HeroinDataUpdate is applied.
		if(! DataManager.IsLocalMaserMode)
		{
			if (request.IsSuccesed) {
				// PlayerDataUpdate
				ApiEquipCostume.SvResponse result = request.Response;
				
				// 各々で数値（ヒロインマスターID・初回装備）が返ってきていないため、抜ける
				if( result.HeroinDataUpdate.heroin_master_id == null )
				{
					Debug.LogWarning("HeroinDataUpdate heroin_master_id not HasValue");

					// The missing id is copied from HeroinData before the update is passed to
					// UpdateData.
					var val = result.HeroinData.heroin_master_id;
					result.HeroinDataUpdate.heroin_master_id = val;
				}

				PlayerData.UpdateData<HeroinData>(result.HeroinDataUpdate);

				// first_equip stays false in local mode and on failure.
				first_equip = result.FirstEquip;
			}
		}
		else
		{
			// ローカルマスターモードであれば、ここでヒロイン現状情報をアップデートを行う
			if (request.IsSuccesed) 
				Player.GetInstance().ChangeCostume(mSelectCostume.costumeID);
		}

		if (request.IsSuccesed) {
			gCharacter character = gCharacter.GetInstance();
			// Waits for the costume refresh only when a gCharacter exists.
			if (character) yield return StartCoroutine( character.StartCostumeRefresh(first_equip) );
			
			gStatus.GetInstance().RefreshVoice();
		} else {
			// エラーダイアログ
			gDialog2btn.OpenNetworkErrorDialog(request, null);
			
			// ダイアログ操作待ち
			yield return StartCoroutine( gDialog2btn.StartCloseWait() );
			
			//  アップデート系の場合はタイトルへ直接
			if ( request.IsUpdateRequest ) {
				// This runs after the error dialog is closed, and the window still closes below.
				sTitle.ChangeScene();
			}
		}

		// The guard is released on both success and failure, before the window closes.
		gUnderButtons.DisableHitGuard(hit_guard);

		OnWindowClose();
	}
	/// <summary>
	/// Returning to CosSelect lets a later tap open the dialog again.
	/// </summary>
	private void CheckChange_OnNo()
	{
		ChangeCancel();
	}
	private void ChangeCancel()
	{
		mState = CosChangeState.CosSelect;
	}
}
