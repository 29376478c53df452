// vim: foldmethod=marker
using System;
using System.Collections;
using System.Collections.Generic;

using OnePF;		// OpnIAB

//
// OpenIAB 0.4.0
// https://github.com/onepf/OpenIAB/wiki/Beginning-Integration
//

// Google Play用情報
[Serializable]
public class PLPurchaseProduct {
	public string Id;		// 商品ID
	public string Price;	// 価格
}

//
// ゲーム製品版クラス
//	<!> ゲームのバージョンによって書き換え
//	ゲーム開発では他のフォルダからアクセスするのはNG規則だったため
//	OpnIABに必要なライブラリがあるここにファイルを持つ事にした
//
// - シングルトン
// - 一般的な実装では、OpenIABEventManagerのインスタンスが存在しないとイベントハンドラに登録される
//	  ただ場合によっては、インスタンスが存在しない可能性があるため、失敗することがある。
//	 本クラスでは、存在しない場合は、うまいこと生成してくれるので、以下のような記述はなしでもいける。
// - 課金のキューを持っている
// - 課金前点検機能有り
//
[Serializable]
public class PLPurchase : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Set only inside Create; Instance returns null until Create has run once.
	/// </summary>
	[NonSerialized] private static PLPurchase instance;
	
	// //////////// ゲーム依存定数、メソッド {{{
	protected PLPurchaseHandler handler;	    // 基底クラス扱い
	/// <summary>
	/// Filled from handler.ProductIds in Init, then passed whole to queryInventory once billing
	/// connects.
	/// </summary>
	protected List<string> skuList;				// 商品リスト(課金チェックで利用) */
	/// <summary>
	/// Holds Func&lt;IEnumerator&gt; thunks in arrival order. The head stays queued while its
	/// coroutine runs, so a non-zero Count means a receipt is still being handled.
	/// </summary>
	private Queue receiptQueue;			// 商品レシート(未消化リスト)		*/
	
	/// <summary>
	/// Null until queryInventorySucceededEvent assigns it. GetProductDetail, purchaseSucceededEvent
	/// and consumePurchaseSucceededEvent all read through it.
	/// </summary>
	protected Inventory inventory;				// 商品リスト(未確定商品の確認メソッド経由で更新)
	
	// インスタンスへのアクセスメソッド
	public static PLPurchase Instance {
		get { return instance; }
	}
	
	/// <summary>
	/// The first call finds or creates a GameObject named "__PLPurchase__", reuses or adds this
	/// component, runs Init and keeps the object across scene loads. Later calls do nothing, even
	/// with a different handler.
	/// </summary>
	public static void Create(PLPurchaseHandler handler)	// ゲーム用処理
	{
		if(instance == null) {
			var findName = "__"+typeof(PLPurchase)+"__";
			UnityEngine.Debug.Log("find "+findName);
			var obj =  UnityEngine.GameObject.Find(findName);
			if(obj == null) {
				// 見つからなかった場合、生成する
				obj = new UnityEngine.GameObject();
				obj.name = findName;
			}
			obj.hideFlags = UnityEngine.HideFlags.None;	// デバッグ用
			instance = obj.GetComponent<PLPurchase>();
			if(instance == null)
				instance = obj.AddComponent<PLPurchase>();
			instance.Init(handler);
			UnityEngine.Object.DontDestroyOnLoad(obj);
		}
	}
	
	private void Init(PLPurchaseHandler h)
	{
		// The queue must exist before the coroutine starts, because StartCoroutine runs the loop's
		// first step immediately and reads receiptQueue.Count.
		receiptQueue = new Queue();
		ExecuteReceiptQueueCoroutine();
		handler = h;
		UnityEngine.Debug.Log("init "+typeof(PLPurchase)+" "+handler);
		
		skuList = new List<string>();
		
		/* イベントI/F作成 */
		UnityEngine.GameObject obj = new UnityEngine.GameObject();
		obj.name = "OpenIABEventManager";
		obj.AddComponent<OpenIABEventManager>();
		UnityEngine.Object.DontDestroyOnLoad(obj);
		
		/* コールバック関数に登録する */
		OpenIABEventManager.billingSupportedEvent            += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent         += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent     += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent        += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent           += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent              += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent    += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent       += consumePurchaseFailedEvent;
		
		/* OpenIABにProductIdの登録を行う(登録する事でOpenIAB.OXXXX windows用が使える。GoogleとSKU(ID)が違う場合だけ登録すれば良い */
		foreach(var id in handler.ProductIds) {
			OpenIAB.mapSku(id, OpenIAB_Android.STORE_GOOGLE, id);
			skuList.Add(id);
		}
		
		/* OpenIABに登録してもらうキーを設定 */
		var googlePlayKeys = new Dictionary<string, string> {{ OpenIAB_Android.STORE_GOOGLE, handler.GooglePlayPublicKey }};
		
		/* 初期化 */
		OpenIAB.init(googlePlayKeys);	// ObjectではなくListでパラメタ渡し
		
		foreach(var id in handler.ProductIds) {
			UnityEngine.Debug.LogWarning(id);
		}
	}

	// デストラクタ
	protected void OnDestroy() 
	{
		// Mirrors the subscriptions in Init so the static events stop calling into a destroyed
		// component.
		OpenIABEventManager.billingSupportedEvent            -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent         -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent     -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent        -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent           -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent              -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent    -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent       -= consumePurchaseFailedEvent;
	}
	
	//
	// レシートキュー処理
	//
	private void ExecuteReceiptQueueCoroutine() {
		StartCoroutine(ReceiptQueueProcessing());
	}
	
	//
	// メソッド
	//
	public void Purchase(string productId) {
		// Passes an empty payload; the result comes back through purchaseSucceededEvent or
		// purchaseFailedEvent.
		OpenIAB.purchaseProduct(productId, string.Empty);
	}
	
	// 商品の消費
	// IAPクラス： 課金アイテムはコンシューマブル(消費アイテム)の為、課金処理前に商品をconsumeしているが、
	// PLPurchaseクラスでは、Google Play登録処理後(OpenIABEventManager.purchaseSucceededEvent())に実行する
	public void Consume(string productId, object purchaseHandle) {
		// Expects the Purchase object that ReceiptCoroutine passed to the handler as its third
		// argument. productId itself is not used.
		var purchase = purchaseHandle as Purchase;
		OpenIAB.consumeProduct(purchase);
	}
	
	public PLPurchaseProduct GetProductDetail(string productName)
	{
		// Returns null when the inventory has no details for the name.
		SkuDetails skDetail = inventory.GetSkuDetails(productName);
		if(skDetail != null) {
			var product = new PLPurchaseProduct();
			product.Id = skDetail.Sku;
			product.Price = skDetail.Price;
			return product;
		}
		return null;
	}
	
	//
	// レシート処理をキューに積む(処理はキューの順番が来てから開始される)
	//
	public void EnqueueReceipt(Purchase purchase) {
		// The lambda delays creating the coroutine until ReceiptQueueProcessing reaches this
		// entry, so receipts are handled one at a time in enqueue order.
		receiptQueue.Enqueue(
			(Func<IEnumerator>)(() => ReceiptCoroutine(purchase)));
	}
	
	// レシート1件分の処理
	IEnumerator ReceiptCoroutine(Purchase purchase) {
		// The handler gets the serialized purchase, its sku and the Purchase object itself, which
		// it can later hand back to Consume.
		yield return StartCoroutine(handler.OnShopReceipt(purchase.Serialize(), purchase.Sku, purchase));
	}
	
	/* {{{ OpenIAB Event method */
	
	/// <summary>
	/// async!
	/// 接続完了 billingSupportedEvent
	/// </summary>
	public void billingSupportedEvent()
	{
		UnityEngine.Debug.Log("billingSupportedEvent".ToString());
		// Asks for every registered sku; the answer arrives through queryInventorySucceededEvent
		// or queryInventoryFailedEvent.
		OpenIAB.queryInventory(skuList.ToArray());
	}
	
	/// <summary>
	/// 接続失敗　billingNotSupportedEvent
	/// <summary>
	public void billingNotSupportedEvent(string error)
	{
		UnityEngine.Debug.Log("billingNotSupportedEvent: " + error);
		// A null product array is the failure signal to the handler, distinct from the empty array
		// QueryInventoryCoroutine gives when nothing is owned.
		handler.OnShopReceiveProducts(null);	// giveup
	}
	
	/// <summary>
	/// 未確定商品リスト取得成功 queryInventorySucceededEvent
	/// <summary>
	public void queryInventorySucceededEvent(Inventory _inventory)
	{
		inventory = _inventory;
		UnityEngine.Debug.Log("queryInventorySucceededEvent: " + inventory);
		
		UnityEngine.MonoBehaviour mb = this;	// UnityEngine.MonoBehaviour.StartCoroutine対策
		mb.StartCoroutine(QueryInventoryCoroutine());
	}
	
	/// <summary>
	/// 未確定商品リスト取得失敗 queryInventoryFailedEvent
	/// <summary>
	public void queryInventoryFailedEvent(string error)
	{
		UnityEngine.Debug.Log("queryInventoryFailedEvent: " + error);
		handler.OnShopReceiveProducts(null);	// giveup
	}
	
	/// <summary>
	/// 商品ごとの課金成功　purchaseSucceededEvent
	///		* PurchaseClientから送られてきた時、分岐しているので、「１回」しか呼ばれない
	/// <summary>
	public void purchaseSucceededEvent(Purchase purchase)
	{
		UnityEngine.Debug.Log("purchaseSucceededEvent: " + purchase);

		// The purchase is added to the inventory before queueing, so it stays visible there until
		// consumePurchaseSucceededEvent erases it.
		inventory.AddPurchase(purchase);
		this.EnqueueReceipt(purchase);
	}
	
	/// <summary>
	/// 商品ごとの課金失敗 purchaseFailedEvent
	/// <summary>
	public void purchaseFailedEvent(string error)
	{
		UnityEngine.Debug.Log("purchaseFailedEvent: " + error);
		// The error carries no product id, so a fixed placeholder id is reported.
		handler.OnShopFail("__UNKNOWN__PRODUCT__");
	}
	
	/// <summary>
	/// 商品ごとの消費成功 consumePurchaseSucceededEvent
	/// <summary>
	public void consumePurchaseSucceededEvent(Purchase purchase)
	{
		UnityEngine.Debug.Log("consumePurchaseSucceededEvent: " + purchase);
		// The handler is notified before the purchase leaves the inventory.
		handler.OnShopConsumeSuccesed(purchase.Serialize());	// シリアライズ文字列を返す
		
		inventory.ErasePurchase(purchase.Sku);	// GetProductDetailでdetailが見られなくなるように更新する
	}
	
	/// <summary>
	/// 商品ごとの消費失敗 consumePurchaseFailedEvent
	/// <summary>
	public void consumePurchaseFailedEvent(string error)
	{
		UnityEngine.Debug.Log("consumePurchaseFailedEvent: " + error);
		handler.OnShopConsumeFailed(error);
	}
	
	// }}}
	
	// {{{/* コールバック関数（複数商品購入対応版） */
	System.Collections.IEnumerator ReceiptQueueProcessing() {
		// Runs for the component's lifetime. The head is peeked, run to completion, and only then
		// dequeued, so Count stays non-zero during processing and receipts enqueued meanwhile wait
		// their turn.
		for(;;) {
			if (receiptQueue.Count > 0) {
				var routine = receiptQueue.Peek() as Func<IEnumerator>;
				yield return StartCoroutine(routine());
				receiptQueue.Dequeue();
			}
			// Yields every frame, so each frame starts at most one receipt.
			yield return null; // needed if nothing's under the 'if'
		}
	}
	// }}}
	
    // {{{
	System.Collections.IEnumerator QueryInventoryCoroutine()
	{
		/* 確認前に取り残した商品があった場合は登録しておく */
		foreach (Purchase purchase in inventory.GetAllPurchases())
		{
			// Purchases still left in the inventory at query time are queued ahead of the product
			// report.
			this.EnqueueReceipt(purchase);
		}
		
		// 登録処理が非同期的に走るので、完了するまで待つ
		while(receiptQueue.Count > 0)
		{
			// Waits frame by frame until the queue is empty, including receipts from purchases
			// that succeed during the wait.
			yield return null;
		}
		
		List<PLPurchaseProduct> detailList = new List<PLPurchaseProduct>();
		
		/* makeJsonString の呼び出し連打を行わないようStringをばらし、Listを作るように変更 */
		string[] skus = inventory.GetAllOwnedSkus().ToArray();
		foreach (string val in skus)
		{
			var skDetail = inventory.GetSkuDetails(val);
			var product = new PLPurchaseProduct();
			product.Id = skDetail.Sku;
			product.Price = skDetail.Price;
			detailList.Add(product);
		}
		// With no owned skus this is an empty array, not null, so the handler can tell it apart
		// from a failure.
		PLPurchaseProduct[] products = detailList.ToArray();
		
		/* 未確定商品処理終了を通知 */
		handler.OnShopReceiveProducts(products);
	}
	// }}}
}
