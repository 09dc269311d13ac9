/*
 * Drives the game's screens through the war map and room flow against a GameServer.Server started
 * for each test. It taps named hit areas with LWFObject.Touch and steps frames through Host, then
 * checks the calls the server received, the components found in the scene and every text recorded
 * from the static LWFObject.textSet event. The helpers build on each other: Home boots and clears
 * popups, WarMap opens BattleSelect, Rooms walks area, rank and boss to the room list, and Start
 * leaves the deck screen for the battle scene. xUnit makes a new instance for every test, so the
 * server, the data folder and the text log are never shared, and Dispose must undo the static
 * event hook and the engine state. OtherPlayer adds a second user on its own socket for the join
 * and leave cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

// The war map (areas, ranks, bosses) and the rooms (create, join, pass code, helper, waiting room) up to
// the loaded Battle / LastBattle scene, from the start against the server stand-in.
public class RoomTests : IDisposable
{
	/// <summary>
	/// Some tests change its Store under Store.Lock before the game boots, so the first requests
	/// already see those values.
	/// </summary>
	readonly GameServer.Server m_server = GameServer.Server.Start();
	/// <summary>
	/// A folder of this test alone for the game's saved data; Host.Boot is given it and Dispose
	/// deletes it with everything in it.
	/// </summary>
	readonly string m_data = Path.Combine(Path.GetTempPath(), "rooms-" + Guid.NewGuid().ToString("N"));
	readonly List<string> m_texts = new List<string>();		// "text name=text" of every text the screens set

	/// <summary>
	/// textSet is static, so the handler added here is removed in Dispose; left in place, it would
	/// keep filling a finished test's list from later tests' screens.
	/// </summary>
	public RoomTests() { LWFObject.textSet += Text; }
	void Text(LWFObject o, string name, string text) { m_texts.Add(name + "=" + text); }

	public void Dispose()
	{
		LWFObject.textSet -= Text;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	/// <summary>
	/// Null when no such component is found.
	/// </summary>
	static T Find<T>() where T : Component { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }
	static T[] All<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	/// <summary>Taps a button (within: only that row of a list) once the screen has settled.</summary>
	static bool Tap(string button, Component within = null, int frames = 300)
	{
		// Ten frames first, so a screen that has just opened has its buttons in place before the
		// first touch is tried.
		Host.RunFrames(10);
		// Touch is retried once a frame, for up to frames frames; false is returned, not asserted,
		// so callers such as Home can probe for buttons that may never appear.
		if (!Host.RunUntil(() => LWFObject.Touch(button, within != null ? within.gameObject : null), frames)) return false;
		// Three more frames let the tap's handler run before the caller checks its effect.
		Host.RunFrames(3);
		return true;
	}

	/// <summary>Boots to the home screen and closes its bonus popups and navi skit.</summary>
	void Home()
	{
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"));
		// Each pass closes one popup by its OK button, waiting up to 30 frames, or, only if none
		// appears, skips the navi skit; the loop ends at the first pass that finds neither, after
		// at most 9. Two bonus popups and a skit take three passes and end on the fourth.
		for (int i = 0; i < 9 && (Tap("in_hit_btn_ok", null, 30) || Tap("in_hit_btn_sperak_skip", null, 1)); i++) { }
	}

	/// <summary>Home -> the war map.</summary>
	void WarMap()
	{
		Home();
		Assert.True(Tap("in_hit_btn_battlefield"));
		Assert.True(Host.RunUntilScene("BattleSelect"));
		// Waits until the server has received the boss list request, then gives its answer ten
		// frames to reach the screen.
		Assert.True(Host.RunUntil(() => m_server.Received.Contains("boss_select.GetBossSelect")));
		Host.RunFrames(10);
	}

	/// <summary>War map -> area -> rank (if the area has several) -> the boss's room list.</summary>
	void Rooms(int area, int rank, int bossSelectId)
	{
		WarMap();
		// D3 pads the number, so area 1 taps in_hit_area_001.
		Assert.True(Tap(string.Format("in_hit_area_{0:D3}", area)));
		// rank 0 is for an area without rank rows, as in Rooms(2, 0, 3); otherwise the rank row is
		// the item with areaInfo and that rank, and Single fails the test unless exactly one
		// matches.
		if (rank != 0) Assert.True(Tap("in_hit_btn_select", All<UIBattleSelectItem>().Single(i => i.rank == rank && i.areaInfo != null)));
		Assert.True(Tap("in_hit_btn_select", All<UIBattleSelectItem>().Single(i => i.battleInfo != null && i.battleInfo.bossSelectID == bossSelectId)));
		Assert.True(Host.RunUntil(() => Find<UIBattleEntryList>() != null));
	}

	/// <summary>The deck screen: done -> waiting room; the owner starts (sally, OK), the others are called.</summary>
	void Start(bool owner, string scene = "Battle")
	{
		// Only texts set after this point count, since earlier screens may already have set
		// txt_name with the same name.
		int from = m_texts.Count;
		Assert.True(Tap("in_hit_btn_complet"));
		if (owner)
		{
			// in the room: my name in the owner's slot
			Assert.True(Host.RunUntil(() => m_texts.Skip(from).Contains("txt_name=" + Work.userData.name), 600));
			Assert.True(Tap("in_hit_btn_sally"));
			Assert.True(Tap("in_hit_btn_ok"));
		}
		// A joiner taps nothing more and only waits to be called into the scene; on timeout, the
		// message names the scene that was reached.
		Assert.True(Host.RunUntilScene(scene, 600), "scene " + Host.scene);
	}

	[Fact]
	public void WarMapListsRanksBossesAndRooms()
	{
		WarMap();
		Assert.Contains("boss_select.GetBossSelect", m_server.Received);
		Assert.Contains("txt_pc_name=ケンジ", m_texts);		// the recommended player
		Assert.True(Tap("in_hit_btn_what_kyojin"));			// help: the text of the scene's help file
		Assert.Contains("txt_subhead=" + Lang.Get(Lang.BattleSelect.AboutWarTitle), m_texts);
		Assert.True(Tap("in_hit_btn_ok"));
		Assert.True(Tap("in_hit_area_001"));
		// Area 001 lists its rank rows in the order 2, then 1.
		Assert.Equal(new[] { 2, 1 }, All<UIBattleSelectItem>().Select(i => i.rank));
		Assert.True(Tap("in_hit_btn_select", All<UIBattleSelectItem>().First(i => i.rank == 2)));
		var boss = All<UIBattleSelectItem>().Single();
		Assert.Equal(2, boss.battleInfo.bossSelectID);
		Assert.Contains("txt_boss_name=巨神ヨルム討伐", m_texts);
		Assert.True(Tap("in_hit_btn_select", boss));
		Assert.True(Host.RunUntil(() => Find<UIBattleEntryList>() != null));
		Host.RunFrames(5);
		// Exactly one room list request was sent; its params carry the chosen boss and no
		// password.
		var request = m_server.Requests("boss_select.GetMatchRoomList").Single()["params"];
		Assert.Equal(2, (int)request["boss_select_id"]);
		Assert.Null(request["password"]);
		// the open room without a pass code, and the row that makes a new room
		var rooms = All<UIBattleSelectItem>().Where(i => i.roomInfo != null).ToArray();
		// The row that makes a new room has no roomInfo, so only room 501 remains.
		Assert.Equal(501, rooms.Single().roomInfo.roomID);
		Assert.Contains("txt_room_owner=タロウ", m_texts);
		Assert.Equal(1, boss.battleInfo.roomCount);
	}

	[Fact]
	public void CreateRoomWithHelperStartsTheBattle()
	{
		Rooms(1, 1, 1);
		Assert.True(Tap("in_hit_btn_create"));
		Assert.True(Tap("in_hit_btn_anyone"));
		// the deck screen offers a helper from the followed players
		Assert.True(Tap("in_hit_btn_rescue"));
		// Rows without memberData can be in this list, so the wait is for more than one row.
		Assert.True(Host.RunUntil(() => All<UIBattleRescueMemberItem>().Length > 1));
		Assert.True(Tap("in_hit_btn_rescue", All<UIBattleRescueMemberItem>().First(i => i.memberData != null && i.memberData.userID == 1003)));
		Assert.Equal(1003, Find<UIBattleRescueMemberItem>().memberData.userID);
		// the second deck (a swipe of the deck list)
		for (float x = 500; x >= 100; x -= 40) { EngineHost.Press(new Vector2(x, 568)); Host.Frame(); }
		EngineHost.Release();
		Host.RunFrames(60);
		Start(true);
		// deck_no 2 in the only SetStyle request shows that the swipe chose the second deck.
		Assert.Equal(2, (int)m_server.Requests("equip.SetStyle").Single()["params"]["deck_no"]);
		Assert.Equal(2, Work.equip.deckNo);
		var sent = m_server.Received;
		// Received keeps the order of arrival: the room is created, the battle start is published,
		// and then the start status is fetched.
		Assert.True(Array.IndexOf(sent, "boss_select.CreateUnitRoom") < Array.IndexOf(sent, "boss_select.PublishBattleStart"));
		Assert.True(Array.IndexOf(sent, "boss_select.PublishBattleStart") < Array.IndexOf(sent, "boss_battle.GetStartStatus"));
		// the started room's data in the battle scene: the boss, the players, the helper (an NPC), the deck
		Assert.Equal(1, Work.battleInfo.bossSelectID);
		Assert.Equal(30000, Work.GetBossData().hpMax);
		Assert.Contains(Work.playerList, p => p.isMe);
		// Helper 1003 appears in the battle data as an NPC entry with npc_id 103.
		Assert.Contains(Work.battleData.npcListData, n => n.GetChild("user").GetInt("npc_id") == 103);
		Assert.Equal(BattleData.CommonData.END_WIN, Work.battleData.vd_state);
		Assert.NotEmpty(Work.myPlayer.arms);				// the deck's cards
		Assert.NotNull(Find<BattleMain>());
	}

	// The room inspector (a development build's debug object in the waiting room): the rooms open on the server
	// listed over the room's socket, one chosen shows its members.
	[Fact]
	public void RoomStateListsTheActiveRoomsAndTheirMembers()
	{
		Rooms(1, 1, 1);
		Assert.True(Tap("in_hit_btn_create"));
		Assert.True(Tap("in_hit_btn_anyone"));
		Assert.True(Tap("in_hit_btn_complet"));
		// Waits for the server to have made the room and for the inspector's 更新 button to be
		// drawn.
		Assert.True(Host.RunUntil(() => m_server.Received.Contains("boss_select.CreateUnitRoom") && EngineHost.gui.Contains("更新"), 600));
		EngineHost.ClickGUI("更新");	// the list was asked for when the socket opened, before the room was made
		Assert.True(Host.RunUntil(() => EngineHost.gui.Any(t => t.EndsWith(" 作成者:ハンター")), 600));
		string button = EngineHost.gui.First(t => t.EndsWith(" 作成者:ハンター"));
		// Two GetActiveRoom calls: the one made when the socket opened and the one from the click
		// on 更新.
		Assert.Equal(2, m_server.Received.Count(c => c == "debug.battle.GetActiveRoom"));
		EngineHost.ClickGUI(button);
		Assert.True(Host.RunUntil(() => EngineHost.gui.Any(t => t.StartsWith("ハンター\n")), 600));	// the owner, then the NPCs that fill the room
		// The chosen room's label up to its first space stays in the GUI while its members are
		// shown.
		Assert.Contains(button.Substring(0, button.IndexOf(' ')), EngineHost.gui);
		EngineHost.ClickGUI("キャンセル");
		Host.RunFrames(3);
		// キャンセル goes back to the list, where the room button and 更新 are drawn again.
		Assert.Contains(button, EngineHost.gui);
		Assert.Contains("更新", EngineHost.gui);
	}

	[Fact]
	public void HelperStillHelpingIsRefusedAndTheRoomScreensClose()
	{
		// Marks helper 1003 as busy for thirty more minutes, under Store.Lock like every Store
		// edit in these tests.
		lock (m_server.Store.Lock) m_server.Store.OtherUser(1003)["next_help_time"] = GameServer.Store.Time(DateTime.Now.AddMinutes(30));
		Rooms(1, 1, 1);
		Assert.True(Tap("in_hit_btn_create"));
		Assert.True(Tap("in_hit_btn_anyone"));
		Assert.True(Tap("in_hit_btn_rescue"));
		Assert.True(Host.RunUntil(() => All<UIBattleRescueMemberItem>().Length > 1));
		Assert.True(Tap("in_hit_btn_rescue", All<UIBattleRescueMemberItem>().First(i => i.memberData != null && i.memberData.userID == 1003)));
		Assert.True(Tap("in_hit_btn_complet"));
		Assert.True(Host.RunUntil(() => m_texts.Contains("txt_announce=" + Lang.Get(Lang.BattleSelect.ERROR_MATCH_ALREADY_HELP)), 600));
		Assert.True(Tap("in_hit_btn_ok"));
		Assert.True(Host.RunUntil(() => Find<UIBattleEntryStanby>() == null && Find<UIBattleEntryEquip>() == null && Find<UIBattleEntryList>() != null));
		// The server holds no room after the refusal.
		Assert.Equal(0, m_server.Battle.RoomId());
	}

	[Fact]
	public void JoinRoomIsCalledIntoItsBattle()
	{
		// Area 1, rank 2, boss 2: the boss whose list holds the open room 501.
		Rooms(1, 2, 2);
		Assert.True(Tap("in_hit_btn_join"));
		Start(false);
		Assert.Contains("boss_select.JoinUnitRoom", m_server.Received);
		// Joining never creates a room of its own.
		Assert.DoesNotContain("boss_select.CreateUnitRoom", m_server.Received);
		Assert.Equal(501, m_server.Battle.RoomId());
		Assert.Equal(2, Work.battleInfo.bossSelectID);
	}

	[Fact]
	public void PassCodeFindsTheLockedRoom()
	{
		Rooms(1, 2, 2);
		Assert.True(Tap("in_hit_btn_password"));
		Assert.True(Tap("in_hit_kyojin_password"));
		Host.Type("12");									// not four digits: refused
		Assert.True(Tap("in_hit_btn_ok"));
		// No list request with a password was sent for the two-digit code.
		Assert.DoesNotContain(m_server.Requests("boss_select.GetMatchRoomList"), r => r["params"]["password"] != null);
		Assert.True(Tap("in_hit_kyojin_password"));
		Host.Type("1234");
		Assert.Contains("txt_kyojin_password=1234", m_texts);
		Assert.True(Tap("in_hit_btn_ok"));
		Assert.True(Host.RunUntil(() => All<UIBattleSelectItem>().Any(i => i.roomInfo != null && i.roomInfo.roomID == 502)));
		// Last, because the list had already been requested without a password.
		Assert.Equal("1234", (string)m_server.Requests("boss_select.GetMatchRoomList").Last()["params"]["password"]);
		Assert.Contains("txt_room_owner=ユキ", m_texts);
		// a wrong code finds no room
		Assert.True(Tap("in_hit_btn_password"));
		Assert.True(Tap("in_hit_kyojin_password"));
		Host.Type("9999");
		Assert.True(Tap("in_hit_btn_ok"));
		Assert.True(Host.RunUntil(() => !All<UIBattleSelectItem>().Any(i => i.roomInfo != null)));
		// With no rooms found, the entry list's first TextMesh is switched on.
		Assert.True(Find<UIBattleEntryList>().GetComponentInChildren<TextMesh>().gameObject.activeSelf);
	}

	[Fact]
	public void RoomErrorsShowTheirMessageAndGoBack()
	{
		// Each server error code with the message the game must show for it.
		var errors = new Dictionary<int, Lang.BattleSelect>
		{
			[1] = Lang.BattleSelect.ERROR_USE_STONE_NONE, [101] = Lang.BattleSelect.ERROR_BATTLE_ALREADY_END,
			[102] = Lang.BattleSelect.ERROR_BATTLE_FAILED, [103] = Lang.BattleSelect.ERROR_BATTLE_DEFEAT,
			[104] = Lang.BattleSelect.ERROR_BATTLE_FINAL_WAR_END, [201] = Lang.BattleSelect.ERROR_MATCH_NOTNUMBER_PASS,
			[202] = Lang.BattleSelect.ERROR_MATCH_JOIN_OVER, [203] = Lang.BattleSelect.ERROR_MATCH_NOTSTAMINA,
			[204] = Lang.BattleSelect.ERROR_MATCH_ALREADY_HELP, [205] = Lang.BattleSelect.ERROR_MATCH_NOTJOIN_FINAL,
			[206] = Lang.BattleSelect.ERROR_MATCH_NOTJOIN_HP,
		};
		WarMap();
		foreach (var e in errors)
		{
			Assert.True(Tap("in_hit_area_002"));
			// Set before the tap, so the room list request that the tap sends is answered with
			// this code.
			m_server.SetError("boss_select.GetMatchRoomList", e.Key);
			// Cleared so that the announce from the previous round cannot satisfy this one.
			m_texts.Clear();
			Assert.True(Tap("in_hit_btn_select"));
			Assert.True(Host.RunUntil(() => m_texts.Contains("txt_announce=" + Lang.Get(e.Value))), "error " + e.Key);
			Assert.True(Tap("in_hit_btn_ok"));
			Assert.Null(Find<UIBattleEntryList>());
			// The boss list closing shows that the game went back to the war map.
			Assert.True(Host.RunUntil(() => Find<UIBattleBossList>() == null));	// back on the war map
		}
	}

	[Fact]
	public void AlertListJoinsAFriendsRoomOfTheFinalBoss()
	{
		Home();
		Assert.True(Tap("in_hit_btn_alert"));
		Assert.True(Host.RunUntil(() => All<UIBattleSelectItem>().Length > 0));
		Assert.Contains("boss_select.GetMatchAlertRoomList", m_server.Received);
		var rooms = All<UIBattleSelectItem>();
		// Sorted before comparing, so the order the list shows is not tested.
		Assert.Equal(new[] { 501, 503 }, rooms.Select(i => i.roomInfo.roomID).OrderBy(i => i));
		Assert.True(Tap("in_hit_btn_join", rooms.Single(i => i.roomInfo.roomID == 503)));
		Start(false, "LastBattle");							// boss kind 2
		// Room 503 belongs to boss 3.
		Assert.Equal(3, Work.battleInfo.bossSelectID);
		Assert.Equal(503, m_server.Battle.RoomId());
	}

	[Fact]
	public void TooMuchEquipmentSendsTheWarMapHome()
	{
		// A limit of one item puts the equipment held over it, so the war map shows the limit
		// popup and closing it goes home.
		lock (m_server.Store.Lock) m_server.Store.User["max_equip_num"] = 1;
		WarMap();
		Assert.True(Host.RunUntil(() => Find<UIEquipLimitPopup>() != null));
		Assert.True(Tap("in_hit_btn_close"));
		Assert.True(Host.RunUntilScene("MainMenu"));
	}

	[Fact]
	public void StaminaShortageOffersRecoveryWithStones()
	{
		// With no stamina, create offers recovery instead of the entry popup.
		lock (m_server.Store.Lock) m_server.Store.SetStamina(0);
		Rooms(2, 0, 3);
		Assert.True(Tap("in_hit_btn_create"));
		Assert.True(Host.RunUntil(() => Find<UIStRecoveryPopup>() != null));
		Assert.Null(Find<UIBattleEntryPopup>());
		Assert.True(Tap("in_hit_btn_yes"));
		// Yes pays for the recovery; the announce, the RecoverStamina call and full stamina
		// follow.
		Assert.True(Host.RunUntil(() => m_texts.Contains("txt_announce=" + Lang.Get(Lang.BattleSelect.RecoveryStamina))));
		Assert.Contains("user.RecoverStamina", m_server.Received);
		Assert.Equal(Work.userData.staminaMax, Work.userData.stamina);
		Assert.True(Tap("in_hit_btn_ok"));
		Assert.True(Tap("in_hit_btn_create"));
		Assert.True(Host.RunUntil(() => Find<UIBattleEntryPopup>() != null));
	}

	[Fact]
	public void OtherPlayersJoinAndLeaveTheWaitingRoom()
	{
		Rooms(1, 1, 1);
		Assert.True(Tap("in_hit_btn_create"));
		Assert.True(Tap("in_hit_btn_anyone"));
		int from = m_texts.Count;
		Assert.True(Tap("in_hit_btn_complet"));
		Assert.True(Host.RunUntil(() => m_texts.Skip(from).Contains("txt_name=" + Work.userData.name), 600));
		using (var taro = new OtherPlayer(m_server, 1001))
		{
			// User 1001 joins this game's new room by its server id over its own connection; the
			// assert expects error 0.
			Assert.Equal(0, (int)taro.Call("boss_select.JoinUnitRoom", new JsonObject { ["room_id"] = m_server.Battle.RoomId(), ["match_mode"] = 0 })["error"]);
			Assert.True(Host.RunUntil(() => m_texts.Skip(from).Contains("txt_name=タロウ")));
			taro.Call("boss_select.LeaveUnitRoom", new JsonObject());
			// Leaving removes user 1001 from the game's player list.
			Assert.True(Host.RunUntil(() => !Work.playerList.Any(p => p.userID == 1001)));
		}
	}

	[Fact]
	public void TheOwnerLeavingClosesTheRoom()
	{
		using (var taro = new OtherPlayer(m_server, 1001))
		{
			// User 1001 makes a room for boss 1 before this game reaches the list, so joining
			// finds it.
			var room = taro.Call("boss_select.CreateUnitRoom", new JsonObject { ["boss_select_id"] = 1, ["match_mode"] = 0, ["chat_id"] = 0, ["password"] = "", ["help_user_id"] = 0 });
			Rooms(1, 1, 1);
			Assert.True(Tap("in_hit_btn_join"));
			int from = m_texts.Count;
			Assert.True(Tap("in_hit_btn_complet"));
			Assert.True(Host.RunUntil(() => m_texts.Skip(from).Contains("txt_name=タロウ"), 600));
			Assert.Equal((int)room["battle_room"]["room_id"], m_server.Battle.RoomId());
			taro.Call("boss_select.LeaveUnitRoom", new JsonObject());
			// When the owner leaves, the game announces RemoveMatch with the owner's name, and OK
			// returns it to the room list.
			Assert.True(Host.RunUntil(() => m_texts.Contains("txt_announce=" + Lang.Format(Lang.BattleSelect.RemoveMatch, "タロウ"))));
			Assert.True(Tap("in_hit_btn_ok"));
			Assert.True(Host.RunUntil(() => Find<UIBattleEntryStanby>() == null && Find<UIBattleEntryList>() != null));
		}
	}

	/// <summary>A second player on line: a plain WAMP v1 client signed in as that user.</summary>
	sealed class OtherPlayer : IDisposable
	{
		readonly ClientWebSocket m_ws = new ClientWebSocket();
		/// <summary>
		/// Counts calls, so each gets its own id: "1", "2" and so on.
		/// </summary>
		int m_callId;

		public OtherPlayer(GameServer.Server server, int userId)
		{
			m_ws.Options.AddSubProtocol("wamp");
			m_ws.ConnectAsync(new Uri(server.WebSocketUrl), CancellationToken.None).Wait();
			// Type 0 is WAMP v1's WELCOME, which the server sends first on connect; it is read
			// before any call is made.
			Receive(0);
			// Signs in with a session the server issues for that user id.
			Call("account.WebSocketSignIn", new JsonObject { ["ssid"] = server.NewSessionAs(userId) });
		}

		/// <summary>CALL -> the result of the envelope in the CALLRESULT (events before it are skipped).</summary>
		public JsonObject Call(string proc, JsonObject arg)
		{
			var id = (++m_callId).ToString();
			// A WAMP v1 CALL: [2, callId, procURI, argument].
			m_ws.SendAsync(Encoding.UTF8.GetBytes(new JsonArray(2, id, proc, arg).ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			JsonArray m;
			// Type 3 is CALLRESULT, [3, callId, result]; results for other ids are dropped until
			// this call's result arrives.
			while ((string)(m = Receive(3))[1] != id) { }
			// The result is an array whose first item is the reply as a JSON string; that string
			// is parsed again and its result member is returned.
			return (JsonObject)JsonNode.Parse((string)m[2][0])["result"];
		}

		JsonArray Receive(int type)
		{
			// A message can span several receives, so the parts are appended to text until
			// EndOfMessage.
			var buffer = new byte[8192];
			var text = new MemoryStream();
			for (;;)
			{
				var r = m_ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
				text.Write(buffer, 0, r.Count);
				if (!r.EndOfMessage) continue;
				var m = (JsonArray)JsonNode.Parse(text.ToArray());
				// A message of another type is dropped, and the buffer is emptied for the next
				// one.
				if ((int)m[0] == type) return m;
				text.SetLength(0);
			}
		}

		/// <summary>
		/// Abort drops the connection without a close handshake before the socket is released.
		/// </summary>
		public void Dispose() { m_ws.Abort(); m_ws.Dispose(); }
	}
}
