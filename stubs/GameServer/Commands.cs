// Game-server stand-in: what each command of the web API answers. Reads: a command that only shows state names the
// state keys of its reply (Store.Get gives each key). Handlers: commands that change the state or apply a rule answer
// what the client reads after them; game-level failures are result.error codes (0 = OK) in a success envelope, the
// codes the client's Utility.Check*Error and screens know. Any other command: success with an empty result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>One command being answered: its params and the state.</summary>
	public sealed class Call
	{
		public readonly Server Server;
		public readonly Store S;
		public readonly string Name;
		public readonly JsonObject P;

		public Call(Server server, string name, JsonObject param) { Server = server; S = server.Store; Name = name; P = param; }

		public int Int(string key, int d = 0) { return Store.I(P[key], d); }
		public string Str(string key) { return Store.S(P[key]) ?? string.Empty; }
		public int[] Ints(string key) { return P[key] is JsonArray ? ((JsonArray)P[key]).Select(n => Store.I(n)).ToArray() : P[key] == null ? new int[0] : new[] { Int(key) }; }

		/// <summary>A result of these state keys (Store.Get), in this order; missing keys are left out.</summary>
		public JsonObject Reply(params string[] keys)
		{
			var r = new JsonObject();
			foreach (var key in keys)
			{
				var v = S.Get(key);
				if (v != null) r[key] = v;
			}
			return r;
		}

		/// <summary>{"error":code} followed by the state keys.</summary>
		public JsonObject Error(int code, params string[] keys)
		{
			var r = new JsonObject { ["error"] = code };
			foreach (var pair in Reply(keys).ToList()) r[pair.Key] = pair.Value.DeepClone();
			return r;
		}
	}

	public static class Commands
	{
		/// <summary>Commands answered without a session (sign-in and the set-up before it).</summary>
		public static bool Sessionless(string name) { return name.StartsWith("account.") || name.StartsWith("db.") || name.StartsWith("develop."); }

		public static JsonObject Run(Call c)
		{
			Func<Call, JsonObject> handler;
			string[] keys;
			if (Handlers.TryGetValue(c.Name, out handler)) return handler(c);
			if (Reads.TryGetValue(c.Name, out keys)) return c.Reply(keys);
			return new JsonObject();
		}

		/// <summary>Commands that only show state: command -> the state keys of the reply.</summary>
		public static readonly Dictionary<string, string[]> Reads = new Dictionary<string, string[]>
		{
			["account.GetDataList"] = new[] { "data_list" },
			["db.CheckRevisionList"] = new[] { "ms_revision_list" },
			["db.CheckCsDefineList"] = new[] { "cs_define_list" },
			["db.GetNgWordList"] = new[] { "ng_word_list" },
			["boss_select.GetBossSelect"] = new[] { "user", "equip_list", "equip_set", "equip_deck", "equip_deck_no", "follow_list", "war_info", "area_list", "boss_list" },
			["boss_select.GetMatchAlertRoomList"] = new[] { "equip_list", "equip_set", "equip_deck", "equip_deck_no", "alert_list" },
			["equip.GetEquipData"] = new[] { "equip_list", "equip_set", "equip_deck", "equip_deck_no" },
			["equip.GetEquipExpList"] = new[] { "rarity" },
			["equip.GetAvatarList"] = new[] { "avatar_list" },
			["friend.GetFriendList"] = new[] { "friend_list" },
			["friend.GetRequestFriend"] = new[] { "request_friend" },
			["follow.GetBonusList"] = new[] { "follow_bonus_list" },
			["invite.GetSuccessInviteList"] = new[] { "success_list" },
			["user.GetUserStatus"] = new[] { "user" },
			["user.GetPushStatus"] = new[] { "send_flag" },
			["tutorial.GetUserStatus"] = new[] { "user" },
			["gacha.GetGachaList"] = new[] { "gacha_list", "user" },
			["medal.GetLineup"] = new[] { "medal_shop_list", "user" },
			["present.GetPresentList"] = new[] { "present_list" },
			["mission.GetMissionList"] = new[] { "mission_list", "daily_mission" },
			["billing.GetPurchases"] = new[] { "purchases" },
			["serial.OpenList"] = new[] { "serial_list" },
			["weapon.GetWeaponList"] = new[] { "weapon_list", "user" },
			["weapon.GetBuildableWeaponList"] = new[] { "buildable_weapon_list" },
		};

		static string Token() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(); }

		/// <summary>Commands that change the state or apply a rule.</summary>
		public static readonly Dictionary<string, Func<Call, JsonObject>> Handlers = new Dictionary<string, Func<Call, JsonObject>>
		{
			// ---- account / boot ----
			["account.GetServerURL"] = c => new JsonObject { ["server_url"] = new JsonObject { ["api"] = c.Server.WebRoot, ["socket"] = c.Server.WebSocketUrl, ["asset"] = c.Server.AssetUrl } },
			["account.Regist"] = c => { c.S.Obj("account")["token"] = Token(); return new JsonObject { ["token"] = c.S.Obj("account")["token"].DeepClone() }; },
			["account.SignIn"] = c =>
			{
				c.S.Data["mypage_due"] = true;
				var r = new JsonObject { ["ssid"] = c.Server.NewSession() };
				foreach (var pair in c.Reply("server_time", "user", "banner_list")) r[pair.Key] = pair.Value.DeepClone();	// バナーはホームを開く前に要る
				r["system"] = new JsonObject { ["status"] = 0, ["enable_payment"] = c.S.Data["enable_payment"]?.DeepClone() ?? true };	// 課金を止めるのは state の enable_payment: false
				return r;
			},
			["account.SetPassword"] = c =>
			{
				var account = c.S.Obj("account");
				if (string.Equals(Store.S(account["password"]), c.Str("password"), StringComparison.OrdinalIgnoreCase)) return c.Error(3);
				account["password"] = c.Str("password").ToUpperInvariant();
				return c.Error(0);
			},
			["account.Transit"] = c =>
			{
				var account = c.S.Obj("account");
				if (!Regex.IsMatch(c.Str("player_id"), @"^\d{3}-\d{3}-\d{3}$")) return c.Error(1);
				if (c.Str("player_id") != Store.S(c.S.User["player_id"]) || string.IsNullOrEmpty(Store.S(account["password"])) ||
					!string.Equals(Store.S(account["password"]), c.Str("password"), StringComparison.OrdinalIgnoreCase)) return c.Error(1);
				if (Store.I(account["transit_count"]) >= c.S.Setting("transit_max", 3)) return c.Error(3);
				account["transit_count"] = Store.I(account["transit_count"]) + 1;
				account["token"] = Token();
				var r = c.Error(0, "user");
				r["token"] = account["token"].DeepClone();
				r["ssid"] = c.Server.NewSession();
				r["tutorial_flag"] = account["tutorial_flag"]?.DeepClone() ?? new JsonArray();	// 引き継いだアカウントの終えたチュートリアル
				return r;
			},
			["db.GetMasterData"] = c =>
			{
				var tables = new JsonObject();
				foreach (var name in ((c.P["table_name"] as JsonArray) ?? new JsonArray()).Select(n => Store.S(n)))
				{
					var rows = c.S.Obj("ms_table_list")[name];
					if (rows != null) tables[name] = rows.DeepClone();
				}
				return new JsonObject { ["ms_table_list"] = tables };
			},
			["develop.account.AddData"] = c =>
			{
				var list = c.S.Arr("data_list");
				var old = Store.Objs(list).FirstOrDefault(b => Store.S(b["name"]) == c.Str("resource"));
				if (old != null) list.Remove(old);
				list.Add(new JsonObject { ["name"] = c.Str("resource"), ["version"] = c.Int("asset_version"), ["crc"] = c.P["CRC"]?.DeepClone() ?? 0, ["size"] = c.Int("size") });
				return new JsonObject();
			},

			// ---- home ----
			["mypage.GetMyPage"] = c =>
			{
				// ボーナスは他のキーより前: クライアントは count 等の取り込みで CheckOpenBonus を始める
				var r = new JsonObject();
				var today = c.S.Now.ToString("yyyy-MM-dd");
				if (Store.I(c.S.Data["mypage_due"]) != 0 && Store.S(c.S.Data["login_bonus_date"]) != today)
				{
					// ログインボーナス: その日の最初のサインインの後のマイページで一度だけ. 報酬はそのまま受け取る.
					c.S.Data["login_bonus_date"] = today;
					var bonus = c.S.Arr("login_bonus");
					foreach (var reward in Store.Objs(bonus).SelectMany(b => Store.Objs(b["reward_list"])))
					{
						c.S.Grant(Store.I(reward["reward_kind"]), Store.I(reward["in_kind_id"]), Store.I(reward["value"]), null);
					}
					if (bonus.Count > 0) r["login_bonus"] = bonus.DeepClone();
				}
				// フォロワーボーナス: フォロワー数が follower_num に届いたボーナスを一度だけ
				var given = c.S.Arr("follow_bonus_given");
				var due = Store.Objs(c.S.Arr("follow_bonus_list")).Where(b => Store.I(b["follower_num"]) <= c.S.Ids("followers").Count && !given.Any(n => Store.I(n) == Store.I(b["bonus_id"]))).ToList();
				foreach (var b in due) given.Add(Store.I(b["bonus_id"]));
				if (due.Count > 0) r["follow_incentive"] = Store.A(due.Select(b => (JsonNode)new JsonObject { ["kind"] = Store.I(b["kind"]), ["value"] = Store.I(b["value"]) }));
				c.S.Data["mypage_due"] = false;
				foreach (var pair in c.Reply("server_time", "user", "count", "friend_list", "daily_mission", "effect_list", "banner_list", "recommend_user", "war_info", "area_list", "navi")) r[pair.Key] = pair.Value.DeepClone();
				c.S.Data.Remove("navi");	// 新しいステージの案内は一度だけ
				int step = Store.I(c.S.Obj("tutorial")["step"]);	// チュートリアルのバトル待ち (1100-1103) ならその部屋へ
				var room = c.Server.Battle.ReturnRoom(c.S.UserID) ?? (step >= 1100 && step <= 1103 ? c.Server.Battle.TutorialRoom(c.S.UserID, 1) : null);
				if (room != null) r["return_room"] = room;
				return r;
			},
			// お知らせの一覧を見たら未読のお知らせの数は 0 (お知らせのページは Server.Page)
			["info.GetMdsList"] = c => { c.S.Obj("count")["info"] = 0; return c.Reply("mds_list"); },
			// 称号の一覧を見たら新しい称号の数は 0
			["user.GetTitleHistory"] = c => { c.S.Obj("count")["title"] = 0; return c.Reply("title_list"); },
			// サインインが求めたマイページ (mypage.all) がまだなら数はそちらで届く
			["mypage.GetCount"] = c => Store.I(c.S.Data["mypage_due"]) != 0 ? new JsonObject() : c.Reply("count"),

			// ---- battle select (rooms are made and joined on the WebSocket side) ----
			["boss_select.GetMatchRoomList"] = c =>
			{
				int id = c.Int("boss_select_id");
				var boss = Store.Objs(c.S.AreaList()).SelectMany(a => Store.Objs(a["boss_list"])).FirstOrDefault(b => Store.I(b["boss_select_id"]) == id);
				if (boss == null || Store.I(boss["status"]) == 0) return c.Error(101);
				var password = c.Str("password");
				var rooms = Store.Objs(c.S.Arr("rooms")).Where(r => Store.I(r["boss_select_id"]) == id && Store.I(r["status"]) == 0 && (Store.S(r["password"]) ?? string.Empty) == password);
				var result = c.Error(0);
				result["boss_select_id"] = id;
				result["status"] = Store.I(boss["status"]);
				result["room_list"] = Store.A(rooms.Select(r => r.DeepClone()));
				result["room_count"] = ((JsonArray)result["room_list"]).Count;
				return result;
			},
			// 中断したバトル (ホームの return_room) に戻る / やめる: 部屋は WebSocket 側が持つ. 無ければ終わったバトル.
			["boss_battle.GetStartStatus"] = c => c.Server.Battle.Call(c.S.UserID, c.Name, c.P),
			["boss_battle.Retire"] = c => c.Server.Battle.Call(c.S.UserID, c.Name, c.P),

			// ---- equipment ----
			["equip.SetEquip"] = c =>
			{
				var deck = c.S.Deck(c.Int("deck_no"));
				if (deck == null) return c.Error(1);
				bool arms = c.Int("equip_kind") == 1;
				var key = arms ? "arms_serial" : "protector_serial";
				var serials = c.Ints("equip_serial_no_list");
				if (serials.Length > ((JsonArray)deck[key]).Count) return c.Error(3);
				var pieces = serials.Where(s => s != 0).Select(c.S.Equip).ToList();
				if (pieces.Any(e => e == null || (Store.I(c.S.EquipMaster(Store.I(e["equip_id"]))?["equip_kind"]) == 1) != arms) ||
					serials.Where(s => s != 0).Distinct().Count() != pieces.Count) return c.Error(6);
				int cost = pieces.Sum(e => Store.I(c.S.EquipMaster(Store.I(e["equip_id"]))?["cost"]));
				if (cost > Store.I(c.S.User[arms ? "cost_arms" : "cost_protector"])) return c.Error(7);
				deck[key] = Store.A(serials.Select(s => (JsonNode)s));
				return c.Error(0, "equip_set", "equip_deck", "user");
			},
			["equip.SetStyle"] = c =>
			{
				var deck = c.S.Deck(c.Int("deck_no"));
				if (deck == null) return c.Error(1);
				if (c.P["hand"] == null && c.P["head"] == null && c.P["body"] == null && c.P["face"] == null)
				{
					c.S.Data["equip_deck_no"] = c.Int("deck_no");	// デッキの切り替え
					return c.Error(0, "equip_set", "equip_deck", "equip_deck_no", "user");
				}
				var style = deck["style"] as JsonObject ?? new JsonObject();
				foreach (var part in new[] { "hand", "head", "body" })
				{
					// 装備のシリアルか、アバターID
					int v = c.Int(part);
					var piece = c.S.Equip(v);
					style[part] = piece != null ? Store.I(piece["equip_id"]) : v;
					style[part + "_serial"] = piece != null ? v : 0;
					var m = piece != null ? c.S.EquipMaster(Store.I(piece["equip_id"])) : null;
					if (m != null && part == "hand") style["arms_type"] = Store.I(m["arms_type"]);
					if (m != null && part == "body") style["body_type"] = Store.I(m["body_type"]);
				}
				style["face"] = c.Int("face");
				deck["style"] = style;
				return c.Error(0, "equip_set", "equip_deck", "user");
			},
			["equip.SetDeckName"] = c => { var d = c.S.Deck(c.Int("deck_no")); if (d != null) d["name"] = c.Str("name"); return new JsonObject(); },
			["equip.SetFavorite"] = c =>
			{
				foreach (var s in c.Ints("set_list")) { var e = c.S.Equip(s); if (e != null) e["favorite"] = true; }
				foreach (var s in c.Ints("unset_list")) { var e = c.S.Equip(s); if (e != null) e["favorite"] = false; }
				return new JsonObject();
			},
			["equip.ReinforceEquip"] = c => Reinforce(c, c.Int("point_levelup_num"), c.Ints("item_num")),
			// チュートリアルの錬成: 素材なしで上がる
			["equip.TutorialReinforceEquip"] = c => Reinforce(c, -1, new int[0]),
			["equip.GetAwakeMaterial"] = c =>
			{
				var e = c.S.Equip(c.Int("equip_serial_no"));
				if (e == null) return c.Error(1);
				var after = c.S.EquipOut(e);
				after["evolution_count"] = Store.I(e["evolution_count"]) + 1;
				after["max_level"] = Store.I(after["max_level"]) + c.S.Setting("evolution_level_up", 10);
				return new JsonObject { ["material_list"] = Store.A(AwakeMaterials(c.S, e).Select(m => (JsonNode)m)), ["equip"] = after };
			},
			["equip.AwakeEquip"] = c =>
			{
				var e = c.S.Equip(c.Int("equip_serial_no"));
				if (e == null) return c.Error(1);
				if (Store.I(e["evolution_count"]) >= c.S.EvolutionMax(e)) return c.Error(3);
				if (Store.I(e["equip_level"], 1) < c.S.MaxLevel(e)) return c.Error(2);
				var materials = AwakeMaterials(c.S, e);
				if (materials.Any(m => Store.I(m["user_num"]) < Store.I(m["num"]))) return c.Error(1);
				foreach (var m in materials) c.S.AddItem(Store.I(m["item_id"]), -Store.I(m["num"]));
				e["evolution_count"] = Store.I(e["evolution_count"]) + 1;
				return new JsonObject { ["equip"] = c.S.EquipOut(e), ["user"] = c.S.UserOut() };
			},
			["equip.SellEquip"] = c =>
			{
				var used = Store.Objs(c.S.Decks).SelectMany(d => ((JsonArray)d["arms_serial"]).Concat((JsonArray)d["protector_serial"])).Select(n => Store.I(n)).ToList();
				foreach (var s in c.Ints("sell_equip_serial_no_arr").Where(s => !used.Contains(s)))
				{
					var e = c.S.Equip(s);
					if (e != null) { c.S.Arms.Remove(e); c.S.Protectors.Remove(e); }
				}
				return c.Error(0, "equip_list", "user");
			},
			["equip.ExtendEquip"] = c =>
			{
				int stones = c.S.Setting("extend_equip_stones", 100);
				if (c.S.Item(1) < stones) return c.Error(1);
				c.S.AddItem(1, -stones);
				c.S.User["max_equip_num"] = Store.I(c.S.User["max_equip_num"]) + c.S.Setting("extend_equip_num", 10);
				return c.Error(0, "user");
			},

			// ---- friends / follow / search / chat rooms ----
			["friend.GetSendRequest"] = c => new JsonObject { ["request_friend"] = c.S.Requests("requests_sent") },
			["friend.SearchUser"] = c =>
			{
				var value = c.Str("value");
				var friends = c.S.Ids("friends");
				var found = Store.Objs(c.S.Arr("users")).Where(u =>
					c.Int("search_type") == 2 ? (Store.S(u["name"]) ?? string.Empty).Contains(value) :
					c.Int("search_type") == 3 ? Store.S(u["player_id"]) == value : !friends.Contains(Store.I(u["user_id"])));
				return new JsonObject { ["user_list"] = c.S.Members(found.Select(u => Store.I(u["user_id"]))) };
			},
			["friend.RequestFriend"] = c =>
			{
				int id = c.Int("receive_user_id");
				var target = c.S.OtherUser(id);
				if (target == null) return c.Error(4);
				if (c.S.Ids("friends").Contains(id)) return c.Error(3);
				if (c.S.Ids("requests_sent").Contains(id)) return c.Error(2);
				if (c.S.Ids("friends").Count >= Store.I(c.S.User["max_friend"])) return c.Error(6);
				if (Store.I(target["friend_num"]) >= Store.I(target["max_friend"], int.MaxValue)) return c.Error(7);
				var received = Store.Objs(c.S.Arr("requests_received")).FirstOrDefault(r => Store.I(r["user_id"]) == id);
				var result = c.Error(0);
				if (received != null)
				{
					// 相手からも申請されていた: フレンドになる
					c.S.Arr("requests_received").Remove(received);
					AddFriend(c.S, id);
					result["success"] = 2;
					return result;
				}
				int requestID = c.S.NextId();
				c.S.Arr("requests_sent").Add(new JsonObject { ["request_id"] = requestID, ["user_id"] = id });
				result["success"] = 1;
				result["request_id"] = requestID;
				return result;
			},
			["friend.ApprovalRequestFriend"] = c =>
			{
				var request = Store.Find(c.S.Arr("requests_received"), "request_id", c.Int("request_id"));
				if (request == null) return c.Error(5);
				if (c.S.Ids("friends").Count >= Store.I(c.S.User["max_friend"])) return c.Error(6);
				c.S.Arr("requests_received").Remove(request);
				AddFriend(c.S, Store.I(request["user_id"]));
				return c.Error(0);
			},
			["friend.RejectRequestFriend"] = c =>
			{
				foreach (var key in new[] { "requests_received", "requests_sent" })
				{
					var request = Store.Find(c.S.Arr(key), "request_id", c.Int("request_id"));
					if (request != null) { c.S.Arr(key).Remove(request); return c.Error(0); }
				}
				return c.Error(5);
			},
			["friend.RevokeFriend"] = c =>
			{
				var friend = c.S.Arr("friends").FirstOrDefault(n => Store.I(n) == c.Int("target_user_id"));
				if (friend == null) return c.Error(4);
				c.S.Arr("friends").Remove(friend);
				return c.Error(0);
			},
			["friend.CreateChatRoom"] = c =>
			{
				var me = c.S.UserID;
				if (Store.Objs(c.S.Arr("chat_rooms")).Count(r => ((JsonArray)r["members"]).Any(n => Store.I(n) == me)) >= c.S.Setting("chat_room_max", 5)) return c.Error(1);
				var members = new[] { me }.Concat(c.Ints("invite_user_ids").Where(id => c.S.OtherUser(id) != null)).Distinct();
				var room = new JsonObject { ["chat_id"] = c.S.NextId(), ["room_name"] = Store.S(c.S.User["name"]) + "のルーム", ["members"] = Store.A(members.Select(id => (JsonNode)id)) };
				c.S.Arr("chat_rooms").Add(room);
				AddComment(c.S, Store.I(room["chat_id"]), 3);
				return new JsonObject { ["friend_chat"] = FriendChat(c.S, room) };	// no "error" key: UIMemberList.OnDecide takes any as a failure
			},
			["friend.InviteChatRoom"] = c =>
			{
				var room = Store.Find(c.S.Arr("chat_rooms"), "chat_id", c.Int("chat_id"));
				int id = c.Int("invite_user_id");
				if (room == null || c.S.OtherUser(id) == null) return c.Error(4);
				var members = (JsonArray)room["members"];
				if (!members.Any(n => Store.I(n) == id))
				{
					if (members.Count >= c.S.Setting("chat_member_max", 10)) return c.Error(1);
					members.Add(id);
				}
				var result = c.Error(0);
				result["friend_chat"] = FriendChat(c.S, room);
				return result;
			},
			["friend.LeaveChatRoom"] = c =>
			{
				var room = Store.Find(c.S.Arr("chat_rooms"), "chat_id", c.Int("chat_id"));
				var member = room == null ? null : ((JsonArray)room["members"]).FirstOrDefault(n => Store.I(n) == c.S.UserID);
				if (member == null) return c.Error(5);
				((JsonArray)room["members"]).Remove(member);
				AddComment(c.S, Store.I(room["chat_id"]), 2);
				return c.Error(0);
			},
			["follow.GetFollow"] = c => new JsonObject { ["follow_list"] = c.Int("user_id", c.S.UserID) == c.S.UserID ? c.S.Get("follow_list") : new JsonArray() },
			["follow.GetFollower"] = c =>
			{
				var list = c.Int("user_id", c.S.UserID) == c.S.UserID ? (JsonArray)c.S.Get("follower_list") : new JsonArray();
				return new JsonObject { ["follower_list"] = Store.A(list.Skip(c.Int("offset")).Take(c.Int("limit", 1000)).Select(n => n.DeepClone())) };
			},
			["follow.Follow"] = c =>
			{
				int id = c.Int("follow_user_id");
				var target = c.S.OtherUser(id);
				if (target == null) return c.Error(3);
				if (c.S.Ids("follows").Contains(id)) return c.Error(2);
				if (c.S.Ids("follows").Count >= c.S.Setting("follow_max", 10)) return c.Error(4);
				if (Store.I(target["follower_num"]) >= Store.I(target["max_follower"], int.MaxValue)) return c.Error(1);
				c.S.Arr("follows").Add(id);
				target["follower_num"] = Store.I(target["follower_num"]) + 1;
				var result = c.Error(0);
				var m = c.S.Member(id);
				foreach (var key in new[] { "user_id", "follower_num", "follow_status" }) result[key] = m[key].DeepClone();
				return result;
			},
			["follow.Remove"] = c =>
			{
				int id = c.Int("follow_user_id");
				var follow = c.S.Arr("follows").FirstOrDefault(n => Store.I(n) == id);
				if (follow == null) return c.Error(3);
				c.S.Arr("follows").Remove(follow);
				var target = c.S.OtherUser(id);
				if (target != null) target["follower_num"] = Math.Max(0, Store.I(target["follower_num"]) - 1);
				return c.Error(0);
			},
			["follow.RemoveFollower"] = c =>
			{
				var follower = Store.Find(c.S.Arr("followers"), "user_id", c.Int("follower_user_id"));
				if (follower == null) return c.Error(3);
				// フォローされてから FOLLOWER_REMOVEABLE_DAYS 日は解除できない
				if (Store.Date(follower["since"]).AddDays(c.S.Setting("follower_removable_days", 7)) > c.S.Now) return c.Error(5);
				c.S.Arr("followers").Remove(follower);
				return c.Error(0);
			},

			// ---- invite ----
			["invite.GetInviteCode"] = c =>
			{
				var invite = c.S.Obj("invite");
				return new JsonObject { ["invite_count"] = Store.I(invite["invite_count"]), ["invite_code"] = invite["invite_code"].DeepClone(), ["registed_invite_code"] = invite["registed_invite_code"].DeepClone() };
			},
			["invite.RegistInviteCode"] = c =>
			{
				var invite = c.S.Obj("invite");
				var define = c.S.Obj("cs_define_list")["invite"];
				var code = c.Str("invite_code");
				var inviter = c.S.Obj("invite_codes")[code] as JsonObject;
				if (code == Store.S(invite["invite_code"])) return c.Error(2);
				if (code.Length != Store.I(define["INVITE_CODE_LENGTH"]) || inviter == null) return c.Error(1);
				if (Store.I(c.S.User["level"]) > Store.I(define["INVITE_LEVEL_MAX"])) return c.Error(3);
				if (!string.IsNullOrEmpty(Store.S(invite["registed_invite_code"]))) return c.Error(4);
				if (Store.I(inviter["invite_count"]) >= c.S.Setting("invite_limit_max", 30)) return c.Error(5);
				inviter["invite_count"] = Store.I(inviter["invite_count"]) + 1;
				invite["registed_invite_code"] = code;
				c.S.AddItem(1, Store.I(define["INVITED_GET_STONE_NUM"]));
				return c.Error(0, "user");
			},

			// ---- profile / yells / push ----
			["user.GetUserProfile"] = c =>
			{
				int id = c.Int("user_id", c.S.UserID);
				var user = c.S.Member(id);
				if (user == null) return new JsonObject();
				var request = Store.Objs(c.S.Arr("requests_sent")).FirstOrDefault(r => Store.I(r["user_id"]) == id);
				user["friend_request_id"] = request == null ? 0 : Store.I(request["request_id"]);
				var style = user["style"] as JsonObject ?? new JsonObject();
				var equip = new JsonObject();
				foreach (var part in new[] { "hand", "head", "body" })
				{
					var m = c.S.EquipMaster(Store.I(style[part]));
					if (m != null) equip[part] = m.DeepClone();
				}
				var profile = c.S.Obj("profile");
				var ranks = new JsonObject();
				foreach (var kind in new[] { "2", "3" })
				{
					var order = Ranking(c.S.Ranking(1), kind).FindIndex(p => p.Key == id);
					ranks[kind == "2" ? "point_ranking_rank" : "damage_ranking_rank"] = order < 0 ? 0 : order + 1;
				}
				return new JsonObject { ["user"] = user, ["equip"] = equip, ["result"] = profile["result"].DeepClone(), ["war_info"] = ranks };
			},
			["user.SetUserName"] = c => { c.S.User["name"] = c.Str("name"); return new JsonObject(); },
			["user.SetComment"] = c => { c.S.User["comment"] = c.Str("comment"); return new JsonObject(); },
			["user.SetPushStatus"] = c => { c.S.Data["send_flag"] = c.Int("send_flag"); return new JsonObject(); },
			["user.GetYell"] = c =>
			{
				int id = c.Int("user_id", c.S.UserID);
				var yells = Store.Objs(c.S.Arr("yells")).Where(y => Store.I(y["to"]) == id).OrderByDescending(y => Store.Date(y["created"]))
					.Skip(c.Int("offset")).Take(c.Int("limit", 20));
				return new JsonObject
				{
					["yell_list"] = Store.A(yells.Select(y =>
					{
						var entry = c.S.Member(Store.I(y["from"])) ?? new JsonObject();
						entry["follower_status"] = entry["follow_status"]?.DeepClone();
						entry["yell_id"] = Store.I(y["yell_id"]);
						entry["message"] = y["message"].DeepClone();
						entry["created"] = y["created"].DeepClone();
						return (JsonNode)entry;
					}))
				};
			},
			["user.SendYell"] = c =>
			{
				foreach (var id in c.Ints("target_user_id").Where(id => c.S.OtherUser(id) != null))
				{
					c.S.Arr("yells").Add(new JsonObject { ["yell_id"] = c.S.NextId(), ["from"] = c.S.UserID, ["to"] = id, ["kind"] = c.Int("kind"), ["message"] = c.Str("message"), ["created"] = Store.Time(c.S.Now) });
				}
				return c.Error(0);
			},
			["user.DeleteYell"] = c =>
			{
				var yell = Store.Find(c.S.Arr("yells"), "yell_id", c.Int("yell_id"));
				if (yell == null || Store.I(yell["from"]) != c.S.UserID) return c.Error(1);	// one's own yells (UIYellList.Delete)
				c.S.Arr("yells").Remove(yell);
				return c.Error(0);
			},
			["user.RecoverStamina"] = c =>
			{
				int recover, stones = c.S.Setting("stamina_recover_stones", 100);
				if (c.S.Stamina(out recover) >= Store.I(c.S.User["max_stamina"])) return c.Error(2);
				if (c.S.Item(1) < stones) return c.Error(1);
				c.S.AddItem(1, -stones);
				c.S.SetStamina(Store.I(c.S.User["max_stamina"]));
				return c.Error(0, "user");
			},
			["chat.GetComments"] = c =>
			{
				var comments = Store.Objs(c.S.Obj("comments")[c.Int("chat_id").ToString()]).Where(m => Store.I(m["comment_id"]) > c.Int("check_comment_id")).ToList();
				return new JsonObject { ["comment_list"] = Store.A(comments.Skip(Math.Max(0, comments.Count - c.Int("limit", 50))).Select(m => m.DeepClone())) };
			},

			// ---- gacha / medal shop / presents / missions / serial codes ----
			["gacha.Exec"] = c =>
			{
				var gacha = Store.Find(c.S.Arr("gacha_list"), "gacha_id", c.Int("gacha_id"));
				if (gacha == null) return c.Error(2);
				// 石のガチャ (1, 4) は魔石, チケット (2) はガチャチケット
				int kind = Store.I(gacha["kind"]), item = kind == 2 ? 5 : kind == 1 || kind == 4 ? 1 : 2, price = Store.I(gacha["price"]);
				if (c.S.Item(item) < price) return c.Error(1);
				c.S.AddItem(item, -price);
				var drawn = new JsonArray();
				foreach (var id in Draw(c.S, Store.I(gacha["gacha_id"]), Math.Max(1, c.Int("num", Store.I(gacha["num"], 1))))) c.S.Grant(2, id, 1, drawn);
				var result = c.Error(0, "user");
				result["receve_equip_list"] = drawn;
				return result;
			},
			["medal.Exchange"] = c =>
			{
				var shop = Store.Objs(c.S.Arr("medal_shop_list")).SelectMany(k => Store.Objs(k["shop_list"]).Select(i => new { kind = Store.I(k["kind"]), item = i }))
					.FirstOrDefault(x => Store.I(x.item["medal_shop_id"]) == c.Int("medal_shop_id"));
				if (shop == null || !(bool)shop.item["exchange_open"]) return c.Error(2);
				int medal = Store.I(shop.item["use_medal"]);
				if (c.S.Item(4) < medal) return c.Error(1);
				c.S.AddItem(4, -medal);
				if (Store.I(shop.item["exchange_num"]) > 0)
				{
					shop.item["exchange_num"] = Store.I(shop.item["exchange_num"]) - 1;
					if (Store.I(shop.item["exchange_num"]) == 0) shop.item["exchange_open"] = false;
				}
				return Granted(c, shop.kind, Store.I(shop.item["in_kind_id"]), Store.I(shop.item["in_kind_value"]));
			},
			["present.RecevePresent"] = c => Receive(c, new[] { c.Int("act_present_id") }),
			["present.RecevePresentArr"] = c => Receive(c, c.Ints("act_present_id_arr")),
			["mission.ReceiveMissionReward"] = c =>
			{
				var mission = Store.Objs(c.S.Arr("mission_list")).SelectMany(m => Store.Objs(m["mission_select_list"])).FirstOrDefault(m => Store.I(m["mission_select_id"]) == c.Int("mission_select_id"));
				if (mission == null || Store.I(mission["status"]) != 1) return c.Error(1);
				mission["status"] = 2;
				var drawn = new JsonArray();
				foreach (var n in new[] { "1", "2" })
				{
					int kind = Store.I(mission["reward_kind" + n]), id = Store.I(mission["in_kind_id" + n]), value = Store.I(mission["in_kind_value" + n]);
					// アイテムはプレゼント箱へ, 装備とガチャはそのまま
					if (kind == 1) c.S.AddPresent(1, id, value, "ミッション報酬", Store.S(mission["name"]));
					else if (kind == 2) c.S.Grant(2, id, value, drawn);
					else if (kind == 4) foreach (var e in Draw(c.S, id, Math.Max(1, value))) c.S.Grant(2, e, 1, drawn);
				}
				var result = drawn.Count > 0 ? c.Error(0, "user") : c.Error(0);
				if (drawn.Count > 0) result["receve_equip_list"] = drawn;
				result["count"] = c.S.Count();
				return result;
			},
			["serial.Input"] = c =>
			{
				var campaign = Store.Find(c.S.Arr("serial_list"), "cp_id", c.Int("cp_id"));
				if (campaign == null || Store.Date(campaign["end_time"]) < c.S.Now || Store.Date(campaign["start_time"]) > c.S.Now) return c.Error(101);
				var code = c.Str("serial_code").Replace("-", string.Empty);
				if (code.Length != Store.I(campaign["code_digit"])) return c.Error(102);
				if (Store.I(campaign["passable_num"]) > 0 && Store.I(campaign["passable_rest_num"]) <= 0) return c.Error(103);
				if (Store.I(campaign["fallible_num"]) > 0 && Store.I(campaign["fallible_rest_num"]) <= 0) return c.Error(104);
				var serial = Store.Objs(c.S.Arr("serial_codes")).FirstOrDefault(s => Store.I(s["cp_id"]) == c.Int("cp_id") && string.Equals(Store.S(s["code"]), code, StringComparison.OrdinalIgnoreCase));
				if (serial == null)
				{
					if (Store.I(campaign["fallible_num"]) > 0) campaign["fallible_rest_num"] = Store.I(campaign["fallible_rest_num"]) - 1;
					return c.Error(105);
				}
				if ((bool)serial["used"]) return c.Error(106);
				serial["used"] = true;
				if (Store.I(campaign["passable_num"]) > 0) campaign["passable_rest_num"] = Store.I(campaign["passable_rest_num"]) - 1;
				var reward = serial["reward"];
				c.S.AddPresent(Store.I(reward["type"]), Store.I(reward["value"]), Store.I(reward["num"], 1), Store.S(campaign["name"]), "シリアルコードの報酬");
				return c.Error(0, "count");
			},

			// ---- shop / billing ----
			["billing.Regist"] = c =>
			{
				var item = Store.Find(c.S.Arr("purchases"), "purchase_id", c.Int("billing_item_id"));
				if (item == null) return c.Error(1);
				var nonce = Guid.NewGuid().ToString("N");
				c.S.Arr("billing_nonces").Add(new JsonObject { ["nonce"] = nonce, ["purchase_id"] = Store.I(item["purchase_id"]) });
				return new JsonObject { ["billing_state"] = new JsonObject { ["nonce"] = nonce } };
			},
			["billing.Complete"] = c =>
			{
				// 登録した nonce の購入だけを受け付ける (課金の代役は、テストが払ったことにした時だけここに来る)
				var registered = Store.Objs(c.S.Arr("billing_nonces")).FirstOrDefault(n => Store.S(n["nonce"]) == c.Str("nonce"));
				var item = registered == null ? null : Store.Find(c.S.Arr("purchases"), "purchase_id", Store.I(registered["purchase_id"]));
				if (item == null) return c.Error(1);
				c.S.Arr("billing_nonces").Remove(registered);
				c.S.AddItem(1, Store.I(item["vm_amounts"]) + Store.I(item["vm_amounts_free"]));
				c.S.User["payment_total"] = Store.I(c.S.User["payment_total"]) + Store.I(item["price"]);
				return c.Error(0, "user", "purchases");
			},
			["billing.SetUserAge"] = c =>
			{
				int age = c.Int("age");
				c.S.Obj("account")["age"] = age;
				c.S.User["payment_limit"] = age == 1 ? 5000 : age == 2 ? 10000 : 0;
				return c.Error(0, "user");
			},

			// ---- ranking ----
			["ranking.GetRanking"] = c =>
			{
				var ranking = c.S.Ranking(c.Int("time", 1));
				var order = Ranking(ranking, c.Int("collect_kind", 2).ToString());
				int limit = c.Int("limit", 20), start = Math.Max(1, c.Int("rank", 1));
				if (c.Int("myself") != 0)
				{
					int mine = order.FindIndex(p => p.Key == c.S.UserID) + 1;
					if (mine > 0) start = Math.Max(1, mine - limit / 2);
				}
				return new JsonObject
				{
					["id"] = ranking["id"].DeepClone(), ["open_time"] = ranking["open_time"].DeepClone(), ["end_time"] = ranking["end_time"].DeepClone(),
					["war_info"] = new JsonObject { ["final_war_entry_num"] = ranking["final_war_entry_num"].DeepClone() },
					["ranking_list"] = Store.A(order.Skip(start - 1).Take(limit).Select((p, i) => (JsonNode)new JsonObject { ["rank"] = start + i, ["score"] = p.Value, ["user"] = c.S.Member(p.Key) })),
					["ranking_max"] = order.Count, ["ranking_name"] = ranking["ranking_name"].DeepClone(),
				};
			},
			["ranking.GetRankingReward"] = c => new JsonObject { ["ranking_reward_list"] = c.S.Ranking(c.Int("time", 1))?["rewards"]?[c.Int("collect_kind", 2).ToString()]?.DeepClone() ?? new JsonArray() },

			// ---- weapon laboratory ----
			["weapon.BuildWeapon"] = c =>
			{
				var b = Store.Find(c.S.Arr("buildable_weapon_list"), "weapon_id", c.Int("weapon_id"));
				if (b == null) return c.Error(1);
				if (c.S.Item(6) < Store.I(b["cost"])) return c.Error(2);
				c.S.AddItem(6, -Store.I(b["cost"]));
				c.S.Arr("weapon_list").Add(new JsonObject
				{
					["weapon_serial_no"] = c.S.NextId(), ["weapon_id"] = Store.I(b["weapon_id"]), ["name"] = b["name"].DeepClone(), ["level"] = Store.I(b["level"], 1),
					["param"] = Store.I(b["max_param"]), ["status"] = 1, ["launch_time"] = Store.Time(c.S.Now.AddSeconds(c.S.Setting("weapon_build_seconds", 600))),
				});
				return c.Error(0, "weapon_list", "user");
			},
			["weapon.DestructWeapon"] = c =>
			{
				var w = Store.Find(c.S.Arr("weapon_list"), "weapon_serial_no", c.Int("weapon_serial_no"));
				if (w == null) return c.Error(1);
				c.S.Arr("weapon_list").Remove(w);
				return c.Error(0, "weapon_list", "user");
			},
			["weapon.SetWeapon"] = c =>
			{
				c.S.Get("weapon_list");	// 建築の終わった兵器を建築済みに
				var w = Store.Find(c.S.Arr("weapon_list"), "weapon_serial_no", c.Int("weapon_serial_no"));
				if (w == null || (Store.I(w["status"]) != 2 && Store.I(w["status"]) != 3)) return c.Error(1);
				foreach (var other in Store.Objs(c.S.Arr("weapon_list")).Where(o => Store.I(o["status"]) == 3)) other["status"] = 2;
				w["status"] = 3;
				return c.Error(0, "weapon_list", "user");
			},
			["weapon.ShorteningTime"] = c =>
			{
				var w = Store.Find(c.S.Arr("weapon_list"), "weapon_serial_no", c.Int("weapon_serial_no"));
				int stones = c.S.Setting("shortening_stones", 10);
				if (w == null || Store.I(w["status"]) != 1) return c.Error(2);
				if (c.S.Item(1) < stones) return c.Error(1);
				c.S.AddItem(1, -stones);
				w["status"] = 2;
				w["launch_time"] = Store.Time(c.S.Now);
				return c.Error(0, "weapon_list", "user");
			},

			// ---- tutorial ----
			["tutorial.CreateUser"] = c => { c.S.User["name"] = c.Str("name"); return c.Reply("user"); },
			["tutorial.SetStep"] = c =>
			{
				// 1000 以上は序盤のステップ, それより小さいのは一度きりのチュートリアルの開始フラグ
				int step = c.Int("step");
				var tutorial = c.S.Obj("tutorial");
				if (step >= 1000) tutorial["step"] = step;
				else if (!((JsonArray)tutorial["start_flags"]).Any(n => Store.I(n) == step)) ((JsonArray)tutorial["start_flags"]).Add(step);
				// バトル1待ち: チュートリアルのボス (boss_select 1) の部屋へホームから送る
				var room = step == 1100 ? c.Server.Battle.TutorialRoom(c.S.UserID, 1) : null;
				return room == null ? new JsonObject() : new JsonObject { ["return_room"] = room };
			},
			["tutorial.CompleteStep"] = c =>
			{
				int step = c.Int("step");
				var flags = (JsonArray)c.S.Obj("tutorial")["end_flags"];
				if (!flags.Any(n => Store.I(n) == step)) flags.Add(step);
				return new JsonObject();
			},
		};

		// ---- rules shared by several commands ----

		/// <summary>Reinforce: levels bought with reinforce points (item 2, the experience of each level) and with stones
		/// (10 / 5 / 1 of the three reinforce stones of the piece's attribute make one level). points &lt; 0: the tutorial, 5 levels free.</summary>
		static JsonObject Reinforce(Call c, int points, int[] stones)
		{
			var e = c.S.Equip(c.Int("target_equip_serial_no"));
			if (e == null) return c.Error(1);
			int level = Store.I(e["equip_level"], 1), rarity = c.S.Rarity(e), levels;
			if (points < 0) levels = 5;
			else
			{
				int cost = Enumerable.Range(level, points).Sum(l => Store.Exp(rarity, l + 1));
				var ids = ReinforceItems(Store.I(c.S.EquipMaster(Store.I(e["equip_id"]))?["attribute"]));
				stones = stones.Concat(new int[3]).Take(3).ToArray();
				if (c.S.Item(2) < cost) return c.Error(2);
				if (Enumerable.Range(0, 3).Any(i => stones[i] < 0 || c.S.Item(ids[i]) < stones[i])) return c.Error(3);
				levels = points + stones[0] / 10 + stones[1] / 5 + stones[2];
				if (levels <= 0) return c.Error(4);
				c.S.AddItem(2, -cost);
				for (int i = 0; i < 3; i++) c.S.AddItem(ids[i], -stones[i]);
			}
			e["equip_level"] = Math.Min(c.S.MaxLevel(e), level + levels);
			e["equip_exp"] = 0;
			return new JsonObject { ["error"] = 0, ["reinforce_result"] = c.S.EquipOut(e), ["user"] = c.S.UserOut() };
		}

		/// <summary>The three reinforce stones (R, SR, SSR) of an attribute, as EquipMaster.GetReinforceItemIdArr.</summary>
		static int[] ReinforceItems(int attribute)
		{
			switch (attribute)
			{
			case 1: return new[] { 10002, 10006, 10010 };
			case 2: return new[] { 10004, 10008, 10012 };
			case 3: return new[] { 10003, 10007, 10011 };
			}
			return new[] { 10001, 10005, 10009 };
		}

		/// <summary>Awakening materials of the next stage: 2 evolution stones of the attribute and 1 of the type (arms type, head or body).</summary>
		static List<JsonObject> AwakeMaterials(Store s, JsonObject equip)
		{
			var m = s.EquipMaster(Store.I(equip["equip_id"]));
			int stage = 9 * Math.Min(2, Store.I(equip["evolution_count"]));
			int attribute = Store.I(m?["attribute"]), kind = Store.I(m?["equip_kind"]);
			int attributeStone = 20001 + (attribute == 1 ? 1 : attribute == 2 ? 3 : attribute == 3 ? 2 : 0) + stage;
			int typeStone = (kind == 1 ? 20004 + Math.Max(1, Store.I(m?["arms_type"])) : kind == 2 ? 20009 : 20008) + stage;
			return new[] { new[] { attributeStone, 2 }, new[] { typeStone, 1 } }.Select(x => new JsonObject
			{
				["item_id"] = x[0], ["name"] = s.Master("item", "item_id", x[0])?["name"]?.DeepClone() ?? "進化素材", ["num"] = x[1],
				["user_num"] = s.Item(x[0]), ["find_flg"] = s.Item(x[0]) > 0,
			}).ToList();
		}

		/// <summary>Equipment ids drawn from a gacha's pool (gacha_pool), in turn, so draws are the same after each reset.</summary>
		static List<int> Draw(Store s, int gachaID, int num)
		{
			var pool = ((s.Obj("gacha_pool")[gachaID.ToString()] as JsonArray) ?? new JsonArray()).Select(n => Store.I(n)).ToList();
			var drawn = new List<int>();
			for (int i = 0; i < num && pool.Count > 0; i++)
			{
				int n = Store.I(s.Data["gacha_count"]);
				s.Data["gacha_count"] = n + 1;
				drawn.Add(pool[n % pool.Count]);
			}
			return drawn;
		}

		/// <summary>Gives one reward and answers what it changed: user, new pieces, the avatar list.</summary>
		static JsonObject Granted(Call c, int kind, int id, int num)
		{
			var drawn = new JsonArray();
			c.S.Grant(kind, id, num, drawn);
			var result = c.Error(0, "user");
			if (drawn.Count > 0) result["receve_equip_list"] = drawn;
			if (kind == 5) result["avatar_list"] = c.S.Get("avatar_list");
			return result;
		}

		/// <summary>Receives presents: the items, pieces and avatars go to the player and the presents leave the box.</summary>
		static JsonObject Receive(Call c, int[] ids)
		{
			var drawn = new JsonArray();
			bool avatar = false;
			foreach (var id in ids)
			{
				var present = Store.Find(c.S.Arr("present_list"), "act_present_id", id);
				if (present == null) continue;
				c.S.Arr("present_list").Remove(present);
				c.S.Grant(Store.I(present["type"]), Store.I(present["value"]), Store.I(present["num"], 1), drawn);
				avatar |= Store.I(present["type"]) == 5;
			}
			var result = c.Reply("user");
			if (drawn.Count > 0) result["receve_equip_list"] = drawn;
			if (avatar) result["avatar_list"] = c.S.Get("avatar_list");
			result["count"] = c.S.Count();
			return result;
		}

		static void AddFriend(Store s, int id)
		{
			if (!s.Ids("friends").Contains(id)) s.Arr("friends").Add(id);
			var other = s.OtherUser(id);
			if (other != null) other["friend_num"] = Store.I(other["friend_num"]) + 1;
		}

		/// <summary>"friend_chat": the room with its members.</summary>
		static JsonObject FriendChat(Store s, JsonObject room)
		{
			return new JsonObject { ["chat_id"] = Store.I(room["chat_id"]), ["room_name"] = room["room_name"].DeepClone(), ["member_list"] = s.Members(((JsonArray)room["members"]).Select(n => Store.I(n))) };
		}

		/// <summary>A system line of a chat room (CSDEF.CHAT SYSTEM_ID_*: 1 入室, 2 退室, 3 作成) by the player.</summary>
		static void AddComment(Store s, int chatID, int systemID)
		{
			var key = chatID.ToString();
			if (!(s.Obj("comments")[key] is JsonArray)) s.Obj("comments")[key] = new JsonArray();
			var log = (JsonArray)s.Obj("comments")[key];
			int last = Store.Objs(log).Select(m => Store.I(m["comment_id"])).DefaultIfEmpty(0).Max();
			log.Add(new JsonObject { ["comment_id"] = s.NextId(), ["pre_comment_id"] = last, ["user_id"] = s.UserID, ["name"] = s.User["name"].DeepClone(), ["system_id"] = systemID, ["stamp_id"] = 0, ["body"] = string.Empty, ["created"] = Store.Time(s.Now) });
		}

		/// <summary>A ranking of a period (collect_kind "2" point, "3" damage, as UIRanking sends): user id and score, best first.</summary>
		static List<KeyValuePair<int, int>> Ranking(JsonObject period, string kind)
		{
			var scores = period?["scores"]?[kind] as JsonArray ?? new JsonArray();
			return scores.OfType<JsonArray>().Select(p => new KeyValuePair<int, int>(Store.I(p[0]), Store.I(p[1]))).OrderByDescending(p => p.Value).ToList();
		}
	}
}
