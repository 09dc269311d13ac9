// Stand-in for the Java billing plug-in jp.garvetra.kyoshin.plugin.PurchaseService (reached through AndroidJavaObject
// by PurchaseServiceAndroid). The store answers through UnitySendMessage with the JSON PurchaseResultAndroid reads.
// Nothing is ever bought: a launched purchase ends {"result":false} (cancelled), as when the user backs out of the
// store. Only a test may set testAnswerPaid, which makes launchPurchase answer paid and keep the item in the
// (process-wide) inventory until it is consumed. The store's catalogue (what the developer console would hold) names
// the products on sale with their price; it matches the server stand-in's billing.GetPurchases (data/shop.json).
using System;
using System.Collections.Generic;
using com.unity3d.player;

namespace jp.garvetra.kyoshin.plugin
{
	public class PurchaseService
	{
		/// <summary>For tests only: when true, launchPurchase answers paid.</summary>
		public static bool testAnswerPaid;

		/// <summary>The store's catalogue: product id -> price in yen. Ids the store does not know are left out of the answer.</summary>
		static readonly Dictionary<string, int> s_catalogue = new Dictionary<string, int>
		{
			{ "jp.garvetra.kyoshin.stone_50", 120 }, { "jp.garvetra.kyoshin.stone_300", 600 }, { "jp.garvetra.kyoshin.stone_1000", 1800 },
		};

		static readonly List<Dictionary<string, object>> s_inventory = new List<Dictionary<string, object>>();
		static int s_orderNo;

		bool m_setup;
		List<object> m_products = new List<object>();

		static void Answer(string gameObjectName, string methodName, Dictionary<string, object> answer)
		{
			UnityPlayer.UnitySendMessage(gameObjectName, methodName, MiniJSON.Json.Serialize(answer));
		}

		static IDictionary<string, object> Param(string json) { return MiniJSON.Json.Deserialize(json) as IDictionary<string, object> ?? new Dictionary<string, object>(); }

		public bool isEnableService() { return m_setup; }
		public bool isAvailableService() { return true; }

		public void startSetup(string gameObjectName, string methodName, string json)
		{
			m_setup = true;
			Answer(gameObjectName, methodName, new Dictionary<string, object> { { "result", true } });
		}

		public void requestProducts(string gameObjectName, string methodName, string json)
		{
			object ids;
			m_products = new List<object>();
			if (Param(json).TryGetValue("products", out ids) && ids is List<object>)
			{
				foreach (var id in (List<object>)ids)
				{
					int price;
					if (id is string && s_catalogue.TryGetValue((string)id, out price))
						m_products.Add(new Dictionary<string, object> { { "productId", id }, { "title", id }, { "description", string.Empty }, { "priceNumber", price }, { "currencyCode", "JPY" } });
				}
			}
			Answer(gameObjectName, methodName, new Dictionary<string, object> { { "result", true }, { "products", m_products } });
		}

		public string getProducts() { return MiniJSON.Json.Serialize(m_products); }

		public void launchPurchase(string gameObjectName, string methodName, string json)
		{
			if (!testAnswerPaid) { Answer(gameObjectName, methodName, new Dictionary<string, object> { { "result", false } }); return; }
			var param = Param(json);
			object productId, nonce;
			param.TryGetValue("productId", out productId);
			param.TryGetValue("nonce", out nonce);
			var orderId = "GPA.0000-" + (++s_orderNo);
			var token = Guid.NewGuid().ToString("N");
			var receipt = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "orderId", orderId }, { "productId", productId }, { "purchaseState", 0 }, { "developerPayload", nonce }, { "purchaseToken", token } });
			var item = new Dictionary<string, object> { { "orderId", orderId }, { "itemType", "inapp" }, { "signature", string.Empty }, { "state", 0 }, { "productId", productId }, { "nonce", nonce }, { "receipt", receipt }, { "token", token } };
			s_inventory.Add(item);
			Answer(gameObjectName, methodName, new Dictionary<string, object> { { "result", true }, { "purchase", item } });
		}

		public void consumeProduct(string gameObjectName, string methodName, string json)
		{
			object token;
			Param(json).TryGetValue("token", out token);
			int removed = s_inventory.RemoveAll(i => Equals(i["token"], token));
			Answer(gameObjectName, methodName, new Dictionary<string, object> { { "result", removed > 0 } });
		}

		public void queryInventory(string gameObjectName, string methodName)
		{
			Answer(gameObjectName, methodName, new Dictionary<string, object> { { "result", true }, { "inventory", new List<object>(s_inventory) } });
		}

		public string getInventory() { return MiniJSON.Json.Serialize(s_inventory); }
	}
}
