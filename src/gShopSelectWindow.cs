/*
 * Shows the shop's pack list and leads one chosen pack into the purchase flow. Showing waits for
 * product data, builds a banner for each on-sale ticket pack under the grid, then plays the open
 * animation behind a full-screen hit guard. Picking a banner records it, disables the other
 * banners and sets a state that UpdateMain turns into a single birthday dialog. The dialog's OK or
 * Cancel sets the static result and hides the window. StartHide plays the close animation and,
 * only when the result is Purchased, passes the chosen banner to onPackBuyStart.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public partial class gShopSelectWindow : GadgetBase
{
	public enum ShopSelectResult
	{
		Close,		// 閉じた時点
		Purchased,	// 購入ダイアログへ
		Tokushou,	// 特商法ボタンで閉じた
	}
	private enum ShopSelectState
	{
		PackSelect,	// 前開き
		CheckAgeDialog,
		DialogWait,
		Purchase,	// 購入処理中
		Close,		// クローズ中
	}

	//----------------------------------------------------------------------------
	// publics.
	//----------------------------------------------------------------------------
	public GameObject animationObject;

	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_shop_select_window";

	/// <summary>
	/// This is static, so it stays readable after the window is gone. It is reset to Close each
	/// time the window shows or its main phase starts, so a plain close reports Close.
	/// </summary>
	[NonSerialized]
	private static ShopSelectResult mResult = ShopSelectResult.Close;

	[NonSerialized]
	public static OnPackBuyStart onPackBuyStart;

	ShopSelectState mState = ShopSelectState.PackSelect;


	public static void ShowGadget()
	{
		gShopSelectWindow gadget = GetInstance();
		
		if( gadget == null )
		{
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, ( x ) => { ( x as gShopSelectWindow ).Show(); } );					
		} else {
			gadget.Show();
		}	
	}	
		
	public static void ShowGadget( Action<gShopSelectWindow> initcb )
	{
		gShopSelectWindow gadget = GetInstance();
		
		if( gadget == null )
		{
			GadgetManager.GetInstance().CreateGadget( GADGET_SCENE_NAME, ( x ) => { initcb( x as gShopSelectWindow ); x.Show(); } );					
		} else {			
			initcb( gadget as gShopSelectWindow );
			gadget.Show();
		}	
	}	

	public static void HideGadget( bool destroy )
	{
		gShopSelectWindow gadget = GetInstance();
		
		if( gadget != null )
		{
			gadget.Hide( destroy );
		}
	}	
	
	public static void HideGadget()
	{
		HideGadget( false );
	}

	public static gShopSelectWindow GetInstance()
	{
		gShopSelectWindow gadget = GadgetManager.GetInstance().GetGadgetObject( GADGET_SCENE_NAME ) as gShopSelectWindow;
		
		return gadget;
	}
	
	public static bool IsValidGadget
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget( GADGET_SCENE_NAME );
		}
	}

	public static bool IsShowStableGadget
	{
		get
		{
			gShopSelectWindow gadget = GetInstance();
			return gadget != null && gadget.IsStable && gadget.IsShow;	
		}
	}
	
	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;	
	}

	protected override IEnumerator StartShow()
	{
		// The hit guard blocks input until the product wait, the banner build and the opening
		// animation have all finished.
		AppBehaviour.SafeProc hg = gFullHitGuard.EnableHitGuard( this );

		// 商品情報の取得を待つ
		yield return NisekoiPurchase.Instance.WaitInit();

		// アイテムオブジェクト生成
		yield return StartCoroutine( StartPackObjCreate() );

		// 演出
		Animation animation = animationObject.GetComponent<Animation>();
		animation.PlayQueued( "cos_window_in", QueueMode.PlayNow );
		while( animation.isPlaying ) yield return null;

		gFullHitGuard.DisableHitGuard( hg ); 

		mState = ShopSelectState.PackSelect;
		mResult = ShopSelectResult.Close;
	}
	
	protected override IEnumerator StartHide()
	{
		AppBehaviour.SafeProc hg = gFullHitGuard.EnableHitGuard( this );

		// 演出
		Animation animation = animationObject.GetComponent<Animation>();
		animation.PlayQueued( "cos_window_out", QueueMode.PlayNow );
		while( animation.isPlaying ) yield return null;

		gFullHitGuard.DisableHitGuard( hg ); 

		// 購入ダイアログの表示
		if( result == ShopSelectResult.Purchased )
		{
			// This fires only after the close animation has finished and the guard has been
			// released.
			if(onPackBuyStart != null)
				onPackBuyStart( mSelectPackBanner );

		}
	}

	public static void DestroyGadget()
	{
		GadgetManager.GetInstance().DestroyGadget( GADGET_SCENE_NAME );
	}

	private ShopSelectState state
	{
		get { return mState; }
	}

	public static ShopSelectResult result
	{
		get { return mResult; }
	}

	public override void StartMain()
	{
		base.StartMain();
		mState = ShopSelectState.PackSelect;
		mResult = ShopSelectResult.Close;
	}

	public override void UpdateMain()
	{
		base.UpdateMain();
		// The dialog opens here rather than in PackBannerSelect. Moving to DialogWait first means
		// it opens only once, and the state stays there until a callback closes the window.
		if (mState == ShopSelectState.CheckAgeDialog)
		{
			mState = ShopSelectState.DialogWait;
			gBirthdaySet.OpenDialog (mSelectPackBanner.price, new CallbackCallable(CheckAge_OnOK), new CallbackCallable(CheckAge_OnCancel));
		}
	}
	//----------------------------------------------------------------------------
	// privates.
	//----------------------------------------------------------------------------

	//コスプレオブジェクト作成
	private IEnumerator StartPackObjCreate()
	{
		// 既存のオブジェクト削除
		PackObjClear();

		AssetBundleAtlasLoader atlasLoader = new AssetBundleAtlasLoader();
					
		Dictionary<int, BasicMasterData> tmap = MasterData.GetMastersDictionary<TicketPackMaster>();
		using( Dictionary<int, BasicMasterData>.ValueCollection.Enumerator it = tmap.Values.GetEnumerator() )
		{
			while( it.MoveNext() )
			{
				TicketPackMaster pm = ( TicketPackMaster )it.Current;
								
				// 日門日前
				if( !DateUtil.IsDateInsideNow( pm.opendate, pm.enddate ) )
				{
					continue;
				}
				PLPurchaseProduct product = NisekoiPurchase.Instance.GetProductDetail( pm.product_id );
				if ( product == null )
					continue;

				// コスプレのオブジェクト生成
				GameObject obj = GameObject.Instantiate( packPrefab ) as GameObject;
				if( !!obj && !!gridObject )
				{
					// The id is zero-padded to four digits, so id 7 gives "pack_0007". This makes
					// name sorting in the grid follow the id up to 9999.
					obj.name = string.Format( "pack_{0:d4}", pm.ticket_pack_master_id );
					obj.transform.parent = gridObject.transform;
					obj.transform.localPosition = packPrefab.transform.localPosition;
					obj.transform.localRotation = packPrefab.transform.localRotation;
					obj.transform.localScale = packPrefab.transform.localScale;
					obj.layer = gridObject.layer;

					// ボタン一時無効化
					UIUtil.SetComponentEnable<UIButtonColor>( obj, false );

					PackBanner packBanner = obj.GetComponent<PackBanner>();
					if ( !!packBanner )
					{
						packBanner.atlasLoader = null;
						// All banners share one atlas loader, and its StartFinishProcess runs once
						// after the loop.
						packBanner.atlasLoader = atlasLoader;
						packBanner.master = pm;
						packBanner.price = NisekoiPurchase.ParsePrice( product );
						packBanner.onPackBannerSelect = PackBannerSelect;
						yield return StartCoroutine( packBanner.StartInitProcess() );
					}

					// ボタンの有効化
					UIUtil.SetComponentEnable<UIButtonColor>( obj, true );
				}
			}
		}
		yield return StartCoroutine( atlasLoader.StartFinishProcess() );
		
		GridReflesh();

		// The grid's parent is turned off for one frame, then back on, after the grid has been
		// told to reposition.
		gridObject.transform.parent.gameObject.SetActive( false );
		yield return 0;

		gridObject.transform.parent.gameObject.SetActive( true );
	}

	private void PackObjClear()
	{
		if ( !!gridObject )
		{
			// Each child is detached before Destroy because Destroy takes effect at the end of the
			// frame. Without detaching, childCount would not drop and this loop would not end.
			while( gridObject.transform.childCount > 0 )
			{
				GameObject childObject = gridObject.transform.GetChild( 0 ).gameObject;
				childObject.transform.parent = null;
				GameObject.Destroy( childObject );
			}
		}
	}

	//グリッド再整列
	private void GridReflesh()
	{
		if( !!gridObject )
		{
			UIGrid grid = gridObject.GetComponent<UIGrid>();
			if( !!grid )
			{
				grid.sorted = true;
				grid.repositionNow = true;
			}
		}
	}

	public void OnWindowClose()
	{
		// mResult is left unchanged here, so it keeps whatever the caller set, which is Close by
		// default.
		mState = ShopSelectState.Close;

		Hide( true );
	}

	public void OnTokushou()
	{
		mState = ShopSelectState.Close;
		mResult = ShopSelectResult.Tokushou;

		Hide( true );
	}

	protected PackBanner mSelectPackBanner;

	private void PackBannerSelect( PackBanner packBanner )
	{
		// Only the first selection is taken. The field is never cleared in this class, so later
		// picks on the same instance log a warning and return.
		if(mSelectPackBanner != null)
		{
			Debug.LogWarning("Duplicate Select packBanner.");
			return;
		}

		mSelectPackBanner = packBanner;

		int count = gridObject.transform.childCount;
		for( int i=0; i<count; ++i )
		{
			Transform child = gridObject.transform.GetChild( i );
			GameObject obj = child.gameObject;
			// Other banners lose their collider, message and sound components, so no second pick
			// can start while the age check runs. The chosen banner keeps its own.
			if( packBanner.gameObject == obj ) continue;	// 選んだバナーはスキップ
				UIUtil.SetColliderEnable( obj, false );
				UIUtil.SetComponentEnable<UIButtonMessage>(obj, false);
				UIUtil.SetComponentEnable<KDEUIButtonSound>( obj, false );
				
		}
		
		CheckAge();
	}

	private void CheckAge()
	{
		mState = ShopSelectState.CheckAgeDialog;
	}

	private void CheckAge_OnOK()
	{
		// OK marks the result Purchased before closing, and StartHide reads that to start the
		// purchase through onPackBuyStart.
		mResult = ShopSelectResult.Purchased;
		OnWindowClose ();
	}

	private void CheckAge_OnCancel()
	{
		mResult = ShopSelectResult.Close;
		OnWindowClose ();
	}


	public GameObject gridObject;
	public GameObject packPrefab;

}
