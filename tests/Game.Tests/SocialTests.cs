using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Friends, follow, search, profile, friend chat rooms, yells, invites, chat; from the home screen's
// community menu (MenuDock friend button -> UIMypageSubMenu entries) against the server stand-in.
public class SocialTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "social-" + Guid.NewGuid().ToString("N"));
	readonly ITestOutputHelper m_out;
	readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();	// text name -> last text shown
	int m_sent;

	public SocialTests(ITestOutputHelper output)
	{
		m_out = output;
		EngineHost.log += Log;
		LWFObject.textSet += Text;
	}

	readonly List<string> m_logs = new List<string>();
	void Log(string s, LogType t) { m_logs.Add(s); if (t != LogType.Log) m_out.WriteLine(t + ": " + s); }
	void Text(LWFObject o, string name, string text) { m_texts[name] = text; }

	public void Dispose()
	{
		EngineHost.log -= Log;
		LWFObject.textSet -= Text;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	// ---- the user's steps ----
	void Boot()
	{
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "MainMenu not reached: " + Host.scene);
		for (int i = 0; i < 9 && (Host.Tap("in_hit_btn_ok", 30) || Host.Tap("in_hit_btn_sperak_skip", 1)); i++) { }	// the home's popups and navi
		m_sent = m_server.Received.Length;
	}

	/// <summary>Community menu entry: 0 friends, 1 search, 2 requests, 3 follow, 4 yells, 5 new room, 6 invite, 7 phrases.</summary>
	void Menu(int entry)
	{
		if (UnityEngine.Object.FindObjectOfType(typeof(UIMypageSubMenu)) == null) Tap("in_hit_btn_friend");
		var items = ((Component)UnityEngine.Object.FindObjectOfType(typeof(UIMypageSubMenu))).GetComponentsInChildren(typeof(UIMypageSubMenuItem), true);
		TapIn(items[entry], "in_hit_btn_menu");
		Host.RunFrames(5);
		Idle();
	}

	/// <summary>Taps a button of one row of a list (rows have the same button names).</summary>
	static void TapIn(Component row, string button)
	{
		Idle();
		Assert.True(Host.RunUntil(() => LWFObject.Touch(button, row.gameObject), 100), button + " not in " + row.name);
		Host.RunFrames(5);
		Idle();
	}

	/// <summary>Waits as a user does: for the loading icon and the leave transition of a closed screen.</summary>
	static void Idle() { Host.RunUntil(() => !LoadingIcon.isLoading && !TransitionManager.Inst.isTransition, 300); }

	static void Back() { Idle(); Host.Back(); Idle(); }

	static void Tap(string button) { Idle(); Assert.True(Host.Tap(button, 300), button + " not found"); Host.RunFrames(5); Idle(); }

	/// <summary>Answers yes to the confirmation and waits for the request it sends.</summary>
	void Yes(string command)
	{
		int n = m_server.Requests(command).Length;
		Tap("in_hit_btn_yes");
		Assert.True(Host.RunUntil(() => m_server.Requests(command).Length > n, 300), command + " not sent");
		Host.RunFrames(5);
		Idle();
	}

	static UIMemberListItem[] Rows() { return UnityEngine.Object.FindObjectsOfType(typeof(UIMemberListItem)).Cast<UIMemberListItem>().Where(i => i.memberData != null).ToArray(); }
	static string[] Names() { return Rows().Select(r => r.memberData.name).ToArray(); }
	static UIMemberListItem Row(string name) { return Rows().Single(r => r.memberData.name == name); }

	/// <summary>Commands sent since Boot (or the last call of Sent(true)).</summary>
	string[] Sent(bool mark = false)
	{
		var all = m_server.Received;
		var r = all.Skip(m_sent).ToArray();
		if (mark) m_sent = all.Length;
		return r;
	}

	/// <summary>A param of the last request of that command.</summary>
	int Param(string command, string key) { return GameServer.Store.I(m_server.Requests(command).Last()["params"][key]); }
	System.Text.Json.Nodes.JsonNode State(string key) { lock (m_server.Store.Lock) return m_server.Store.Data[key].DeepClone(); }

	// ---- friends and requests ----
	[Fact]
	public void FriendListAndRequestsApproveAndCancel()
	{
		Boot();
		Menu(0);
		Assert.Contains("friend.GetFriendList", Sent());
		Assert.Equal(new[] { "ケンジ", "タロウ", "ハナコ" }, Names());	// level, highest first
		Assert.Equal(3, Work.friends.Count);

		Back();
		Menu(2);
		Assert.Equal(new[] { "ユキ" }, Names());
		TapIn(Row("ユキ"), "in_hit_btn_approval");
		Yes("friend.ApprovalRequestFriend");
		Assert.Equal(11, Param("friend.ApprovalRequestFriend", "request_id"));
		Assert.Empty(Names());
		Assert.Equal(4, Work.friends.Count);
		Assert.Contains(1004, State("friends").AsArray().Select(n => (int)n));

		Tap("in_hit_request");	// sent requests
		Assert.Contains("friend.GetSendRequest", Sent());
		TapIn(Row("ゴロウ"), "in_hit_btn_cancel");
		Yes("friend.RejectRequestFriend");
		Assert.Equal(12, Param("friend.RejectRequestFriend", "request_id"));
		Assert.Empty(State("requests_sent").AsArray());
	}

	// ---- follow and followers ----
	[Fact]
	public void FollowListAndFollowersRemoveAndBonus()
	{
		Boot();
		Menu(3);
		Assert.Equal(1, Param("follow.GetFollow", "user_id"));
		Assert.Equal(new[] { "ケンジ", "タロウ", "ミサキ" }, Names());
		TapIn(Row("ミサキ"), "in_hit_btn_remove");
		Yes("follow.Remove");
		Assert.Equal(1006, Param("follow.Remove", "follow_user_id"));
		Assert.Equal(new[] { "ケンジ", "タロウ" }, Names());
		Assert.Equal(new[] { 1001, 1003 }, State("follows").AsArray().Select(n => (int)n));

		Tap("in_hit_follower");
		Assert.Equal(1000, Param("follow.GetFollower", "limit"));
		Assert.Equal(new[] { "タロウ", "ハナコ", "ユキ" }, Names());
		TapIn(Row("ハナコ"), "in_hit_btn_remove");
		Yes("follow.RemoveFollower");
		Assert.Equal(new[] { "タロウ", "ユキ" }, Names());
		TapIn(Row("ユキ"), "in_hit_btn_remove");	// followed too recently: the server refuses
		Yes("follow.RemoveFollower");
		Assert.Equal(Lang.Get(Lang.Follow.ERROR_NOT_REMOVE), m_texts["txt_announce"]);
		Tap("in_hit_btn_ok");
		Assert.Equal(new[] { "タロウ", "ユキ" }, Names());

		Tap("in_hit_btn_detail");	// follower bonuses
		Assert.Contains("follow.GetBonusList", Sent());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(UIFollowerBonusPopup)));
		Assert.Equal(Work.followerBonusList.First().effectName, m_texts["txt_bonus01"]);
	}

	// ---- the recommended player (war map), search (recommended, by name, by player id) and a friend request ----
	[Fact]
	public void SearchRecommendedByNameAndPlayerIdThenRequest()
	{
		Boot();
		Tap("in_hit_btn_battlefield");
		Assert.True(Host.RunUntilScene("BattleSelect"));
		Tap("in_hit_btn_avt_img");
		Assert.Equal(1003, Param("user.GetUserProfile", "user_id"));
		Assert.Equal("ケンジ", m_texts["txt_name"]);
		Back();
		Menu(1);
		Assert.Equal(1, Param("friend.SearchUser", "search_type"));
		Assert.Equal(new[] { "ゴロウ", "ユキ", "ミサキ" }, Names());
		TapIn(Row("ミサキ"), "in_hit_btn_request");
		Yes("friend.RequestFriend");
		Assert.Equal(1006, Param("friend.RequestFriend", "receive_user_id"));
		Assert.True(Row("ミサキ").memberData.hasSendRequest);
		Assert.Contains(State("requests_sent").AsArray(), r => (int)r["user_id"] == 1006);

		Search("in_hit_btn_name_seach", "ゴロ");
		Assert.Equal(2, Param("friend.SearchUser", "search_type"));
		Assert.Equal(new[] { "ゴロウ" }, Names());
		Search("in_hit_btn_id_seach", "100-000-101");
		Assert.Equal(3, Param("friend.SearchUser", "search_type"));
		Assert.Equal(new[] { "タロウ" }, Names());
		Search("in_hit_btn_id_seach", "999-999-999");
		Assert.Equal(Lang.Get(Lang.Friend.NotFound), m_texts["txt_announce"]);
	}

	void Search(string button, string word)
	{
		Tap(button);
		Tap("in_hit_input_word");
		Host.Type(word);
		Tap("in_hit_btn_search");
		Assert.True(Host.RunUntil(() => Sent(true).Contains("friend.SearchUser"), 300));
		Host.RunFrames(5);
	}

	// ---- own profile, rename (NG words refused) and comment ----
	[Fact]
	public void OwnProfileRenameAndComment()
	{
		Boot();
		Tap("in_hit_pc_name");	// the header's name opens the own profile
		Assert.True(Host.RunUntil(() => Sent().Contains("user.GetUserProfile"), 100));
		Host.RunFrames(5);
		Assert.Equal("ハンター", m_texts["txt_name"]);
		Assert.Equal("100-000-001", m_texts["txt_user_id"]);

		Tap("in_hit_btn_my_name");
		Host.Type("あほうどり");	// holds an NG word: refused, nothing sent
		Assert.Equal(Lang.Get(Lang.Error.InputNGWord), m_texts["txt_announce"]);
		Tap("in_hit_btn_ok");
		Tap("in_hit_btn_my_name");
		Host.Type(new string('\b', 8) + "ゆうしゃロトのこども");	// cut to 8 letters
		Assert.True(Host.RunUntil(() => Sent().Contains("user.SetUserName"), 100));
		Host.RunFrames(5);
		Assert.DoesNotContain("あほうどり", m_server.Requests("user.SetUserName").Select(r => (string)r["params"]["name"]));
		Assert.Equal("ゆうしゃロトのこ", (string)State("user")["name"]);
		Assert.Equal("ゆうしゃロトのこ", Work.userData.name);
		Assert.Equal("ゆうしゃロトのこ", m_texts["txt_name"]);

		Tap("in_hit_comment_edit");
		Host.Type(new string('\b', 20) + "いっしょに がんばろう");
		Assert.True(Host.RunUntil(() => Sent().Contains("user.SetComment"), 100));
		Host.RunFrames(5);
		Assert.Equal("いっしょに がんばろう", (string)State("user")["comment"]);
		Assert.Equal("いっしょに がんばろう", m_texts["txt_comment"]);
	}

	// ---- another player's profile: follow, end the friendship, ask again and take it back ----
	[Fact]
	public void FriendsProfileFollowRevokeRequestAndCancel()
	{
		Boot();
		Menu(0);
		TapIn(Row("ハナコ"), "in_hit_btn_avt_img");
		Assert.True(Host.RunUntil(() => Sent().Contains("user.GetUserProfile"), 100));
		Host.RunFrames(5);
		Assert.Equal(1002, Param("user.GetUserProfile", "user_id"));
		Assert.Equal("毎日ログイン中", m_texts["txt_comment"]);

		Tap("in_hit_btn_follow");
		Yes("follow.Follow");
		Assert.Equal(1002, Param("follow.Follow", "follow_user_id"));
		Assert.True(Work.follows.IsFollow(1002));
		Assert.Contains(1002, State("follows").AsArray().Select(n => (int)n));

		Tap("in_hit_btn_friend_request");	// a friend: ends the friendship
		Yes("friend.RevokeFriend");
		Assert.Equal(1002, Param("friend.RevokeFriend", "target_user_id"));
		Assert.False(Work.friends.IsFriend(1002));
		Tap("in_hit_btn_friend_request");	// asks again
		Yes("friend.RequestFriend");
		var id = State("requests_sent").AsArray().Single(r => (int)r["user_id"] == 1002)["request_id"];
		Tap("in_hit_btn_friend_cancel");	// and takes the request back
		Yes("friend.RejectRequestFriend");
		Assert.Equal((int)id, Param("friend.RejectRequestFriend", "request_id"));
		Assert.DoesNotContain(State("requests_sent").AsArray(), r => (int)r["user_id"] == 1002);
	}

	// ---- a friend chat room: made with two friends, a third invited, then left ----
	[Fact]
	public void FriendChatRoomCreateInviteAndLeave()
	{
		Boot();
		Menu(5);	// the friends of the home reply (Work.friends)
		Assert.Equal(new[] { "ケンジ", "タロウ", "ハナコ" }, Names());
		TapIn(Row("タロウ"), "in_hit_btn_select");
		TapIn(Row("ハナコ"), "in_hit_btn_select");
		Tap("in_hit_btn_decide");
		Assert.True(Host.RunUntilScene("Friend"), Host.scene);
		Assert.Equal(new[] { 1001, 1002 }, m_server.Requests("friend.CreateChatRoom").Last()["params"]["invite_user_ids"].AsArray().Select(n => (int)n));
		var room = State("chat_rooms").AsArray().Last();
		Assert.Equal((int)room["chat_id"], Work.friendRoom.chatID);
		Host.RunFrames(5);
		Assert.Equal(new[] { "タロウ", "ハナコ", "ハンター" }, Names());

		Tap("in_hit_btn_member_plus");
		Assert.Equal(new[] { "ケンジ" }, Names());
		TapIn(Row("ケンジ"), "in_hit_btn_select");
		Yes("friend.InviteChatRoom");
		Assert.Equal(1003, Param("friend.InviteChatRoom", "invite_user_id"));
		Assert.Equal((int)room["chat_id"], Param("friend.InviteChatRoom", "chat_id"));
		Back();	// back to the members

		Tap("in_hit_btn_exit");
		Yes("friend.LeaveChatRoom");
		Assert.Equal((int)room["chat_id"], Param("friend.LeaveChatRoom", "chat_id"));
		Assert.True(Host.RunUntilScene("MainMenu"));
		Assert.DoesNotContain(1, State("chat_rooms").AsArray().Last()["members"].AsArray().Select(n => (int)n));
	}

	// ---- the hall of a friend room: the members seated, the player's avatar walks to the touched floor, a drag turns the
	// camera and a pinch zooms it ----
	[Fact]
	public void FriendRoomHallSeatsMembersMovesTheAvatarAndTheCamera()
	{
		Boot();
		Menu(5);
		TapIn(Row("タロウ"), "in_hit_btn_select");
		TapIn(Row("ハナコ"), "in_hit_btn_select");
		Tap("in_hit_btn_decide");
		Assert.True(Host.RunUntilScene("Friend"), Host.scene);
		Host.RunFrames(10);
		var hall = (Hall)UnityEngine.Object.FindObjectOfType(typeof(Hall));
		var avatars = UnityEngine.Object.FindObjectsOfType(typeof(HallAvatar)).Cast<HallAvatar>().ToArray();
		Assert.Equal(new[] { "タロウ", "ハナコ", "ハンター" }, avatars.Select(a => a.memberData.name).OrderBy(n => n));
		Assert.All(avatars, a => Assert.True(a.state.GetName() == "idle" && a.transform.position.y == 0 && a.transform.position.z == 0 && a.transform.position.x <= 0.5f));
		var me = avatars.Single(a => a.memberData.isMe);
		Assert.Equal("HallAvatar_ハンター", me.name);

		// a tap on the floor: the avatar runs there (the point seen through the hall's camera, lifted by the hit offset)
		var cam = (Camera)typeof(Hall).GetField("m_avatarCam", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hall);
		var at = new Vector2(Screen.width / 2, Screen.height / 4);
		var ray = cam.ScreenPointToRay(at);
		var goal = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y) + Vector3.up * 0.1f;
		EngineHost.Press(at);
		EngineHost.Release();
		Assert.True(Host.RunUntil(() => me.state.GetName() == "move", 10));
		Assert.True(Host.RunUntil(() => me.state.GetName() == "idle", 300));
		Assert.True(Vector3.Distance(goal, me.transform.position) < 0.01f, me.transform.position + " " + goal);

		// a drag to the right turns the camera left; a pinch to twice the distance halves the field of view
		for (int x = 0; x <= 100; x += 50) EngineHost.Press(at + new Vector2(x, 0));
		EngineHost.Release();
		Host.RunFrames(6);
		Assert.Equal(160f, cam.transform.rotation.eulerAngles.y, 1);
		Assert.True(Vector3.Distance(goal, me.transform.position) < 0.01f);
		EngineHost.Press(at);
		EngineHost.SecondFinger(at + new Vector2(100, 0));
		EngineHost.SecondFinger(at + new Vector2(200, 0));
		EngineHost.Release();
		EngineHost.SecondFinger(null);
		Host.RunFrames(8);
		Assert.Equal(30f, cam.fieldOfView, 1);
	}

	// ---- yells: the own list, a reply, deleting one's own yell on a friend's list ----
	static Component[] Yells() { return UnityEngine.Object.FindObjectsOfType(typeof(UIYellListItem)).Cast<Component>().ToArray(); }
	static string YellText(Component row, string text) { return ((LWFObject)row.GetComponentInChildren(typeof(LWFObject))).GetText(text); }
	static Component Yell(string name) { return Yells().Single(r => YellText(r, "txt_name") == name); }

	[Fact]
	public void YellsListReplyAndDeleteOwn()
	{
		Boot();
		Menu(4);
		Assert.Equal(1, Param("user.GetYell", "user_id"));
		Assert.Equal(new[] { "また一緒に戦おうね", "がんばって!" }, Yells().Select(r => YellText(r, "txt_comment")).OrderBy(t => t == "がんばって!"));
		TapIn(Yell("タロウ"), "in_hit_btn_reply");
		Tap("in_hit_input_message");
		Host.Type(new string('\b', 30) + "ありがとう!");
		Tap("in_hit_btn_send");
		Assert.True(Host.RunUntil(() => Sent().Contains("user.SendYell"), 100));
		Host.RunFrames(5);
		Assert.Equal(Lang.Get(Lang.Yell.SendSuccess), m_texts["txt_announce"]);
		var sent = m_server.Requests("user.SendYell").Last()["params"];
		Assert.Equal(new[] { 1001 }, sent["target_user_id"].AsArray().Select(n => (int)n));
		Assert.Equal("ありがとう!", (string)sent["message"]);
		Assert.Contains(State("yells").AsArray(), y => (int)y["from"] == 1 && (int)y["to"] == 1001 && (string)y["message"] == "ありがとう!");
		Tap("in_hit_btn_ok");
		Back();	// the yell list

		Menu(0);	// ケンジ's profile and his yells, one of them the player's
		TapIn(Row("ケンジ"), "in_hit_btn_avt_img");
		Tap("in_hit_btn_comment_history");
		Assert.True(Host.RunUntil(() => Yells().Length == 1, 100));
		Assert.Equal(1003, Param("user.GetYell", "user_id"));
		TapIn(Yell("ハンター"), "in_hit_btn_delete");
		Yes("user.DeleteYell");
		Assert.Equal(3, Param("user.DeleteYell", "yell_id"));
		Assert.Empty(Yells());
		Assert.DoesNotContain(State("yells").AsArray(), y => (int)y["yell_id"] == 3);
	}

	// ---- invites: the own code, copy, each share logged, a friend's code registered, the invited list ----
	static string Clipboard()
	{
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			return player.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "clipboard").Call<string>("getText");
	}

	[Fact]
	public void InviteCodeCopySharesRegisterAndInvitedList()
	{
		Boot();
		Menu(6);
		Assert.Contains("invite.GetInviteCode", Sent());
		Assert.Equal("HNT001", m_texts["txt_invite_my_id"]);
		Tap("in_hit_btn_id_copy");
		Assert.Equal("HNT001", Clipboard());

		Tap("_root.btn_invite_line.in_hit_btn_invite");
		Tap("_root.btn_invite_fb.in_hit_btn_invite");
		Tap("_root.btn_invite_tw.in_hit_btn_invite");
		Tap("_root.btn_invite_mail.in_hit_btn_invite");
		Assert.Equal(new[] { 1, 2, 3 }, m_server.Requests("invite.AddInviteLog").Select(r => (int)r["params"]["type"]));
		Assert.Contains(m_logs, l => l.StartsWith("Application.OpenURL: line://msg/text/") && l.Contains("HNT001"));
		Assert.Contains(m_logs, l => l.StartsWith("MyFacebook.PostText"));
		Assert.Contains(m_logs, l => l.StartsWith("Application.OpenURL: twitter://post?message="));
		Assert.Contains(m_logs, l => l.StartsWith("Application.OpenURL: mailto:?subject="));

		int stones = Work.userData.GetItemNum(1);
		Tap("in_hit_invite_id");
		Host.Type("FRD001");
		Tap("in_hit_btn_send");
		Assert.Equal("FRD001", (string)m_server.Requests("invite.RegistInviteCode").Single()["params"]["invite_code"]);
		Assert.Equal(Lang.Format(Lang.Invite.Success, 200, 20, 1000), m_texts["txt_announce"]);
		Assert.Equal(Lang.Format(Lang.Invite.RegistedCode, "FRD001"), m_texts["txt_invite_id"]);
		Assert.Equal("FRD001", (string)State("invite")["registed_invite_code"]);
		Tap("in_hit_btn_ok");

		Tap("in_hit_btn_invite_list");
		Assert.Contains("invite.GetSuccessInviteList", Sent());
		Assert.Equal(new[] { "ミサキ" }, Names());
	}

	// The codes the invite screen refuses: too short (not sent), the own code, an unknown one, one used up; a share
	// app that the device does not have.
	[Fact]
	public void InviteCodeErrors()
	{
		Boot();
		Menu(6);
		foreach (var c in new[] { Tuple.Create("AB", Lang.Format(Lang.Invite.ErrorCodeLengthShot, 6)), Tuple.Create("HNT001", Lang.Get(Lang.Invite.ErrorSelfID)),
			Tuple.Create("XYZ123", Lang.Get(Lang.Invite.ErrorInvalidID)), Tuple.Create("FRD002", Lang.Get(Lang.Invite.ErrorInviteNumOver)) })
		{
			Tap("in_hit_invite_id");
			Host.Type(new string('\b', 6) + c.Item1);
			Tap("in_hit_btn_send");
			Assert.Equal(c.Item2, m_texts["txt_announce"]);
			Tap("in_hit_btn_ok");
		}
		Assert.Equal(new[] { "HNT001", "XYZ123", "FRD002" }, m_server.Requests("invite.RegistInviteCode").Select(r => (string)r["params"]["invite_code"]));
		Assert.Equal("", (string)State("invite")["registed_invite_code"]);

		android.content.pm.PackageManager.installed.Remove("jp.naver.line.android");	// a device without LINE: nothing logged
		try { Tap("_root.btn_invite_line.in_hit_btn_invite"); }
		finally { android.content.pm.PackageManager.installed.Add("jp.naver.line.android"); }
		Assert.Equal(Lang.Get(Lang.Invite.ErrorAppNotFound), m_texts["txt_announce"]);
		Assert.DoesNotContain("invite.AddInviteLog", Sent());
	}

	// ---- chat in a battle: the room's log fetched, a phrase and a stamp sent, others' lines, a gap ----
	/// <summary>Home, then a room of boss select 1 made and started as UIBattleEntryEquip does, to the battle.</summary>
	void EnterBattle()
	{
		Boot();
		var info = new BattleInfo();
		Work.db_master.battle[1].CopyTo(info);
		Work.db_master.boss[info.bossID].CopyTo(info);
		UIBattleEntryStanby.Create((GameObject)Resources.Load("UIBattleEntryEquip.m_standbyPref", typeof(GameObject)), info, null);
		Assert.True(Host.RunUntil(() => Work.playerList.Any(p => p.isMe), 600));
		Tap("in_hit_btn_sally");
		Tap("in_hit_btn_ok");
		Assert.True(Host.RunUntilScene("Battle", 600));
	}

	/// <summary>A finger down and up on that UI position.</summary>
	static void Touch(Component at)
	{
		EngineHost.Press(UICamera.instance.WorldToScreenPoint(at.transform.position));
		Host.RunFrames(2);
		EngineHost.Release();
		Host.RunFrames(3);
	}

	static System.Text.Json.Nodes.JsonObject Line(int id, int pre, string body) =>
		new System.Text.Json.Nodes.JsonObject { ["comment_id"] = id, ["pre_comment_id"] = pre, ["user_id"] = 1001, ["name"] = "タロウ", ["body"] = body, ["stamp_id"] = 0 };

	[Fact]
	public void BattleChatLogPhraseStampAndOthers()
	{
		EnterBattle();
		int chat = Work.chat.chatID;
		Assert.NotEqual(0, chat);
		Assert.True(Host.RunUntil(() => Sent().Contains("chat.GetComments"), 300));
		Assert.Equal(chat, Param("chat.GetComments", "chat_id"));
		Assert.Equal(30, Param("chat.GetComments", "limit"));

		Tap("in_hit_btn_chat");
		Tap("in_hit_btn_routine");	// the phrases
		Touch(UnityEngine.Object.FindObjectsOfType(typeof(UIChatPhrase)).Cast<UIChatPhrase>().Single(p => p.phraseID == 1));
		Tap("in_hit_btn_chat");
		Tap("in_hit_btn_stamp");
		Touch(UnityEngine.Object.FindObjectsOfType(typeof(UIChatStamp)).Cast<UIChatStamp>().Single(s => s.stampID == 3));
		Assert.True(Host.RunUntil(() => State("comments")[chat.ToString()]?.AsArray().Count == 2, 300));
		var log = State("comments")[chat.ToString()].AsArray();
		Assert.Equal(Work.config.chatPhrase[1], (string)log[0]["body"]);
		Assert.Equal(3, (int)log[1]["stamp_id"]);
		Assert.Equal(new[] { 3, Work.chat.topCommentID - 1 }, new[] { Work.chat[0].stampID, Work.chat[1].commentID });

		// another player's lines: in order they are only added; the log keeps its last 30
		int top = Work.chat.topCommentID;
		for (int i = 1; i <= 30; i++) m_server.Publish("chat." + chat, Line(top + i, top + i - 1, "line " + i));
		Assert.True(Host.RunUntil(() => Work.chat.topCommentID == top + 30, 300));
		Assert.Equal(30, Work.chat.Count);
		Assert.Single(m_server.Requests("chat.GetComments"));
		// a line after a gap: the log is fetched again from the last line held
		m_server.Publish("chat." + chat, Line(top + 40, top + 39, "after a gap"));
		Assert.True(Host.RunUntil(() => m_server.Requests("chat.GetComments").Length == 2, 300));
		Assert.Equal(top + 30, Param("chat.GetComments", "check_comment_id"));
	}

	// ---- the chat phrases edited, kept over a restart, and set back ----
	static UIChatPhrase Phrase(int id) { return UnityEngine.Object.FindObjectsOfType(typeof(UIChatPhrase)).Cast<UIChatPhrase>().Single(p => p.phraseID == id); }

	[Fact]
	public void PhrasesEditedKeptAndReset()
	{
		Boot();
		Menu(7);
		Assert.Equal(Work.config.chatPhrase, UnityEngine.Object.FindObjectsOfType(typeof(UIChatPhrase)).Cast<UIChatPhrase>().OrderBy(p => p.phraseID).Select(p => p.text));
		const string text = "あとはまかせた！このバトルはいただいたぞー！";
		Touch(Phrase(2));
		Host.Type(new string('\b', 21) + text);	// cut to 21 letters
		Assert.Equal(text.Substring(0, 21), Phrase(2).text);

		Boot();	// a new run reads the phrases from PlayerPrefs
		Assert.Equal(text.Substring(0, 21), Work.config.chatPhrase[2]);
		Menu(7);
		Tap("in_hit_btn_remove");
		Tap("in_hit_btn_yes");
		Assert.Equal("がんばろう！", Phrase(2).text);
		Assert.Equal("がんばろう！", PlayerPrefs.GetString("ChatConfig.phrase2"));
	}

	// ---- the rules ----

	// UIMemberSort: each order of the sort popup, highest first, then the other way round.
	[Fact]
	public void MemberSortOrders()
	{
		Boot();
		Menu(0);
		foreach (var o in new[] { "lv:ケンジ,タロウ,ハナコ", "rank:ハナコ,ケンジ,タロウ", "follow:ハナコ,タロウ,ケンジ", "follower:ケンジ,ハナコ,タロウ",
			"max_power:ケンジ,タロウ,ハナコ", "login:タロウ,ケンジ,ハナコ" })
		{
			Tap("in_hit_btn_sort");
			Tap("in_hit_btn_" + o.Split(':')[0]);
			Tap("in_hit_btn_ok");
			Assert.Equal(o.Split(':')[1], string.Join(",", Names()));
		}
		Tap("in_hit_btn_oder_updown");
		Assert.Equal("ハナコ,ケンジ,タロウ", string.Join(",", Names()));
		Assert.Equal((int)MemberOrder.LoginTime, PlayerPrefs.GetInt("MemberSortSet.order"));
	}

	// UIYellList pages by 20: a full page adds a row that loads the next one when it shows.
	[Fact]
	public void YellPaging()
	{
		lock (m_server.Store.Lock)
			for (int i = 0; i < 43; i++) m_server.Store.Arr("yells").Add(new System.Text.Json.Nodes.JsonObject { ["yell_id"] = 100 + i, ["from"] = 1002, ["to"] = 1, ["kind"] = 1, ["message"] = "yell " + i, ["created"] = "2024-05-01 10:00:00" });
		Boot();
		Menu(4);
		Assert.True(Host.RunUntil(() => Yells().Length == 45, 300));
		Host.RunFrames(30);
		Assert.Equal(new[] { 0, 20, 40 }, m_server.Requests("user.GetYell").Select(r => (int)r["params"]["offset"]));
		Assert.All(m_server.Requests("user.GetYell"), r => Assert.Equal(20, (int)r["params"]["limit"]));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(UIAdditionalLoadScrollItem)));
	}

	// NgWord: comments and yell messages are masked where a whole word is an NG word, not inside other words.
	[Fact]
	public void NgWordMasking()
	{
		lock (m_server.Store.Lock)
		{
			m_server.Store.OtherUser(1001)["comment"] = "今日も ばか 元気";
			m_server.Store.OtherUser(1002)["comment"] = "ばかげた話";
			m_server.Store.Arr("yells").Add(new System.Text.Json.Nodes.JsonObject { ["yell_id"] = 9, ["from"] = 1003, ["to"] = 1, ["kind"] = 1, ["message"] = "しね しねま", ["created"] = "2024-06-03 10:00:00" });
		}
		Boot();
		Menu(0);
		Assert.Equal("今日も ** 元気", Row("タロウ").memberData.comment);
		Assert.Equal("ばかげた話", Row("ハナコ").memberData.comment);
		Back();
		Menu(4);
		Assert.Contains(Yells(), r => YellText(r, "txt_comment") == "** しねま");
	}

	/// <summary>Changes the server's state behind the client (another device, the other player).</summary>
	void Server(Action<GameServer.Store> change) { lock (m_server.Store.Lock) change(m_server.Store); }

	/// <summary>The error popup shows that text; closed with OK.</summary>
	void Refused(string text)
	{
		Assert.Equal(text, m_texts["txt_announce"]);
		Tap("in_hit_btn_ok");
	}

	// friend.RequestFriend refused (Utility.CheckFriendError): already asked, already friends, my list full,
	// the other's list full, no such player; the search list is not changed.
	[Fact]
	public void FriendRequestErrors()
	{
		Boot();
		Menu(1);
		void Request(string name) { TapIn(Row(name), "in_hit_btn_request"); Yes("friend.RequestFriend"); }
		Request("ゴロウ");
		Refused(Lang.Get(Lang.Friend.ERROR_ALREADY_REQUEST));
		Server(s => s.Arr("friends").Add(1004));
		Request("ユキ");
		Refused(Lang.Get(Lang.Friend.ERROR_ALREADY_FRIEND));
		Server(s => s.User["max_friend"] = 4);
		Request("ミサキ");
		Refused(Lang.Get(Lang.Friend.ERROR_MY_OVER_FRIEND));
		Server(s => { s.User["max_friend"] = 20; s.OtherUser(1006)["friend_num"] = 20; });
		Request("ミサキ");
		Refused(Lang.Get(Lang.Friend.ERROR_TARGET_OVER_FRIEND));
		Server(s => s.Arr("users").Remove(s.OtherUser(1005)));
		Request("ゴロウ");
		Refused(Lang.Get(Lang.Friend.ERROR_NOTFOUND_USER));
		Assert.Equal(new[] { "ゴロウ", "ユキ", "ミサキ" }, Names());
		Assert.DoesNotContain(Rows(), r => r.memberData.hasSendRequest || r.memberData.isFriend);
	}

	// follow.Follow / follow.Remove refused (Utility.CheckFollowError): my follows full, the other's followers full,
	// already followed, already removed.
	[Fact]
	public void FollowErrors()
	{
		Boot();
		Menu(0);
		TapIn(Row("ハナコ"), "in_hit_btn_avt_img");
		void Follow() { Tap("in_hit_btn_follow"); Yes("follow.Follow"); }
		Server(s => s.Obj("settings")["follow_max"] = 3);
		Follow();
		Refused(Lang.Get(Lang.Follow.ERROR_FOLLOW_OVER));
		Server(s => { s.Obj("settings")["follow_max"] = 10; s.OtherUser(1002)["follower_num"] = 50; });
		Follow();
		Refused(Lang.Get(Lang.Follow.ERROR_FOLLOWER_OVER));
		Server(s => { s.OtherUser(1002)["follower_num"] = 20; s.Arr("follows").Add(1002); });
		Follow();
		Refused(Lang.Get(Lang.Follow.ERROR_ALREADY_FOLLOW));
		Assert.False(Work.follows.IsFollow(1002));
		Back();	// the profile
		Back();	// the friend list

		Menu(3);
		Server(s => s.Arr("follows").Remove(s.Arr("follows").First(n => (int)n == 1001)));
		TapIn(Row("タロウ"), "in_hit_btn_remove");
		Yes("follow.Remove");
		Refused(Lang.Get(Lang.Follow.ERROR_ALREADY_REMOVE));
		Assert.Contains("タロウ", Names());
	}
}
