using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// From the start (StartUp): data download, master data and defines, maintenance and error replies; and the
// rules of the machinery under every job (command error branches, lock, back key, input, importers).
public class BootTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));
	readonly List<string> m_texts = new List<string>(), m_scenes = new List<string>(), m_log = new List<string>();

	public BootTests()
	{
		LWFObject.textSet += OnText;
		EngineHost.log += OnLog;
	}

	public void Dispose()
	{
		LWFObject.textSet -= OnText;
		EngineHost.log -= OnLog;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	void OnText(LWFObject o, string name, string text) { m_texts.Add(text); }
	// the scenes SceneManager loads (after its redirect to Download), from its log line
	void OnLog(string text, LogType type)
	{
		m_log.Add(text);
		var at = text.IndexOf("nextSceneName = ");
		if (at >= 0) m_scenes.Add(text.Substring(at + 16).Split('<')[0]);
	}

	/// <summary>Starts the program (again: a new process on the same data) and runs to MainMenu; the commands sent.</summary>
	string[] Boot()
	{
		int from = m_server.Received.Length;
		m_scenes.Clear();
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "MainMenu not reached; scene: " + Host.scene);
		return m_server.Received.Skip(from).ToArray();
	}

	JsonObject State(string key) { return (JsonObject)m_server.Store.Data[key]; }

	[Fact]
	public void NewDataVersionGoesThroughDownloadToTheWantedScene()
	{
		Boot();
		Assert.Equal(1, ResourceManager.clientDataVersion);

		// the server's data version changes: the next reply tells it, the next scene load downloads first
		m_server.Store.Data["data_version"] = 2;
		SceneManager.Load("Equip");
		Assert.True(Host.RunUntilScene("Equip"));
		Assert.True(Host.RunUntil(() => GameManager.serverDataVersion == 2));
		m_scenes.Clear();
		SceneManager.Load("MainMenu");
		Assert.True(Host.RunUntilScene("MainMenu"));
		Assert.Equal(new[] { "Download", "MainMenu" }, m_scenes);
		Assert.Equal(2, PlayerPrefs.GetInt("data.version"));

		// with a new bundle the next start downloads that one only
		((JsonObject)((JsonArray)m_server.Store.Data["data_list"])[0])["version"] = 2;
		var sent = Boot();
		Assert.Equal(new[] { "Download", "MainMenu" }, m_scenes);
		var log = m_server.Requests("account.SetDownloadLog").Last()["params"];
		Assert.Equal(1, sent.Count(c => c == "account.SetDownloadLog"));
		Assert.Equal("Stamp", (string)log["resource"]);
		Assert.Equal(2, (int)log["asset_version"]);
	}

	[Fact]
	public void FailedBundleAsksToRetryOrCancel()
	{
		m_server.FailBundle("Item");
		m_server.FailBundle("Item");
		Host.Boot(m_data);
		var retry = Lang.Get(Lang.Error.NetRespErrorRetry);
		Assert.True(Host.RunUntil(() => m_texts.Contains(retry)));
		Assert.Equal("Download", Host.scene);

		// cancel: back to the title, signed in again, then the download goes on from the failed bundle
		int from = m_server.Received.Length;
		m_texts.Clear();
		Assert.True(Host.Tap("in_hit_btn_no"));
		Assert.True(Host.RunUntil(() => m_texts.Contains(retry)));
		Assert.Equal(new[] { "Download", "StartUp", "Download" }, m_scenes);
		Assert.Contains("account.SignIn", m_server.Received.Skip(from));

		// retry: the bundle comes and the wanted scene follows
		Assert.True(Host.Tap("in_hit_btn_yes"));
		Assert.True(Host.RunUntilScene("MainMenu"));
		Assert.Equal(1, PlayerPrefs.GetInt("data.version"));
		Assert.NotNull(ResourceManager.Instance.GetBundle("Item"));
	}

	// Cancelled with the back key (the download paused under its prompt), the title comes back and downloads again: a
	// coroutine that yields an IEnumerator waits a frame and does not run it (Unity 4), so the scene load does not wait
	// on the paused batch.
	[Fact]
	public void DownloadCancelledReturnsToTheTitleAndDownloadsAgain()
	{
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("Download"));
		Host.Back();
		Assert.True(Host.Tap("in_hit_btn_yes"));
		Assert.True(Host.RunUntilScene("MainMenu"), Host.scene);
		Assert.Equal(new[] { "Download", "StartUp", "Download", "MainMenu" }, m_scenes);
		Assert.Equal(1, PlayerPrefs.GetInt("data.version"));
	}

	[Fact]
	public void StaleMasterTablesOnlyAreFetchedAndAnswerTheScreens()
	{
		Boot();
		string[] Tables() { return m_server.Requests("db.GetMasterData").Select(r => (string)r["params"]["table_name"].AsArray().Single()).ToArray(); }
		var first = Tables();
		Assert.Equal(State("ms_revision_list").Select(p => p.Key).OrderBy(k => k), first.OrderBy(k => k));

		// the next start: one table has a new revision (and a changed row), a define and an NG word changed
		State("ms_revision_list")["item"] = 2;
		State("ms_table_list")["item"][0]["name"] = "大魔石";
		State("cs_define_list")["equip"]["LEVEL_MAX_SR"] = 55;
		State("ng_word_list")["chat"].AsArray().Add("ぼけ");
		Boot();
		Assert.Equal(new[] { "item" }, Tables().Skip(first.Length));
		var db = Work.db_master;
		Assert.Equal("大魔石", db.item[1].name);
		Assert.Equal("巨神ガルム討伐", db.battle[1].name);
		Assert.Equal("巨神ガルム", db.boss[1].name);
		Assert.Equal("貸し出しの剣", db.equip[11100000].name);
		Assert.Equal("新人ハンター", db.title[1].name);
		Assert.Equal("炎斬り", db.GetSkill(1).name);
		Assert.Equal("攻撃", db.GetSkillCategory(1).name);
		Assert.Equal(55, Work.csdef.equip[CSDefine.Equip.LEVEL_MAX_SR]);
		Assert.Equal("** **", NgWord.mask("ばか ぼけ", NgWord.MatchType.CHAT, true, false));
	}

	[Fact]
	public void MaintenanceAtStartShowsItsTimesAndTextThenSignsIn()
	{
		var start = new DateTime(2030, 1, 2, 3, 0, 0);
		m_server.Store.Data["maintenance_info"] = new JsonObject { ["start_time"] = "2030-01-02 03:00:00", ["end_time"] = "2030-01-02 05:30:00", ["title"] = "定期メンテナンス", ["body"] = "5時30分に終わります。" };
		m_server.SetResultCode("account.SignIn", GameServer.Server.MaintenanceError);
		Host.Boot(m_data);
		Assert.True(Host.RunUntil(() => m_texts.Contains("5時30分に終わります。")));
		Assert.Contains("定期メンテナンス", m_texts);
		Assert.Contains(start.ToString(), m_texts);
		Assert.Contains(start.AddMinutes(150).ToString(), m_texts);
		Assert.Equal("StartUp", Host.scene);
		Assert.True(Host.Tap("in_hit_btn_ok"));
		Assert.True(Host.RunUntilScene("MainMenu"));
		Assert.True(m_server.Received.Count(c => c == "account.SignIn") > 1);
	}

	/// <summary>
	/// A command's error replies from the home screen (CommandBase): maintenance, session error and a forced update
	/// (result.system.status) go back to the title and sign in again; any other error shows its code and message and
	/// sends the same request again. The caller's lock holds until the reply is taken.
	/// </summary>
	[Theory]
	[InlineData(GameServer.Server.MaintenanceError)]
	[InlineData(GameServer.Server.SessionError)]
	[InlineData(GameServer.Server.Other)]
	[InlineData(0)]
	public void ErrorRepliesTakeTheirBranch(int code)
	{
		Boot();
		const string command = "user.GetUserStatus", url = "http://127.0.0.1/store";
		var session = Work.sessionID;
		if (code == 0) m_server.SetSystemStatus(command, 1, "新しい版があります", url);
		else m_server.SetResultCode(command, code, false, "混み合っています");
		CommandResult reply = null;
		var locks = new LockObject();
		locks += ApiCommand.Create(new GameObject("caller"), command, (r, e) => reply = r);
		Assert.True(locks.isLocked);
		var text = code == GameServer.Server.MaintenanceError ? "ただいまメンテナンス中です。" : code == GameServer.Server.SessionError ?
			Lang.Get(Lang.Error.NetRespErrorSession) : code == GameServer.Server.Other ? "混み合っています" : "新しい版があります";
		Assert.True(Host.RunUntil(() => m_texts.Contains(text)));
		if (code == GameServer.Server.SessionError || code == GameServer.Server.Other) Assert.Contains("Code:" + code, m_texts);
		Assert.True(locks.isLocked);
		m_scenes.Clear();
		Assert.True(Host.Tap("in_hit_btn_ok"));
		if (code == GameServer.Server.Other) {
			Assert.True(Host.RunUntil(() => !locks.isLocked));
			Assert.NotNull(reply);
			Assert.Equal(2, m_server.Received.Count(c => c == command));
			Assert.Empty(m_scenes);
			return;
		}
		Assert.True(Host.RunUntil(() => m_scenes.Contains("MainMenu")) && Host.RunUntilScene("MainMenu"));
		Assert.Equal(new[] { "StartUp", "MainMenu" }, m_scenes);
		Assert.Null(reply);	// the calling screen is gone with its command
		Assert.NotEqual(session, Work.sessionID);
		Assert.Equal(code == 0, m_log.Contains("Application.OpenURL: " + url));
	}

	/// <summary>
	/// The back key goes to the newest notice first (popups, then the screen's own), and to GameManager's quit prompt
	/// when no screen takes it; a tap outside a popup reaches it through InputEvent and GameManager. On a plain home
	/// screen (a scene root with a notice), as the real one opens popups of its own.
	/// </summary>
	[Fact]
	public void BackKeyGoesToTheNewestNoticeThenTheQuitPrompt()
	{
		var views = Host.ReadViews();
		views["MainMenu"] = new[] { "SceneRoot", "BackEventNotice" };
		Host.Boot(m_data, views);
		Assert.True(Host.RunUntilScene("MainMenu"));
		var first = MessagePopup.Check("一つ目");
		var second = MessagePopup.Check("二つ目");
		// a closed popup's leave transition (0.2 s) holds the back key off
		void Back() { Host.Back(); Host.RunFrames(8); }
		Host.RunFrames(8);
		Back();
		Assert.True(second == null && first != null);
		Back();
		Assert.True(first == null);
		Back();	// the screen's own notice takes it
		var quit = Lang.Get(Lang.Home.QuitApplication);
		Assert.DoesNotContain(quit, m_texts);

		var popup = MessagePopup.Check("外をタップで閉じる");
		Host.RunFrames(2);
		EngineHost.Press(new Vector2(1, 1));
		Host.RunFrames(2);
		EngineHost.Release();
		Host.RunFrames(3);
		Assert.True(popup == null);

		// no notice: the quit prompt; "no" keeps the program running
		SceneManager.sceneObject.GetComponent<BackEventNotice>().enabled = false;
		Host.RunFrames(8);
		Back();
		Assert.Contains(quit, m_texts);
		Assert.True(GameManager.Instance.isLock);
		Assert.True(Host.Tap("in_hit_btn_no"));
		Assert.False(GameManager.Instance.isLock);
		Assert.DoesNotContain("Application.Quit", m_log);
	}

	/// <summary>Replies as the server sends them, through Work.Import, fill what the screens read.</summary>
	[Fact]
	public void ImportersFillWorkFromServerReplies()
	{
		Boot();
		JsonObject Import(string command)
		{
			var reply = m_server.Call(command, null);
			Work.Import(new CommandResult((IDictionary<string, object>)MiniJSON.Json.Deserialize(reply.ToJsonString())));
			return reply;
		}
		int Count(JsonNode list) { return list.AsArray().Count; }
		var home = Import("mypage.GetMyPage");
		Assert.Equal((string)home["user"]["name"], Work.userData.name);
		Assert.Equal((int)home["count"]["present"], Work.homeInfo.presentCount);
		var equip = Import("equip.GetEquipData");
		Assert.Equal(Count(equip["equip_list"]["equip_arms"]) + Count(equip["equip_list"]["equip_protector"]), Work.equipList.Count);
		Assert.Equal(Count(equip["equip_set"]), Work.equipDecks.Length);
		Assert.Equal((int)equip["equip_deck_no"], Work.equip.deckNo);
		Assert.Equal(Count(Import("boss_select.GetBossSelect")["area_list"]), Work.warInfo.battleAreaList.Count);
		Assert.Equal(Count(Import("present.GetPresentList")["present_list"]), Work.homeInfo.presentList.Count);
		Assert.Equal(Import("mission.GetMissionList")["mission_list"].AsArray().Sum(m => Count(m["mission_select_list"])), Work.homeInfo.missionListList.Count);
		Assert.Equal(Import("friend.GetFriendList")["friend_list"].AsArray().Select(f => (int)f["user_id"]), Work.friends.Select(m => m.userID));
		Assert.Equal(Import("billing.GetPurchases")["purchases"].AsArray().Select(p => (string)p["product_id"]), Work.shopItemList.Select(i => i.productID));

		// a reply may send the player back to the title
		m_scenes.Clear();
		Work.Import(new CommandResult(new Dictionary<string, object> { { "return_title", 1L } }));
		Assert.True(Host.RunUntil(() => m_scenes.Contains("MainMenu")) && Host.RunUntilScene("MainMenu"));
		Assert.Equal(new[] { "StartUp", "MainMenu" }, m_scenes);
	}
}
