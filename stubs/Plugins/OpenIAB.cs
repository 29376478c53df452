// Stand-in for the OpenIAB 0.4 Unity plug-in (OnePF, in-app billing): a local store. Billing is supported,
// product details come from openiab_catalogue.json beside the assemblies, every purchase fails (not paid)
// unless a test sets OpenIAB.TestMakePurchasesSucceed. Answers reach the game through OpenIABEventManager
// on a later frame, as the native plug-in's messages would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace OnePF
{
	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public static class OpenIAB
	{
		/// Only a test sets this: purchases of catalogue SKUs then succeed instead of failing.
		internal static bool TestMakePurchasesSucceed;

		/// File name of the product catalogue, looked up in the application's base folder.
		public const string CatalogueFile = "openiab_catalogue.json";

		static readonly Dictionary<string, string> skuToStoreSku = new Dictionary<string, string>();
		static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
		static bool initialized;
		static int orderCount;

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			if (storeName == OpenIAB_Android.STORE_GOOGLE) skuToStoreSku[sku] = storeSku;
		}

		public static void init(Dictionary<string, string> storeKeys)
		{
			if (storeKeys == null || !storeKeys.ContainsKey(OpenIAB_Android.STORE_GOOGLE))
			{
				OpenIABEventManager.Post(() => OpenIABEventManager.RaiseBillingNotSupported("no key for " + OpenIAB_Android.STORE_GOOGLE));
				return;
			}
			initialized = true;
			OpenIABEventManager.Post(OpenIABEventManager.RaiseBillingSupported);
		}

		/// Details of the asked SKUs found in the catalogue, and the purchases not yet consumed.
		public static void queryInventory(string[] skus)
		{
			if (!initialized) { OpenIABEventManager.Post(() => OpenIABEventManager.RaiseQueryInventoryFailed("billing is not initialized")); return; }
			string error;
			Dictionary<string, SkuDetails> catalogue = LoadCatalogue(out error);
			if (catalogue == null) { OpenIABEventManager.Post(() => OpenIABEventManager.RaiseQueryInventoryFailed(error)); return; }
			var inventory = new Inventory();
			foreach (string sku in skus ?? new string[0])
			{
				SkuDetails details;
				if (sku != null && catalogue.TryGetValue(StoreSku(sku), out details))
					inventory.AddSkuDetails(new SkuDetails(sku, details.Price, details.Title, details.Description));
			}
			foreach (Purchase purchase in owned.Values) inventory.AddPurchase(purchase);
			OpenIABEventManager.Post(() => OpenIABEventManager.RaiseQueryInventorySucceeded(inventory));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			string error = PurchaseRefusal(sku);
			if (error != null)
			{
				OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseFailed(error));
				return;
			}
			orderCount++;
			var purchase = new Purchase(sku, "order." + orderCount.ToString("D6"), Guid.NewGuid().ToString("N"),
				developerPayload ?? "", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			owned[sku] = purchase;
			OpenIABEventManager.Post(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
		}

		/// Why a purchase of sku fails; null only when a test has switched purchases on.
		static string PurchaseRefusal(string sku)
		{
			if (!initialized) return "billing is not initialized";
			string error;
			Dictionary<string, SkuDetails> catalogue = LoadCatalogue(out error);
			if (catalogue == null) return error;
			if (sku == null || !catalogue.ContainsKey(StoreSku(sku))) return "unknown SKU " + sku;
			if (owned.ContainsKey(sku)) return "item already owned: " + sku;
			if (!TestMakePurchasesSucceed) return "purchase not completed: the store stand-in takes no payment (" + sku + ")";
			return null;
		}

		public static void consumeProduct(Purchase purchase)
		{
			string error = null;
			if (purchase == null) error = "no purchase to consume";
			else if (!owned.ContainsKey(purchase.Sku) || owned[purchase.Sku].Token != purchase.Token) error = "item not owned: " + purchase.Sku;
			if (error != null)
			{
				OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumePurchaseFailed(error));
				return;
			}
			owned.Remove(purchase.Sku);
			OpenIABEventManager.Post(() => OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase));
		}

		/// For tests: forgets the store's state (owned purchases, mappings, init, queued answers, the switch)
		/// and the plug-in's listeners, as a fresh start of the program would.
		public static void TestReset()
		{
			TestMakePurchasesSucceed = false;
			skuToStoreSku.Clear();
			owned.Clear();
			initialized = false;
			OpenIABEventManager.ClearPending();
			OpenIABEventManager.ClearListeners();
		}

		static string StoreSku(string sku)
		{
			string storeSku;
			return skuToStoreSku.TryGetValue(sku, out storeSku) ? storeSku : sku;
		}

		/// The catalogue: a JSON array of {"sku", "price", "title", "description"}; null (and the error) when unreadable.
		static Dictionary<string, SkuDetails> LoadCatalogue(out string error)
		{
			var result = new Dictionary<string, SkuDetails>();
			string path = Path.Combine(AppContext.BaseDirectory, CatalogueFile);
			error = null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					foreach (JsonElement e in doc.RootElement.EnumerateArray())
					{
						string sku = e.GetProperty("sku").GetString();
						result[sku] = new SkuDetails(sku, e.GetProperty("price").GetString(),
							Text(e, "title"), Text(e, "description"));
					}
				}
			}
			catch (Exception e)
			{
				error = "cannot read " + path + ": " + e.Message;
				return null;
			}
			return result;
		}

		static string Text(JsonElement e, string name)
		{
			JsonElement value;
			return e.TryGetProperty(name, out value) ? value.GetString() : "";
		}
	}

	/// Receives the store's answers and raises them as events in its Update, one frame after they were made.
	public class OpenIABEventManager : MonoBehaviour
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		// Answers wait here until a manager's Update runs (they wait while no manager exists).
		static readonly Queue<Action> pending = new Queue<Action>();

		internal static void Post(Action answer) { pending.Enqueue(answer); }
		internal static void ClearPending() { pending.Clear(); }

		/// The listeners end with the app's process (a test starting the app afresh calls this).
		public static void ClearListeners()
		{
			billingSupportedEvent = null; billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null; purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
		}

		void Update()
		{
			// Answers posted while these run are raised on the next frame.
			for (int n = pending.Count; n > 0 && pending.Count > 0; n--)
				pending.Dequeue()();
		}

		internal static void RaiseBillingSupported() { Debug.Log("OpenIAB: billing supported"); billingSupportedEvent?.Invoke(); }
		internal static void RaiseBillingNotSupported(string error) { Debug.Log("OpenIAB: billing not supported: " + error); billingNotSupportedEvent?.Invoke(error); }
		internal static void RaiseQueryInventorySucceeded(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
		internal static void RaiseQueryInventoryFailed(string error) { Debug.Log("OpenIAB: query inventory failed: " + error); queryInventoryFailedEvent?.Invoke(error); }
		internal static void RaisePurchaseSucceeded(Purchase purchase) { Debug.Log("OpenIAB: purchase succeeded: " + purchase.Sku); purchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaisePurchaseFailed(string error) { Debug.Log("OpenIAB: purchase failed: " + error); purchaseFailedEvent?.Invoke(error); }
		internal static void RaiseConsumePurchaseSucceeded(Purchase purchase) { Debug.Log("OpenIAB: consumed " + purchase.Sku); consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void RaiseConsumePurchaseFailed(string error) { Debug.Log("OpenIAB: consume failed: " + error); consumePurchaseFailedEvent?.Invoke(error); }
	}

	public class Inventory
	{
		readonly Dictionary<string, SkuDetails> skuMap = new Dictionary<string, SkuDetails>();
		readonly Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();

		internal void AddSkuDetails(SkuDetails details) { skuMap[details.Sku] = details; }

		public SkuDetails GetSkuDetails(string sku)
		{
			SkuDetails details;
			return sku != null && skuMap.TryGetValue(sku, out details) ? details : null;
		}

		public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchaseMap.Values); }
		public List<string> GetAllOwnedSkus() { return new List<string>(purchaseMap.Keys); }
		public void AddPurchase(Purchase purchase) { purchaseMap[purchase.Sku] = purchase; }
		public void ErasePurchase(string sku) { purchaseMap.Remove(sku); }

		public override string ToString()
		{
			return "{skus: [" + string.Join(", ", skuMap.Keys) + "], purchases: [" + string.Join(", ", purchaseMap.Keys) + "]}";
		}
	}

	public class SkuDetails
	{
		public string Sku { get; private set; }
		public string Price { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }

		internal SkuDetails(string sku, string price, string title, string description)
		{
			Sku = sku; Price = price; Title = title; Description = description;
		}
	}

	public class Purchase
	{
		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public string Sku { get; private set; }
		public string OrderId { get; private set; }
		public string Token { get; private set; }
		public string DeveloperPayload { get; private set; }
		public long PurchaseTime { get; private set; }
		/// The store's receipt as JSON (what the store would sign).
		public string OriginalJson { get; private set; }
		/// Empty: the stand-in store holds no signing key.
		public string Signature { get; private set; }

		internal Purchase(string sku, string orderId, string token, string developerPayload, long purchaseTime)
		{
			Sku = sku; OrderId = orderId; Token = token; DeveloperPayload = developerPayload; PurchaseTime = purchaseTime;
			OriginalJson = JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "orderId", orderId }, { "productId", sku }, { "purchaseTime", purchaseTime },
				{ "purchaseState", 0 }, { "developerPayload", developerPayload }, { "purchaseToken", token } }, jsonOptions);
			Signature = "";
		}

		public string Serialize()
		{
			return JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "itemType", "inapp" }, { "orderId", OrderId }, { "sku", Sku }, { "purchaseTime", PurchaseTime },
				{ "purchaseState", 0 }, { "developerPayload", DeveloperPayload }, { "token", Token },
				{ "originalJson", OriginalJson }, { "signature", Signature }, { "appstoreName", OpenIAB_Android.STORE_GOOGLE } }, jsonOptions);
		}

		public override string ToString() { return "Purchase(" + Sku + ", " + OrderId + ")"; }
	}
}
