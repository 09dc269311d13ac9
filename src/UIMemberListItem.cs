/*
 * One reusable row in a member list. Init loads the layout and wires the buttons once, and
 * SetMemberData fills the row with one member. Each button handler reads m_owner, m_type and
 * m_memberData when it is pressed, so it always works on the row's current member. Refresh redraws
 * everything from those fields, including which button set is shown for the list type. The owning
 * UIMemberList does the actual work, and it can mark the row through selected, which also redraws
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンド / フォロー / ルームメンバー一覧の1行. ボタンは一覧の種類で変わり、処理は UIMemberList が行う.
/// </summary>
public class UIMemberListItem : UIListItem
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] AvatarThumbnail m_thumb;

	UIMemberList m_owner;
	MemberListType m_type;
	MemberData m_memberData;
	bool m_selected;

	public MemberData memberData { get { return m_memberData; } }

	/// <summary>
	/// ルーム作成では選んだ印、招待や解除では処理済みの印
	/// </summary>
	public bool selected
	{
		get { return m_selected; }
		set
		{
			m_selected = value;
			Refresh();
		}
	}

	/// <summary>
	/// This can be called again on a row that is already loaded. Owner and type are updated every
	/// time, but the early return below keeps the layout from loading twice and the handlers from
	/// being added twice.
	/// </summary>
	public void Init(UIMemberList owner, UIControl control, MemberListType type)
	{
		m_owner = owner;
		m_type = type;
		if (m_layout.isLoaded) return;

		m_layout.Load(m_layout.lwfName, false);
		m_layout.interactiveInView = true;
		m_layout.control = control;
		// The row's width and height come from the loaded layout's size.
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;

		m_layout.AddButtonReleaseHandler("in_hit_btn_avt_img", () => UserProfile.Create(m_memberData, null));
		m_layout.AddButtonReleaseHandler("in_hit_btn_comment", () => m_owner.OnComment(this));
		m_layout.AddButtonReleaseHandler("in_hit_btn_request", () =>
		{
			// The same button sends a request or cancels one, depending on whether a request has
			// already been sent.
			if (m_memberData.hasSendRequest) m_owner.OnCacnelFriendRequest(this);
			else m_owner.OnFriendRequest(this);
		});
		m_layout.AddButtonReleaseHandler("in_hit_btn_cancel", () => m_owner.OnCacnelFriendRequest(this));
		m_layout.AddButtonReleaseHandler("in_hit_btn_approval", () => m_owner.OnFriendRequestApproval(this));
		m_layout.AddButtonReleaseHandler("in_hit_btn_reject", () => m_owner.OnFriendRequestReject(this));
		m_layout.AddButtonReleaseHandler("in_hit_btn_yell", () =>
		{
			if (m_type == MemberListType.RoomMember) m_owner.OnYellGuild(this);
			else m_owner.OnYellFriend(this);
		});
		m_layout.AddButtonReleaseHandler("in_hit_btn_select", () =>
		{
			if (m_type == MemberListType.FriendRoomCreation) m_owner.PickupToRoom(this);
			else if (m_type == MemberListType.AddRoomMember) m_owner.InviteToRoom(this);
		});
		m_layout.AddButtonReleaseHandler("in_hit_btn_remove", () =>
		{
			if (m_type == MemberListType.FollowList) m_owner.RemoveFollow(this);
			else if (m_type == MemberListType.FollowerList) m_owner.RemoveFollower(this);
		});
	}

	public void SetMemberData(MemberData memberData, MemberListType type)
	{
		m_memberData = memberData;
		m_type = type;
		// A newly assigned member always starts unselected.
		m_selected = false;
		Refresh();
	}

	public void Refresh()
	{
		// Until a member has been set and the layout has loaded, there is nothing to draw.
		if (m_memberData == null || !m_layout.isLoaded) return;

		m_layout.SetText("txt_name", m_memberData.name);
		m_layout.SetText("txt_comment", m_memberData.comment);
		m_layout.SetNumberMovie("_root.lv_counter", m_memberData.level);
		m_layout.SetNumberMovie("_root.follower_counter", m_memberData.followerCount);
		m_layout.SetText("txt_login", m_memberData.login.ToString(Lang.Get(Lang.System.DateTimeFormat)));

		// The tag slots fill in order. For a member who is only followed, tag1 becomes "follow"
		// and tag2 "invisible". For a friend who is also followed, the slots are "friend" then
		// "follow".
		var tag = new Queue<string>();
		if (m_memberData.isFriend) tag.Enqueue("friend");
		if (m_memberData.isFollow) tag.Enqueue("follow");
		m_layout.GotoAndPlayMovie("friend_follow_tag1", tag.Count > 0 ? tag.Dequeue() : "invisible", false);
		m_layout.GotoAndPlayMovie("friend_follow_tag2", tag.Count > 0 ? tag.Dequeue() : "invisible", false);

		// List types not handled in the switch keep "none", which shows no buttons.
		string buttons = "none";
		switch (m_type)
		{
			case MemberListType.FriendSearch:
				buttons = m_memberData.isFriend ? "none" : (m_memberData.hasSendRequest ? "requesting" : "request");
				break;
			case MemberListType.ReceiveRequest:		buttons = "approval";	break;
			case MemberListType.SendRequest:		buttons = "cancel";		break;
			case MemberListType.FriendList:
			case MemberListType.RoomMember:
				buttons = m_memberData.canYell ? "yell" : "yell_off";
				break;
			case MemberListType.FriendRoomCreation:
			case MemberListType.AddRoomMember:
				buttons = m_selected ? "selected" : "select";
				break;
			case MemberListType.FollowList:
			case MemberListType.FollowerList:
				// In follow and follower lists, a row marked selected hides its remove button.
				buttons = m_selected ? "none" : "remove";
				break;
		}
		m_layout.GotoAndPlayMovie("btn_set", buttons, false);

		m_thumb.SetContext(m_memberData.style);
		m_thumb.gameObject.SetActive(true);
		// The layout is updated with zero elapsed time, so the changes above show without waiting
		// for the next frame.
		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
	}
}
