using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Decks, detail and favourite, reinforce, evolution, avatar setting, weapon laboratory, and the avatar a deck's style
// describes being what AvatarBase builds, from the home screen against the server stand-in; then the rules they rest on.
public class EquipTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "equip-" + Guid.NewGuid().ToString("N"));
	readonly List<string> m_log = new List<string>();

	public EquipTests()
	{
		EngineHost.log += OnLog;
		LWFObject.textSet += OnText;
	}

	public void Dispose()
	{
		EngineHost.log -= OnLog;
		LWFObject.textSet -= OnText;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	void OnLog(string line, LogType type) { m_log.Add(type + ": " + line); }
	void OnText(LWFObject o, string name, string text) { m_log.Add("[text] " + o.name + " " + name + " = " + text); }

	// ---- the user's part ----

	/// <summary>Starts the program and waits on the home screen until it is idle, its popups closed with the back key, its skit
	/// moved on with a touch.</summary>
	void Home()
	{
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "MainMenu not reached; scene: " + Host.scene);
		for (int i = 0; i < 10; i++)
		{
			Idle();
			if (SkitPlayer.bActive) { Assert.True(Skits(() => !SkitPlayer.bActive)); continue; }
			if (!All<BackEventNotice>().Any(b => !b.IsSceneRoot)) break;
			Host.Back();
		}
	}

	/// <summary>Home, then the dock's equipment button; the first visit plays the equipment tutorial.</summary>
	void Equip()
	{
		Home();
		Tap("in_hit_btn_arms");
		Assert.True(Host.RunUntilScene("Equip"));
		Assert.True(Skits(() => Work.equipDecks != null && Work.tutorial.CheckEndFlag(1)));
		Idle();
	}

	/// <summary>One entry of the equipment menu (from the equipment screen the back key opens it).</summary>
	void Menu(string label)
	{
		if (All<UIMypageSubMenu>().Length == 0) Host.Back();
		Idle();
		var item = All<UIMypageSubMenuItem>().First(i => ((UIMypageSubMenu.MenuData)typeof(UIMypageSubMenuItem).GetField("m_data", Any).GetValue(i)).label == label);
		TapIn(item, "in_hit_btn_menu");
		Idle();
	}

	/// <summary>Runs until done() holds, a touch moving each skit's message on.</summary>
	static bool Skits(Func<bool> done) { return Host.RunUntil(() => { if (SkitPlayer.bActive) { EngineHost.Press(new Vector2(5, 5)); EngineHost.Release(); } return done(); }, 600); }
	static void Idle() { Host.RunFrames(5); Assert.True(Host.RunUntil(() => !LoadingIcon.isLoading, 600)); Host.RunFrames(15); }
	static void Tap(string button) { Assert.True(Host.Tap(button, 300), button + " not found"); Host.RunFrames(12); }
	static void TapIn(Component within, string button) { Assert.True(Host.RunUntil(() => LWFObject.Touch(button, within.gameObject), 300), button + " not in " + within.name); Host.RunFrames(12); }

	/// <summary>Taps (or holds) the finger on a thing on the screen (a little inside its top left corner).</summary>
	static void TapAt(Component c, bool hold = false)
	{
		EngineHost.Press(UICamera.instance.WorldToScreenPoint(c.transform.position + new Vector3(8, -8, 0)));
		Host.RunFrames(hold ? 20 : 2);
		EngineHost.Release();
		Host.RunFrames(10);	// and the leave transition (0.2 s) the tap may start
	}

	static void Swipe(float fromX, float toX, float y)
	{
		for (float x = fromX; fromX > toX ? x >= toX : x <= toX; x += (toX - fromX) / 10) { EngineHost.Press(new Vector2(x, y)); Host.Frame(); }
		EngineHost.Release();
		Host.RunFrames(60);
	}

	// ---- what the screens show ----

	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
	static T[] All<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	static T One<T>() where T : Component { var a = All<T>(); Assert.True(a.Length == 1, typeof(T).Name + ": " + a.Length); return a[0]; }
	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, Any).GetValue(o); }

	/// <summary>The label a movie of a loaded LWF plays.</summary>
	static string Label(LWFObject o, string movie) { return (string)typeof(LWF.Movie).GetField("m_label", Any).GetValue(o.lwf[movie]); }
	/// <summary>The number a counter movie (SetNumberMovie: digit_0N, digits num0-9 from the lowest) shows.</summary>
	static int Number(LWFObject o, string movie)
	{
		int n = int.Parse(Label(o, movie).Substring(6)), v = 0;
		for (int i = n; i >= 1; i--) v = v * 10 + int.Parse(Label(o, movie + ".digit_" + i.ToString("00")).Substring(3));
		return v;
	}
	string[] Sent() { return m_server.Received; }
	JsonObject Request(string command) { return (JsonObject)m_server.Requests(command).Last()["params"]; }
	JsonObject ServerEquip(int serial) { return m_server.Store.Equip(serial); }
	int ServerItem(int id) { return m_server.Store.Item(id); }
	bool Texted(string text) { return m_log.Any(l => l.StartsWith("[text]") && l.EndsWith(" = " + text)); }

	/// <summary>The panel of the deck shown, the thumbnail of one of its slots.</summary>
	static UIEquipDeckPanel Panel() { return All<UIEquipDeckPanel>().Single(); }
	static EquipThumb Slot(int i) { return Panel().GetComponentsInChildren<UIEquipListItem>()[i].GetComponentInChildren<EquipThumb>(); }
	/// <summary>Picks a piece from the open equipment list: scrolls the list to it (as far as it goes) and taps it.</summary>
	static void Pick(int serial)
	{
		var item = All<UIEquipList>().SelectMany(l => l.GetComponentsInChildren<UIEquipListItem>(true)).First(i => i.equip != null && i.equip.serialNo == serial);
		var list = item.GetComponentInParent<UIScrollList>();
		list.ScrollToItem(item.GetComponent<UIListItem>(), 0);
		list.ScrollTo(Mathf.Clamp01(list.CurrentPos));
		Host.RunFrames(3);
		TapAt(item.GetComponentInChildren<EquipThumb>());
		Idle();
	}

	// ---- equipment and decks ----

	[Fact]
	public void DeckTakesAPieceIsRenamedAndChosen()
	{
		Equip();
		Assert.True(Texted("デッキ1"));
		// the first slot of deck 1 (serial 1, 鉄の剣 cost 10) takes serial 4 (木の剣 cost 8) from the list
		TapAt(Slot(0));
		Pick(4);
		var p = Request("equip.SetEquip");
		Assert.Equal(1, (int)p["deck_no"]);
		Assert.Equal(1, (int)p["equip_kind"]);
		Assert.Equal(new[] { 4, 2, 3 }, ((JsonArray)p["equip_serial_no_list"]).Select(n => (int)n).Take(3));
		Assert.Equal(4, (int)m_server.Store.Deck(1)["arms_serial"][0]);
		Assert.Equal(4, Panel().GetComponentsInChildren<UIEquipListItem>()[0].equip.serialNo);
		Assert.Equal(8 + 15 + 25, Work.equipDecks[0].costArms);

		// the deck's name
		Tap("in_hit_btn_set_name");
		Tap("in_hit_input_name");
		Host.Type("\b\b\b\bボス用");
		Tap("in_hit_btn_ok");
		Idle();
		Assert.Equal("ボス用", (string)Request("equip.SetDeckName")["name"]);
		Assert.Equal("ボス用", (string)m_server.Store.Deck(1)["name"]);
		Assert.True(Texted("ボス用"));

		// a swipe to deck 2 chooses it
		Swipe(500, 100, 888);
		Idle();
		Assert.Equal(2, (int)Request("equip.SetStyle")["deck_no"]);
		Assert.Equal(2, m_server.Store.DeckNo);
		Assert.Equal(2, Work.equip.deckNo);
		Assert.True(Texted("デッキ2"));

		// the items he owns (the equipment menu's item list), one in detail
		Menu("item");
		var items = All<UIItemListItem>();
		Assert.Contains(items, i => Field<MasterItem>(i, "m_item").itemID == 1);
		Assert.DoesNotContain(items, i => Field<MasterItem>(i, "m_item").kind == 997);	// stones are not listed
		Assert.True(Texted(Lang.Format(Lang.Ranking.Reward, "魔石", ServerItem(1))));
		TapIn(items.First(i => Field<MasterItem>(i, "m_item").itemID == 6), "in_hit_present_image");
		Assert.True(Texted("工員"));
		Assert.Equal(5, Number(One<UIItemDetail>().GetComponentInChildren<LWFObjectEx>(), "_root.item_have_counter"));
	}

	// ---- detail and favourite ----

	[Fact]
	public void DetailShowsThePieceAndKeepsTheFavourite()
	{
		Equip();
		// holding a slot opens its detail: serial 1 (鉄の剣, a favourite)
		TapAt(Slot(0), true);
		var detail = One<UIEquipDetail>().GetComponentInChildren<LWFObjectEx>();
		Assert.True(Texted("鉄の剣"));
		Assert.Equal(5, Number(detail, "_root.arms_lv_counter"));
		Assert.Equal("lock", Label(detail, "lock_set"));
		Tap("in_hit_lock");
		Assert.Equal("unlock", Label(detail, "lock_set"));
		TapIn(One<UIEquipDetail>(), "in_hit_btn_back");
		Idle();
		var p = Request("equip.SetFavorite");
		Assert.Equal(new[] { 1 }, ((JsonArray)p["unset_list"]).Select(n => (int)n));
		Assert.False((bool)ServerEquip(1)["favorite"]);
		Assert.Empty(All<UIEquipDetail>());

		// locked again, then off to the reinforce screen: the favourite is saved on the way
		TapAt(Slot(0), true);
		Tap("in_hit_lock");
		TapIn(One<UIEquipDetail>(), "in_hit_btn_build_up");
		Idle();
		Assert.Equal(new[] { 1 }, ((JsonArray)Request("equip.SetFavorite")["set_list"]).Select(n => (int)n));
		Assert.True((bool)ServerEquip(1)["favorite"]);
		Assert.Empty(All<UIEquipDetail>());
		One<UIEquipReinforce>();
	}

	// ---- reinforce ----

	[Fact]
	public void ReinforceRaisesTheLevelWithPointsAndStones()
	{
		Equip();
		// the equipment menu's reinforce: the base from the list (serial 4, 木の剣 N level 1)
		Menu("build_up");
		Pick(4);
		Assert.Contains("equip.GetEquipExpList", Sent());
		// the first reinforce is the tutorial's: one level chosen, the server raises it without materials
		One<UITutorialReinforce>();
		Tap("_root.btn_build_pt_base.btn_lv1up_m.in_hit_btn_lv1up");
		Tap("in_hit_btn_build_up");
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => Work.tutorial.CheckEndFlag(2), 600));
		Assert.Contains("equip.TutorialReinforceEquip", Sent());
		Assert.Equal(6, (int)ServerEquip(4)["equip_level"]);
		Idle();
		Host.Back();
		Idle();

		// then with points and stones: two levels bought with points, one with 10 R stones (無: 10001)
		Menu("build_up");
		Pick(4);
		var layout = Field<LWFObjectEx>(One<UIEquipReinforce>(), "m_layout");
		Tap("_root.btn_build_pt_base.btn_lv1up_m.in_hit_btn_lv1up");
		Tap("_root.btn_build_pt_base.btn_lv1up_m.in_hit_btn_lv1up");
		Tap("_root.btn_rare_stone_base.btn_lv1up.in_hit_btn_lv1up");
		Assert.Equal(9, Number(layout, "_root.build_up_base_item.lv_after_counter"));
		Assert.Equal(20 * 6 + 20 * 7, Number(layout, "_root.btn_build_pt_base.lv_up_counter"));
		int points = ServerItem(2), stones = ServerItem(10001);
		Tap("in_hit_btn_build_up");
		Tap("in_hit_btn_yes");
		Idle();
		var p = Request("equip.ReinforceEquip");
		Assert.Equal(4, (int)p["target_equip_serial_no"]);
		Assert.Equal(2, (int)p["point_levelup_num"]);
		Assert.Equal(new[] { 10, 0, 0 }, ((JsonArray)p["item_num"]).Select(n => (int)n));
		Assert.Equal(9, (int)ServerEquip(4)["equip_level"]);
		Assert.Equal(points - 260, ServerItem(2));
		Assert.Equal(stones - 10, ServerItem(10001));
		Assert.Equal(9, Work.GetEquip(4).level);
		// the screen plays the materials, flash and level-up, then shows the new level
		Assert.True(Host.RunUntil(() => Number(layout, "_root.build_up_base_item.lv_counter") == 9, 300));
		Assert.Equal(points - 260, Work.userData.reainforcePt);
	}

	// ---- evolution ----

	[Fact]
	public void EvolutionAwakesAPieceAtItsLevelCap()
	{
		Equip();
		// the equipment menu's evolution: its first visit plays the evolution tutorial
		Menu("evolution");
		Assert.True(Skits(() => Work.tutorial.CheckEndFlag(4)));
		Idle();
		// serial 3 (雷の槍 SR, level 50 of 50) with 2 雷 Lv1 stones and 1 突 Lv1 stone
		Pick(3);
		Assert.Equal(3, (int)Request("equip.GetAwakeMaterial")["equip_serial_no"]);
		Assert.True(Texted("雷の槍"));
		Tap("in_hit_btn_evo");
		Tap("in_hit_btn_yes");
		Idle();
		Assert.Equal(3, (int)Request("equip.AwakeEquip")["equip_serial_no"]);
		Assert.Equal(1, (int)ServerEquip(3)["evolution_count"]);
		Assert.Equal(0, ServerItem(20003));
		Assert.Equal(0, ServerItem(20007));
		Assert.Equal(1, Work.GetEquip(3).evoCount);
		Assert.Equal(60, Work.GetEquip(3).levelMax);
	}

	// ---- avatar setting, the home avatar follows ----

	[Fact]
	public void AvatarSettingDressesTheDeckAndTheHomeAvatarFollows()
	{
		Equip();
		Tap("in_hit_btn_avt_setting");
		Idle();
		Assert.Contains("equip.GetAvatarList", Sent());
		// the avatar the deck's style describes (deck 1: 鉄の剣, 鉄の兜, 鉄の鎧, face 40000001) stands in the screen
		var avatar = Field<AvatarBase>(One<UIAvatarSetting>(), "m_avatar");
		Assert.True(avatar.gameObject.activeInHierarchy);
		Assert.Equal(new[] { 11100001, 21100001, 31100001, 40000001 }, new[] { avatar.style.Arms, avatar.style.Head, avatar.style.Body, avatar.style.Face });
		Assert.Equal(AvatarDefine.MotionId.mypage_idle, avatar.style.MotionId);
		// another face from the owned avatar parts
		Tap("in_hit_btn_avt_face");
		TapAt(Field<EquipThumb>(All<UIAvatarPartListItem>().First(i => i.equip != null && i.equip.equipID == 40000002), "m_thumb"));
		Assert.True(Host.RunUntil(() => avatar.style.Face == 40000002, 100));
		Tap("in_hit_btn_ok");
		Idle();
		var p = Request("equip.SetStyle");
		Assert.Equal(new[] { 1, 1, 101, 103, 40000002 }, new[] { "deck_no", "hand", "head", "body", "face" }.Select(k => (int)p[k]));
		Assert.Equal(40000002, (int)m_server.Store.Deck(1)["style"]["face"]);
		Assert.Equal(40000002, Work.userData.style.Face);
		Assert.Empty(All<UIAvatarSetting>());

		// the home avatar is built from the deck's new style, in the home's motion
		Tap("in_hit_btn_home");
		Assert.True(Host.RunUntilScene("MainMenu"));
		Idle();
		var home = Field<AvatarBase>(One<HomeAvatar>(), "m_avatar");
		Assert.Equal(new[] { 11100001, 21100001, 31100001, 40000002 }, new[] { home.style.Arms, home.style.Head, home.style.Body, home.style.Face });
		Assert.Equal(AvatarDefine.MotionId.mypage_idle, home.style.MotionId);
		Assert.DoesNotContain(m_log, l => l.Contains("motion not found"));
	}

	// ---- weapon laboratory ----

	static LWFObjectEx Row(string weaponName) { return All<UIListItem>().Select(i => i.GetComponent<LWFObjectEx>()).First(l => l != null && l.GetText("txt_weapon_name") == weaponName); }

	[Fact]
	public void WeaponLaboratoryBuildsShortensSetsAndDestructs()
	{
		Equip();
		Menu("weapon");
		Assert.True(Host.RunUntilScene("WeaponLaboratory"));
		Idle();
		Assert.Contains("weapon.GetWeaponList", Sent());
		// slots: 破城槌 (chosen), 投石機 (built), one empty slot to build in, the rest greyed
		var layout = Field<LWFObjectEx>(One<WeaponLaboratory>(), "m_layout");
		Assert.Equal(new[] { "icn_weapon_manufact_comp", "icn_weapon_manufact_comp", "icn_weapon_manufact_none", "icn_weapon_greyout" }, Enumerable.Range(1, 4).Select(i => Label(layout, "_root.weapon_btn0" + i)));
		Assert.Equal(5, Number(layout, "_root.weapon_bottom.weapon_eng_have_set.weapon_eng_have_counter"));

		// build 投石機 (2 workers) in the empty slot
		Tap("_root.weapon_btn03.in_hit_btn_weapon_manufact");
		Idle();
		Assert.Contains("weapon.GetBuildableWeaponList", Sent());
		TapIn(Row("投石機"), "in_hit_btn_weapon_manufact");
		Tap("in_hit_btn_manufact");
		Idle();
		Assert.Equal(2, (int)Request("weapon.BuildWeapon")["weapon_id"]);
		Assert.Equal(3, ServerItem(6));
		Assert.Equal(3, Work.userData.worker);
		Assert.Equal(3, Number(layout, "_root.weapon_bottom.weapon_eng_have_set.weapon_eng_have_counter"));
		Assert.Equal("icn_weapon", Label(layout, "_root.weapon_btn03"));

		// its building time cut short for stones
		int stones = ServerItem(1), built = Work.weaponStock[2].serialNo;
		Tap("in_hit_btn_timecut");
		Idle();
		Assert.Equal(built, (int)Request("weapon.ShorteningTime")["weapon_serial_no"]);
		Assert.Equal(stones - 10, ServerItem(1));
		Assert.Equal("icn_weapon_manufact_comp", Label(layout, "_root.weapon_btn03"));

		// 投石機 (slot 2) becomes the weapon to take along
		Tap("_root.weapon_btn02.in_hit_btn_weapon_manufact");
		TapIn(One<WeaponDetail>(), "in_hit_btn_choice");
		Idle();
		Assert.Equal(2, (int)Request("weapon.SetWeapon")["weapon_serial_no"]);
		Assert.Equal(new[] { 2, 3 }, new[] { 1, 2 }.Select(s => (int)GameServer.Store.Find(m_server.Store.Arr("weapon_list"), "weapon_serial_no", s)["status"]));

		// 破城槌 (slot 1) is taken apart
		Tap("_root.weapon_btn01.in_hit_btn_weapon_manufact");
		TapIn(One<WeaponDetail>(), "in_hit_btn_break");
		Idle();
		Assert.Equal(1, (int)Request("weapon.DestructWeapon")["weapon_serial_no"]);
		Assert.Equal(new[] { 2, built }, Work.weaponStock.Select(w => w.serialNo));

		// the workers' room shows the workers left
		Tap("in_hit_btn_weapon_eng");
		Assert.Equal(3, Number(One<WorkerBank>().GetComponentInChildren<LWFObjectEx>(), "_root.weapon_eng_have_counter"));
	}

	// ---- the rules the jobs rest on ----

	/// <summary>The message a popup shows now (or null).</summary>
	static string Popup() { var p = All<MessagePopup>().LastOrDefault(); return p == null ? null : p.GetComponentInChildren<LWFObjectEx>().GetText("txt_announce"); }
	static void ClosePopup() { TapIn(All<MessagePopup>().Last(), "in_hit_btn_ok"); Idle(); }

	[Fact]
	public void DeckCostAndCountLimitsShowTheirErrors()
	{
		Equip();
		// one piece over the arms cost (60): 50 - 10 (鉄の剣) + 35 (炎神の大剣) is refused on the phone, nothing is sent
		TapAt(Slot(0));
		Pick(6);
		Assert.Equal(Lang.Format(Lang.Equip.ErrorCostOver, 15, 75, 60), Popup());
		Assert.DoesNotContain("equip.SetEquip", Sent());
		ClosePopup();
		Host.Back();
		Idle();

		// several at once (the whole-set list) over the cost: the server answers 7, shown as such, the deck stays
		Tap("in_hit_btn_all_edit");
		Pick(6);
		Pick(5);
		Tap("in_hit_btn_decide");
		Idle();
		Assert.Equal(new[] { 1, 2, 3, 6, 5 }, ((JsonArray)Request("equip.SetEquip")["equip_serial_no_list"]).Select(n => (int)n).Where(n => n != 0));
		Assert.Equal(Lang.Get(Lang.Equip.ErrorSetEquipOver), Popup());
		Assert.Equal(new[] { 1, 2, 3 }, m_server.Store.Deck(1)["arms_serial"].AsArray().Select(n => (int)n).Where(n => n != 0));
		ClosePopup();

		// more serials than the deck has slots (3), a protector among the arms (6): what CheckEquipError shows
		foreach (var c in new[] { new { list = new int[13], error = Lang.Equip.ErrorSetEquipNum }, new { list = new[] { 101, 2, 3 }, error = Lang.Equip.ErrorSetEquipType } })
		{
			ApiCommand.SetEquip(One<UIEquip>().gameObject, 1, EquipType.Arms, c.list, (r, e) => Utility.CheckEquipError(r, e));
			Idle();
			Assert.Equal(Lang.Get(c.error), Popup());
			ClosePopup();
		}
		Assert.Equal(new[] { 1, 2, 3 }, Work.equipDecks[0].GetArmsSerials().Where(n => n != 0));
	}

	[Fact]
	public void SortOrdersAreKeptInPlayerPrefs()
	{
		Equip();
		// the set screen's figure: attack (the first order, Serial), then cost, then skill
		var title = Field<LWFObjectEx>(One<UIEquip>(), "m_layoutTitle");
		Assert.Equal("display_attack", Label(title, "btn_sort_set_mc"));
		Tap("in_hit_btn_display");
		Tap("in_hit_btn_display");
		Assert.Equal("display_skill", Label(title, "btn_sort_set_mc"));
		// the list's order: by cost
		TapAt(Slot(0));
		Tap("in_hit_btn_sort");
		Tap("in_hit_btn_cost");
		Tap("in_hit_btn_ok");
		Idle();
		Assert.Equal((int)EquipOrder.Cost, PlayerPrefs.GetInt(EquipSortSettings.kOrderKey + "EquipList"));

		// a new start of the program reads them back
		Equip();
		Assert.Equal("display_skill", Label(Field<LWFObjectEx>(One<UIEquip>(), "m_layoutTitle"), "btn_sort_set_mc"));
		TapAt(Slot(0));
		var costs = All<UIEquipList>().Single().GetComponentsInChildren<UIEquipListItem>(true).Where(i => i.equip != null && i.equip.serialNo != 0).Select(i => i.equip.cost).ToList();
		Assert.Equal(costs.OrderByDescending(c => c), costs);
		Assert.NotEqual(costs.OrderBy(c => c), costs);
	}

	[Fact]
	public void ReinforceStopsWhereThePointsOrTheLevelCapEnd()
	{
		// 100 reinforce points (and today's login bonus had): for an N piece at level 1 the table asks 20, 40, 60... for levels 2, 3, 4
		m_server.Store.AddItem(2, 100 - m_server.Store.Item(2));
		m_server.Store.Data["login_bonus_date"] = DateTime.Now.ToString("yyyy-MM-dd");
		Equip();
		Menu("build_up");
		// a piece at its level cap (鉄の剣 30 of 30) is refused as a base
		Pick(5);
		Assert.Equal(Lang.Get(Lang.Equip.ErrorLevelMax), Popup());
		ClosePopup();
		Pick(4);
		var layout = Field<LWFObjectEx>(One<UIEquipReinforce>(), "m_layout");
		Tap("_root.btn_build_pt_base.btn_maxup.in_hit_btn_maxup");
		Assert.Equal(3, Number(layout, "_root.build_up_base_item.lv_after_counter"));
		Assert.Equal(60, Number(layout, "_root.btn_build_pt_base.lv_up_counter"));
		Assert.Equal("off", Label(layout, "_root.btn_build_pt_base.btn_lv1up_m"));
	}

	[Fact]
	public void EvolutionWithMissingMaterialsOrLevelIsRefused()
	{
		Equip();
		Menu("evolution");
		Assert.True(Skits(() => Work.tutorial.CheckEndFlag(4)));
		Idle();
		// 鉄の剣 at its cap (30) lacks a 炎 stone (1 of 2) and the 斬 stone
		Pick(5);
		var layout = Field<LWFObjectEx>(One<UIEquipEvolution>(), "m_layout");
		Assert.Equal(new[] { "material_find", "material_find" }, new[] { 1, 2 }.Select(i => Label(layout, "_root.evo_material" + i)));
		Assert.Equal("off", Label(Field<LWFObjectEx>(One<UIEquipEvolution>(), "m_layoutBtnSet"), "btn_evo"));
		Tap("in_hit_btn_evo");
		Assert.Equal(Lang.Get(Lang.Equip.ErrorCantEvolute1), Popup());
		ClosePopup();
		// 鉄の剣 at level 5 lacks the level too
		Tap("_root.evo_befor_item.btn_change_base.in_hit_btn_basechange");
		Pick(1);
		Tap("in_hit_btn_evo");
		Assert.Equal(Lang.Get(Lang.Equip.ErrorCantEvolute2) + "\n" + Lang.Get(Lang.Equip.ErrorCantEvolute1), Popup());
		Assert.DoesNotContain("equip.AwakeEquip", Sent());
	}

	[Fact]
	public void WeaponBuildNeedsTheWorkers()
	{
		m_server.Store.AddItem(6, 1 - m_server.Store.Item(6));
		Equip();
		Menu("weapon");
		Assert.True(Host.RunUntilScene("WeaponLaboratory"));
		Idle();
		// 投石機 needs 2 workers, he has 1: the phone refuses, nothing is sent
		Tap("_root.weapon_btn03.in_hit_btn_weapon_manufact");
		Idle();
		TapIn(Row("投石機"), "in_hit_btn_weapon_manufact");
		Tap("in_hit_btn_manufact");
		Assert.Equal(Lang.Get(Lang.Home.LackWorker), Popup());
		Assert.DoesNotContain("weapon.BuildWeapon", Sent());
	}
}
