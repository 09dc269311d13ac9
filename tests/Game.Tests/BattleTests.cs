using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The battle, the final battle and the results, entered through the room screen's own calls.
public class BattleTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
	readonly ITestOutputHelper m_out;
	readonly Action<string, LogType> m_log;
	readonly List<string> m_texts = new List<string>();	// every text the screens set
	void Text(LWFObject o, string name, string text) { m_texts.Add(text); }

	public BattleTests(ITestOutputHelper output)
	{
		m_out = output;
		LWFObject.textSet += Text;
		m_log = (s, t) => { if (t != LogType.Log) try { m_out.WriteLine(t + ": " + s); } catch (Exception) { } };
		EngineHost.log += m_log;
	}

	public void Dispose()
	{
		EngineHost.log -= m_log;
		LWFObject.textSet -= Text;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	/// <summary>Boots to the home screen and opens the room screen of that boss select as UIBattleEntryEquip does.</summary>
	UIBattleEntryStanby Enter(int bossSelectId)
	{
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"));
		// the home's bonus popups and navi closed as a user would
		for (int i = 0; i < 9 && (Host.Tap("in_hit_btn_ok", 40) || Host.Tap("in_hit_btn_sperak_skip", 1)); i++) { }
		var info = new BattleInfo();
		Work.db_master.battle[bossSelectId].CopyTo(info);
		Work.db_master.boss[info.bossID].CopyTo(info);
		return UIBattleEntryStanby.Create((GameObject)Resources.Load("UIBattleEntryEquip.m_standbyPref", typeof(GameObject)), info, null);
	}

	/// <summary>A finger on the card at that UI position, moved up 300 and lifted.</summary>
	internal static void Drag(Vector3 position)
	{
		var screen = UICamera.instance.WorldToScreenPoint(position);
		EngineHost.Press(screen);
		Host.RunFrames(3);
		for (int i = 1; i <= 6; i++) { EngineHost.Press(screen + new Vector3(0, 50 * i, 0)); Host.Frame(); }
		EngineHost.Release();
		Host.RunFrames(3);
	}

	GameServer.Battle Server { get { return m_server.Battle; } }
	int Count(string command) { return m_server.Received.Count(c => c == command); }
	static int I(JsonNode n) { return (int)n; }
	static bool Shown<T>() where T : Component { return UnityEngine.Object.FindObjectOfType(typeof(T)) != null; }
	static UIDeck Deck { get { return (UIDeck)UnityEngine.Object.FindObjectOfType(typeof(UIDeck)); } }

	/// <summary>Creates the room of that boss select, starts it (the owner's sally and entry check) and waits for the first player turn.</summary>
	void Start(int bossSelectId, string scene = "Battle")
	{
		Enter(bossSelectId);
		Assert.True(Host.RunUntil(() => Work.playerList.Any(p => p.isMe), 600));
		Assert.True(Host.Tap("in_hit_btn_sally", 300));
		Assert.True(Host.RunUntil(Shown<UIBattleEntryPopup>, 300));
		Assert.True(Host.Tap("in_hit_btn_ok", 300));
		Assert.True(Host.RunUntilScene(scene, 600));
		Assert.True(Host.RunUntil(() => Deck != null && !Deck.isLocked, 900), "no player turn");
	}

	/// <summary>Drags the first arms card of the hand up onto the boss.</summary>
	void Attack()
	{
		Assert.True(Host.RunUntil(() => !Deck.isLocked, 600));
		Drag(UnityEngine.Object.FindObjectsOfType(typeof(UICommandAttack)).Cast<UICommandAttack>().First(c => !c.IsEmpty()).transform.position);
	}

	/// <summary>Taps the result screens through (their next buttons) until home.</summary>
	void ResultsToHome()
	{
		Assert.True(Host.RunUntil(() => GameObject.Find("ResultScore") != null, 900), "no result");
		for (int i = 0; i < 12 && Host.scene != "MainMenu"; i++) { if (!Host.Tap("in_hit_btn_ok", 1)) Host.Tap("in_hit_btn_next", 120); Host.RunFrames(20); }
		Assert.True(Host.RunUntilScene("MainMenu", 600));
	}

	// The room made and started through UIBattleEntryStanby's calls; a command of
	// BattleComController answered into the state machine; the battle won, its results shown, home refreshed.
	[Fact]
	public void BattleFromTheRoomToAWinTheResultsAndHome()
	{
		Start(1);
		var sent = m_server.Received.ToList();
		int At(string c) { Assert.Contains(c, sent); return sent.IndexOf(c); }
		Assert.True(At("boss_select.CreateUnitRoom") < At("boss_select.PublishBattleStart"));
		Assert.True(At("boss_select.PublishBattleStart") < At("boss_battle.GetStartStatus"));
		Assert.True(At("boss_battle.GetStartStatus") < At("boss_battle.GetCommand"));
		int hp = I(Server.Snapshot()["boss_hp"]);
		Attack();
		Assert.True(Host.RunUntil(() => I(Server.Snapshot()["boss_hp"]) < hp && Work.GetBossData(0).hp == I(Server.Snapshot()["boss_hp"]), 300));
		Assert.True(BattleState.Instance.battleStatePlayer.enabled);

		Assert.True(Host.RunUntil(() => !Deck.isLocked, 600));	// the first attack played out
		Server.SetBossHp(1);
		Attack();
		Assert.True(Host.RunUntil(() => Count("boss_battle.GetResult") == 1, 600));
		Assert.Equal(GameServer.Battle.Win, I(Server.Snapshot()["battle_status"]));
		ResultsToHome();
		var all = m_server.Received.ToList();
		Assert.True(all.LastIndexOf("mypage.GetMyPage") > all.IndexOf("boss_battle.GetResult"));
		lock (m_server.Store.Lock) Assert.Equal(I(m_server.Store.User["exp"]), Work.userData.exp);
	}

	// The final battle (boss kind LAST, scene LastBattle) with its own states, won to the results and home.
	[Fact]
	public void FinalBattleWonToTheResults()
	{
		Start(3, "LastBattle");
		Assert.True(BattleState.Instance.lastBattleStatePlayer.enabled);
		Server.SetBossHp(1);
		Attack();
		Assert.True(Host.RunUntil(() => Count("boss_battle.GetResult") == 1, 900));
		Assert.True(BattleState.Instance.lastBattleStateWin.enabled);
		ResultsToHome();
	}

	// The results of a win the server ranked SS (result_rank 8): the score, the experience with its level-up
	// and stamina popups, the rank's rewards, the ranking; what they gave shows at home.
	[Fact]
	public void ResultsShowTheRankRewardsAndTheLevelUp()
	{
		lock (m_server.Store.Lock) m_server.Store.User["exp"] = 490;
		Start(1);
		int stones = Work.userData.ruby, level = Work.userData.level;
		Server.Finish(GameServer.Battle.Win, 8);
		Assert.True(Host.RunUntil(() => Count("boss_battle.GetResult") == 1, 900));
		Assert.True(Host.RunUntil(() => Work.result.score.resultRank == 8, 60));
		ResultsToHome();
		Assert.Contains(Lang.Format(Lang.Result.Levelup, level + 1), m_texts);
		Assert.Contains(Lang.Get(Lang.Result.StaminaFull), m_texts);
		Assert.Equal(level + 1, Work.userData.level);
		Assert.Equal(stones + 10, Work.userData.ruby);
	}

	// A loss: the boss's attack takes the only player down (battle_status 3). No client state shows a
	// loss: at his next turn the dead player is offered a revive; declined and confirmed, he retires home.
	[Fact]
	public void BattleLostToTheBossEndsInRetireHome()
	{
		Start(1);
		Server.SetBossAttack(100000);
		Assert.True(Host.RunUntil(Shown<UIRevivePopup>, 900), "no revive offer");
		Assert.Equal(GameServer.Battle.Lose, I(Server.Snapshot()["battle_status"]));
		Assert.Equal(0, Work.myPlayer.life);
		Host.RunFrames(3);
		Assert.True(Host.Tap("in_hit_btn_no"));
		Assert.True(Host.Tap("in_hit_btn_yes"));
		Assert.True(Host.RunUntilScene("MainMenu", 600));
		Assert.Equal(1, Count("boss_battle.Retire"));
		Assert.Equal(0, Count("boss_battle.GetResult"));
		Assert.Equal(0, Server.RoomId());
	}

	// Revive: with stones the player is revived and fights on (100 stones spent); with fewer than 100 (the 10 of
	// the login bonus) he retires at once; with stones here but not on the server, its error 1 tells him so and
	// he retires.
	[Theory]
	[InlineData(500, 500)]
	[InlineData(0, 10)]
	[InlineData(500, 50)]
	public void ReviveWithAndWithoutStones(int stones, int serverStones)
	{
		lock (m_server.Store.Lock) m_server.Store.AddItem(1, stones - m_server.Store.Item(1));
		Start(1);
		lock (m_server.Store.Lock) m_server.Store.AddItem(1, serverStones - m_server.Store.Item(1));
		Server.SetHp(1);
		if (Work.userData.ruby >= 100)
		{
			Assert.True(Host.RunUntil(() => Work.myPlayer.life == 0 && Shown<UIRevivePopup>(), 900));
			Assert.True(Host.Tap("in_hit_btn_yes"));
			Assert.True(Host.RunUntil(() => Count("boss_battle.ContinueBattle") == 1, 300));
		}
		if (serverStones >= 100)
		{
			Assert.True(Host.RunUntil(() => Work.myPlayer.life == Work.myPlayer.lifeMax && !Deck.isLocked, 600));
			lock (m_server.Store.Lock) Assert.Equal(serverStones - 100, m_server.Store.Item(1));
			Assert.Equal(GameServer.Battle.Running, I(Server.Snapshot()["battle_status"]));
			return;
		}
		if (Work.userData.ruby >= 100) Assert.True(Host.Tap("in_hit_btn_ok"));
		Assert.True(Host.RunUntilScene("MainMenu", 900));
		Assert.Equal(1, Count("boss_battle.Retire"));
	}

	// Retire from the battle menu: the escape popup's yes sends Retire and goes home; the room forgets him.
	// In the boss's turn, leaving it sends no weapon command.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void RetireFromTheMenu(bool inBossTurn)
	{
		Start(1);
		if (inBossTurn)
		{
			Attack();
			Assert.True(Host.RunUntil(() => BattleState.Instance.battleStateBoss.enabled, 900), "no boss turn");
		}
		Assert.True(Host.Tap("in_hit_btn_menu"));
		Assert.True(Host.Tap("in_hit_btn_yes"));
		Assert.True(Host.RunUntilScene("MainMenu", 600));
		Assert.Equal(1, Count("boss_battle.Retire"));
		Assert.Equal(0, Count("boss_battle.ExecOffenseWeapon"));
		Assert.Equal(0, Server.RoomId());
	}

	/// <summary>A second player on the battle WebSocket (WAMP v1), as his own client would be there.</summary>
	sealed class Peer : IDisposable
	{
		readonly ClientWebSocket m_ws = new ClientWebSocket();
		readonly ConcurrentDictionary<string, JsonObject> m_results = new ConcurrentDictionary<string, JsonObject>();
		public readonly ConcurrentQueue<JsonObject> Events = new ConcurrentQueue<JsonObject>();
		int m_id;

		public Peer(GameServer.Server server, int userId)
		{
			m_ws.Options.AddSubProtocol("wamp");
			m_ws.ConnectAsync(new Uri(server.WebSocketUrl), CancellationToken.None).Wait();
			Task.Run(Receive);
			Call("account.WebSocketSignIn", new JsonObject { ["ssid"] = server.NewSessionAs(userId) });
		}

		async Task Receive()
		{
			var buffer = new byte[1 << 16];
			var message = new MemoryStream();
			try
			{
				while (true)
				{
					var r = await m_ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					message.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage) continue;
					var m = JsonNode.Parse(message.ToArray()).AsArray();
					message.SetLength(0);
					if ((int)m[0] == 3) m_results[(string)m[1]] = JsonNode.Parse((string)m[2][0]).AsObject();
					if ((int)m[0] == 8) Events.Enqueue(m[2].AsObject());
				}
			}
			catch (Exception) { }	// closed
		}

		/// <summary>An RPC: its result (the envelope's).</summary>
		public JsonObject Call(string proc, JsonObject arg = null)
		{
			var id = (++m_id).ToString();
			var text = new JsonArray(2, id, proc, arg ?? new JsonObject()).ToJsonString();
			m_ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			JsonObject env = null;
			Assert.True(SpinWait.SpinUntil(() => m_results.TryRemove(id, out env), 5000), proc);
			return env["result"].AsObject();
		}

		public void Dispose() { m_ws.Abort(); m_ws.Dispose(); }
	}

	/// <summary>Player 1001 joins the running battle of the client's room and enters it as his client would.</summary>
	Peer Join()
	{
		var peer = new Peer(m_server, 1001);
		Assert.Equal(0, I(peer.Call("boss_select.JoinUnitRoom", new JsonObject { ["room_id"] = Server.RoomId(), ["match_mode"] = 0 })["error"]));
		Assert.True(SpinWait.SpinUntil(() => peer.Events.Any(e => (string)e["command_name"] == "boss_select.PublishBattleStart"), 3000));
		Assert.Equal(0, I(peer.Call("boss_battle.GetStartStatus")["error"]));
		Assert.True(Host.RunUntil(() => Work.GetBtPlayer(1001) != null, 300), "the joined player is not shown");
		return peer;
	}

	// Other players: one joins the running battle (shown), uses an arms card (his damage shown on the boss) and
	// retires (removed from the battle).
	[Fact]
	public void AnotherPlayerJoinsAttacksAndLeaves()
	{
		Start(1);
		using (var peer = Join())
		{
			int serial = I(peer.Call("boss_battle.GetCommand")["command"]["equip_arms"][0]["equip_serial_no"]);
			int hp = I(Server.Snapshot()["boss_hp"]);
			peer.Call("boss_battle.UseArmsCommand", new JsonObject { ["serial_no"] = serial, ["boss_status_id"] = Work.GetBossData(0).statusID });
			Assert.True(I(Server.Snapshot()["boss_hp"]) < hp);
			Assert.True(Host.RunUntil(() => Work.GetBossData(0).hp == I(Server.Snapshot()["boss_hp"]), 300));
			peer.Call("boss_battle.Retire");
			Assert.True(Host.RunUntil(() => Work.GetBtPlayer(1001) == null, 300));
		}
	}

	// Turn sync: at the turn's start the client waits (sending SyncTurnStart again every few seconds) until every
	// other fighter on line has reached it; the other's sync lets it go on to the next turn's commands.
	[Fact]
	public void TheNextTurnWaitsForTheOtherPlayersSync()
	{
		Start(1);
		using (var peer = Join())
		{
			Assert.True(Host.RunUntil(() => BattleState.Instance.battleStateSyncTurn.enabled, 900));
			int commands = Count("boss_battle.GetCommand");
			Host.RunFrames(300);
			Assert.True(BattleState.Instance.battleStateSyncTurn.enabled);
			Assert.True(Count("boss_battle.SyncTurnStart") >= 2);
			peer.Call("boss_battle.SetTurnEndStatus");
			peer.Call("boss_battle.GetBossAction");
			Assert.True(peer.Call("boss_battle.SyncTurnStart", new JsonObject { ["turn_start"] = true })["sync_flag"].GetValue<bool>());
			Assert.True(Host.RunUntil(() => Count("boss_battle.GetCommand") > commands && !BattleState.Instance.battleStateSyncTurn.enabled, 300));
		}
	}

	// A command whose answer is lost is sent again (after _CommandCheckTime) until answered; the second answer
	// is the first one's, and it reaches the state machine.
	[Fact]
	public void ACommandIsSentAgainUntilAnswered()
	{
		Start(1);
		m_server.DropReply("boss_battle.UseArmsCommand");
		Attack();
		Assert.True(Host.RunUntil(() => Count("boss_battle.UseArmsCommand") == 2, 3000));
		Assert.True(Host.RunUntil(() => Work.GetBossData(0).hp == I(Server.Snapshot()["boss_hp"]), 300));
		int damage = I(Server.Snapshot()["users"][0]["damage"]);
		Assert.True(damage > 0 && Work.GetBossData(0).hpMax - Work.GetBossData(0).hp >= damage);
	}

	// The other commands of a player's turn: the room's tension at 100 brings more cards (GetAddCommand) and
	// frees a protector's skill (UseProtectorCommand heals him); the launched weapon is fired (weapon.UseWeapon)
	// and hits the boss after its action (ExecOffenseWeapon).
	[Fact]
	public void TensionProtectorAndWeaponCommands()
	{
		lock (m_server.Store.Lock)
		{
			var armor = m_server.Store.Master("equip", "equip_id", 31100001);
			armor["skill_id"] = 1;
			armor["skill_tension_conditions"] = 20;
		}
		Start(1);
		Server.SetTension(100);
		Server.SetHp(500);
		Assert.True(Host.RunUntil(() => Work.commandLog.tension >= 100, 600));
		Assert.True(Host.RunUntil(() => Count("boss_battle.GetAddCommand") == 1, 300));
		var card = UnityEngine.Object.FindObjectsOfType(typeof(UICommandSkill)).Cast<UICommandSkill>().FirstOrDefault(c => c.canExec);
		Assert.NotNull(card);
		Drag(card.transform.position);
		Assert.True(Host.RunUntil(() => Count("boss_battle.UseProtectorCommand") == 1, 300));
		Assert.True(Host.RunUntil(() => Work.myPlayer.life > 500 && Work.myPlayer.life == I(Server.Snapshot()["users"][0]["hp"]), 300));

		Assert.True(Host.Tap("in_hit_btn_weapon"));
		Assert.True(Host.RunUntil(() => Count("weapon.UseWeapon") == 1, 300));
		int hp = I(Server.Snapshot()["boss_hp"]);
		Assert.True(Host.RunUntil(() => Count("boss_battle.ExecOffenseWeapon") == 1, 900));
		Assert.True(I(Server.Snapshot()["boss_hp"]) <= hp - 500);
		Assert.True(Host.RunUntil(() => Work.GetBossData(0).hp == I(Server.Snapshot()["boss_hp"]), 600));
	}

	// Chat in battle: the menu's chat button opens the battle chat; a free word typed shows in the balloon over the
	// player's HUD, is published on the room's chat topic (UIChatSync) and kept in the room's chat log.
	[Fact]
	public void ChatInBattle()
	{
		Start(1);
		Assert.True(Host.Tap("in_hit_btn_chat"));
		Assert.True(Host.Tap("in_hit_speech"));
		Host.Type("よろしく");
		Assert.Contains(HUDManager.GetHUD(Work.userData.userID).GetComponentsInChildren<TextMesh>(), t => t.text == "よろしく");
		int chatId = I(Server.Snapshot()["chat_id"]);
		Assert.True(Host.RunUntil(() => { lock (m_server.Store.Lock) return m_server.Store.Data["comments"]?[chatId.ToString()] is JsonArray a && a.Count == 1; }, 300));
		lock (m_server.Store.Lock) Assert.Equal("よろしく", (string)m_server.Store.Data["comments"][chatId.ToString()][0]["body"]);
	}

	// Knock-down: the boss down (posture 1), the players jump onto it and ask its state (GetKnockDownStatus);
	// the chance turn ends with the time and the boss acts again.
	[Fact]
	public void KnockDownChance()
	{
		Start(1);
		Server.SetPosture(1);
		Assert.True(Host.RunUntil(() => Count("boss_battle.GetKnockDownStatus") == 1, 600));
		Assert.True(Host.RunUntil(() => BattleState.Instance.battleStatePlayerChance.enabled, 300));
		Assert.True(Host.RunUntil(() => Count("boss_battle.GetBossAction") == 1, 900));
		Assert.True(Host.RunUntil(() => BattleState.Instance.battleStatePlayer.enabled && Work.GetBossData(0).postureStatus == 0, 900));
	}
}
