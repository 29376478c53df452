/*
 * In-app purchase test screen. Awake registers this object as the PLPurchaseHandler, which
 * supplies ProductIds and the store key through its properties. OnGUI draws two purchase buttons
 * in the top half of the screen and a scrolling log in the bottom half. The callbacks only write
 * to the log, except OnShopReceipt, which waits a second and then asks PLPurchase to consume the
 * purchase with the receipt and handle it was given.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

[Serializable]
public class NisekoiPurchaseTest : MonoBehaviour, PLPurchaseHandler
{
	private StringBuilder log;

	private string rawlog;

	private Vector2 _scrollPosition;

	public NisekoiPurchaseTest()
	{
		this.log = new StringBuilder();
		this.rawlog = "Debug log:";
		this._scrollPosition = Vector2.zero;
	}

	public string[] ProductIds
	{
		get
		{
			return new string[1] { "nisekoi.test.iap.cons" };
		}
	}

	public string GooglePlayPublicKey
	{
		get
		{
			return "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		}
	}

	public void Awake()
	{
		PLPurchase.Create(this);
	}

	public void OnShopReceiveProducts(PLPurchaseProduct[] products)
	{
		NisekoiPurchaseTest nisekoiPurchaseTest = this;
		// Null and empty product lists each log their own message and stop; only a non-empty list
		// logs finish initialize.
		if (products == null)
		{
			nisekoiPurchaseTest.Log("products == null");
			return;
		}
		if (products.Length == 0)
		{
			nisekoiPurchaseTest.Log("products.Length == 0");
			return;
		}
		nisekoiPurchaseTest.Log("finish initialize");
	}

	public IEnumerator OnShopReceipt(string receipt, string productId, object purchaseHandle)
	{
		string id = receipt;
		object handle = purchaseHandle;
		this.Log(new StringBuilder("Successed!! receipt = ").Append(id).ToString());
		this.Log(new StringBuilder("productId = ").Append(productId).ToString());
		// The receipt string, not productId, is what ConsumeAfterDelay passes to Consume as the
		// id.
		yield return this.StartCoroutine(this.ConsumeAfterDelay(id, handle));
	}

	public void OnShopConsumeSuccesed(string json)
	{
		NisekoiPurchaseTest nisekoiPurchaseTest = this;
		nisekoiPurchaseTest.Log(new StringBuilder("ConsumeSuccesed!! = ").Append(json).ToString());
	}

	public void OnShopConsumeFailed(string error)
	{
		NisekoiPurchaseTest nisekoiPurchaseTest = this;
		nisekoiPurchaseTest.Log(new StringBuilder("ConsumeFailed!! = ").Append(error).ToString());
	}

	public void OnShopFail(string productId)
	{
		NisekoiPurchaseTest nisekoiPurchaseTest = this;
		nisekoiPurchaseTest.Log(new StringBuilder("Failed!! = ").Append(productId).ToString());
	}

	protected void OnGUI()
	{
		NisekoiPurchaseTest nisekoiPurchaseTest = this;
		// On an 800x600 screen this area is (50, 50, 700, 250); OnGUILog's area starts at y = 300
		// with the same size, leaving 50 px margins.
		GUILayout.BeginArea(new Rect(checked((float)50), checked((float)50), checked((float)(Screen.width - 100)), checked((float)(Screen.height / 2 - 50))));
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		if (GUILayout.Button("Buy Coins", GUILayout.ExpandHeight(true)))
		{
			PLPurchase.Instance.Purchase("nisekoi.test.iap.cons");
		}
		if (GUILayout.Button("Premium", GUILayout.ExpandHeight(true)))
		{
			PLPurchase.Instance.Purchase("android.test.purchased");
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		nisekoiPurchaseTest.OnGUILog();
	}

	private void Log(string msg)
	{
		Debug.Log(msg.ToString());
		this.log.AppendLine(msg);
		// rawlog is rebuilt on each Log call, so OnGUILog draws a ready string every frame without
		// converting the builder.
		this.rawlog = this.log.ToString();
	}

	protected void OnGUILog()
	{
		GUILayout.BeginArea(new Rect(checked((float)50), checked((float)(Screen.height / 2)), checked((float)(Screen.width - 100)), checked((float)(Screen.height / 2 - 50))));
		this._scrollPosition = GUILayout.BeginScrollView(this._scrollPosition, new GUILayoutOption[0]);
		// These settings change the shared GUI skin's box style, so they apply to every box drawn
		// after this one, not just the log.
		GUI.skin.box.wordWrap = true;
		GUI.skin.box.alignment = TextAnchor.UpperLeft;
		GUILayout.Box(this.rawlog, GUILayout.ExpandHeight(true));
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}

	private IEnumerator ConsumeAfterDelay(string id, object handle)
	{
		yield return new WaitForSeconds(1f);
		this.Log("purcase successed");
		PLPurchase.Instance.Consume(id, handle);
	}
}
