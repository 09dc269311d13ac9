// Game-server stand-in: the rooms and the boss battle behind the WebSocket RPCs (Wamp.cs). Plain and deterministic:
// one boss per room (round 1 of 1) with the hp of its master row; each arms card deals its parameter at its level
// (x1.5 on the boss's weak attribute, x skill_value_1 % when the room's tension reaches the card's skill condition);
// a protector card heals its user by its parameter and guards him from the next boss attack; NPC helpers deal their
// data damage when a client sends UseNpcCommand; the boss acts once per turn (GetBossAction) against every living
// player and NPC. Boss hp 0 -> battle_status 2 (win); every fighting player at hp 0 -> 3 (loss, until a continue).
// A tutorial room (match mode 2) has no NPC helpers and the boss hp of battle_rule tutorial_boss_hp.
// GetResult scores the player, gives the rewards of data battle_drop and the experience to the Store's player.
// Data: bossbattle.json (battle_rule, battle_boss, battle_npc, battle_drop), the master tables and the player's decks.
// Everything runs under Store.Lock; broadcasts to the other members are EVENTs of topic room.<room_id>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Battle
	{
		/// <summary>battle.battle_status (CSDEF.BATTLE.BATTLE_STATUS_*).</summary>
		public const int Running = 1, Win = 2, Lose = 3;
		const int Waiting = 0, Started = 1, Ended = 99;		// room status (CSDEF.BATTLE.ROOM_STATUS_*)
		const int InRoom = 1, Fighting = 2, Gone = 99;		// member status (CSDEF.BATTLE.USER_STATUS_*)
		const int HandMax = 4;								// Hand.Max

		sealed class Member
		{
			public int UserId, Slot, Hp, MaxHp, Status = InRoom, Turn = 1, CommandTurn, SyncTurn, Guard, Damage, Tension, NextArms, NextProtector;
			public bool Loaded, TurnEnded;
			public DateTime TurnStart;
			public List<JsonObject> Arms = new List<JsonObject>(), Protectors = new List<JsonObject>();	// deck cards (pos, deck_kind)
			public List<int> HandArms = new List<int>(), HandProtectors = new List<int>();				// serials in hand
			public Dictionary<string, JsonObject> Done = new Dictionary<string, JsonObject>();			// replies of calls already run
			public JsonObject BossAction, Result;
		}

		sealed class Npc { public int NpcId, Slot, Hp, MaxHp, Damage, Score; public JsonObject Def; }

		sealed class Room
		{
			public int Id, ChatId, Owner, Status, BattleStatus = Running, Turn = 1, MatchMode, HelpUser;
			public int BossStatusId, BossHp, BossMaxHp, UpdateId = 1, Gauge, Posture, Tension, NextLog = 1, NextNpc, LastUser, LastNpc, ForcedRank, WeaponTurn;
			public JsonObject Info, Select, Boss, Rule, Weapon;
			public List<Member> Members = new List<Member>();
			public List<Npc> Npcs = new List<Npc>();
			public List<JsonObject> Logs = new List<JsonObject>();
			public Dictionary<int, JsonObject> BossActions = new Dictionary<int, JsonObject>(), Offense = new Dictionary<int, JsonObject>();
			public string Topic { get { return "room." + Id; } }
		}

		readonly Server m_server;
		readonly Dictionary<int, Room> m_rooms = new Dictionary<int, Room>();
		readonly Dictionary<int, Room> m_userRoom = new Dictionary<int, Room>();
		JsonObject m_data;

		public Battle(Server server) { m_server = server; }

		Store S { get { return m_server.Store; } }
		static int I(JsonNode n, int d = 0) { return Store.I(n, d); }
		int Rule(string name, int d) { return I(S.Obj("battle_rule")?[name], d); }
		static JsonObject Error(int code) { return new JsonObject { ["error"] = code }; }

		/// <summary>Rooms belong to the state they were made in: Store.Reset forgets them.</summary>
		void Sync()
		{
			if (m_data == S.Data) return;
			m_rooms.Clear();
			m_userRoom.Clear();
			m_data = S.Data;
		}

		Member Find(int userId, out Room room)
		{
			room = null;
			if (!m_userRoom.TryGetValue(userId, out room)) return null;
			return room.Members.FindLast(m => m.UserId == userId);
		}

		/// <summary>One RPC of a signed-in player: its result object.</summary>
		internal JsonObject Call(int userId, string proc, JsonObject p)
		{
			lock (S.Lock)
			{
				Sync();
				Room r;
				var m = Find(userId, out r);
				switch (proc)
				{
				case "boss_select.WebSocketWaitRoom": return Error(0);
				case "boss_select.CreateUnitRoom": return Create(userId, p);
				case "boss_select.JoinUnitRoom": return Join(userId, I(p["room_id"]));
				case "debug.battle.GetActiveRoom":
					return new JsonObject { ["active_room"] = Store.A(m_rooms.Values.Where(x => x.Status != Ended).Select(x => (JsonNode)new JsonObject
					{ ["room_id"] = x.Id, ["create_user_id"] = x.Owner, ["create_user_name"] = Store.S(x.Info["create_user_name"]) })) };
				case "debug.battle.GetRoomUserById":
					{
						Room x;
						m_rooms.TryGetValue(I(p["room_id"]), out x);
						var names = x == null ? new string[0] : x.Members.Where(a => a.Status != Gone).Select(a => Store.S(Profile(a.UserId)["name"])).Concat(x.Npcs.Select(n => Store.S(n.Def["name"])));
						return new JsonObject { ["room_id"] = I(p["room_id"]), ["room_user"] = Store.A(names.Select(n => (JsonNode)new JsonObject { ["name"] = n })) };
					}
				}
				if (m == null) return Error(101);
				switch (proc)
				{
				case "boss_select.LeaveUnitRoom": Leave(r, m); return Error(0);
				case "boss_select.PublishBattleStart":
					if (r.Status == Waiting && r.Owner == userId)
					{
						Start(r);
						Broadcast(r, userId, new JsonObject { ["command_name"] = proc, ["room_id"] = r.Id });
					}
					return Error(0);
				case "boss_battle.GetStartStatus": return StartStatus(r, m);
				case "boss_battle.GetResult": return GetResult(r, m);
				}
				if (m.Status != Fighting) return Error(101);
				switch (proc)
				{
				case "boss_battle.SyncLoading":
					if (Store.I(p["loading"]) != 0) m.Loaded = true;
					return SyncFlag(r, m, proc, x => x.Loaded);
				case "boss_battle.SyncTurnStart":
					m.SyncTurn = m.Turn;
					return SyncFlag(r, m, proc, x => x.SyncTurn >= m.Turn);
				case "boss_battle.MovieSkip":
					Broadcast(r, userId, new JsonObject { ["command_name"] = proc, ["user_id"] = userId });
					return new JsonObject();
				case "boss_battle.GetCommand": return GetCommand(r, m);
				case "boss_battle.GetAddCommand":
					Refill(m.HandArms, m.Arms, ref m.NextArms);
					return new JsonObject { ["command"] = new JsonObject { ["equip_arms"] = Hand(m.HandArms, m.Arms) } };
				case "boss_battle.UseArmsCommand": return Once(m, proc, I(p["serial_no"]), m.HandArms.Contains(I(p["serial_no"])), () => UseArms(r, m, I(p["serial_no"])));
				case "boss_battle.UseProtectorCommand": return Once(m, proc, I(p["serial_no"]), m.HandProtectors.Contains(I(p["serial_no"])), () => UseProtector(r, m, I(p["serial_no"])));
				case "weapon.UseWeapon":
					return Once(m, proc, I(p["weapon_serial_no"]), Store.Find(S.Arr("weapon_list"), "weapon_serial_no", I(p["weapon_serial_no"])) != null, () => UseWeapon(r, m, I(p["weapon_serial_no"])));
				case "boss_battle.UseNpcCommand": return UseNpc(r, m);
				case "boss_battle.SetTurnEndStatus":
					m.TurnEnded = true;
					if (I(r.Boss?["kind"]) == 2) Offense(r, m.Turn);	// LastBattle sends no ExecOffenseWeapon; GetBossAction's boss and battle show the hit
					{
						var reply = new JsonObject { ["turn_end_status"] = new JsonObject { ["buff_damage_hp"] = 0, ["buff_recovery_hp"] = 0 } };
						if (r.Weapon != null && r.WeaponTurn == m.Turn)
						{
							reply["used_weapon"] = new JsonObject { ["weapon_id"] = I(r.Weapon["weapon_id"]), ["weapon_exec_result"] = new JsonObject { ["knockdown"] = false } };
						}
						return reply;
					}
				case "boss_battle.GetBossAction":
					if (m.TurnEnded || m.BossAction == null)
					{
						m.BossAction = BossAction(r, m.Turn);
						m.Turn++;
						m.TurnEnded = false;
					}
					return (JsonObject)m.BossAction.DeepClone();
				case "boss_battle.ExecOffenseWeapon": return Offense(r, m.Turn - 1);
				case "boss_battle.GetKnockDownStatus": return new JsonObject { ["boss"] = BossOut(r), ["command_log"] = LogOut(r) };
				case "boss_battle.GetBossInfo": return new JsonObject { ["battle"] = BattleOut(r, Remaining(r, m)), ["boss"] = BossOut(r) };
				case "boss_battle.ContinueBattle": return Continue(r, m);
				case "boss_battle.Retire":
					m.Status = Gone;
					m_userRoom.Remove(userId);
					Broadcast(r, userId, new JsonObject { ["command_name"] = proc, ["leave_user_id"] = userId, ["npc_list"] = new JsonArray() });
					EndIfEmpty(r);
					return new JsonObject { ["leave_user_id"] = userId, ["npc_list"] = new JsonArray() };
				case "boss_battle.SetTutorialTension":
					r.Tension = I(p["tension"]);
					return new JsonObject { ["tension"] = r.Tension };
				case "boss_battle.SetTutorialKnockDownGauge":
					r.Gauge = I(p["knock_down_gauge"]);
					r.UpdateId++;
					return new JsonObject { ["knock_down_gauge"] = r.Gauge };
				case "debug.battle.ForceWin":
					Finish(r, Win, I(p["result_rank"]), userId);
					return new JsonObject { ["battle"] = BattleOut(r, Remaining(r, m)), ["boss"] = BossOut(r) };
				case "debug.battle.ForceLose":
					Finish(r, I(p["battle_status"], Lose), 0, 0);
					return new JsonObject { ["battle"] = BattleOut(r, Remaining(r, m)), ["boss"] = BossOut(r), ["room_user_list"] = RoomUsers(r, true) };
				}
				return new JsonObject();
			}
		}

		// ---- rooms ----

		JsonObject Create(int userId, JsonObject p)
		{
			var select = S.Master("boss_select", "boss_select_id", I(p["boss_select_id"]));
			var boss = select == null ? null : S.Master("boss", "boss_id", I(select["boss_id"]));
			if (boss == null) return Error(101);
			int recover;
			if (userId == S.UserID && S.Stamina(out recover) < I(select["use_stamina"])) return Error(203);
			int help = I(p["help_user_id"]);
			var helper = help == 0 ? null : S.OtherUser(help);
			if (helper != null && Store.Date(helper["next_help_time"]) > S.Now) return Error(204);
			Room old;
			var was = Find(userId, out old);
			if (was != null && was.Status != Gone) Leave(old, was);

			var r = NewRoom(new JsonObject
			{
				["room_id"] = S.NextId(), ["boss_select_id"] = I(select["boss_select_id"]), ["create_user_id"] = userId,
				["create_user_name"] = Profile(userId)["name"]?.DeepClone(), ["password"] = Store.S(p["password"]) ?? string.Empty,
				["match_mode"] = I(p["match_mode"]), ["status"] = Waiting, ["user_num"] = 1, ["user_max"] = 5, ["friend_num"] = 0, ["follow_num"] = 0,
				["use_stamina"] = I(select["use_stamina"]), ["battle_start_time"] = Store.Time(S.Now),
			});
			S.Arr("rooms").Add(r.Info);
			Enter(r, userId);
			if (helper != null)
			{
				r.HelpUser = help;
				AddNpc(r, 100 + help % 100, Store.Clone(S.Member(help)), I(helper["offense_para"], Rule("npc_damage", 150) * 2) / 2);
			}
			if (r.MatchMode != 2) AddNpcs(r);
			else r.BossHp = r.BossMaxHp = Rule("tutorial_boss_hp", r.BossMaxHp);
			return RoomReply(r);
		}

		JsonObject Join(int userId, int roomId)
		{
			Room r;
			if (!m_rooms.TryGetValue(roomId, out r))
			{
				// A room of data "rooms": its owner is not on line, he fights as an NPC and starts the battle at once.
				var info = Store.Find(S.Arr("rooms"), "room_id", roomId);
				if (info == null || I(info["status"]) != Waiting) return Error(101);
				r = NewRoom(info);
				if (r.Select == null || r.Boss == null) { m_rooms.Remove(roomId); return Error(101); }
				AddNpc(r, 100 + r.Owner % 100, Store.Clone(S.Member(r.Owner)) ?? new JsonObject { ["name"] = info["create_user_name"]?.DeepClone() }, Rule("npc_damage", 150));
				AddNpcs(r);
				Start(r);
			}
			Member m;
			Room old;
			var was = Find(userId, out old);
			if (old == r && was != null && was.Status != Gone) return RoomReply(r);
			if (r.Status == Ended || r.BattleStatus != Running) return Error(101);
			int recover;
			if (userId == S.UserID && S.Stamina(out recover) < I(r.Select["use_stamina"])) return Error(203);
			if (FreeSlot(r) == 0) return Error(202);
			if (was != null && was.Status != Gone) Leave(old, was);
			m = Enter(r, userId);
			Broadcast(r, userId, new JsonObject { ["command_name"] = "boss_select.JoinUnitRoom", ["user_id"] = userId, ["user"] = UserEntry(r, m) });
			if (r.Status == Started)
			{
				// The battle runs already: this player is called to it once his screen has the room.
				Task.Delay(Rule("start_delay_ms", 300)).ContinueWith(_ =>
				{
					lock (S.Lock) if (m.Status == InRoom) m_server.SendEvent(new[] { userId }, r.Topic, new JsonObject { ["command_name"] = "boss_select.PublishBattleStart", ["room_id"] = r.Id });
				});
			}
			return RoomReply(r);
		}

		Room NewRoom(JsonObject info)
		{
			var r = new Room { Id = I(info["room_id"]), Info = info, Owner = I(info["create_user_id"]), MatchMode = I(info["match_mode"]), ChatId = S.NextId() };
			r.Select = S.Master("boss_select", "boss_select_id", I(info["boss_select_id"]));
			r.Boss = r.Select == null ? null : S.Master("boss", "boss_id", I(r.Select["boss_id"]));
			r.Rule = Store.Find(S.Arr("battle_boss"), "boss_id", I(r.Select?["boss_id"])) ?? new JsonObject();
			r.BossStatusId = S.NextId();
			r.BossHp = r.BossMaxHp = I(r.Boss?["max_hp"], 10000);
			m_rooms[r.Id] = r;
			return r;
		}

		Member Enter(Room r, int userId)
		{
			var m = new Member { UserId = userId, Slot = FreeSlot(r) };
			r.Npcs.RemoveAll(n => n.Slot == m.Slot);	// a player takes the place of a hired NPC
			m.MaxHp = m.Hp = I(Profile(userId)["max_hp"], Rule("default_hp", 1000));
			m.Turn = r.Turn;
			BuildDeck(m);
			r.Members.Add(m);
			m_userRoom[userId] = r;
			r.Info["user_num"] = Active(r).Count();
			return m;
		}

		/// <summary>The lowest slot (1-5) no one holds; else that of the last hired NPC; 0 when full.</summary>
		static int FreeSlot(Room r)
		{
			for (int s = 1; s <= 5; s++)
			{
				if (!r.Members.Any(m => m.Status != Gone && m.Slot == s) && !r.Npcs.Any(n => n.Slot == s)) return s;
			}
			return r.Npcs.LastOrDefault(n => n.NpcId < 100)?.Slot ?? 0;
		}

		void AddNpcs(Room r)
		{
			foreach (var def in Store.Objs(S.Arr("battle_npc")).Take(Rule("npc_num", 2))) AddNpc(r, I(def["npc_id"]), Store.Clone(def), I(def["damage"], Rule("npc_damage", 150)));
		}

		void AddNpc(Room r, int npcId, JsonObject def, int damage)
		{
			int slot = FreeSlot(r);
			if (slot == 0 || r.Npcs.Any(n => n.Slot == slot)) return;
			var n = new Npc { NpcId = npcId, Slot = slot, Def = def ?? new JsonObject(), Damage = damage };
			n.MaxHp = n.Hp = I(n.Def["max_hp"], Rule("default_hp", 1000));
			r.Npcs.Add(n);
		}

		void Start(Room r)
		{
			r.Status = Started;
			r.Info["status"] = Started;
			r.Info["battle_start_time"] = Store.Time(S.Now);
		}

		void Leave(Room r, Member m)
		{
			bool close = r.Status == Waiting && r.Owner == m.UserId;
			m.Status = Gone;
			m_userRoom.Remove(m.UserId);
			r.Info["user_num"] = Active(r).Count();
			Broadcast(r, m.UserId, new JsonObject { ["command_name"] = "boss_select.LeaveUnitRoom", ["user_id"] = m.UserId, ["room_status"] = close ? Ended : r.Status });
			if (close)
			{
				foreach (var x in Active(r).ToList()) { x.Status = Gone; m_userRoom.Remove(x.UserId); }
				End(r);
			}
			else EndIfEmpty(r);
		}

		void EndIfEmpty(Room r)
		{
			if (!Active(r).Any()) End(r);
		}

		void End(Room r)
		{
			r.Status = Ended;
			r.Info["status"] = Ended;
			S.Arr("rooms").Remove(r.Info);
		}

		/// <summary>The answer of CreateUnitRoom / JoinUnitRoom.</summary>
		JsonObject RoomReply(Room r)
		{
			var room = Store.Clone(r.Info);
			room["status"] = r.Status == Started ? Started : Waiting;
			var users = RoomUsers(r, false);
			if (!r.Members.Any(m => m.UserId == r.Owner))
			{
				var owner = Profile(r.Owner);
				owner["status"] = InRoom;
				int hp = I(owner["max_hp"], Rule("default_hp", 1000));	// full, as he enters
				owner["hp"] = hp;
				owner["max_hp"] = hp;
				users.Add(owner);
			}
			return new JsonObject { ["error"] = 0, ["battle_room"] = room, ["room_user_list"] = users, ["chat_id"] = r.ChatId };
		}

		// ---- battle ----

		JsonObject StartStatus(Room r, Member m)
		{
			if (m.Status == Gone || r.Status == Ended) return Error(101);
			var reply = new JsonObject { ["error"] = 0 };
			bool first = m.Status == InRoom;
			if (first)
			{
				if (r.BattleStatus != Running) return Error(r.BattleStatus == Win ? 101 : 103);
				int recover, use = r.MatchMode == 2 ? 0 : I(r.Select["use_stamina"]);
				if (m.UserId == S.UserID)
				{
					int stamina = S.Stamina(out recover);
					if (stamina < use) return Error(203);
					S.SetStamina(stamina - use);
				}
				if (r.Status == Waiting) Start(r);
				m.Status = Fighting;
				m.Turn = r.Turn;
				if (r.HelpUser != 0 && m.UserId == r.Owner)
				{
					var next = Store.Time(S.Now.AddMinutes(Rule("help_minutes", 60)));
					var helper = S.OtherUser(r.HelpUser);
					if (helper != null) helper["next_help_time"] = next;
					reply["help_user"] = new JsonObject { ["help_user_id"] = r.HelpUser, ["next_help_time"] = next };
				}
			}
			reply["battle"] = BattleOut(r, Remaining(r, m));
			reply["boss"] = BossOut(r);
			reply["room_user_list"] = RoomUsers(r, true);
			reply["npc_list"] = NpcList(r);
			reply["equip_deck"] = Deck(m);
			// used_weapon: on entry the player's own launched weapon (his weapon button); on a reconnect the one used this turn.
			var weapon = !first ? (r.WeaponTurn == m.Turn ? r.Weapon : null) : m.UserId == S.UserID ? Store.Objs(S.Arr("weapon_list")).FirstOrDefault(w => I(w["status"]) == 3) : null;
			if (weapon != null) reply["used_weapon"] = WeaponOut(weapon, I(weapon["user_id"], m.UserId));
			reply["command_log"] = LogOut(r);
			reply["chat_id"] = r.ChatId;
			reply["server_time"] = Store.Time(S.Now);
			Broadcast(r, m.UserId, new JsonObject { ["command_name"] = "boss_battle.GetStartStatus", ["user_id"] = m.UserId, ["user"] = UserEntry(r, m) });
			return reply;
		}

		/// <summary>sync_flag: true when every fighting player on line has reached this point; the last one tells the others.</summary>
		JsonObject SyncFlag(Room r, Member m, string proc, Func<Member, bool> ready)
		{
			var waiting = Fighters(r).Where(x => x != m && m_server.Connected(x.UserId)).ToList();
			bool flag = waiting.All(ready);
			if (flag && waiting.Count > 0) Broadcast(r, m.UserId, new JsonObject { ["command_name"] = proc, ["user_id"] = m.UserId, ["sync_flag"] = true });
			return new JsonObject { ["sync_flag"] = flag };
		}

		JsonObject GetCommand(Room r, Member m)
		{
			float next = Remaining(r, m);
			if (m.CommandTurn != m.Turn)
			{
				// A new turn: the hands are filled again and the turn time starts.
				m.CommandTurn = m.Turn;
				m.TurnStart = DateTime.Now;
				m.Guard = 0;
				Refill(m.HandArms, m.Arms, ref m.NextArms);
				Refill(m.HandProtectors, m.Protectors, ref m.NextProtector);
			}
			return new JsonObject
			{
				["battle"] = BattleOut(r, next),
				["boss"] = BossOut(r),
				["room_user_list"] = RoomUsers(r, true),
				["npc_list"] = NpcList(r),
				["command"] = new JsonObject { ["equip_arms"] = Hand(m.HandArms, m.Arms), ["equip_protector"] = Hand(m.HandProtectors, m.Protectors) },
				["command_log"] = LogOut(r),
				["battle_result"] = new JsonObject { ["score"] = Score(r, m, 0, 0), ["ranking_list"] = Ranking(r) },
			};
		}

		/// <summary>Seconds left of the player's turn: the boss's attack_interval from his first GetCommand of the turn.</summary>
		float Remaining(Room r, Member m)
		{
			float interval = I(r.Boss?["attack_interval"], 10);
			if (m.TurnEnded) return 0f;
			if (m.CommandTurn != m.Turn) return interval;
			return Math.Max(0f, interval - (float)(DateTime.Now - m.TurnStart).TotalSeconds);
		}

		/// <summary>A call sent again (its answer lost) finds its card or weapon gone: it gets the first answer again.</summary>
		static JsonObject Once(Member m, string proc, int serial, bool available, Func<JsonObject> run)
		{
			var key = proc + ":" + serial;
			JsonObject reply;
			if (available || !m.Done.TryGetValue(key, out reply)) m.Done[key] = reply = run();
			return (JsonObject)reply.DeepClone();
		}

		JsonObject UseArms(Room r, Member m, int serial)
		{
			var card = m.Arms.Find(c => I(c["equip_serial_no"]) == serial);
			if (card == null || r.BattleStatus != Running || !m.HandArms.Remove(serial)) return new JsonObject { ["user"] = UserEntry(r, m) };
			int damage = I(card["offense_para"]);
			bool weak = Weak(I(r.Boss["attribute"])) == I(card["attribute"]);
			if (weak) damage = damage * 3 / 2;
			var skill = I(card["skill_id"]) == 0 ? null : S.Master("skill", "skill_id", I(card["skill_id"]));	// row 0: no skill
			bool skilled = skill != null && r.Tension >= I(card["skill_tension_conditions"]);
			if (skilled) damage = damage * I(skill["skill_value_1"], 100) / 100;
			damage = Math.Min(damage, r.BossHp);
			m.Damage += damage;
			m.Tension += Rule("arms_tension", 10);
			bool last = Hit(r, damage, m.UserId, 0);
			AddLog(r, m.UserId, 0, card, damage, Rule("arms_tension", 10));
			var result = new JsonObject
			{
				["equip_serial_no"] = serial, ["boss_status_id"] = r.BossStatusId, ["damage"] = damage,
				["damage_list"] = new JsonArray(new JsonObject { ["point"] = damage, ["critical"] = false }),
				["physical_weakness_flag"] = false, ["attribute_weakness_flag"] = weak, ["skill_success_flag"] = skilled,
				["equip_skill_id"] = skilled ? I(card["skill_id"]) : 0, ["attack_effect"] = 0, ["buff_id"] = 0, ["last_attack_flag"] = last,
			};
			var publish = new JsonObject { ["command_name"] = "boss_battle.UseArmsCommand", ["user_id"] = m.UserId, ["boss_status_id"] = r.BossStatusId, ["command_result"] = result.DeepClone(), ["boss"] = BossOut(r), ["command_log"] = LogOut(r) };
			var reply = new JsonObject { ["command_result"] = result, ["boss"] = BossOut(r), ["command_log"] = LogOut(r), ["user"] = UserEntry(r, m) };
			if (last) { publish["battle"] = BattleOut(r, 1f); reply["battle"] = BattleOut(r, 1f); }
			Broadcast(r, m.UserId, publish);
			return reply;
		}

		JsonObject UseProtector(Room r, Member m, int serial)
		{
			var card = m.Protectors.Find(c => I(c["equip_serial_no"]) == serial);
			if (card == null || r.BattleStatus != Running || !m.HandProtectors.Remove(serial)) return new JsonObject();
			int value = I(card["defense_para"]);
			if (m.Hp > 0) m.Hp = Math.Min(m.MaxHp, m.Hp + value);
			m.Guard += value;
			m.Tension += Rule("protector_tension", 5);
			r.Tension += Rule("protector_tension", 5);
			var result = new JsonObject
			{
				["equip_serial_no"] = serial, ["equip_skill_id"] = I(card["skill_id"]),
				["user_list"] = new JsonArray(new JsonObject { ["user_id"] = m.UserId, ["hp"] = m.Hp, ["max_hp"] = m.MaxHp }),
			};
			Broadcast(r, m.UserId, new JsonObject { ["command_name"] = "boss_battle.UseProtectorCommand", ["user_id"] = m.UserId, ["command_result"] = result.DeepClone(), ["command_log"] = LogOut(r) });
			return new JsonObject { ["command_log"] = LogOut(r), ["command_result"] = result };
		}

		JsonObject UseWeapon(Room r, Member m, int serial)
		{
			var weapon = m.UserId == S.UserID ? Store.Find(S.Arr("weapon_list"), "weapon_serial_no", serial) : null;
			if (weapon == null || I(weapon["status"]) != 3 || (r.Weapon != null && r.WeaponTurn == m.Turn)) return Error(1);
			S.Arr("weapon_list").Remove(weapon);	// a launched weapon is used up
			r.Weapon = Store.Clone(weapon);
			r.Weapon["user_id"] = m.UserId;
			r.WeaponTurn = m.Turn;
			var publish = WeaponOut(weapon, m.UserId);
			publish["command_name"] = "weapon.UseWeapon";
			Broadcast(r, 0, publish);	// the user's own battle takes Work.weapon from it too
			return Error(0);
		}

		/// <summary>ExecOffenseWeapon after the boss's action of a turn (the final battle: its turn's end): an attack weapon (1-3) used that turn hits the boss once.</summary>
		JsonObject Offense(Room r, int turn)
		{
			JsonObject reply;
			if (!r.Offense.TryGetValue(turn, out reply))
			{
				reply = new JsonObject();
				if (r.Weapon != null && r.WeaponTurn == turn && I(r.Weapon["weapon_id"]) <= 3 && r.BattleStatus == Running)
				{
					int damage = Math.Min(I(r.Weapon["param"], 500), r.BossHp);
					Hit(r, damage, I(r.Weapon["user_id"]), 0);
					var used = WeaponOut(r.Weapon, I(r.Weapon["user_id"]));
					used["weapon_exec_result"] = new JsonObject { ["damage"] = damage, ["boss_hp"] = r.BossHp, ["knock_down"] = false };
					reply["used_weapon"] = new JsonArray(used);
					reply["boss"] = BossOut(r);
				}
				r.Offense[turn] = reply;
			}
			return (JsonObject)reply.DeepClone();
		}

		JsonObject UseNpc(Room r, Member m)
		{
			var alive = r.Npcs.Where(n => n.Hp > 0).ToList();
			if (alive.Count == 0 || r.BattleStatus != Running) return new JsonObject();
			var npc = alive[r.NextNpc++ % alive.Count];
			int damage = Math.Min(npc.Damage, r.BossHp);
			npc.Score += damage;
			var card = S.EquipMaster(I(npc.Def["equip_id"], 11100001)) ?? new JsonObject();
			bool last = Hit(r, damage, 0, npc.NpcId);
			AddLog(r, 0, npc.NpcId, card, damage, Rule("arms_tension", 10));
			var result = new JsonObject
			{
				["slot_id"] = npc.Slot, ["npc_id"] = npc.NpcId, ["damage"] = damage, ["equip_id"] = I(card["equip_id"]),
				["arms_type"] = I(npc.Def["arms_type"], I(card["arms_type"], 1)), ["attribute"] = I(npc.Def["attribute"], I(card["attribute"], 4)),
				["equip_skill_id"] = 0, ["skill_success_flag"] = false, ["command_log"] = LogOut(r),
			};
			var reply = new JsonObject { ["boss"] = BossOut(r), ["npc_command_result"] = result };
			if (last) reply["battle"] = BattleOut(r, 1f);
			var publish = (JsonObject)reply.DeepClone();
			publish["command_name"] = "boss_battle.UseNpcCommand";
			Broadcast(r, m.UserId, publish);
			return reply;
		}

		/// <summary>Damage to the boss; true when it was the last blow (battle won).</summary>
		bool Hit(Room r, int damage, int userId, int npcId)
		{
			r.BossHp = Math.Max(0, r.BossHp - damage);
			r.Tension += Rule("arms_tension", 10);
			r.UpdateId++;
			if (r.BossHp > 0 || r.BattleStatus != Running) return false;
			r.BattleStatus = Win;
			r.LastUser = userId;
			r.LastNpc = npcId;
			return true;
		}

		/// <summary>The boss's action of a turn, the same for every player of the room: it hits every living player and NPC.</summary>
		JsonObject BossAction(Room r, int turn)
		{
			JsonObject reply;
			if (r.BossActions.TryGetValue(turn, out reply)) return reply;
			var targets = new JsonArray();
			var ends = new JsonArray();
			int attack = I(r.Rule["attack"], 150);
			bool defended = r.Weapon != null && r.WeaponTurn == turn && I(r.Weapon["weapon_id"]) > 3;
			if (r.BattleStatus == Running)
			{
				foreach (var m in Fighters(r).Where(x => x.Hp > 0))
				{
					int damage = Math.Max(0, (defended ? attack / 2 : attack) - m.Guard);
					m.Hp = Math.Max(0, m.Hp - damage);
					targets.Add(new JsonObject { ["user_id"] = m.UserId, ["npc_id"] = 0, ["damage"] = damage, ["buff_id"] = 0, ["user_buff_list"] = new JsonArray() });
					ends.Add(new JsonObject { ["user_id"] = m.UserId, ["npc_id"] = 0, ["turn_end_status"] = new JsonObject { ["buff_damage_hp"] = 0, ["buff_recovery_hp"] = 0 } });
				}
				foreach (var n in r.Npcs.Where(x => x.Hp > 0))
				{
					int damage = defended ? attack / 2 : attack;
					n.Hp = Math.Max(0, n.Hp - damage);
					targets.Add(new JsonObject { ["user_id"] = 0, ["npc_id"] = n.NpcId, ["damage"] = damage, ["buff_id"] = 0, ["user_buff_list"] = new JsonArray() });
					ends.Add(new JsonObject { ["user_id"] = 0, ["npc_id"] = n.NpcId, ["turn_end_status"] = new JsonObject { ["buff_damage_hp"] = 0, ["buff_recovery_hp"] = 0 } });
				}
				if (Fighters(r).Any() && Fighters(r).All(x => x.Hp <= 0)) r.BattleStatus = Lose;
			}
			var actions = new JsonArray();
			if (targets.Count > 0)
			{
				actions.Add(new JsonObject
				{
					["boss_status_id"] = r.BossStatusId,
					["boss_action"] = new JsonArray(new JsonObject { ["action_type"] = I(r.Rule["action_type"], 1), ["announce_message"] = string.Empty, ["buff_id"] = 0, ["damage"] = attack, ["damage_user_list"] = targets }),
				});
			}
			r.Turn = Math.Max(r.Turn, turn + 1);
			r.Posture = 0;	// a knock-down lasts to the end of the turn
			r.UpdateId++;
			reply = new JsonObject
			{
				["battle"] = BattleOut(r, I(r.Boss?["attack_interval"], 10)), ["boss"] = BossOut(r),
				["boss_action_list"] = actions, ["turn_end_status_list"] = ends,
			};
			r.BossActions[turn] = reply;
			return reply;
		}

		JsonObject Continue(Room r, Member m)
		{
			int stones = Rule("continue_stones", 100);
			if (m.UserId == S.UserID)
			{
				if (S.Item(1) < stones) return Error(1);
				S.AddItem(1, -stones);
			}
			// 復活は全員に適用
			foreach (var x in Fighters(r)) x.Hp = x.MaxHp;
			foreach (var n in r.Npcs) n.Hp = n.MaxHp;
			if (r.BattleStatus == Lose) r.BattleStatus = Running;
			var reply = new JsonObject { ["error"] = 0, ["user_id"] = m.UserId, ["command_log"] = LogOut(r), ["room_user_list"] = RoomUsers(r, true) };
			var publish = (JsonObject)reply.DeepClone();
			publish["command_name"] = "boss_battle.ContinueBattle";
			Broadcast(r, m.UserId, publish);
			if (m.UserId == S.UserID) reply["user"] = S.UserOut();
			return reply;
		}

		void Finish(Room r, int status, int rank, int userId)
		{
			r.BattleStatus = status;
			r.ForcedRank = rank;
			r.UpdateId++;
			if (status == Win) { r.BossHp = 0; r.LastUser = userId; }
			else foreach (var m in Fighters(r)) m.Hp = 0;
		}

		// ---- result ----

		static readonly string[] s_rankName = { "f", "e", "d", "c", "b", "a", "s", "ss" };

		/// <summary>result_rank 1 (F) .. 8 (SS) from the share of the boss's hp the player took.</summary>
		static int Rank(int percent)
		{
			int[] floor = { 0, 1, 5, 10, 15, 20, 30, 40 };
			int rank = 1;
			for (int i = 1; i < floor.Length; i++) if (percent >= floor[i]) rank = i + 1;
			return rank;
		}

		JsonObject Score(Room r, Member m, int rank, int exp)
		{
			int blow = r.LastUser == m.UserId && r.BattleStatus == Win ? 1000 : 0;
			return new JsonObject
			{
				["damage_bonus"] = m.Damage, ["tension_bonus"] = m.Tension * 10, ["blow_bonus"] = blow, ["total_score"] = m.Damage + m.Tension * 10 + blow,
				["result_rank"] = rank, ["first_bonus"] = 100, ["follow_bonus"] = 100, ["get_exp"] = exp,
			};
		}

		JsonArray Ranking(Room r)
		{
			var rows = r.Members.Where(m => m.Status == Fighting || m.Result != null)
				.Select(m => new { user = m.UserId, npc = 0, score = I(Score(r, m, 0, 0)["total_score"]) })
				.Concat(r.Npcs.Select(n => new { user = 0, npc = n.NpcId, score = n.Score })).OrderByDescending(x => x.score).ToList();
			return Store.A(rows.Select((x, i) =>
			{
				var member = x.user == 0 || x.user == S.UserID ? null : S.Member(x.user);
				return (JsonNode)new JsonObject
				{
					["user_id"] = x.user, ["npc_id"] = x.npc, ["rank"] = i + 1, ["before_rank"] = i + 1, ["score"] = x.score,
					["friend_status"] = I(member?["friend_status"]), ["follow_status"] = I(member?["follow_status"]),
				};
			}));
		}

		JsonObject GetResult(Room r, Member m)
		{
			if (m.Result == null)
			{
				bool won = r.BattleStatus == Win;
				int rank = r.ForcedRank > 0 ? r.ForcedRank : Rank(m.Damage * 100 / Math.Max(1, r.BossMaxHp));
				int exp = I(r.Rule["exp"], 50);
				exp = won ? exp + exp * rank / 8 : exp / 4;
				var drop = Store.Find(S.Arr("battle_drop"), "boss_drop_id", I(r.Select["boss_drop_id"]));
				Func<string, IEnumerable<JsonObject>> items = key => won ? Store.Objs(drop?[key]).Where(i => I(i["rank"]) <= rank).Take(5) : Enumerable.Empty<JsonObject>();
				var result = new JsonObject
				{
					["last_attack_user_id"] = r.LastUser, ["last_attack_npc_id"] = r.LastNpc, ["score"] = Score(r, m, rank, exp),
					["drop_item_list"] = Rewards(items("drop_item_list")), ["defeat_item_list"] = Rewards(items("defeat_item_list")),
					["rank_item_list"] = Rewards(items("rank_item_list")), ["ranking_list"] = Ranking(r),
				};
				if (m.UserId == S.UserID)
				{
					foreach (var key in new[] { "drop_item_list", "defeat_item_list", "rank_item_list" })
					{
						foreach (var i in Store.Objs(result[key])) S.Grant(I(i["reward_kind"]), I(i["in_kind_id"]), I(i["value"]), null);
					}
					Apply(r, won, rank, exp, I(result["score"]["total_score"]), m.Damage);
					result["user"] = S.UserOut();
				}
				m.Result = result;
				m.Status = Gone;
				EndIfEmpty(r);
			}
			return new JsonObject { ["battle_result"] = m.Result.DeepClone() };
		}

		static JsonArray Rewards(IEnumerable<JsonObject> items)
		{
			return Store.A(items.Select(i => (JsonNode)new JsonObject { ["reward_kind"] = I(i["reward_kind"]), ["in_kind_id"] = I(i["in_kind_id"]), ["value"] = I(i["value"]), ["rarity"] = I(i["rarity"]) }));
		}

		/// <summary>Experience (levels: next_exp = level x level_exp, max_hp up, stamina full), profile counts and ranking scores.</summary>
		void Apply(Room r, bool won, int rank, int exp, int score, int damage)
		{
			var u = S.User;
			int e = I(u["exp"]) + exp, next = I(u["next_exp"]), level = I(u["level"], 1);
			while (next > 0 && e >= next)
			{
				e -= next;
				next = ++level * Rule("level_exp", 100);
				u["max_hp"] = I(u["max_hp"]) + Rule("level_hp", 20);
				S.SetStamina(I(u["max_stamina"]));
			}
			u["exp"] = e;
			u["level"] = level;
			u["next_exp"] = next;
			var counts = S.Obj("profile")?["result"]?[I(r.Boss["kind"]) == 2 ? "boss_super" : "boss_normal"] as JsonObject;
			if (counts != null)
			{
				counts["boss_join_count"] = I(counts["boss_join_count"]) + 1;
				if (won) counts["boss_defeat_count"] = I(counts["boss_defeat_count"]) + 1;
				counts["rank_" + s_rankName[rank - 1]] = I(counts["rank_" + s_rankName[rank - 1]]) + 1;
			}
			var scores = S.Ranking(1)?["scores"] as JsonObject;
			if (scores != null)
			{
				AddScore(scores, "2", v => v + score);
				AddScore(scores, "3", v => Math.Max(v, damage));
			}
		}

		void AddScore(JsonObject scores, string kind, Func<int, int> f)
		{
			if (!(scores[kind] is JsonArray)) scores[kind] = new JsonArray();
			var row = ((JsonArray)scores[kind]).OfType<JsonArray>().FirstOrDefault(p => I(p[0]) == S.UserID);
			if (row == null) ((JsonArray)scores[kind]).Add(row = new JsonArray(S.UserID, 0));
			row[1] = f(I(row[1]));
		}

		// ---- what replies show ----

		IEnumerable<Member> Active(Room r) { return r.Members.Where(m => m.Status != Gone); }
		IEnumerable<Member> Fighters(Room r) { return r.Members.Where(m => m.Status == Fighting); }

		/// <summary>EVENT to the members of the room on line, but the one (0: everyone).</summary>
		void Broadcast(Room r, int except, JsonObject payload)
		{
			m_server.SendEvent(Active(r).Select(m => m.UserId).Where(id => id != except), r.Topic, payload);
		}

		JsonObject Profile(int userId)
		{
			return (userId == S.UserID ? S.UserOut() : S.Member(userId)) ?? new JsonObject { ["user_id"] = userId, ["name"] = "Player" + userId, ["level"] = 1 };
		}

		/// <summary>A player of room_user_list: UserBase keys and his battle state.</summary>
		JsonObject UserEntry(Room r, Member m)
		{
			var u = Profile(m.UserId);
			u["hp"] = m.Hp;
			u["max_hp"] = m.MaxHp;
			u["slot_id"] = m.Slot;
			u["status"] = m.Status == Gone ? InRoom : m.Status;
			u["turn"] = m.Turn;
			u["buff_id_list"] = new JsonArray();
			u["setting_weapon_id"] = m.UserId == S.UserID ? I(Store.Objs(S.Arr("weapon_list")).FirstOrDefault(w => I(w["status"]) == 3)?["weapon_id"]) : 0;
			u["equip_deck_list"] = Deck(m);
			return u;
		}

		JsonArray RoomUsers(Room r, bool fighting)
		{
			return Store.A((fighting ? Fighters(r) : Active(r)).Select(m => (JsonNode)UserEntry(r, m)));
		}

		/// <summary>npc_list: the NPC helpers ({user:{npc_id,slot_id,...}}; no user_id, which would make them players).</summary>
		JsonArray NpcList(Room r)
		{
			return Store.A(r.Npcs.Select(n =>
			{
				var u = new JsonObject { ["npc_id"] = n.NpcId, ["slot_id"] = n.Slot, ["name"] = n.Def["name"]?.DeepClone(), ["level"] = I(n.Def["level"], 1) };
				u["max_hp"] = n.MaxHp;
				u["hp"] = n.Hp;
				u["status"] = Fighting;
				u["turn"] = r.Turn;
				if (n.Def["style"] != null) u["style"] = n.Def["style"].DeepClone();
				return (JsonNode)new JsonObject { ["user"] = u };
			}));
		}

		JsonObject BattleOut(Room r, float next)
		{
			return new JsonObject
			{
				["battle_status"] = r.BattleStatus, ["round"] = 1, ["round_max"] = 1, ["next_attack_float_time"] = next,
				["attack_interval"] = I(r.Boss?["attack_interval"], 10), ["stage_id"] = I(r.Select?["stage_id"], 1),
			};
		}

		JsonArray BossOut(Room r)
		{
			var b = r.Boss ?? new JsonObject();
			int partsHp = I(r.Rule["parts_hp"], 3000);
			return new JsonArray(new JsonObject
			{
				["boss_status_id"] = r.BossStatusId, ["name"] = b["name"]?.DeepClone(), ["hp"] = r.BossHp, ["max_hp"] = r.BossMaxHp,
				["attribute"] = I(b["attribute"], 4), ["category"] = I(b["category"], 1), ["management_id"] = I(b["management_id"], 1),
				["kind"] = I(r.Select?["kind"]) == 4 ? 4 : I(b["kind"], 1), ["mode"] = 1, ["idle_type"] = 0, ["posture_status"] = r.Posture,
				["parts_id"] = 1, ["parts_hp"] = partsHp, ["parts_max_hp"] = partsHp, ["knock_down_gauge"] = r.Gauge, ["knock_down_num"] = 0,
				["knock_down_just_before_flag"] = false, ["texture"] = b["texture"]?.DeepClone() ?? "01", ["update_id"] = r.UpdateId, ["buff_id"] = 0,
			});
		}

		void AddLog(Room r, int userId, int npcId, JsonObject card, int damage, int tension)
		{
			r.Logs.Insert(0, new JsonObject
			{
				["log_id"] = r.NextLog++, ["user_id"] = userId, ["npc_id"] = npcId, ["equip_id"] = I(card["equip_id"]), ["name"] = card["name"]?.DeepClone(),
				["skill_id"] = I(card["skill_id"]), ["arms_type"] = I(card["arms_type"], 1), ["attribute"] = I(card["attribute"], 4),
				["damage"] = damage, ["add_tension"] = tension, ["score"] = damage,
			});
			if (r.Logs.Count > Rule("log_max", 10)) r.Logs.RemoveAt(r.Logs.Count - 1);
		}

		/// <summary>command_log: the latest logs, newest first, and the room's tension.</summary>
		JsonObject LogOut(Room r)
		{
			return new JsonObject { ["logs"] = Store.A(r.Logs.Select(l => l.DeepClone())), ["tension"] = r.Tension, ["total_tension"] = r.Tension };
		}

		static readonly int[] s_weak = { 0, 2, 3, 1 };	// LocalDatabase attributes: the weakID of fire, ice, thunder
		/// <summary>The attribute a boss of this attribute is weak to (0: none).</summary>
		static int Weak(int attribute) { return attribute > 0 && attribute < s_weak.Length ? s_weak[attribute] : 0; }

		JsonObject WeaponOut(JsonObject w, int userId)
		{
			return new JsonObject
			{
				["weapon_id"] = I(w["weapon_id"]), ["weapon_serial_no"] = I(w["weapon_serial_no"]), ["name"] = w["name"]?.DeepClone(),
				["level"] = I(w["level"], 1), ["combo_count"] = 1, ["user_id"] = userId,
			};
		}

		// ---- decks and hands ----

		/// <summary>The cards of a player: the pieces of the Store's current deck (pos = place in the deck), or for another
		/// player (and an empty deck) the pieces of battle_rule guest_deck.</summary>
		void BuildDeck(Member m)
		{
			var deck = m.UserId == S.UserID ? S.Deck(S.DeckNo) : null;
			if (deck != null)
			{
				AddCards(m.Arms, ((deck["arms_serial"] as JsonArray) ?? new JsonArray()).Select(n => S.Equip(I(n))).ToList(), 1);
				AddCards(m.Protectors, ((deck["protector_serial"] as JsonArray) ?? new JsonArray()).Select(n => S.Equip(I(n))).ToList(), 2);
			}
			if (m.Arms.Count > 0) return;
			int serial = 900000 + m.UserId % 1000 * 100;
			var pieces = ((S.Obj("battle_rule")?["guest_deck"] as JsonArray) ?? new JsonArray()).Select(n => new JsonObject { ["equip_serial_no"] = ++serial, ["equip_id"] = I(n), ["equip_level"] = 1 })
				.Where(e => S.EquipMaster(I(e["equip_id"])) != null).ToList();
			AddCards(m.Arms, pieces.Where(e => I(S.EquipMaster(I(e["equip_id"]))["equip_kind"]) == 1).ToList(), 1);
			AddCards(m.Protectors, pieces.Where(e => I(S.EquipMaster(I(e["equip_id"]))["equip_kind"]) != 1).ToList(), 2);
		}

		void AddCards(List<JsonObject> cards, List<JsonObject> pieces, int kind)
		{
			cards.Clear();
			for (int i = 0; i < pieces.Count; i++)
			{
				var master = pieces[i] == null ? null : S.EquipMaster(I(pieces[i]["equip_id"]));
				if (master == null) continue;
				var c = Store.Clone(master);
				foreach (var pair in S.EquipOut(pieces[i])) c[pair.Key] = pair.Value?.DeepClone();	// with the level's offense_para / defense_para
				c["pos"] = i + 1;
				c["deck_kind"] = kind;
				cards.Add(c);
			}
		}

		/// <summary>Fills a hand up to Hand.Max from its deck, in turn.</summary>
		static void Refill(List<int> hand, List<JsonObject> deck, ref int next)
		{
			for (int tries = 0; hand.Count < HandMax && tries < deck.Count; tries++)
			{
				int serial = I(deck[next++ % deck.Count]["equip_serial_no"]);
				if (!hand.Contains(serial)) hand.Add(serial);
			}
		}

		static JsonArray Hand(List<int> hand, List<JsonObject> deck)
		{
			return Store.A(hand.Select(s => deck.Find(c => I(c["equip_serial_no"]) == s)).Where(c => c != null).Select(c => c.DeepClone()));
		}

		JsonObject Deck(Member m)
		{
			return new JsonObject { ["equip_arms"] = Store.A(m.Arms.Select(c => c.DeepClone())), ["equip_protector"] = Store.A(m.Protectors.Select(c => c.DeepClone())) };
		}

		// ---- chat, connections ----

		/// <summary>A chat line published on chat.&lt;chat_id&gt; joins that chat's log (chat.GetComments).</summary>
		internal void Chat(string topic, JsonObject line)
		{
			lock (S.Lock)
			{
				var comments = S.Obj("comments");
				if (comments == null) S.Data["comments"] = comments = new JsonObject();
				var key = topic.Substring("chat.".Length);
				if (!(comments[key] is JsonArray)) comments[key] = new JsonArray();
				var entry = Store.Clone(line);
				entry["system_id"] = 0;
				entry["created"] = Store.Time(S.Now);
				((JsonArray)comments[key]).Add(entry);
			}
		}

		internal void Disconnected(int userId)
		{
			lock (S.Lock)
			{
				Sync();
				Room r;
				if (m_server.Connected(userId) || Find(userId, out r) == null) return;
				Broadcast(r, userId, new JsonObject { ["command_name"] = "account.WebSocketSignOut", ["user_id"] = userId });
			}
		}

		/// <summary>"return_room" of the home: the room of a battle the player left unfinished (still fighting in it), or null.</summary>
		internal JsonObject ReturnRoom(int userId)
		{
			lock (S.Lock)
			{
				Sync();
				Room r;
				var m = Find(userId, out r);
				return m != null && m.Status == Fighting && r.Status != Ended ? Store.Clone(r.Info) : null;
			}
		}

		/// <summary>The opening tutorial's battle (its steps 1100-1103): a room of match mode 2 (no helpers, no stamina) made
		/// for the player (or the one he has not finished), whose info the home is given as "return_room" to send him to it.</summary>
		internal JsonObject TutorialRoom(int userId, int bossSelectId)
		{
			lock (S.Lock)
			{
				Sync();
				Room r;
				var m = Find(userId, out r);
				if (m == null || m.Status == Gone || r.MatchMode != 2 || r.Status == Ended) Create(userId, new JsonObject { ["boss_select_id"] = bossSelectId, ["match_mode"] = 2 });
				return Find(userId, out r) != null && r.MatchMode == 2 ? Store.Clone(r.Info) : null;
			}
		}

		// ---- test hooks (userId 0: the Store's player) ----

		/// <summary>The room the player is in (0: none).</summary>
		public int RoomId(int userId = 0)
		{
			lock (S.Lock) { Sync(); Room r; return Find(userId == 0 ? S.UserID : userId, out r) != null ? r.Id : 0; }
		}

		/// <summary>The state of the player's room: room_id, status, battle_status, turn, boss_hp, boss_max_hp, tension,
		/// users [{user_id,hp,max_hp,status,turn,damage}], npcs [{npc_id,slot_id,hp,score}].</summary>
		public JsonObject Snapshot(int userId = 0)
		{
			lock (S.Lock)
			{
				Sync();
				Room r;
				if (Find(userId == 0 ? S.UserID : userId, out r) == null) return null;
				return new JsonObject
				{
					["room_id"] = r.Id, ["status"] = r.Status, ["battle_status"] = r.BattleStatus, ["turn"] = r.Turn, ["chat_id"] = r.ChatId,
					["boss_hp"] = r.BossHp, ["boss_max_hp"] = r.BossMaxHp, ["tension"] = r.Tension,
					["users"] = Store.A(r.Members.Select(m => (JsonNode)new JsonObject { ["user_id"] = m.UserId, ["hp"] = m.Hp, ["max_hp"] = m.MaxHp, ["status"] = m.Status, ["turn"] = m.Turn, ["damage"] = m.Damage })),
					["npcs"] = Store.A(r.Npcs.Select(n => (JsonNode)new JsonObject { ["npc_id"] = n.NpcId, ["slot_id"] = n.Slot, ["hp"] = n.Hp, ["score"] = n.Score })),
				};
			}
		}

		/// <summary>Sets the boss's hp in the player's room (e.g. 1: the next hit wins).</summary>
		public void SetBossHp(int hp, int userId = 0) { Change(userId, r => { r.BossHp = Math.Max(0, hp); r.UpdateId++; }); }

		/// <summary>Sets the hp of a player of the room (e.g. 1: the next boss action is a loss).</summary>
		public void SetHp(int hp, int userId = 0) { Change(userId, r => { foreach (var m in r.Members.Where(m => m.UserId == (userId == 0 ? S.UserID : userId))) m.Hp = hp; }); }

		/// <summary>Sets the damage of the boss's attack in the player's room.</summary>
		public void SetBossAttack(int attack, int userId = 0) { Change(userId, r => { r.Rule = Store.Clone(r.Rule); r.Rule["attack"] = attack; }); }

		/// <summary>Sets the boss's posture_status (1: knocked down, the players' chance, until its next action).</summary>
		public void SetPosture(int posture, int userId = 0) { Change(userId, r => { r.Posture = posture; r.UpdateId++; }); }

		/// <summary>Sets the tension of the player's room (shown with its next command log).</summary>
		public void SetTension(int tension, int userId = 0) { Change(userId, r => r.Tension = tension); }

		/// <summary>Ends the battle of the player's room: battle_status 2 (boss hp 0, last blow his) or 3 (every player hp 0);
		/// resultRank &gt; 0 forces the result_rank.</summary>
		public void Finish(int battleStatus, int resultRank = 0, int userId = 0)
		{
			Change(userId, r => Finish(r, battleStatus, resultRank, userId == 0 ? S.UserID : userId));
		}

		void Change(int userId, Action<Room> change)
		{
			lock (S.Lock)
			{
				Sync();
				Room r;
				if (Find(userId == 0 ? S.UserID : userId, out r) == null) throw new InvalidOperationException("the player is in no room");
				change(r);
			}
		}
	}
}
