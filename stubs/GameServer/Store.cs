// Game-server stand-in: the in-memory state of the one player and the world around him, read from the JSON files of
// data/ (each file an object, // comments allowed; its top-level keys are the state keys). Replies are built from it: most keys are copied
// as they are, a few are derived here (user with stamina, counts, equipment with level caps, member lists...).
// Shared with the WebSocket side: take Lock while reading or changing Data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class Store
	{
		static readonly JsonDocumentOptions s_comments = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };

		public readonly object Lock = new object();
		public string DataDir { get; private set; }
		public JsonObject Data { get; private set; }

		public Store(string dataDir) { DataDir = dataDir; Reset(); }

		/// <summary>State back to the data files.</summary>
		public void Reset()
		{
			lock (Lock)
			{
				var data = new JsonObject();
				foreach (var file in Directory.GetFiles(DataDir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
				{
					foreach (var pair in JsonNode.Parse(File.ReadAllText(file), null, s_comments).AsObject()) data[pair.Key] = pair.Value?.DeepClone();
				}
				data["stamina_time"] = Time(DateTime.Now);
				Data = data;
			}
		}

		// ---- values ----
		public static int I(JsonNode n, int d = 0)
		{
			var v = n as JsonValue;
			if (v == null) return d;
			int i; long l; double x; bool b; string s;
			if (v.TryGetValue(out i)) return i;
			if (v.TryGetValue(out l)) return (int)l;
			if (v.TryGetValue(out x)) return (int)x;
			if (v.TryGetValue(out b)) return b ? 1 : 0;
			if (v.TryGetValue(out s) && int.TryParse(s, out i)) return i;
			return d;
		}
		public static string S(JsonNode n) { string s; return (n as JsonValue) != null && ((JsonValue)n).TryGetValue(out s) ? s : n?.ToJsonString(); }
		public static string Time(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
		public static DateTime Date(JsonNode n) { DateTime t; return DateTime.TryParse(S(n), CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? t : DateTime.MinValue; }
		public static JsonArray A(IEnumerable<JsonNode> items) { return new JsonArray(items.ToArray()); }
		public static IEnumerable<JsonObject> Objs(JsonNode array) { return (array as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>(); }
		public static JsonObject Find(JsonNode array, string key, int value) { return Objs(array).FirstOrDefault(o => I(o[key]) == value); }
		public static JsonObject Clone(JsonObject o) { return (JsonObject)o?.DeepClone(); }

		public DateTime Now { get { return DateTime.Now; } }
		public JsonObject Obj(string key) { return Data[key] as JsonObject; }
		public JsonArray Arr(string key)
		{
			var a = Data[key] as JsonArray;
			if (a == null) Data[key] = a = new JsonArray();
			return a;
		}
		/// <summary>A ranking period (data "ranking"): time 1 the current one, 2 the previous one; null if none.</summary>
		public JsonObject Ranking(int time) { return Objs(Arr("ranking")).ElementAtOrDefault(time - 1); }
		/// <summary>Server-only numbers (data "settings").</summary>
		public int Setting(string name, int d = 0) { return I(Obj("settings")?[name], d); }
		/// <summary>A new id for anything the server creates (equipment serials, presents, requests, rooms...).</summary>
		public int NextId()
		{
			int id = I(Data["next_id"], 1000);
			Data["next_id"] = id + 1;
			return id;
		}

		// ---- player ----
		public JsonObject User { get { return Obj("user"); } }
		public int UserID { get { return I(User["user_id"]); } }
		public int Item(int id) { return I(Find(User["item_list"], "item_id", id)?["num"]); }
		public void AddItem(int id, int num)
		{
			if (!(User["item_list"] is JsonArray)) User["item_list"] = new JsonArray();
			var entry = Find(User["item_list"], "item_id", id);
			if (entry == null) ((JsonArray)User["item_list"]).Add(entry = new JsonObject { ["item_id"] = id, ["num"] = 0 });
			entry["num"] = I(entry["num"]) + num;
		}

		/// <summary>Stamina now (one point back every stamina_interval seconds up to max_stamina) and seconds to the next point.</summary>
		public int Stamina(out int recoverSecond)
		{
			int stored = I(User["stamina"]), max = I(User["max_stamina"]), interval = I(User["stamina_interval"]);
			recoverSecond = 0;
			if (stored >= max || interval <= 0) return stored;
			int elapsed = Math.Max(0, (int)(Now - Date(Data["stamina_time"])).TotalSeconds);
			int now = Math.Min(max, stored + elapsed / interval);
			if (now < max) recoverSecond = interval - elapsed % interval;
			return now;
		}
		public void SetStamina(int value)
		{
			User["stamina"] = value;
			Data["stamina_time"] = Time(Now);
		}

		/// <summary>The "user" of a reply: the player with stamina, social counts and the style of the current deck.</summary>
		public JsonObject UserOut()
		{
			var u = Clone(User);
			int recover;
			u["stamina"] = Stamina(out recover);
			u["stamina_recover_second"] = recover;
			u["friend_num"] = Ids("friends").Count;
			u["follow_num"] = Ids("follows").Count;
			u["follower_num"] = Ids("followers").Count;
			var deck = Deck(DeckNo);
			if (deck != null && deck["style"] != null) u["style"] = deck["style"].DeepClone();
			return u;
		}

		// ---- other players ----
		static readonly string[] s_private = { "friend_num", "max_friend" };

		/// <summary>User ids of a list of ids or of objects with user_id (friends, follows, followers...).</summary>
		public List<int> Ids(string key) { return Arr(key).Select(n => n is JsonObject ? I(n["user_id"]) : I(n)).ToList(); }
		public JsonObject OtherUser(int id) { return Find(Arr("users"), "user_id", id); }

		/// <summary>A player as lists show him (UserBase/MemberData keys) with his relation to the player.</summary>
		public JsonObject Member(int id)
		{
			if (id == UserID) return UserOut();
			var m = Clone(OtherUser(id));
			if (m == null) return null;
			foreach (var key in s_private) m.Remove(key);
			m["friend_status"] = Ids("friends").Contains(id) ? 1 : 0;
			m["follow_status"] = (Ids("follows").Contains(id) ? 1 : 0) + (Ids("followers").Contains(id) ? 2 : 0);
			m["can_yell"] = true;
			return m;
		}
		public JsonArray Members(IEnumerable<int> ids) { return A(ids.Select(Member).Where(m => m != null)); }

		/// <summary>Friend requests ({request_id,user_id}) as member entries with their request_id.</summary>
		public JsonArray Requests(string key)
		{
			return A(Objs(Arr(key)).Select(r => { var m = Member(I(r["user_id"])); if (m != null) m["request_id"] = I(r["request_id"]); return m; }).Where(m => m != null));
		}

		// ---- equipment ----
		public JsonArray Arms { get { return (JsonArray)Obj("equip_list")["equip_arms"]; } }
		public JsonArray Protectors { get { return (JsonArray)Obj("equip_list")["equip_protector"]; } }
		public IEnumerable<JsonObject> Equips { get { return Objs(Arms).Concat(Objs(Protectors)); } }
		public JsonObject Equip(int serial) { return serial == 0 ? null : Equips.FirstOrDefault(e => I(e["equip_serial_no"]) == serial); }
		public JsonObject Master(string table, string key, int id) { return Find(Obj("ms_table_list")?[table], key, id); }
		public JsonObject EquipMaster(int equipID) { return Master("equip", "equip_id", equipID); }
		public int Rarity(JsonObject equip) { return I(EquipMaster(I(equip["equip_id"]))?["rarity"], 1); }

		static readonly string[] s_rarityName = { "N", "N", "R", "SR", "SSR" };
		/// <summary>Level cap of a rarity (cs_define_list equip LEVEL_MAX_*).</summary>
		public int LevelMax(int rarity) { return I(Obj("cs_define_list")?["equip"]?["LEVEL_MAX_" + s_rarityName[Math.Max(0, Math.Min(4, rarity))]], 30); }
		/// <summary>Experience (reinforce points) to reach a level.</summary>
		public static int Exp(int rarity, int level) { return level <= 1 ? 0 : 20 * rarity * (level - 1); }
		/// <summary>Level cap of a piece: the rarity's cap, raised by each awakening.</summary>
		public int MaxLevel(JsonObject equip) { return LevelMax(Rarity(equip)) + Setting("evolution_level_up", 10) * I(equip["evolution_count"]); }
		/// <summary>Number of awakenings a piece allows: its non-zero para_evoN_max.</summary>
		public int EvolutionMax(JsonObject equip)
		{
			var m = EquipMaster(I(equip["equip_id"]));
			return new[] { "para_evo1_max", "para_evo2_max", "para_evo3_max" }.Count(k => I(m?[k]) != 0);
		}

		/// <summary>A piece as replies show it: with equip_kind, its level's offense_para (arms) or defense_para (protectors)
		/// from para_start to para_level_max at the rarity's cap, max_level and max_exp.</summary>
		public JsonObject EquipOut(JsonObject equip)
		{
			var o = Clone(equip);
			int level = I(equip["equip_level"], 1), max = MaxLevel(equip);
			var master = EquipMaster(I(equip["equip_id"]));
			o["equip_kind"] = I(master?["equip_kind"]);
			int start = I(master?["para_start"]), top = I(master?["para_level_max"], start), levelMax = LevelMax(I(master?["rarity"], 1));
			o[I(o["equip_kind"]) == 1 ? "offense_para" : "defense_para"] = start + (top - start) * (Math.Max(1, Math.Min(level, levelMax)) - 1) / Math.Max(1, levelMax - 1);
			o["max_level"] = max;
			o["max_exp"] = level >= max ? 0 : Exp(Rarity(equip), level + 1);
			return o;
		}

		/// <summary>A new piece of the master equip_id in the player's list.</summary>
		public JsonObject NewEquip(int equipID)
		{
			var m = EquipMaster(equipID);
			if (m == null) throw new InvalidOperationException("equip_id " + equipID + " is not in the master table");
			var e = new JsonObject
			{
				["equip_serial_no"] = NextId(), ["equip_id"] = equipID, ["equip_level"] = 1, ["equip_exp"] = 0,
				["sell_price"] = 100 * I(m["rarity"], 1), ["evolution_count"] = 0, ["require_gold"] = 10, ["takeover_rate"] = 10,
				["favorite"] = false, ["own_time"] = Time(Now), ["is_new"] = true,
			};
			(I(m["equip_kind"]) == 1 ? Arms : Protectors).Add(e);
			return e;
		}

		public JsonArray Decks { get { return Arr("equip_set"); } }
		public int DeckNo { get { return I(Data["equip_deck_no"], 1); } }
		public JsonObject Deck(int deckNo) { return Find(Decks, "deck_no", deckNo); }
		/// <summary>"equip_deck": the deck's number and serials.</summary>
		public JsonObject DeckOut(JsonObject deck)
		{
			return new JsonObject { ["deck_no"] = I(deck["deck_no"]), ["arms_serial"] = deck["arms_serial"]?.DeepClone(), ["protector_serial"] = deck["protector_serial"]?.DeepClone() };
		}

		// ---- rewards ----
		/// <summary>Gives kind 1 item / 2 equipment / 5 avatar (present types, medal kinds, reward kinds); new pieces are added to newEquips.</summary>
		public void Grant(int kind, int id, int num, JsonArray newEquips)
		{
			switch (kind)
			{
			case 1: AddItem(id, num); break;
			case 2: for (int i = 0; i < Math.Max(1, num); i++) { var e = EquipOut(NewEquip(id)); newEquips?.Add(e); } break;
			case 5:
				if (Find(Arr("avatar_list"), "avatar_id", id) == null)
				{
					Arr("avatar_list").Add(new JsonObject { ["avatar_id"] = id, ["kind"] = I(Master("avatar", "avatar_id", id)?["kind"]), ["equip_kind"] = 3, ["set_flag"] = 0, ["user_id"] = UserID, ["ab_name"] = "avatar" });
				}
				break;
			}
		}

		/// <summary>A new entry of the present box.</summary>
		public JsonObject AddPresent(int type, int value, int num, string title, string body)
		{
			var p = new JsonObject { ["act_present_id"] = NextId(), ["type"] = type, ["value"] = value, ["num"] = num, ["title"] = title, ["body"] = body, ["end_date"] = Time(Now.AddDays(30)) };
			Arr("present_list").Insert(0, p);
			return p;
		}

		// ---- derived keys ----
		/// <summary>The value of one reply key: derived for the keys below, else a copy of the state key (null if none).</summary>
		public JsonNode Get(string key)
		{
			switch (key)
			{
			case "user": return UserOut();
			case "server_time": return Time(Now);
			case "count": return Count();
			case "equip_list": return new JsonObject { ["equip_arms"] = A(Objs(Arms).Select(EquipOut)), ["equip_protector"] = A(Objs(Protectors).Select(EquipOut)) };
			case "equip_deck": { var d = Deck(DeckNo); return d == null ? null : DeckOut(d); }
			case "equip_deck_no": return DeckNo;
			case "rarity":
				return new JsonObject(Enumerable.Range(1, 4).Select(r => new KeyValuePair<string, JsonNode>(r.ToString(),
					A(Enumerable.Range(1, LevelMax(r) + 3 * Setting("evolution_level_up", 10)).Select(l => (JsonNode)new JsonObject { ["level"] = l, ["exp"] = Exp(r, l) })))));
			case "friend_list": return Members(Ids("friends"));
			case "request_friend": return Requests("requests_received");
			case "follow_list": return Members(Ids("follows"));
			case "follower_list": return Members(Ids("followers"));
			case "success_list": return Members(Ids("invite_success"));
			case "area_list": return AreaList();
			case "boss_list": return A(Objs(AreaList()).SelectMany(a => Objs(a["boss_list"])).Select(b => b.DeepClone()));
			case "alert_list":
				{
					var known = Ids("friends").Concat(Ids("follows")).ToList();
					return new JsonObject { ["battle_list"] = A(Objs(Arr("rooms")).Where(r => I(r["status"]) == 0 && known.Contains(I(r["create_user_id"]))).Select(r => r.DeepClone())) };
				}
			case "recommend_user":
				{
					var r = Obj("recommend_user");
					var m = r == null ? null : Member(I(r["user_id"]));
					if (m == null) return null;
					foreach (var pair in r) m[pair.Key] = pair.Value?.DeepClone();
					return m;
				}
			case "weapon_list":
				foreach (var w in Objs(Arr("weapon_list")))
				{
					if (I(w["status"]) == 1 && Date(w["launch_time"]) <= Now) w["status"] = 2;	// 建築中 -> 建築済み
				}
				return Arr("weapon_list").DeepClone();
			default: return Data[key]?.DeepClone();
			}
		}

		/// <summary>"count": the home counters; present, mission, request and alert (the alert list's rooms) are counted from the state.</summary>
		public JsonObject Count()
		{
			var c = Clone(Obj("count")) ?? new JsonObject();
			c["present"] = Arr("present_list").Count;
			c["mission"] = Objs(Arr("mission_list")).SelectMany(m => Objs(m["mission_select_list"])).Count(m => I(m["status"]) == 1);
			c["request"] = Arr("requests_received").Count;
			c["alert"] = ((JsonArray)Get("alert_list")["battle_list"]).Count;
			return c;
		}

		/// <summary>"area_list" with the number of open rooms of each boss.</summary>
		public JsonArray AreaList()
		{
			var areas = (JsonArray)Arr("area_list").DeepClone();
			foreach (var boss in Objs(areas).SelectMany(a => Objs(a["boss_list"])))
			{
				boss["room_count"] = Objs(Arr("rooms")).Count(r => I(r["boss_select_id"]) == I(boss["boss_select_id"]) && I(r["status"]) == 0);
			}
			return areas;
		}
	}
}
