/*
 * Holds one purchasable product parsed from a server purchase-info result and checks it against
 * product data returned by the store. Import resets the fields and fills them from keyed entries.
 * The product setter then accepts only a store entry whose product ID equals the parsed one, and
 * available compares that entry's price and currency with the parsed values.
 */
using UnityEngine;

//******************************************************************************
// ShopItem
//******************************************************************************

public class ShopItem {
	int m_purchaseID;
	string m_productID;		// [商品情報取得]中のストア内リターン情報に合致して表示
	string m_currency;		// [          〃           ]中のストア内リターン情報に合致して表示
	string m_name;			// 商品名
	string m_description;	// 商品説明
	int m_price;			// 価格
	int m_vmAmounts;		// 付与ゴールド数
	int m_vmAmountsFree;	// 無償ゴールド付与数
	PurchaseProduct m_product;
	ItemData m_item;

	/// <summary>パース用</summary>
	public ShopItem() {
		// The embedded item is created once here so that Clear and Import can reset and refill the
		// same instance.
		m_item = new ItemData();
		Clear();
	}
	
	/// <summary>初期化</summary>
	public void Clear() {
		m_purchaseID = 0;
		m_productID = m_currency = m_name = m_description = string.Empty;
		m_vmAmounts = m_vmAmountsFree = 0;
		m_item.Clear();
	}
	
	/// <summary>購入情報受信からパースする</summary>
	public void Import(CommandResult param) {
		// Clear runs first, so the ID, texts and gold amounts fall back to their defaults when
		// their keys are missing from this result.
		Clear();
		foreach (var element in param) {
			switch (element.Key) {
			case "purchase_id":	m_purchaseID = element.GetInt();	break;
			case "product_id":	m_productID = element.GetString();	break;
			case "price":		m_price = element.GetInt();			break;
			case "currency":	m_currency = element.GetString();	break;
			case "name":		m_name = element.GetString();		break;
			case "description":	m_description = element.GetString();break;
			case "vm_amounts":	m_vmAmounts = element.GetInt();		break;
			case "vm_amounts_free":	m_vmAmountsFree = element.GetInt();	break;
			// The whole result, not the single entry, is passed to the embedded item's own Import.
			case "item_id":		m_item.Import(param);				break;
			}
		}
	}

	/// <summary>商品情報取得中にiosから受診した情報が一致しているかチェック</summary>
	public bool available {
		// This is false until a store product has been set. For example, a parsed price of 120 and
		// a store price of 120 with equal currency strings gives true; any mismatch gives false.
		get { return product != null && product.price == m_price && product.currency == currency; }
	}

	/// <summary>AppStore等から取得したプロダクト情報</summary>
	public PurchaseProduct product {
		get { return m_product; }
		set {
			// A non-null product with a different ID is rejected with a warning and the earlier
			// product is kept. Null is always accepted and clears the product.
			if( value != null && value.productID != m_productID ) {
				Debug.LogWarning("Error!! ProductID.");
				return;
			}
			m_product = value;
		}
	}

	public int purchaseID{ get { return m_purchaseID; } }
	public string productID{ get { return m_productID; } }
	public int price{ get { return m_price; } }
	public string currency{ get { return m_currency; } }
	public string name{ get { return m_name; } }
	public string description{ get { return m_description; } }

	/// <summary>商品だけのゴールド</summary>
	public int vmAmounts{ get { return m_vmAmounts; } }

	/// <summary>無償ゴールド付加</summary>
	public int vmAmountsFree{ get { return m_vmAmountsFree; } }
	
	public ItemData item{ get { return m_item; } }
}
