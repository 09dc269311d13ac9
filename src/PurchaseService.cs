/*
 * Runs in-app purchasing as a singleton that survives scene loads: static entry points check the
 * instance and setup state, then start coroutines that wait on a native store component added in
 * Awake and on a caller-supplied content object. Setup must run first; every other store operation
 * fails through SetupCheck until the native side reports it is set up. A purchase fetches products
 * if none are cached, lets the content side check a spending limit and register the order, opens
 * the store flow, then runs the same completion path ConsumeProduct uses: content grants the item,
 * then the native side consumes it. The m_busy flag makes the purchase, completion and inventory
 * coroutines wait for one another. Results return through Exec, which fires a callback once and
 * only while its owner object exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


/// <summary>
/// 課金システム
/// </summary>
public class PurchaseService : MonoBehaviour
{
	/// <summary>
	/// Returns the cached instance, or searches the loaded scenes for one and caches it; the result
	/// can still be null, which callers test through Unity's object-to-bool conversion, false for
	/// null or destroyed objects.
	/// </summary>
	static PurchaseService Instance
	{
		get
		{
			if (s_instance == null) { s_instance = FindObjectOfType(typeof(PurchaseService)) as PurchaseService; }
			return s_instance;
		}
	}

	void Awake()
	{
		// Only the first instance to wake becomes the singleton; DontDestroyOnLoad keeps this
		// object, its native component and its running coroutines alive across scene loads.
		if (s_instance == null) { s_instance = this; }
		DontDestroyOnLoad(gameObject);

		m_native = gameObject.AddComponent<PurchaseServiceAndroid>();
	}

	void OnDestroy()
	{
		m_native.Terminate();
		m_content = null;
	}

	//-------------------------------------------------------
	// Setup
	//-------------------------------------------------------

	/// <summary>
	/// インスタンスをセットアップ
	/// </summary>
	public static void Setup(IPurchaseServiceContent content, UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		// Setup is the one entry point that skips SetupCheck, since setup is what that check
		// requires.
		if (Instance == false) { Exec("Setup", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.InstanceNotFound)); return; }
		Instance.StartCoroutine(Instance.ySetup(content, callbackOwner, callback));
	}
	private IEnumerator ySetup(IPurchaseServiceContent content, UnityEngine.Object callbackOwner, Action<PurchaseResult> callback)
	{
		// Stored for every later step; its public key goes to the native setup.
		m_content = content;

		PurchaseResult result = null;
		m_native.Setup(m_content.base64EncodedPublicKey, (PurchaseResult res) =>
		{
			result = res;
		});
		// A pattern repeated below: the native or content call reports through a lambda, and the
		// coroutine yields each frame until the lambda has set the captured local.
		while (result == null) { yield return null; }

		Exec("Setup", callbackOwner, ref callback, result);
	}

	/// <summary>
	/// インスタンスを初期化
	/// </summary>
	public static void Terminate()
	{
		if (Instance == true) { Instance.m_native.Terminate(); Instance.m_content = null; }
	}

	//-------------------------------------------------------
	// Product
	//-------------------------------------------------------

	/// <summary>
	/// セットアップ完了を調べる
	/// </summary>
	public static bool IsSetup { get { return (Instance != null) && Instance.m_native.IsSetup(); } }

	/// <summary>
	/// 課金サービスが利用可能かどうか調べる
	/// </summary>
	public static bool IsAvailableService { get { return (Instance != null) && Instance.m_native.IsAvailableService(); } }

	/// <summary>
	/// 稼働中かどうかを調べる
	/// </summary>
	public static bool IsBusy { get { return (Instance != null) && Instance.m_busy; } }

	/// <summary>
	/// 商品一覧を取得
	/// </summary>
	public static void RequestProducts(UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		if (SetupCheck(callbackOwner, ref callback) == false) { return; }
		Instance.StartCoroutine(Instance.yRequestProducts(callbackOwner, callback));
	}
	private IEnumerator yRequestProducts(UnityEngine.Object callbackOwner, Action<PurchaseResult> callback)
	{
		// Clearing the cache first makes GetProductList return an empty list while the request
		// runs, and keeps it empty if the store returns no product list.
		m_productList = null;

		//APIのレスポンス待ち（コールバックで商品ID一覧のみを受け取る）
		List<string> productIDList = null;
		bool wait = true;
		// The content object supplies the IDs to ask the store about; handing back null ends the
		// request with ErrorClient.
		m_content.GetProductIDList((List<string> _productIDList) =>
		{
			productIDList = _productIDList;
			wait = false;
		});
		while (wait == true) { yield return null; }

		//利用者側でエラーがあったとき
		if (productIDList == null) { Exec("RequestProduct", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.ErrorClient)); yield break; }

		//ストアから商品情報一式を取得
		PurchaseResult result = null;
		m_native.RequestProducts(productIDList, (PurchaseResult res) =>
		{
			result = res;
		});
		while (result == null) { yield return null; }

		//ストア側の商品情報を保持しておく
		if (result.productList != null) { m_productList = result.productList; }

		Exec("RequestProduct", callbackOwner, ref callback, result);
	}

	/// <summary>
	/// 以前取得した商品一覧があればそれを取得
	/// </summary>
	public static List<PurchaseProduct> GetProductList()
	{
		// Returns the cached list object itself, or a fresh empty list when there is no instance
		// or no cache, so callers never get null.
		return (Instance == null) || (Instance.m_productList == null) ? new List<PurchaseProduct>() : Instance.m_productList;
	}

	//-------------------------------------------------------
	// Purchase
	//-------------------------------------------------------

	/// <summary>
	/// 指定の商品を購入
	/// </summary>
	public static void Purchase(PurchaseProduct product, UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		if (SetupCheck(callbackOwner, ref callback) == false) { return; }

		// A new purchase is refused while the native side reports an unconsumed item, so that item
		// must be consumed first, for example through ConsumeProduct or RestartInventory.
		if (HasInventory == true) { Exec("Purchase", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.HasInventory)); return; }

		Instance.StartCoroutine(Instance.yPurchase(product, callbackOwner, callback));
	}
	private IEnumerator yPurchase(PurchaseProduct product, UnityEngine.Object callbackOwner, Action<PurchaseResult> callback)
	{
		//稼働中のとき完了を待つ
		while (m_busy == true) { yield return null; }

		//商品情報が無いとき
		PurchaseResult result = null;
		// Fetches products when none are cached; this is passed as the owner because Exec drops
		// callbacks whose owner is null, and the lambda must run to set result. A missing or
		// failed result is passed to the caller and ends the purchase.
		if (m_productList == null)
		{
			result = null;
			yield return StartCoroutine(yRequestProducts(this, (PurchaseResult res) =>
			{
				result = res;
			}));
			//取得できているはずだと思うが念の為チェック
			if ((result == null) || (result.isSuccess == false)) { Exec("Purchase", callbackOwner, ref callback, result); yield break; }
		}

		//利用者側の商品情報を最新にしておく
		product = m_productList.Find((PurchaseProduct i) => { return (i.productID == product.productID); });

		//不正な商品が渡ってきたとき
		if (product == null) { Exec("Purchase", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.UnknownProduct)); yield break; }

		//利用者側で課金処理
		string nonce = string.Empty;
		// By here product is the cached store entry with the same ID, so its price comes from the
		// store. A nonzero limit is enforced: with limit 5000, total 4500 and price 600, 4500 +
		// 600 = 5100 exceeds 5000 and the purchase ends with PaymentOver; limit 0 disables the
		// check.
		if (m_content != null)
		{
			//上限リミットがあるとき上限設定を調べる
			if ((m_content.GetPaymentLimit() != 0) &&
				((product.price + m_content.GetPaymentTotal()) > m_content.GetPaymentLimit()))
			{
				Exec("Purchase", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.PaymentOver)); yield break;
			}

			m_busy = true;//稼働中

			//APIのレスポンス待ち
			bool wait = true;
			bool isSuccess = false;
			// The nonce returned here is handed to the store purchase; without a content object
			// this step is skipped and the nonce stays string.Empty.
			m_content.PurchaseRegister(product, (bool success, string _nonce) =>
			{
				wait = false;
				isSuccess = success;
				nonce = _nonce;
			});
			while (wait == true) { yield return null; }

			// Clearing m_busy and setting it again below happens with no yield between, so no
			// waiting coroutine can run between registration and the store purchase.
			m_busy = false;//稼働終了

			//利用者側処理に失敗したとき
			if (isSuccess == false) { Exec("Purchase", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.ErrorClient)); yield break; }
		}

		m_busy = true;//稼働中

		//ストア画面で購入処理
		result = null;
		m_native.LaunchPurchase(product, nonce, (PurchaseResult res) =>
		{
			result = res;
		});
		while (result == null) { yield return null; }

		// A failure, or success without a purchased item, is reported as is; otherwise the
		// caller's callback receives the result of the completion path instead.
		m_busy = false;//稼働終了

		//購入に失敗したとき
		if ((result.isSuccess == false) || (result.purchaseItem == null)) { Exec("Purchase", callbackOwner, ref callback, result); yield break; }

		//利用者側で課金完了処理
		yield return StartCoroutine(yPurchaseComplete(result.purchaseItem, callbackOwner, callback));
	}

	/// <summary>
	/// 消費型アイテムの消費
	/// </summary>
	public static void ConsumeProduct(PurchaseItem purchaseItem, UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		if (SetupCheck(callbackOwner, ref callback) == false) { return; }

		Instance.StartCoroutine(Instance.yPurchaseComplete(purchaseItem, callbackOwner, callback));
	}
	/// <summary>
	/// Content is told first so it can grant the item; the native consume runs only if content
	/// reports success, so on a client failure the purchase is not consumed here.
	/// </summary>
	private IEnumerator yPurchaseComplete(PurchaseItem purchaseItem, UnityEngine.Object callbackOwner, Action<PurchaseResult> callback)
	{
		while (m_busy == true) { yield return null; }

		//利用者側で課金完了処理
		if (m_content != null)
		{
			m_busy = true;//稼働中

			//APIのレスポンス待ち
			bool wait = true;
			bool isSuccess = false;
			m_content.PurchaseComplete(purchaseItem, (bool res) =>
			{
				wait = false;
				isSuccess = res;
			});
			while (wait == true) { yield return null; }

			m_busy = false;//稼働終了

			//利用者側処理に失敗したとき
			if (isSuccess == false) { Exec("Consume", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.ErrorClient)); yield break; }
		}

		//消費処理
		m_busy = true;//稼働中

		PurchaseResult result = null;
		m_native.ConsumeProduct(purchaseItem, (PurchaseResult res) =>
		{
			result = res;
		});
		while (result == null) { yield return null; }

		m_busy = false;//稼働終了

		Exec("Consume", callbackOwner, ref callback, result);
	}

	/// <summary>
	/// 課金アイテムを注文しており未消費状態のものがあるかを調べる
	/// サーバと同期が取れてない場合Noと返却してしまうかもしれない
	/// </summary>
	public static bool HasInventory { get { return (Instance != null) && Instance.m_native.HasInventory(); } }

	/// <summary>
	/// 課金アイテムを注文しており未消費状態のものがあるか確認し、復元する
	/// </summary>
	public static void QueryInventory(UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		QueryInventory(false, callbackOwner, callback);
	}

	/// <summary>
	/// ストア側に未消費で残っている課金アイテムをすべて消費に回す
	/// 緊急対応。
	/// </summary>
	public static void RestartInventory(UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		QueryInventory(true, callbackOwner, callback);
	}
	/// <summary>
	/// Shared body of QueryInventory (consume false) and RestartInventory (consume true).
	/// </summary>
	private static void QueryInventory(bool consume, UnityEngine.Object callbackOwner, Action<PurchaseResult> callback)
	{
		if (SetupCheck(callbackOwner, ref callback) == false) { return; }
		Instance.StartCoroutine(Instance.yQueryInventory(consume, callbackOwner, callback));
	}
	private IEnumerator yQueryInventory(bool consume, UnityEngine.Object callbackOwner, Action<PurchaseResult> callback)
	{
		while (m_busy == true) { yield return null; }

		PurchaseResult result = null;
		m_busy = true;//稼働中
		m_native.QueryInventory((PurchaseResult res) =>
		{
			result = res;
		});
		while (result == null) { yield return null; }
		m_busy = false;//稼働終了

		//アイテムの消費
		if ((consume == true) && (result.isSuccess == true) && (result.inventoryList != null))
		{
			// Each non-null item is completed one after another without a callback, so individual
			// outcomes go unreported and the caller only gets the query result; m_busy is already
			// false, so each completion starts at once.
			foreach (var purchaseItem in result.inventoryList)
			{
				if (purchaseItem != null)
				{
					yield return StartCoroutine(yPurchaseComplete(purchaseItem, null, null));
				}
			}
		}

		Exec("QueryInventory", callbackOwner, ref callback, result);
	}

	/// <summary>
	/// 購入済み商品の一覧を取得
	/// 未消費の課金アイテムが対象
	/// </summary>
	public static List<PurchaseItem> GetPurchaseList()
	{
		List<PurchaseItem> itemList = null;
		if (Instance != null) { itemList = Instance.m_native.GetPurchaseList(); }
		// A null native list, or no instance, yields an empty list.
		return itemList ?? new List<PurchaseItem>();
	}

	//-------------------------------------------------------
	// Restore
	//-------------------------------------------------------

	/// <summary>
	/// 購入済みのものを復元する
	/// </summary>
	//廃止
	public static void Restore(UnityEngine.Object callbackOwner = null, Action<PurchaseResult> callback = null)
	{
		// Always reports Error without calling the store.
		Exec("Restore", callbackOwner, ref callback, new PurchaseResult(PurchaseResultCode.Error));
	}

	//-------------------------------------------------------
	// Helper
	//-------------------------------------------------------

	/// <summary>
	/// セットアップの状態を調べる
	/// </summary>
	private static bool SetupCheck(UnityEngine.Object callbackOwner, ref Action<PurchaseResult> callback)
	{
		// Separates a missing or destroyed instance (InstanceNotFound) from one whose native side
		// is not set up (SetupRequire); the caller must stop when this returns false.
		if (IsSetup == false)
		{
			PurchaseResultCode resultCode;
			if (Instance == false) { resultCode = PurchaseResultCode.InstanceNotFound; }
			else { resultCode = PurchaseResultCode.SetupRequire; }

			string methodName = "SetupCheck";
			Exec(methodName, callbackOwner, ref callback, new PurchaseResult(resultCode));
			return false;
		}
		return true;
	}

	/// <summary>
	/// コールバックを呼ぶ
	/// </summary>
	private static void Exec(string methodName, UnityEngine.Object callbackOwner, ref Action<PurchaseResult> callback, PurchaseResult result)
	{
		// The callback is set to null after use, so the caller's variable cannot fire it twice.
		// Since Unity's != treats a destroyed object as null, a callback whose owner was
		// destroyed, or that had no owner, is dropped silently.
		if (callback != null)
		{
			if (callbackOwner != null) { callback(result); }
			callback = null;
		}
	}

	/// <summary>
	/// Formats a result for the log: its code, any products with ID, title, price and currency, the
	/// purchased item ID and the inventory IDs.
	/// </summary>
	private static void DumpResult(string methodName, PurchaseResult result)
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine(string.Format("PurchaseService.{0} : {1}", methodName, result.resultCode));
		if (result.productList != null)
		{
			sb.AppendLine("=== Products ===");
			foreach (var product in result.productList)
			{
				sb.AppendFormat("  {0}:{1} {2}[{3}]\n", product.productID, product.title, product.price, product.currency);
			}
		}
		if (result.purchaseItem != null)
		{
			sb.AppendLine("=== PurchaseItem ===");
			sb.AppendFormat("  {0}\n", result.purchaseItem.productID);
		}
		if (result.inventoryList != null)
		{
			sb.AppendLine("=== InventoryList ===");
			foreach (var data in result.inventoryList)
			{
				sb.AppendFormat("  {0}\n", data.productID);
			}
		}
		sb.AppendLine();
		Debug.Log(sb.ToString());
	}

	//-------------------------------------------------------
	// Members
	//-------------------------------------------------------

	private IPurchaseServiceContent m_content = null;
	private IPurchaseServiceNative m_native = null;

	/// <summary>
	/// Set around each native and content call in the purchase, completion and inventory flows,
	/// which spin while it is true.
	/// </summary>
	private bool m_busy = false;

	/// <summary>
	/// Store-side product cache filled by yRequestProducts; null means not fetched.
	/// </summary>
	private List<PurchaseProduct> m_productList = null;

	//-------------------------------------------------------
	// Singleton
	//-------------------------------------------------------

	private static PurchaseService s_instance = null;
}
