using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Ranking, options, take-over, push settings, serial codes, skits, the first run (tutorial),
// developer tools; from the start against the server stand-in.
public class MiscTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "misc-" + Guid.NewGuid().ToString("N"));
	readonly List<string> m_texts = new List<string>();	// "text name=text" of every text set on a screen
	readonly List<string> m_scenes = new List<string>();

	public MiscTests()
	{
		LWFObject.textSet += Text;
		Host.sceneLoaded += m_scenes.Add;
	}

	public void Dispose()
	{
		LWFObject.textSet -= Text;
		Host.sceneLoaded -= m_scenes.Add;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	void Text(LWFObject o, string name, string text) { m_texts.Add(name + "=" + text); }
	bool Shown(string nameAndText) { return m_texts.Contains(nameAndText); }
	bool Says(string text) { return m_texts.Any(t => t.EndsWith("=" + text)); }

	static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o); }
	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	/// <summary>Boots to the home screen and closes what it opens first (login bonus, information page).</summary>
	void Home()
	{
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "MainMenu not reached: " + Host.scene);
		Assert.True(Answer(() => { var portal = Find<HomePortal>(); return portal != null && !Field<LockObject>(portal, "m_lock").isLocked; }), "the home screen stays locked");
	}

	/// <summary>Moves skits on and closes the popups the screens open by themselves (login bonus, information) until done() holds.</summary>
	static bool Answer(Func<bool> done, int times = 30)
	{
		for (int i = 0; i < times; i++)
		{
			Host.RunFrames(10);
			if (done()) return true;
			if (SkitPlayer.bActive) Next();
			else if (!Host.Tap("in_hit_btn_web_back", 1)) Host.Tap("in_hit_btn_ok", 1);
		}
		return false;
	}

	/// <summary>Taps the button and lets the screen settle (transitions ignore touches).</summary>
	static void Tap(string button, int frames = 100)
	{
		Assert.True(Host.Tap(button, frames), button);
		Host.RunFrames(10);
	}

	/// <summary>A tap on no button (moves a skit on).</summary>
	static void Next()
	{
		EngineHost.Press(new Vector2(5, 5));
		EngineHost.Release();
		Host.RunFrames(3);
	}

	/// <summary>Opens the home menu (if it is not open) and taps its entry of that label.</summary>
	void Menu(string label)
	{
		if (Find<UIMypageSubMenu>() == null) Assert.True(Host.Tap("in_hit_btn_guild", 100));
		Assert.True(Host.RunUntil(() => Find<UIMypageSubMenu>() != null, 100));
		Host.RunFrames(5);
		var data = Field<UIMypageSubMenu.MenuData[]>(Find<UIMypageSubMenu>(), "m_menuList").First(d => d.label == label);
		Assert.True(LWFObject.Touch("in_hit_btn_menu", data.item.gameObject));
		Host.RunFrames(15);
	}

	// The point ranking from the home screen centred on the player, the damage ranking, the top of the ranking, its rewards.
	[Fact]
	public void RankingShowsPointAndDamageRankingsAndRewards()
	{
		Home();
		Assert.True(Host.Tap("in_hit_btn_point_ranking", 100));
		Assert.True(Host.RunUntil(() => Shown("txt_war_name=第2回 巨神討伐戦"), 100));
		var ask = m_server.Requests("ranking.GetRanking").Last()["params"];
		Assert.Equal(2, (int)ask["collect_kind"]);
		Assert.Equal(1, (int)ask["time"]);
		Assert.True((bool)ask["myself"]);
		Assert.True(Shown("txt_pc_name=ハンター") && Shown("txt_pc_name=ユキ"));
		// the open ranking holds the home's lock: the battlefield button under it does not leave home
		Assert.True(Host.Tap("in_hit_btn_battlefield", 1));
		Assert.False(Host.RunUntilScene("BattleSelect", 60));
		m_texts.Clear();
		Assert.True(Host.Tap("in_hit_btn_final_btl"));
		Assert.True(Host.RunUntil(() => Shown("txt_pc_name=ケンジ"), 100));
		Assert.Equal(3, (int)m_server.Requests("ranking.GetRanking").Last()["params"]["collect_kind"]);
		Assert.False(Shown("txt_pc_name=ユキ"));
		Assert.True(Host.Tap("in_hit_btn_upper_dir"));
		Host.RunFrames(10);
		Assert.False((bool)m_server.Requests("ranking.GetRanking").Last()["params"]["myself"]);
		Assert.True(Host.Tap("in_hit_btn_oldrank"));	// the previous period, and back to this one
		Host.RunFrames(10);
		Assert.Equal(2, (int)m_server.Requests("ranking.GetRanking").Last()["params"]["time"]);
		Assert.True(Host.Tap("in_hit_btn_back"));
		Host.RunFrames(10);
		Assert.Equal(1, (int)m_server.Requests("ranking.GetRanking").Last()["params"]["time"]);
		Assert.True(Host.Tap("in_hit_btn_reward_summary"));
		Assert.True(Host.RunUntil(() => m_texts.Any(t => t.StartsWith("_root.reward_item_list.txt_ranking=")), 100));
		Assert.Equal(3, (int)m_server.Requests("ranking.GetRankingReward").Last()["params"]["collect_kind"]);
		Assert.Equal(new[] { "1位", "1～3位", "4～10位" }, m_texts.Where(t => t.StartsWith("_root.reward_item_list.txt_ranking=")).Select(t => t.Split('=')[1]));
		Assert.True(Shown("_root.reward_item_list.txt_content=初代王者"));
		Assert.True(Host.Tap("in_hit_btn_back"));
		Host.RunFrames(10);
		Assert.True(Host.Tap("in_hit_btn_back"));
		Assert.True(Host.RunUntil(() => Find<UIRanking>() == null, 60));
	}

	// Sound volumes and draw level saved and applied on the next start; a password for the account set (its error shown).
	[Fact]
	public void OptionSavesSoundAndDrawLevelAndSetsThePassword()
	{
		Home();
		Menu("option");
		Assert.True(Shown("txt_setting_user_id=100-000-001"));
		Tap("in_hit_btn_drawing_level01");
		Assert.True(LWFObject.Touch("option_gauge_bgm_base.option_handle.in_hit_btn_handle", null, new Vector2(Screen.width / 2, Screen.height / 2)));
		Host.RunFrames(10);
		Assert.Equal(50, SoundManager.Instance.Bgm.Volume);
		Tap("in_hit_btn_ok");
		Assert.Null(Find<UIOption>());

		// the password for a take-over: typed twice, sent as its SHA1; the same one again is refused
		Menu("option");
		for (int i = 0; i < 2; i++)
		{
			Tap("in_hit_btn_inheriting");
			Password("in_hit_password", "pass1234");
			Password("in_hit_password_reenter", "pass1234");
			Tap("in_hit_btn_decide");
		}
		Assert.Equal(new[] { Pass1234, Pass1234 }, m_server.Requests("account.SetPassword").Select(r => (string)r["params"]["password"]));
		Assert.True(Says(Lang.Get(Lang.Option.ErrorNotChangePassword)));

		Home();
		Assert.Equal(50, SoundManager.Instance.Bgm.Volume);
		Assert.Equal(100, SoundManager.Instance.Se.Volume);
		Assert.Equal(DRAW_LEVEL.GetDrawLevelParam(DrawLevel.LOW), Work.option.graphicLevel);
	}

	// A new player is sent to the tutorial: the opening skit, the name entry (tutorial.CreateUser), the tutorial
	// battle played as the player plays it, whose skits move the steps on at each turn (1101, 1102), at the reward (1103) and to its
	// end (1104, the tutorial home screen; the result then closed by the scene change sends 1302); each step is sent to the server and saved.
	[Fact]
	public void NewPlayerGoesThroughTheTutorialToTheHomeScreen()
	{
		Host.Boot(m_data, null, true);
		Assert.True(Host.RunUntilScene("Tutorial"), Host.scene);
		Assert.True(Answer(() => Find<UIEditText>() != null));
		Tap("in_hit_input_name");
		Host.Type("\b\b\b\b\b\b\b\bアキラ");
		Tap("in_hit_btn_ok");
		Assert.True(Answer(() => Host.scene == "TutorialMainMenu"), Host.scene);
		Assert.True(Says("アキラさん、よろしくお願いします！"));
		Assert.Equal("アキラ", (string)m_server.Requests("tutorial.CreateUser").Single()["params"]["name"]);
		Assert.True(Answer(() => Host.scene == "TutorialBattle"), Host.scene);
		Assert.True(Work.battleData.battleTutorialFlag);
		// a touch moves a skit's message on, a hand card is dragged up whenever the deck takes it, the result screens are tapped on
		for (int i = 0; i < 600 && Host.scene == "TutorialBattle"; i++)
		{
			Host.RunFrames(10);
			var deck = Find<UIDeck>();
			var card = UnityEngine.Object.FindObjectsOfType(typeof(UICommandAttack)).Cast<UICommandAttack>().FirstOrDefault(c => !c.IsEmpty());
			if (SkitPlayer.bActive && SkitPlayer.current.control.enabled) Next();
			else if (Find<BattleResult>() != null) { if (!Host.Tap("in_hit_btn_ok", 1)) Host.Tap("in_hit_btn_next", 1); }
			else if (deck != null && !deck.isLocked && card != null) BattleTests.Drag(card.transform.position);
		}
		Assert.True(Host.RunUntilScene("TutorialMainMenu", 600), Host.scene);
		Assert.True(new[] { "巨神が現れました！カードを上になぞって攻撃しましょう。", "防具のカードで身を守ることもできます。", "このまま巨神を倒しましょう！", "巨神を倒しました！報酬を受け取りましょう。" }.All(Says));
		Assert.Contains("boss_battle.UseArmsCommand", m_server.Received);	// the boss beaten by the player's cards
		Assert.Contains("boss_battle.GetResult", m_server.Received);
		Assert.Equal(new[] { "StartUp", "Download", "Tutorial", "TutorialMainMenu", "TutorialBattle", "TutorialMainMenu" }, m_scenes);
		Assert.Equal(new[] { 1000, 1001, 1100, 1101, 1102, 1103, 1104, 1302 }, m_server.Requests("tutorial.SetStep").Select(r => (int)r["params"]["step"]));
		lock (m_server.Store.Lock) Assert.Equal(1302, (int)m_server.Store.Obj("tutorial")["step"]);
		m_scenes.Clear();
		Home();
		Assert.Equal(new[] { "StartUp", "MainMenu" }, m_scenes);
	}

	static string Label(Component o, string movie) { return Field<string>(Field<LWFObjectEx>(o, "m_layout").lwf[movie], "m_label"); }

	// The push settings show the server's flags; two switched and decided are sent and shown the next time.
	[Fact]
	public void PushSettingSendsTheSwitchedFlags()
	{
		Home();
		Menu("push_setting");
		var push = Find<UIPushSetting>();
		Assert.Equal(new[] { "on", "on", "on", "off" }, new[] { "friend", "follow", "condition", "event" }.Select(k => Label(push, "_root.push_" + k + ".btn_on_off")));
		Tap("push_friend.btn_on_off.in_hit_btn_push");
		Tap("push_event.btn_on_off.in_hit_btn_push");
		Tap("in_hit_btn_ok");
		Assert.Equal(14, (int)m_server.Requests("user.SetPushStatus").Single()["params"]["send_flag"]);
		Assert.Null(Find<UIPushSetting>());
		Menu("push_setting");
		Assert.Equal(new[] { "off", "on", "on", "on" }, new[] { "friend", "follow", "condition", "event" }.Select(k => Label(Find<UIPushSetting>(), "_root.push_" + k + ".btn_on_off")));
		Tap("in_hit_btn_ok");
		Assert.Single(m_server.Requests("user.SetPushStatus"));
	}

	// The open campaigns listed; a code entered is sent and its reward goes to the presents; a wrong code shows the tries left.
	[Fact]
	public void SerialCodeIsSentAndAWrongCodeShowsTheTriesLeft()
	{
		Home();
		Menu("serial_code");
		Assert.True(Host.RunUntil(() => Shown("txt_content=配信記念キャンペーン") && Shown("txt_content=雑誌コラボ"), 100));
		var items = UnityEngine.Object.FindObjectsOfType(typeof(UISerialInputItem)).Cast<UISerialInputItem>().OrderBy(i => i.cpID).ToArray();
		Assert.True(LWFObject.Touch("in_hit_serial_id", items[0].gameObject));
		Host.RunFrames(5);
		Host.Type("KYOSHIN1");
		Assert.True(LWFObject.Touch("in_hit_btn_send", items[0].gameObject));
		Assert.True(Host.RunUntil(() => Says(Lang.Get(Lang.SerialCode.SuccessUnlimited)), 100));
		var sent = m_server.Requests("serial.Input").Single()["params"];
		Assert.Equal(1, (int)sent["cp_id"]);
		Assert.Equal("KYOSHIN1", (string)sent["serial_code"]);
		Tap("in_hit_btn_ok");
		Assert.True(LWFObject.Touch("in_hit_serial_id", items[1].gameObject));
		Host.RunFrames(5);
		Host.Type("ABCD-EFGH-IJKL-MNOP");
		Assert.True(LWFObject.Touch("in_hit_btn_send", items[1].gameObject));
		Assert.True(Host.RunUntil(() => Says(Lang.Format(Lang.SerialCode.ErrorBadCodeLimit, 2)), 100));
		Assert.Equal("ABCDEFGHIJKL", (string)m_server.Requests("serial.Input").Last()["params"]["serial_code"]);
		Tap("in_hit_btn_ok");
		lock (m_server.Store.Lock) Assert.Contains(GameServer.Store.Objs(m_server.Store.Arr("present_list")), p => (string)p["title"] == "配信記念キャンペーン");
	}

	const string Pass1234 = "789B49606C321C8CF228D17942608EFF0CCC4171";	// SHA1("pass1234"), upper-case hex

	void Password(string field, string text)
	{
		Tap(field);
		Host.Type(new string('\b', 12) + text);
	}

	// A password set for the account, then the take-over with the player id and a wrong password (its error shown)
	// and the right one: the account's new token signs in from the title.
	[Fact]
	public void TakeOverSignsInWithTheTransferredAccount()
	{
		Home();
		var oldToken = Work.token;
		Menu("date_setting");
		Tap("in_hit_btn_inheriting");
		Password("in_hit_password", "pass1234");
		Password("in_hit_password_reenter", "pass1234");
		Tap("in_hit_btn_decide");
		Assert.Equal(Pass1234, (string)m_server.Requests("account.SetPassword").Single()["params"]["password"]);
		Assert.True(Shown("txt_password=pass1234"));

		Tap("in_hit_btn_take_over");
		Tap("in_hit_user_id");
		Host.Type("1000000019");
		Assert.True(Shown("txt_user_id=100-000-001"));
		Password("in_hit_password", "pass12345");
		Tap("in_hit_btn_decide");
		Assert.True(Host.RunUntil(() => Says(Lang.Get(Lang.Option.ErrorInput)), 100));
		Tap("in_hit_btn_ok");
		Password("in_hit_password", "pass1234");
		Tap("in_hit_btn_decide");
		var sent = m_server.Requests("account.Transit").Select(r => r["params"]).ToArray();
		Assert.Equal(new[] { "100-000-001", "100-000-001" }, sent.Select(p => (string)p["player_id"]));
		Assert.Equal(Pass1234, (string)sent[1]["password"]);
		Assert.NotEqual(oldToken, Work.token);
		Assert.True(Work.tutorial.CheckEndFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_GACHA));

		int from = m_server.Received.Length;
		Tap("in_hit_btn_decide");
		Assert.True(Host.RunUntilScene("StartUp", 100));
		Assert.True(Host.RunUntilScene("MainMenu"));
		Assert.Equal(new[] { "account.SignIn" }, m_server.Received.Skip(from).Where(c => c.StartsWith("account.Sign") || c == "account.Regist"));
		Assert.Equal(Work.token, (string)m_server.Requests("account.SignIn").Last()["params"]["token"]);
	}

	// The home's skit for a new stage (label open_stage<id> from the server) played to its end: a character shown,
	// music, text typed (a coloured part whole), a sound, a wait, a jump to another skit.
	[Fact]
	public void SkitPlaysItsCommandsToTheEnd()
	{
		lock (m_server.Store.Lock) m_server.Store.Data["navi"] = new System.Text.Json.Nodes.JsonObject { ["boss_select_id"] = 2 };
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"));
		Assert.True(Answer(() => SkitPlayer.bActive));
		Assert.True(Host.RunUntil(() => Says("<color=#ff4000>巨神ヨルム</color>が目覚めたぞ！"), 200));
		Assert.True(Shown("txt_dialogue=<color=#ff4000>巨</color>") && Shown("txt_speaker_name=ナビ男"));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(LWFObjectEx)).Cast<LWFObjectEx>(), o => o.lwfName == "navi_m");
		Assert.True(SoundManager.Instance.Bgm.IsPlayingWithName("bgm_navi"));
		Next();
		Host.RunFrames(8);
		Assert.False(Says("新"));
		Assert.True(Host.RunUntil(() => Says("新しい巨神が現れたぞ！"), 100));
		Next();
		Assert.False(SkitPlayer.bActive);
		Assert.True(Answer(() => !Field<LockObject>(Find<HomePortal>(), "m_lock").isLocked));
	}

	// The asset-bundle register: each entry of the bundle info file (not those of version 0) is sent with
	// develop.account.AddData, an entry without a key keeping the previous entry's value; the server lists the bundles.
	[Fact]
	public void AssetBundleManageRegistersEachEntryOfTheInfoFile()
	{
		Home();
		string file = Path.Combine(AssetBundleManage.AssetBundleDirectory, "abinfo_android.byte");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllLines(file, new[] {
			"[{\"file_type\":2,\"path\":\"Android/event/\",\"resource\":\"Event01\",\"CRC\":\"12345\",\"version\":3,\"size\":2048},{\"resource\":\"Event02\",\"version\":0}]",
			"[{\"resource\":\"Stamp\",\"CRC\":\"999\",\"version\":9,\"size\":4096}]" });
		try
		{
			SceneManager.Load("AssetBundleManage");
			Assert.True(Host.RunUntilScene("AssetBundleManage", 100));
			Find<AssetBundleManage>().AddBundleAndroidData();	// the editor's menu command (not in the source)
			Assert.True(Host.RunUntil(() => m_server.Requests("develop.account.AddData").Length == 2, 100));
			var sent = m_server.Requests("develop.account.AddData").Select(r => r["params"]).OrderBy(p => (string)p["resource"]).ToArray();	// sent at once
			Assert.Equal(new[] { "Event01", "Stamp" }, sent.Select(p => (string)p["resource"]));
			Assert.All(sent, p => Assert.True((int)p["file_type"] == 2 && (string)p["path"] == "Android/event/" && (int)p["platform"] == CSDEF.INFO.PLATFORM_ANDROID));
			Assert.Equal(new[] { 3, 9 }, sent.Select(p => (int)p["asset_version"]));
			lock (m_server.Store.Lock)
				Assert.Contains(GameServer.Store.Objs(m_server.Store.Arr("data_list")), b => (string)b["name"] == "Stamp" && (int)b["version"] == 9);
		}
		finally { File.Delete(file); }
	}

	// ---- the rules the jobs rest on ----

	// Passwords go to the server as the upper-case hex SHA1 of their UTF-8 text, set and taken over alike.
	[Fact]
	public void PasswordsAreSentAsTheUpperCaseSha1OfTheirText()
	{
		Home();
		var vectors = new[] { ("", "DA39A3EE5E6B4B0D3255BFEF95601890AFD80709"), ("abc", "A9993E364706816ABA3E25717850C26C9CD0D89D"), ("パスワード", "A9694DC2E83BF1D3DD839259EAEB984FBBD86B31") };
		var owner = Find<HomePortal>().gameObject;
		foreach (var v in vectors)
		{
			ApiCommand.SetPassword(owner, v.Item1);
			ApiCommand.Transit(owner, "100-000-001", v.Item1);
		}
		Assert.True(Host.RunUntil(() => m_server.Requests("account.Transit").Length == 3 && m_server.Requests("account.SetPassword").Length == 3, 100));
		foreach (var command in new[] { "account.SetPassword", "account.Transit" })
			Assert.Equal(vectors.Select(v => v.Item2).OrderBy(h => h), m_server.Requests(command).Select(r => (string)r["params"]["password"]).OrderBy(h => h));
	}

	// Take-over input: two different passwords, or one of other characters, are refused on the device, as are an empty or short
	// player id and an empty password; a refusal of the server (too many take-overs) shows its message.
	[Fact]
	public void TakeOverRefusesWrongInputAndShowsTheServersRefusal()
	{
		Home();
		Menu("date_setting");
		void Refused(Lang.Option message)
		{
			Assert.True(Host.RunUntil(() => Says(Lang.Get(message)), 30), message.ToString());
			Tap("in_hit_btn_ok");
		}
		Tap("in_hit_btn_inheriting");
		Password("in_hit_password", "abc1");
		Password("in_hit_password_reenter", "abc2");
		Tap("in_hit_btn_decide");
		Refused(Lang.Option.ErrorCheckPassword);
		Password("in_hit_password", "パス");
		Password("in_hit_password_reenter", "パス");
		Tap("in_hit_btn_decide");
		Refused(Lang.Option.ErrorBadWordPassword);
		Tap("in_hit_btn_take_over");
		Tap("in_hit_btn_decide");
		Refused(Lang.Option.ErrorEmptyID);
		Tap("in_hit_user_id");
		Host.Type("10000");
		Tap("in_hit_btn_decide");
		Refused(Lang.Option.ErrorWrongID);
		Tap("in_hit_user_id");
		Host.Type("0001");
		Tap("in_hit_btn_decide");
		Refused(Lang.Option.ErrorEmptyString);
		Assert.Empty(m_server.Requests("account.SetPassword"));
		Assert.Empty(m_server.Requests("account.Transit"));
		lock (m_server.Store.Lock)
		{
			m_server.Store.Obj("account")["password"] = Pass1234;
			m_server.Store.Obj("account")["transit_count"] = 3;
		}
		Password("in_hit_password", "pass1234");
		Tap("in_hit_btn_decide");
		Refused(Lang.Option.ErrorTakeOverCount);
		Assert.Single(m_server.Requests("account.Transit"));
		Assert.NotNull(Find<UITakeOver>());
	}

	// Skits: an unknown label closes at once (its callback runs, no player is made); the skip button shows a message whole
	// and runs on; an event nobody handles is passed over.
	[Fact]
	public void SkitClosesOnUnknownLabelsSkipsTypingAndUnhandledEvents()
	{
		Home();
		bool closed = false;
		Assert.Null(SkitPlayer.Create("no_such_skit", () => closed = true));
		Assert.True(closed && !SkitPlayer.bActive);
		closed = false;
		SkitPlayer.Create("battle_select03", () => closed = true);
		Assert.True(Host.RunUntil(() => Shown("txt_speaker_name=ナビ子"), 10));
		Assert.True(LWFObject.Touch("in_hit_btn_sperak_skip"));
		Assert.True(Host.RunUntil(() => closed, 10));
		Assert.True(Says("戦う巨神を選びましょう。"));
		Assert.True(m_texts.Count(t => t.StartsWith("txt_dialogue=戦")) < 4);
	}

	// The tutorial goes on from the step saved: a new player who stops after the name entry is sent, at the next start, to the
	// tutorial's home and from there to its battle, not to the name entry again.
	[Fact]
	public void TutorialGoesOnFromTheSavedStep()
	{
		Host.Boot(m_data, null, true);
		Assert.True(Host.RunUntilScene("Tutorial"), Host.scene);
		Assert.True(Answer(() => Find<UIEditText>() != null));
		Tap("in_hit_btn_ok");
		Assert.True(Answer(() => Host.scene == "TutorialMainMenu"), Host.scene);
		Assert.Equal(1100, Work.tutorial.Step);
		int from = m_server.Received.Length;
		m_scenes.Clear();
		Host.Boot(m_data);
		Assert.True(Answer(() => Host.scene == "TutorialBattle"), Host.scene);
		Assert.Equal(new[] { "StartUp", "TutorialMainMenu", "TutorialBattle" }, m_scenes);
		Assert.DoesNotContain("tutorial.SetStep", m_server.Received.Skip(from));
		Assert.True(Work.battleData.battleTutorialFlag);
	}
}
