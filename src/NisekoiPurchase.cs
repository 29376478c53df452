/*
 * Connects a platform purchase plugin (PLPurchase) to the game server's purchase APIs. The
 * singleton is created on first access. It builds a product table from shop and ticket-pack master
 * data, registers itself with PLPurchase, and counts as initialized once the plugin reports its
 * products. A purchase stores a single pending callback, asks the plugin to buy, and waits until
 * that callback is cleared. The plugin's receipt handler then picks the server request by product
 * type, applies the returned player data, consumes the receipt, and finally invokes and clears the
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;
using CompilerGenerated;

[Serializable]
public class NisekoiPurchase : MonoBehaviour, PLPurchaseHandler
{
	/// <summary>
	/// Decides which server request OnShopReceipt sends for a receipt.
	/// </summary>
	[Serializable]
	private enum ProductType
	{
		Shop,
		TicketPack,
	}

	/// <summary>
	/// Pairs the master id of a product with the kind of master it came from.
	/// </summary>
	[Serializable]
	private class ProductInfo
	{
		public int id;

		public ProductType type;

		public ProductInfo(int _id, ProductType _type)
		{
			id = _id;
			type = _type;
		}
	}

	/// <summary>
	/// Cached singleton, filled lazily by the Instance getter.
	/// </summary>
	[NonSerialized]
	private static NisekoiPurchase instance;

	/// <summary>
	/// Holds the shop product ids first, then the ticket-pack product ids, each in master-data
	/// order, as set by Init.
	/// </summary>
	private string[] productIds;

	/// <summary>
	/// Keyed by store product id. A product id that appears twice across both masters makes
	/// Dictionary.Add throw during Init.
	/// </summary>
	private Dictionary<string, ProductInfo> productInfos;

	/// <summary>
	/// Set only by OnShopReceiveProducts, never by Init itself.
	/// </summary>
	private bool initialized;

	/// <summary>
	/// Non-null while a purchase is pending. Purchase asserts it is null, RunPurchase polls until a
	/// handler clears it, and BuyShop, BuyTicket, OnShopReceipt and OnShopFailed are the places
	/// that clear it.
	/// </summary>
	private PurchaseCallback purchaseCallback;

	public static NisekoiPurchase Instance
	{
		get
		{
			// Reuses a GameObject with the derived name if one exists, so a lost reference does
			// not add a second host object.
			if (instance == null)
			{
				GameObject game_object = GameObject.Find($"__{typeof(NisekoiPurchase)}__");
				if (game_object == null)
				{
					game_object = new GameObject();
				}
				game_object.hideFlags = HideFlags.None;
				game_object.name = $"__{typeof(NisekoiPurchase)}__";
				instance = game_object.GetComponent<NisekoiPurchase>();
				if (instance == null)
				{
					instance = game_object.AddComponent<NisekoiPurchase>();
				}
				// Init runs every time the instance is rebuilt; its initialized guard is what
				// stops repeated table building once the plugin has answered.
				instance.Init();
				UnityEngine.Object.DontDestroyOnLoad(game_object);
			}
			return instance;
		}
	}

	public string[] ProductIds => productIds;

	public string GooglePlayPublicKey
	{
		get
		{
			string key = string.Empty;
			key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			return key;
		}
	}

	/// <summary>
	/// Builds productIds and productInfos from the masters and then hands this handler to
	/// PLPurchase.Create. It always returns null, so callers must use WaitInit to know when
	/// products are ready.
	/// </summary>
	private YieldInstruction Init()
	{
		if (!initialized)
		{
			List<string> ids = new List<string>();
			Dictionary<string, ProductInfo> new_info = new Dictionary<string, ProductInfo>();
			ShopMaster[] shops = Enumerable.ToArray(MasterData.GetMasters<ShopMaster>());
			{
				int i = 0;
				int count = ((Array)shops).Length;
				for (; i < count; i = checked(i + 1))
				{
					ids.Add(shops[i].product_id);
					new_info.Add(shops[i].product_id, new ProductInfo(shops[i].shop_master_id, ProductType.Shop));
				}
			}
			TicketPackMaster[] ticket_packs = Enumerable.ToArray(MasterData.GetMasters<TicketPackMaster>());
			{
				int i = 0;
				int count = ((Array)ticket_packs).Length;
				for (; i < count; i = checked(i + 1))
				{
					ids.Add(ticket_packs[i].product_id);
					new_info.Add(ticket_packs[i].product_id, new ProductInfo(ticket_packs[i].ticket_pack_master_id, ProductType.TicketPack));
				}
			}
			productIds = ids.ToArray();
			productInfos = new_info;
			PLPurchase.Create(this);
		}
		return null;
	}

	/// <summary>
	/// Gives callers a yieldable that completes only after the plugin has reported products.
	/// </summary>
	public YieldInstruction WaitInit()
	{
		return StartCoroutine(WaitForInit());
	}

	internal IEnumerator WaitForInit()
	{
		while (!initialized)
		{
			yield return null;
		}
	}

	public bool Initialized => initialized;

	public void OnShopReceiveProducts(PLPurchaseProduct[] products)
	{
		// The flag is set before the checks, so a null or empty product list still ends
		// WaitForInit; those cases are only logged.
		initialized = true;
		if (RuntimeServices.op_Equality((Array)products, (Array)null))
		{
			string text = "products == null".ToString();
			Debug.LogWarning(text);
		}
		else if (((Array)products).Length == 0)
		{
			string text2 = "products.Length == 0".ToString();
			Debug.LogWarning(text2);
		}
		else
		{
			string text3 = "finish initialize".ToString();
			Debug.Log(text3);
		}
	}

	/// <summary>
	/// Routes a successful store receipt. A product id missing from productInfos falls through to
	/// the callback with success true and a null request.
	/// </summary>
	public IEnumerator OnShopReceipt(string receipt, string productId, object purchaseHandle)
	{
		string text = "Successed!! receipt = " + receipt;
		Debug.Log(text);
		string text2 = "productId = " + productId;
		Debug.Log(text2);
		if (productInfos.ContainsKey(productId))
		{
			if (productInfos[productId].type == ProductType.Shop)
			{
				// The nested coroutine already invoked and cleared the callback, so this method
				// exits here.
				yield return StartCoroutine(BuyShop(productInfos[productId].id, receipt, productId, purchaseHandle));
				yield break;
			}
			else if (productInfos[productId].type == ProductType.TicketPack)
			{
				yield return StartCoroutine(BuyTicket(productInfos[productId].id, receipt, productId, purchaseHandle));
				yield break;
			}
		}
		if (purchaseCallback != null)
		{
			yield return StartCoroutine(purchaseCallback(true, null));
		}
		purchaseCallback = null;
	}

	/// <summary>
	/// Sends the shop master id and receipt to the server. In local master mode, a successful
	/// request gets a built response of item_num items of the shop's item master id. Their data ids
	/// are the player's next item id plus the index, so item_num 3 gives n, n+1 and n+2.
	/// </summary>
	private IEnumerator BuyShop(int shop_master_id, string receipt, string productId, object purchaseHandle)
	{
		ApiBuyShop request = new ApiBuyShop();
		request.ShopMasterId = shop_master_id;
		request.Receipt = receipt;
		yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
		if (DataManager.IsLocalMaserMode && request.IsSuccesed)
		{
			ShopMaster shop_master = MasterData.GetMaster<ShopMaster>(shop_master_id);
			ApiBuyShop.SvResponse response = new ApiBuyShop.SvResponse();
			response.ItemDataUpdate = new ItemData[shop_master.item_num];
			int index = 0;
			int item_num = shop_master.item_num;
			int step = 1;
			if (item_num < index)
			{
				step = -1;
			}
			while (index != item_num)
			{
				int i = index;
				index += step;
				response.ItemDataUpdate[i] = new ItemData();
				response.ItemDataUpdate[i].item_master_id = shop_master.item_master_id;
				response.ItemDataUpdate[i].item_data_id = Player.GetInstance().GetItemDataNewDataId() + i;
				response.ItemDataUpdate[i].status = 1;
				response.ItemDataUpdate[i].getdate = DateTime.Now;
			}
			request.SetDebugResponse(response);
		}
		// A response must carry ItemDataUpdate or an AssertionFailedException is thrown; the other
		// sections are optional. Items, costumes and voices are replaced with SetData, while
		// tickets are appended with AddData.
		if (request.IsSuccesed)
		{
			ApiBuyShop.SvResponse response2 = request.Response;
			string message = "Empty ItemDataUpdate!".ToString();
			if (response2.ItemDataUpdate == null)
			{
				throw new AssertionFailedException(message);
			}
			if (response2.ItemDataUpdate != null)
			{
				int itemIndex = 0;
				ItemData[] itemDataUpdate = response2.ItemDataUpdate;
				int itemCount = ((Array)itemDataUpdate).Length;
				for (; itemIndex < itemCount; itemIndex = checked(itemIndex + 1))
				{
					PlayerData.SetData(itemDataUpdate[itemIndex]);
				}
			}
			if (response2.HeroinCostumeDataUpdate != null)
			{
				int costumeIndex = 0;
				HeroinCostumeData[] heroinCostumeDataUpdate = response2.HeroinCostumeDataUpdate;
				int costumeCount = ((Array)heroinCostumeDataUpdate).Length;
				for (; costumeIndex < costumeCount; costumeIndex = checked(costumeIndex + 1))
				{
					PlayerData.SetData(heroinCostumeDataUpdate[costumeIndex]);
				}
			}
			if (response2.HeroinVoiceDataUpdate != null)
			{
				int voiceIndex = 0;
				HeroinVoiceData[] heroinVoiceDataUpdate = response2.HeroinVoiceDataUpdate;
				int voiceCount = ((Array)heroinVoiceDataUpdate).Length;
				for (; voiceIndex < voiceCount; voiceIndex = checked(voiceIndex + 1))
				{
					PlayerData.SetData(heroinVoiceDataUpdate[voiceIndex]);
				}
				// The voice refresh runs only when a gStatus instance exists.
				gStatus gstatus = gStatus.GetInstance();
				if ((bool)gstatus)
				{
					gstatus.RefreshVoice();
				}
			}
			if (response2.TicketDataUpdate != null)
			{
				int ticketIndex = 0;
				TicketData[] ticketDataUpdate = response2.TicketDataUpdate;
				int ticketCount = ((Array)ticketDataUpdate).Length;
				for (; ticketIndex < ticketCount; ticketIndex = checked(ticketIndex + 1))
				{
					PlayerData.AddData(ticketDataUpdate[ticketIndex]);
				}
			}
			// Consume and the purchase record happen only after the server accepted the receipt,
			// so a failed request leaves the receipt unconsumed here.
			Instance.Consume(receipt, purchaseHandle);
			Config.instance.PurchaseUpdate(productId);
		}
		// The callback is told true even when the request failed, so callers have to check
		// request.IsSuccesed themselves.
		if (purchaseCallback != null)
		{
			yield return StartCoroutine(purchaseCallback(true, request));
			purchaseCallback = null;
		}
	}

	/// <summary>
	/// Sends the ticket pack id and receipt. In local master mode it builds 10 tickets from the
	/// masters whose heroin_type equals the pack id. It first makes 3 picks with repetition from
	/// the rarity 5 list, if that list is non-empty, and fills the rest from the rarity 3 or rarity
	/// 4 list.
	/// </summary>
	private IEnumerator BuyTicket(int ticket_pack_master_id, string receipt, string productId, object purchaseHandle)
	{
		ApiBuyTicket request = new ApiBuyTicket();
		request.Receipt = receipt;
		request.TicketPackMasterId = ticket_pack_master_id;
		yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
		if (DataManager.IsLocalMaserMode && request.IsSuccesed)
		{
			ApiBuyTicket.SvResponse response = new ApiBuyTicket.SvResponse();
			response.TicketDataUpdate = new TicketData[10];
			ArrayList ticketList = new ArrayList();
			ArrayList rareList = new ArrayList();
			ArrayList highRareList = new ArrayList();
			ArrayList superRareList = new ArrayList();
			Dictionary<int, BasicMasterData> ticketMasters = MasterData.GetMastersDictionary<TicketMaster>();
			foreach (TicketMaster ticket in ticketMasters.Values)
			{
				if (ticket.heroin_type == ticket_pack_master_id)
				{
					if (ticket.rarity == 3)
					{
						rareList.Add(ticket.ticket_master_id);
					}
					if (ticket.rarity == 4)
					{
						highRareList.Add(ticket.ticket_master_id);
					}
					if (ticket.rarity == 5)
					{
						superRareList.Add(ticket.ticket_master_id);
					}
				}
			}
			if (superRareList.Count > 0)
			{
				for (int i = 0; i < 3; i++)
				{
					ticketList.Add(superRareList[UnityEngine.Random.Range(0, superRareList.Count)]);
				}
			}
			while (ticketList.Count < 10)
			{
				// The integer Random.Range excludes its upper bound and returns 0 or 1, which
				// gives each fill an even chance between the two lists.
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					ticketList.Add(rareList[UnityEngine.Random.Range(0, rareList.Count)]);
				}
				else
				{
					ticketList.Add(highRareList[UnityEngine.Random.Range(0, highRareList.Count)]);
				}
			}
			int index = 0;
			int count = ticketList.Count;
			int step = 1;
			if (count < index)
			{
				step = -1;
			}
			while (index != count)
			{
				int slot = index;
				index += step;
				response.TicketDataUpdate[slot] = new TicketData();
				// Data ids are the player's next action card id plus the slot, for example n
				// through n+9 for a full pack.
				response.TicketDataUpdate[slot].ticket_data_id = Player.GetInstance().GetActionCardNewId() + slot;
				response.TicketDataUpdate[slot].ticket_master_id = RuntimeServices.UnboxInt32(ticketList[slot]);
				response.TicketDataUpdate[slot].status = 1;
			}
			request.SetDebugResponse(response);
		}
		if (request.IsSuccesed)
		{
			// Unlike BuyShop, tickets and items are both appended with AddData, and
			// TicketDataUpdate is read without a null check.
			ApiBuyTicket.SvResponse response2 = request.Response;
			int ticketIndex = 0;
			TicketData[] ticketDataUpdate = response2.TicketDataUpdate;
			int ticketCount = ((Array)ticketDataUpdate).Length;
			for (; ticketIndex < ticketCount; ticketIndex = checked(ticketIndex + 1))
			{
				PlayerData.AddData(ticketDataUpdate[ticketIndex]);
			}
			if (response2.ItemDataUpdate != null)
			{
				int itemIndex = 0;
				ItemData[] itemDataUpdate = response2.ItemDataUpdate;
				int itemCount = ((Array)itemDataUpdate).Length;
				for (; itemIndex < itemCount; itemIndex = checked(itemIndex + 1))
				{
					PlayerData.AddData(itemDataUpdate[itemIndex]);
				}
			}
			if (response2.HeroinCostumeDataUpdate != null)
			{
				int costumeIndex = 0;
				HeroinCostumeData[] heroinCostumeDataUpdate = response2.HeroinCostumeDataUpdate;
				int costumeCount = ((Array)heroinCostumeDataUpdate).Length;
				for (; costumeIndex < costumeCount; costumeIndex = checked(costumeIndex + 1))
				{
					PlayerData.SetData(heroinCostumeDataUpdate[costumeIndex]);
				}
			}
			if (response2.HeroinVoiceDataUpdate != null)
			{
				int voiceIndex = 0;
				HeroinVoiceData[] heroinVoiceDataUpdate = response2.HeroinVoiceDataUpdate;
				int voiceCount = ((Array)heroinVoiceDataUpdate).Length;
				for (; voiceIndex < voiceCount; voiceIndex = checked(voiceIndex + 1))
				{
					PlayerData.SetData(heroinVoiceDataUpdate[voiceIndex]);
				}
				gStatus gstatus = gStatus.GetInstance();
				if ((bool)gstatus)
				{
					gstatus.RefreshVoice();
				}
			}
			Instance.Consume(receipt, purchaseHandle);
			Config.instance.PurchaseUpdate(productId);
		}
		if (purchaseCallback != null)
		{
			yield return StartCoroutine(purchaseCallback(true, request));
			purchaseCallback = null;
		}
	}

	public void OnShopConsumeSuccesed(string json)
	{
		string text = "ConsumeSuccesed!! = " + json;
		Debug.Log(text);
	}

	public void OnShopConsumeFailed(string error)
	{
		string text = "ConsumeFailed!! = " + error;
		Debug.Log(text);
	}

	/// <summary>
	/// Reports the failure to the pending callback through the OnShopFailed coroutine.
	/// </summary>
	public void OnShopFail(string productId)
	{
		string text = "Failed!! = " + productId;
		Debug.Log(text);
		StartCoroutine(OnShopFailed());
	}

	/// <summary>
	/// Refuses a second purchase while one is pending. It returns null, so completion is signalled
	/// only through the callback.
	/// </summary>
	public YieldInstruction Purchase(string productId, PurchaseCallback callback)
	{
		if (!(purchaseCallback == null))
		{
			throw new AssertionFailedException("purchaseCallback == null");
		}
		StartCoroutine(RunPurchase(productId, callback));
		return null;
	}

	private IEnumerator RunPurchase(string productId, PurchaseCallback callback)
	{
		// The callback is stored before the plugin is asked to buy, so the receipt and failure
		// handlers can find it.
		purchaseCallback = callback;
		if (!(PLPurchase.Instance != null))
		{
			throw new AssertionFailedException("PLPurchase.Instance != null");
		}
		PLPurchase.Instance.Purchase(productId);
		// This coroutine ends once a handler has invoked and cleared the callback.
		while (purchaseCallback != null)
		{
			yield return null;
		}
	}

	public void Consume(string receipt, object purchaseHandle)
	{
		PLPurchase.Instance.Consume(receipt, purchaseHandle);
	}

	public PLPurchaseProduct GetProductDetail(string productId)
	{
		return PLPurchase.Instance.GetProductDetail(productId);
	}

	internal IEnumerator OnShopFailed()
	{
		// Invokes the pending callback with false and no request, then clears it so the next
		// Purchase passes its assertion.
		yield return StartCoroutine(purchaseCallback(false, null));
		purchaseCallback = null;
	}

	public static int ParsePrice(PLPurchaseProduct pp)
	{
		return ParsePrice(pp.Price);
	}

	/// <summary>
	/// Keeps only the characters that parse as single digits and parses the result. For example
	/// "$0.99" becomes "099", which parses to 99, and "¥1,200" gives 1200. A string with no digits,
	/// or one whose digits exceed int range, returns 0.
	/// </summary>
	public static int ParsePrice(string price)
	{
		string numeric_price = string.Empty;
		int price_int2 = default(int);
		foreach (char c in price)
		{
			int price_int = default(int);
			if (int.TryParse(c.ToString(), out price_int))
			{
				// Appends the digit character to the accumulated string.
				numeric_price = RuntimeServices.op_Addition(numeric_price, c);
			}
		}
		if (!int.TryParse(numeric_price, out price_int2))
		{
			return 0;
		}
		return price_int2;
	}
}
