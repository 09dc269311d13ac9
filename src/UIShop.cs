/*
 * The paid-currency shop scene. Start stops with a message if payment is disabled. Otherwise it
 * sets up PurchaseService and asks for products, and OnProducts lists the shop items that are
 * available. OnBuy asks for the player's age once per run, then Buy starts the purchase. m_busy
 * covers store work in progress, and m_lock holds the current popup, so buying and going back are
 * blocked until both are clear.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーン "Shop": 結晶石の商品一覧と購入. 商品はストアと価格が一致するもの (ShopItem.available) だけ出す.
/// 購入の前に年齢確認をし、月の購入上限は PurchaseService が調べる.
/// </summary>
public class UIShop : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] GameObject m_ageVerifyPrefab;

	/// <summary>
	/// 年齢確認で選んだ区分 (CSDEF.BILLING.AGE_*). 起動中だけ覚える.
	/// </summary>
	static int s_ageCategory = CSDEF.BILLING.AGE_UNKNOWN;

	List<ShopItem> m_items = new List<ShopItem>();
	Object m_lock;
	bool m_busy;

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

		if (!Work.gameSystemInfo.IsEnablePayment)
		{
			ShowMessage(Lang.Purchase.ErrorPaymentNotAllowed);
			return;
		}

		m_busy = true;
		// The shop itself is registered with LoadingIcon, and EndBusy removes it again on every
		// path that leaves the busy state.
		LoadingIcon.Add(this);
		PurchaseService.Setup(SingletonMonoBehaviour<GameManager>.Instance, this, (setup) =>
		{
			if (!setup.isSuccess)
			{
				EndBusy();
				ShowMessage(Lang.Purchase.ErrorConnectionFail);
				return;
			}
			PurchaseService.RequestProducts(this, OnProducts);
		});
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Shop));
	}

	void OnProducts(PurchaseResult result)
	{
		// Busy ends before the result is checked, so a failure message is not blocked by m_busy.
		EndBusy();
		if (!result.isSuccess)
		{
			ShowMessage(Lang.Purchase.ErrorProducts);
			return;
		}

		// 商品は "item{番号}" の欄に並ぶ
		var products = PurchaseService.GetProductList();
		foreach (var item in Work.shopItemList)
		{
			// Every shop item gets its store product looked up, even if it turns out to be
			// unavailable.
			item.product = products.Find(i => i.productID == item.productID);
			if (!item.available) continue;

			m_items.Add(item);
			// Slot numbers count only available items, so there are no gaps. If the second of
			// three items is unavailable, the others go into item01 and item02.
			int no = m_items.Count;
			ShopItem target = item;
			m_layout.GotoAndPlayMovie(string.Format("item{0:D2}", no), "visible");
			m_layout.SetText(string.Format("txt_item_name{0:D2}", no), item.name);
			m_layout.SetText(string.Format("txt_item_description{0:D2}", no), item.description);
			m_layout.SetNumberMovie(string.Format("_root.item{0:D2}.price_counter", no), item.price);
			// target is a local copy taken inside the loop, so each buy button keeps its own item.
			m_layout.AddButtonReleaseHandler(string.Format("in_hit_btn_buy{0:D2}", no), () => OnBuy(target));
		}
		if (m_items.Count == 0)
		{
			ShowMessage(Lang.Purchase.ErrorProducts);
		}
	}

	void OnBuy(ShopItem item)
	{
		if (m_lock || m_busy) return;

		// The age is asked once; going back from it (0) cancels the purchase.
		if (s_ageCategory == CSDEF.BILLING.AGE_UNKNOWN)
		{
			// While the age popup is open it is held in m_lock, which blocks other buys.
			m_lock = UIAgeVerifyPopup.Create(m_ageVerifyPrefab, (age) =>
			{
				if (age == CSDEF.BILLING.AGE_UNKNOWN) return;
				// The age is stored in a static field, so it survives leaving and re-entering the
				// scene until the app restarts.
				s_ageCategory = age;
				Buy(item);
			});
			return;
		}
		Buy(item);
	}

	void Buy(ShopItem item)
	{
		m_busy = true;
		LoadingIcon.Add(this);
		PurchaseService.Purchase(item.product, this, (result) =>
		{
			EndBusy();
			switch (result.resultCode)
			{
				// On success, the title shows the purchased item's name.
				case PurchaseResultCode.OK:				m_lock = MessagePopup.Check(item.name, null, Lang.Get(Lang.Purchase.PurchaseTitle), false, true);	break;
				case PurchaseResultCode.PaymentOver:	ShowMessage(Lang.Purchase.ErrorOverLimit);		break;
				case PurchaseResultCode.HasInventory:	ShowMessage(Lang.Purchase.ErrorHasInventory);	break;
				case PurchaseResultCode.CommandFailed:	ShowMessage(Lang.Purchase.ErrorCanceled);		break;
				default:								ShowMessage(Lang.Purchase.Error);				break;
			}
		});
	}

	void EndBusy()
	{
		m_busy = false;
		LoadingIcon.Remove(this);
	}

	void ShowMessage(Lang.Purchase id)
	{
		m_lock = MessagePopup.Check(Lang.Get(id), null, Lang.Get(Lang.Purchase.PurchaseTitle), false, true);
	}

	public void Back()
	{
		if (m_lock || m_busy) return;

		TransitionManager.Inst.InitLeaveTransition(gameObject, true);
		SceneManager.Load("MainMenu");
	}
}
