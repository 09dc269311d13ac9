using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Store = jp.garvetra.kyoshin.plugin.PurchaseService;

// The stone shop (billing, age check, payment limit, restore of an unfinished purchase), gacha and the medal
// shop, from the start against the server stand-in. The store stand-in answers unpaid; only these tests' own
// Store.testAnswerPaid makes it answer paid.
public class ShopTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N"));
	readonly List<string> m_texts = new List<string>();

	void OnText(LWFObject o, string name, string text) { m_texts.Add(name + "=" + text); }
	public ShopTests() { LWFObject.textSet += OnText; }

	public void Dispose()
	{
		Store.testAnswerPaid = false;
		LWFObject.textSet -= OnText;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	void Data(Action<JsonObject> change) { lock (m_server.Store.Lock) change(m_server.Store.Data); }
	void Item(int id, int num) { Data(d => ((JsonArray)d["user"]["item_list"]).OfType<JsonObject>().First(i => (int)i["item_id"] == id)["num"] = num); }
	int Sent(string command) { return m_server.Received.Count(c => c == command); }
	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	/// <summary>Taps a button once the screens are still (a screen takes no touches while it comes or goes).</summary>
	static void Tap(string button, int frames = 100)
	{
		Assert.True(Host.RunUntil(() => !TransitionManager.Inst.isTransition, 100));
		Assert.True(Host.Tap(button, frames), button);
	}

	/// <summary>The message of the popup shown now.</summary>
	static string Popup() { var p = All<MessagePopup>().LastOrDefault(); return p == null ? null : p.GetComponentsInChildren<LWFObject>().Select(o => o.GetText("txt_announce")).FirstOrDefault(t => t != ""); }

	/// <summary>Boots to the home screen without the login bonus, follower bonus and navi (the info page is closed).</summary>
	void Home()
	{
		Data(d => { d["login_bonus"] = new JsonArray(); d.Remove("navi"); d["follow_bonus_given"] = new JsonArray(1, 2, 3, 4); });
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "scene: " + Host.scene);
		Tap("in_hit_btn_web_back", 300);
	}

	/// <summary>The header's stone button opens the shop; it lists the products once the store has answered.</summary>
	void Shop()
	{
		Tap("in_hit_btn_kstone");
		Assert.True(Host.RunUntilScene("Shop"));
		Assert.True(Host.RunUntil(() => !LoadingIcon.isLoading, 100));
	}

	/// <summary>Buys the n-th product; the first purchase of a run asks the age first (under 18).</summary>
	void Buy(int n, bool askAge = true)
	{
		Tap(string.Format("in_hit_btn_buy{0:D2}", n));
		if (askAge) { Tap("in_hit_btn_u18"); Tap("in_hit_btn_yes"); }
		Host.RunFrames(30);
	}

	// The shop shows the server's products that the store sells at the same price; the age check asks once
	// (the back key cancels it); a purchase registers its nonce and the store answers unpaid: nothing is completed.
	[Fact]
	public void ShopListsTheProductsAndTheStoreAnswersUnpaid()
	{
		Assert.False(Store.testAnswerPaid);
		Home();
		Shop();
		Assert.Contains("txt_item_name01=魔石50個", m_texts);
		Assert.Contains("txt_item_name03=魔石1000個", m_texts);
		Tap("in_hit_btn_buy01");
		Assert.NotEmpty(All<UIAgeVerifyPopup>());
		Host.Back();
		Assert.Empty(All<UIAgeVerifyPopup>());
		Assert.Equal(0, Sent("billing.SetUserAge") + Sent("billing.Regist"));
		Buy(1);
		Assert.Equal(2, (int)m_server.Requests("billing.SetUserAge")[0]["params"]["age"]);
		Assert.Equal(1, (int)m_server.Requests("billing.Regist")[0]["params"]["billing_item_id"]);
		Assert.Equal(10000, Work.userData.paymentLimit);
		Assert.Equal("購入をキャンセルしました", Popup());
		Assert.Equal(0, Sent("billing.Complete"));
		Assert.Equal(500, Work.userData.ruby);
	}

	// Paid only by the test's own call: billing.Complete with the registered nonce gives the stones, then the store
	// consumes the purchase.
	[Fact]
	public void APaidPurchaseIsCompletedAndConsumed()
	{
		Home();
		Shop();
		Store.testAnswerPaid = true;
		Buy(2);
		Assert.Equal(1, Sent("billing.Complete"));
		Assert.Equal("魔石300個", Popup());
		Assert.Equal(810, Work.userData.ruby);
		Assert.Equal(600, Work.userData.paymentTotal);
		Assert.Empty(PurchaseService.GetPurchaseList());
		Assert.False(PurchaseService.HasInventory);
	}

	// The monthly limit (paymentTotal + price > paymentLimit) and a server that disables payment stop a purchase
	// before anything is registered.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LimitAndDisabledPaymentStopThePurchase(bool disabled)
	{
		Data(d => { d["user"]["payment_total"] = 9500; if (disabled) d["enable_payment"] = false; });
		Home();
		Shop();
		if (disabled)
		{
			Assert.Equal("購入が許可されていません", Popup());
			Assert.Equal(0, Sent("billing.GetPurchases"));
			return;
		}
		Buy(2);
		Assert.Equal("購入上限を超えています", Popup());
		Assert.Equal(1, Sent("billing.SetUserAge"));
		Assert.Equal(0, Sent("billing.Regist"));
	}

	// A purchase paid while the program was cut off (before the store's answer) is completed from the home screen's
	// restore prompt on the next run; after an unpaid one the prompt finds nothing to complete.
	[Fact]
	public void TheRestorePromptCompletesAnUnfinishedPurchase()
	{
		Home();
		Shop();
		Store.testAnswerPaid = true;
		Tap("in_hit_btn_buy02");
		Tap("in_hit_btn_u18");
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => PurchaseService.GetPurchaseList().Count > 0, 100));
		Store.testAnswerPaid = false;
		Home();
		Assert.Equal("未処理の購入があります", Popup());
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => !PurchaseService.HasInventory, 100));
		Assert.Equal(1, Sent("billing.Complete"));
		Assert.Equal(810, Work.userData.ruby);
		Assert.Empty(PurchaseService.GetPurchaseList());

		Shop();
		Buy(1);
		Assert.True(PurchaseService.HasInventory);
		Tap("in_hit_btn_ok");
		Tap("in_hit_btn_back");
		Assert.True(Host.RunUntilScene("MainMenu"));
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => !PurchaseService.HasInventory, 100));
		Assert.Equal(1, Sent("billing.Complete"));
	}

	// The dock's gacha button opens the list; the 11-draw takes 300 stones, its staging drops the pieces one
	// by one and the result list shows all of them.
	[Fact]
	public void GachaDrawShowsTheStagingAndTheResults()
	{
		Home();
		Tap("in_hit_btn_gacha");
		Assert.True(Host.RunUntilScene("Gacha"));
		Tap("in_hit_btn_gacha02");
		Assert.Contains("txt_gacha_name02=魔石11連ガチャ", m_texts);
		Assert.Equal("ガチャを引きますか？", Popup());
		Tap("in_hit_btn_yes");
		Assert.Equal(11, (int)m_server.Requests("gacha.Exec")[0]["params"]["num"]);
		Tap("in_hit_touch_screen");
		Tap("in_hit_btn_decide", 1000);
		Assert.Equal(11, m_texts.Count(t => t.StartsWith("txt_armor_name=")));
		Tap("in_hit_btn_ok");
		Host.RunFrames(10);
		Assert.Empty(All<UIGachaResultInfoList>());
		Assert.Equal(200, Work.userData.ruby);
	}

	// Too few stones: the screen refuses at once when its count is short; when only the server's count is short, the
	// draw is sent and the server's refusal gives the same offer to go to the shop.
	[Fact]
	public void GachaStoneShortageOffersTheShop()
	{
		Item(1, 100);
		Home();
		Tap("in_hit_btn_gacha");
		Assert.True(Host.RunUntilScene("Gacha"));
		Tap("in_hit_btn_gacha02");
		Assert.Equal("結晶石が足りません\nショップに移動しますか？", Popup());
		Assert.Equal(0, Sent("gacha.Exec"));
		Tap("in_hit_btn_no");
		Item(1, 10);
		Tap("in_hit_btn_gacha01");
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => Popup() != null, 100));
		Assert.Equal(1, Sent("gacha.Exec"));
		Assert.Equal("結晶石が足りません\nショップに移動しますか？", Popup());
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntilScene("Shop"));
	}

	/// <summary>Opens the medal shop from the dock's menu and taps the exchange button of the item of that name.</summary>
	void Exchange(string name)
	{
		Tap("in_hit_btn_guild");
		var data = typeof(UIMypageSubMenuItem).GetField("m_data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		UIMypageSubMenuItem menu = null;
		Assert.True(Host.RunUntil(() => (menu = All<UIMypageSubMenuItem>().FirstOrDefault(i => ((UIMypageSubMenu.MenuData)data.GetValue(i)).label == "medal_shop")) != null, 100));
		Assert.True(LWFObject.Touch("in_hit_btn_menu", menu.gameObject));
		UIMedalShopItem row = null;
		Assert.True(Host.RunUntil(() => (row = All<UIMedalShopItem>().FirstOrDefault(r => r.GetComponentsInChildren<LWFObject>().Any(o => o.GetText("_root.medal_exchange_item.txt_item_name").StartsWith(name)))) != null, 100));
		Host.RunFrames(10);	// the lineup's request lets go of the screen
		Assert.True(LWFObject.Touch("in_hit_btn_exchange", row.gameObject));
		Host.RunFrames(3);
	}

	// The medal shop lists the server's lineup; an exchange asks with the medals before and after, then the
	// medals and the piece are the player's, and an item that could be exchanged once is closed.
	[Fact]
	public void MedalExchangeTradesMedalsForTheItem()
	{
		Home();
		Exchange("雷の槍");
		Assert.Contains("txt_content=交換しますか？ メダル 300 → 100", m_texts);
		Tap("in_hit_btn_yes");
		Host.RunFrames(10);
		Assert.Equal(1, (int)m_server.Requests("medal.Exchange")[0]["params"]["medal_shop_id"]);
		Assert.Equal("交換しました", Popup());
		Assert.Equal(100, Work.userData.medal);
		Assert.Contains(m_server.Store.Equips, e => (int)e["equip_id"] == 11300003);
		Assert.False((bool)m_server.Store.Data["medal_shop_list"][0]["shop_list"][0]["exchange_open"]);
	}

	// Too few medals: the shop shows the shortfall and sends nothing.
	[Fact]
	public void MedalShortageShowsTheShortfall()
	{
		Item(4, 150);
		Home();
		Exchange("雷の槍");
		Assert.Equal("メダルが50枚足りません", Popup());
		Assert.Equal(0, Sent("medal.Exchange"));
		Assert.Empty(All<UIMedalShopConfirmPopup>());
	}
}
