using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The home screen, the login and follower bonus, presents, missions, titles, information, web
// pages, help and tips; from the start against the server stand-in.
public class HomeTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
	static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	void Data(Action<JsonObject> change) { lock (m_server.Store.Lock) change(m_server.Store.Data); }
	JsonNode[] Sent(string command, string key) { return m_server.Requests(command).Select(r => r["params"][key]).ToArray(); }

	/// <summary>Boots to the home screen; quiet: no login bonus, follower bonus or navi skit (the one-time info page is closed).</summary>
	void Home(bool quiet = true)
	{
		if (quiet) Data(d => { d["login_bonus"] = new JsonArray(); d.Remove("navi"); d["follow_bonus_given"] = new JsonArray(1, 2, 3, 4); });
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "scene: " + Host.scene);
		if (quiet) Assert.True(Host.Tap("in_hit_btn_web_back", 300));
	}

	/// <summary>Taps the item of the home's sub-menu (the dock's menu button) that has that label.</summary>
	void Menu(string label)
	{
		Tap("in_hit_btn_guild");
		var field = typeof(UIMypageSubMenuItem).GetField("m_data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		UIMypageSubMenuItem item = null;
		Assert.True(Host.RunUntil(() => (item = All<UIMypageSubMenuItem>().FirstOrDefault(i => ((UIMypageSubMenu.MenuData)field.GetValue(i)).label == label)) != null, 100));
		Tap(item, "in_hit_btn_menu");
		Settle();
	}

	/// <summary>Taps the button of the list row whose LWF shows that text.</summary>
	static void TapRow<T>(string textName, string text, string button) where T : Component
	{
		var row = All<T>().FirstOrDefault(r => r.GetComponentsInChildren<LWFObject>().Any(o => o.GetText(textName) == text));
		Assert.True(row != null, "no row " + text);
		Tap(row, button);
	}

	static string[] Texts<T>(string textName) where T : Component
	{
		return All<T>().SelectMany(r => r.GetComponentsInChildren<LWFObject>()).Select(o => o.GetText(textName)).Where(t => t != "").ToArray();
	}

	/// <summary>Runs until the requests are answered and the transition of a closed screen is over (screens ignore taps till then).</summary>
	static void Settle() { Assert.True(Host.RunUntil(() => !TransitionManager.Inst.isTransition && !LoadingIcon.isLoading, 300)); }

	/// <summary>Taps the button once the screens have settled.</summary>
	static void Tap(string button) { Settle(); Assert.True(Host.Tap(button, 100), button); }

	/// <summary>Taps the button of that object (a list row, where every row has the same buttons).</summary>
	static void Tap(Component within, string button) { Settle(); Assert.True(LWFObject.Touch(button, within.gameObject), button); Host.RunFrames(3); }

	// The home screen shows the my page the sign-in asked for (daily mission, counters, banners), the header and,
	// from the header's alert button, the rooms of friends; a banner opens its link; after a battle ("mypage.all") the
	// my page is read again.
	[Fact]
	public void HomeShowsTheMyPageHeaderAlertsAndBanners()
	{
		Home();
		var home = Find<HomePortal>();
		Func<string, LWFObject> lwf = name => home.GetComponentsInChildren<LWFObject>().First(o => o.name == name);
		Assert.Equal("巨神を3体倒そう", lwf("layoutButton").GetText("txt_day_mission_name"));
		Assert.Equal(" 1/ 3", lwf("layoutButton").GetText("txt_day_mission_counter"));
		Assert.Equal("ハンター", lwf("header").GetText("txt_name"));
		Assert.Equal("340/500", lwf("header").GetText("txt_exp"));
		Assert.Matches(@"^[0-5]:[0-5]\d$", lwf("header").GetText("txt_stamina_time"));	// 20/30 stamina: the next point within 5 minutes
		Assert.Equal(new[] { 4, 3, 1 }, new[] { Work.homeInfo.presentCount, Work.homeInfo.missionCount, Work.homeInfo.infoCount });
		Assert.Equal(new[] { "mypage.GetMyPage" }, m_server.Received.Where(c => c == "mypage.GetMyPage"));
		Assert.NotNull(Sent("mypage.GetCount", "modified").Single());

		Work.tutorial.SetStep(CSDEF.TUTORIAL.TUTORIAL_STEP_OVER);
		Tap("in_hit_btn_alert");
		Assert.True(Host.RunUntil(() => Find<UIAlertBattleEntryList>(), 300));
		Assert.Equal(new[] { 501, 503 }, Work.alertInfo.Select(r => r.roomID));
		Tap("in_hit_btn_back");

		Tap(All<UIBannerListItem>().Single(b => b.data.link == "present"), "in_hit_btn_banner");
		Assert.True(Host.RunUntil(() => Find<UIPresent>(), 100));

		GameManager.refreshList.Add("mypage.all");	// as the battle does before it goes home
		SceneManager.Load("MainMenu");
		Assert.True(Host.RunUntil(() => m_server.Received.Count(c => c == "mypage.GetMyPage") == 2, 300));
	}

	// The unfinished battle: the program ended during a battle; at the next start the home asks whether to go
	// back: yes reads the battle over HTTP (boss_battle.GetStartStatus) from the room the server kept and goes into it
	// (with the tips of the skill cards); no gives it up (boss_battle.Retire) and the next start asks no more.
	[Fact]
	public void AnUnfinishedBattleIsResumedOrGivenUp()
	{
		Home();
		var info = new BattleInfo();
		Work.db_master.battle[1].CopyTo(info);
		Work.db_master.boss[info.bossID].CopyTo(info);
		UIBattleEntryStanby.Create((GameObject)Resources.Load("UIBattleEntryEquip.m_standbyPref", typeof(GameObject)), info, null);
		Assert.True(Host.RunUntil(() => Work.playerList.Any(p => p.isMe), 600));
		Tap("in_hit_btn_sally");
		Assert.True(Host.RunUntil(() => Find<UIBattleEntryPopup>(), 300));
		Tap("in_hit_btn_ok");
		Assert.True(Host.RunUntilScene("Battle", 600));
		int room = m_server.Battle.RoomId();

		Func<bool> asked = () => Find<MessagePopup>() && Find<MessagePopup>().GetComponentsInChildren<LWFObject>().Any(o => o.GetText("txt_announce") == "中断したバトルがあります。復帰しますか？");
		Home();
		Assert.True(Host.RunUntil(asked, 300));
		Assert.Equal(room, Work.returnRoomInfo.roomID);
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntilScene("Battle", 600));
		Assert.Single(m_server.Requests("boss_battle.GetStartStatus"));
		Assert.Equal("スキル", Find<UITips>()?.GetComponentInChildren<LWFObject>().GetText("txt_subhead") ?? "");
		Assert.True(Host.RunUntil(() => Find<UIDeck>(), 900), "the battle goes on: the player's cards");

		Home();
		Assert.True(Host.RunUntil(asked, 300));
		Tap("in_hit_btn_no");
		Assert.True(Host.RunUntil(() => m_server.Requests("boss_battle.Retire").Length == 1 && Work.returnRoomInfo.roomID == 0, 300));
		Assert.Equal(0, m_server.Battle.RoomId());
		Home();
		Host.RunFrames(60);
		Assert.False(asked());
	}

	// After the sign-in the home reads the whole my page; its bonuses open one after another in the order of
	// CheckOpenBonus: the login bonus (a page a bonus), the follower bonus, the navi skit of the new stage, then the
	// information page. The rewards are the player's at once (header stones, the new piece).
	[Fact]
	public void BonusesOpenOneAfterAnotherInTheirOrder()
	{
		Home(false);
		var seen = new System.Collections.Generic.List<string>();
		Func<string> open = () => Find<UILoginBonus>() ? "login" : Find<MessagePopup>() ? "follow" : Find<SkitPlayer>() ? "skit" : Find<UIWebView>() ? "info" : null;
		const string num = "_root.navi_w_base.wind_logbo.txt_material_num_0{0}.txt_material_num_0{0}";
		while (seen.LastOrDefault() != "info")
		{
			Func<string> page = () => Find<UILoginBonus>() ? string.Concat(Find<UILoginBonus>().GetComponentsInChildren<LWFObject>().Select(o => o.GetText(string.Format(num, 1)) + o.GetText(string.Format(num, 2)))) :
				Find<MessagePopup>() ? Find<MessagePopup>().GetComponentInChildren<LWFObject>().GetText("txt_announce") : open();
			Assert.True(Host.RunUntil(() => !string.IsNullOrEmpty(page()) && page() != seen.LastOrDefault(), 300), "nothing after " + string.Join(",", seen));
			var now = open();
			seen.Add(page());
			if (now == "skit") Assert.True(Host.RunUntil(() => { EngineHost.Press(Vector2.zero); Host.Frame(); EngineHost.Release(); Host.RunFrames(3); return !Find<SkitPlayer>(); }, 100));
			else if (now != "info") Tap("in_hit_btn_ok");
			Host.RunFrames(3);
		}
		Assert.Equal(new[] { "魔石 x10", "錬成ポイント x500氷の槌", "フォロワーボーナスを獲得しました\nHP+50", "skit", "info" }, seen);
		Assert.Equal(510, Work.userData.ruby);
		lock (m_server.Store.Lock) Assert.Contains(m_server.Store.Equips, e => GameServer.Store.I(e["equip_id"]) == 11200002 && GameServer.Store.I(e["equip_serial_no"]) >= 1000);
		Home(false);	// the next sign-in: only the information page
		Assert.True(Host.RunUntil(() => Find<UIWebView>(), 300));
		Assert.Null(Find<UILoginBonus>());
	}

	const string PresentName = "_root.present_item.txt_item_name";
	const string PresentBack = "_root.btn_back.in_hit_btn_back";

	static int HeaderStones()
	{
		var ruby = typeof(HomeHeader).GetField("m_ruby", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		return ((LWFNumber)ruby.GetValue(Find<HomeHeader>())).num;
	}

	// The present box from the home's menu lists the stand-in's presents; one received is the player's at once
	// (stones in the header), receive-all takes the rest; the next list and the home's counter show what is left.
	[Fact]
	public void PresentsAreReceivedOneAndAll()
	{
		Home();
		Menu("present");
		Assert.True(Host.RunUntil(() => Texts<UIPresentListItem>(PresentName).Length == 4, 300));
		Assert.Equal(new[] { "長い髪", "魔石×50", "氷の槌", "ガチャチケット×2" }, Texts<UIPresentListItem>(PresentName));
		TapRow<UIPresentListItem>(PresentName, "魔石×50", "in_hit_btn_get");
		Assert.True(Host.RunUntil(() => HeaderStones() == 550, 300));
		Assert.Equal(3, Sent("present.RecevePresent", "act_present_id").Single().GetValue<int>());

		Tap("in_hit_btn_get_all");
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => m_server.Requests("present.RecevePresentArr").Length == 1, 300));
		Assert.Equal("[4,2,1]", Sent("present.RecevePresentArr", "act_present_id_arr")[0].ToJsonString());
		lock (m_server.Store.Lock) Assert.Empty(m_server.Store.Arr("present_list"));

		Tap(PresentBack);
		Settle();
		Assert.Equal(0, Work.homeInfo.presentCount);
		Menu("present");
		Assert.True(Host.RunUntil(() => m_server.Requests("present.GetPresentList").Length == 2, 300));
		Settle();
		Assert.Empty(Texts<UIPresentListItem>(PresentName));
	}

	// Receive-all takes at most ten presents a time and skips none of them; the one without equipment leaves only the
	// equipment.
	[Fact]
	public void ReceiveAllSkipsNothing()
	{
		Data(d => { for (int i = 0; i < 10; i++) m_server.Store.AddPresent(1, 2, 100, "お詫び", "錬成ポイント"); });
		Home();
		Menu("present");
		Assert.True(Host.RunUntil(() => Texts<UIPresentListItem>(PresentName).Length == 14, 300));
		Tap("in_hit_btn_arms_all");
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => m_server.Requests("present.RecevePresentArr").Length == 1, 300));
		Host.RunFrames(5);
		Tap("in_hit_btn_get_all");
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => m_server.Requests("present.RecevePresentArr").Length == 2, 300));
		var sent = Sent("present.RecevePresentArr", "act_present_id_arr").Select(n => n.AsArray().Select(i => i.GetValue<int>()).ToArray()).ToArray();
		Assert.Equal(Enumerable.Range(1000, 10).Reverse(), sent[0]);
		Assert.Equal(new[] { 4, 3, 2, 1 }, sent[1]);
		lock (m_server.Store.Lock) Assert.Empty(m_server.Store.Arr("present_list"));
	}

	// A piece past the equipment limit is refused as UIPresent checks it (more pieces than max_equip_num): the limit
	// popup opens and nothing is sent; items are still received.
	[Fact]
	public void APresentPastTheEquipmentLimitIsRefused()
	{
		Data(d => { d["user"]["max_equip_num"] = 0; m_server.Store.AddPresent(2, 21200002, 1, "イベント報酬", "防具です"); });
		Home();
		Menu("present");
		Assert.True(Host.RunUntil(() => Texts<UIPresentListItem>(PresentName).Length == 5, 300));
		TapRow<UIPresentListItem>(PresentName, "氷の槌", "in_hit_btn_get");
		Assert.True(Host.RunUntil(() => m_server.Requests("present.RecevePresent").Length == 1, 300));
		Host.RunFrames(5);
		TapRow<UIPresentListItem>(PresentName, "氷の兜", "in_hit_btn_get");
		Assert.True(Host.RunUntil(() => Find<UIEquipLimitPopup>(), 100));
		Assert.Single(m_server.Requests("present.RecevePresent"));
		Tap("in_hit_btn_close");
		Settle();
		TapRow<UIPresentListItem>(PresentName, "魔石×50", "in_hit_btn_get");
		Assert.True(Host.RunUntil(() => m_server.Requests("present.RecevePresent").Length == 2, 300));
	}

	// The missions from the home's mission button: the cleared missions and the next one to do; a cleared one's
	// reward is received (a message names it, the row moves to the received list, the reward waits in the present box),
	// one not cleared sends nothing; the home's counter follows.
	[Fact]
	public void MissionRewardsAreReceived()
	{
		Home();
		Assert.Equal(3, Work.homeInfo.missionCount);
		Tap("in_hit_btn_mission");
		Assert.True(Host.RunUntil(() => Texts<UIMissionListItem>("txt_content").Length == 3, 300));
		Assert.Equal(new[] { "初めての討伐", "装備を集めよう", "錬成しよう" }, Texts<UIMissionListItem>("txt_content"));
		TapRow<UIMissionListItem>("txt_content", "錬成しよう", "in_hit_btn_receive");
		TapRow<UIMissionListItem>("txt_content", "初めての討伐", "in_hit_btn_receive");
		Assert.True(Host.RunUntil(() => Find<MessagePopup>(), 300));
		Assert.Equal("魔石×30を受け取りました", Find<MessagePopup>().GetComponentInChildren<LWFObject>().GetText("txt_announce"));
		Assert.Equal(1, Sent("mission.ReceiveMissionReward", "mission_select_id").Single().GetValue<int>());
		Tap("in_hit_btn_ok");
		Assert.True(Host.RunUntil(() => Texts<UIMissionListItem>("txt_content").Length == 2, 100));
		Assert.Equal(2, Work.homeInfo.missionCount);
		lock (m_server.Store.Lock) Assert.Equal("ミッション報酬", GameServer.Store.S(m_server.Store.Arr("present_list")[0]["title"]));
		TapRow<UIMissionListItem>("txt_content", "装備を集めよう", "in_hit_btn_receive");	// a piece: shown by the gacha staging
		Tap("in_hit_touch_screen");
		Tap("in_hit_btn_decide");
		Tap("in_hit_btn_ok");
		Assert.Contains(Work.equipList, e => e.equipID == 21200002 && e.serialNo >= 1000);
		Assert.Equal(new[] { "錬成しよう" }, Texts<UIMissionListItem>("txt_content"));
		Tap("in_hit_btn_achieve_list");
		Assert.True(Host.RunUntil(() => Texts<UIMissionListItem>("txt_content").SequenceEqual(new[] { "初めての討伐", "装備を集めよう", "はじめの一歩" }), 100));
	}

	// The titles from the home's menu: a row a kind of title with the count of each; seeing them clears the
	// new-title badge of the menu.
	[Fact]
	public void TitlesAreListedByKind()
	{
		Home();
		Assert.Equal(1, Work.homeInfo.recordCounter.menu);
		Menu("badge");
		Func<string[]> rows = () => All<UIAchievementItem>().Select(r => string.Join(" ", Enumerable.Range(1, 4).Select(i => r.GetComponentInChildren<LWFObject>().GetText("txt_title_0" + i + "_num")).Where(t => t != ""))).ToArray();
		Assert.True(Host.RunUntil(() => rows().Length == 2 && rows().All(r => r != ""), 300));
		Assert.Equal(new[] { "x 1 x 3", "x 2" }, rows());
		Assert.Equal(0, Work.homeInfo.recordCounter.menu);
		Home(false);
		Assert.Equal(0, Work.homeInfo.recordCounter.menu);
	}

	// The information list from the home's menu (info.GetMdsList) with a notice's message in a popup; the help
	// index of Resources/Help (a head opens its sub-list, a body its article, a web page opens with the session); the
	// home's web page follows a scene:// link to that screen (LinkManager: a prefab, else a scene).
	[Fact]
	public void InformationHelpAndWebPages()
	{
		Home();
		Menu("info");
		Assert.True(Host.RunUntil(() => Texts<UIInformationListItem>("txt_content").Length == 3, 300));
		Assert.Equal(new[] { "メンテナンスのお知らせ\n定期メンテナンスを行います。", "イベント開催中\n黄金の巨神が現れました。", "サービス開始のお知らせ\n巨神討伐の世界へようこそ。" },
			Texts<UIInformationListItem>("txt_content"));
		TapRow<UIInformationListItem>("txt_content", "イベント開催中\n黄金の巨神が現れました。", "in_hit_btn_detail");
		Assert.True(Host.RunUntil(() => Find<MessagePopup>(), 100));
		Assert.Equal("黄金の巨神が現れました。", Find<MessagePopup>().GetComponentsInChildren<LWFObject>().Select(o => o.GetText("txt_announce")).First(t => t != ""));
		Tap("in_hit_btn_ok");
		Tap("_root.btn_back.in_hit_btn_back");

		Menu("help");
		Assert.True(Host.RunUntil(() => Texts<UIHelpItem>("txt_help").Length == 3, 300));
		Assert.Equal(new[] { "遊び方", "バトルについて", "利用規約" }, Texts<UIHelpItem>("txt_help"));
		TapRow<UIHelpItem>("txt_help", "遊び方", "in_hit_btn_help");
		Assert.True(Host.RunUntil(() => Texts<UIHelpItem>("txt_help").SequenceEqual(new[] { "装備について" }), 100));
		Tap("in_hit_btn_back");
		Assert.True(Host.RunUntil(() => Texts<UIHelpItem>("txt_help").Length == 3, 100));
		TapRow<UIHelpItem>("txt_help", "バトルについて", "in_hit_btn_help");
		Assert.True(Host.RunUntil(() => Find<UIHelpItemDetail>(), 100));
		Assert.True(Host.RunUntil(() => Find<UIHelpItemDetail>().GetComponentsInChildren<LWFObject>().Any(o => o.GetText("txt_subhead") == "バトルについて"), 30));	// the heading, after the article's rows
		Assert.StartsWith("巨神", Find<UIHelpItemDetail>().GetComponentsInChildren<LWFObject>().Select(o => o.GetText("txt_announce")).First(t => t != ""));
		Tap("in_hit_btn_back");
		TapRow<UIHelpItem>("txt_help", "利用規約", "in_hit_btn_help");
		Assert.True(Host.RunUntil(() => Find<WebViewObject>(), 100));
		Assert.Equal(m_server.WebRoot + "/terms?ssid=" + Work.sessionID, Find<WebViewObject>().url);
		Tap("in_hit_btn_web_back");

		Tap("in_hit_btn_info");	// the home's web page
		Assert.True(Host.RunUntil(() => Find<WebViewObject>(), 100));
		Assert.True(Find<WebViewObject>().FollowLink("scene://present"));
		Assert.True(Host.RunUntil(() => Find<UIPresent>() && !Find<UIWebView>(), 100));
	}
}
