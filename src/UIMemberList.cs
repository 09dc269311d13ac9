/*
 * Shows a scrollable list of players in one of several modes (friend requests, friends, search
 * results, chat room members, follows, followers, invite results) and runs the actions offered on
 * each entry. Start loads the layout, picks the mode's layout label, wires its buttons, then fills
 * the list from the list given to Create or from a server request. ChangeType swaps modes in
 * place, dropping the current list and fetching again. Every popup or pending request is held in
 * m_lock, and most actions do nothing while it is set. Members are reference-counted through
 * UserBank: each list held in m_memberList is released before it is replaced and again on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIMemberList : MonoBehaviour {
    /// <summary>
    /// Passed to the close callback to say why the list closed; CreateRoom is sent only after a
    /// chat room is made.
    /// </summary>
    public enum ResultType {
        Unknown,
        Back,
        Error,
        CreateRoom,
    }
	
	/// <summary>
	/// Current mode; it picks the layout label, the data source, the counters and the item
	/// behaviour, and ChangeType can change it at run time.
	/// </summary>
	[SerializeField]MemberListType m_type;
	[SerializeField]LWFObjectEx m_layout = null;
    [SerializeField]LWFObjectEx m_layoutTab = null;
    [SerializeField]LWFObjectEx m_buttonSet = null;
    /// <summary>
    /// Name of the layout movie that holds the mode body; counter paths are built from it, e.g.
    /// "&lt;body&gt;.friend_counter".
    /// </summary>
    [SerializeField]string m_bodyName = string.Empty;
    /// <summary>
    /// When set, the entry whose isMe is true is left out of the scroll list, though it stays in
    /// m_memberList.
    /// </summary>
    [SerializeField]bool m_ignoreMyself = false;
    [SerializeField]UIScrollList m_scrollList = null;
	[SerializeField]GameObject m_itemPrefab = null;
	[SerializeField]UIControl m_control;
    [SerializeField]GameObject m_searchPref = null;
    [SerializeField]GameObject m_sortPrefab = null;
    [SerializeField]TextMesh m_emptyMsg = null;
    [SerializeField]GameObject m_followerBonusPrefab = null;

    /// <summary>
    /// Members currently shown; each holds a UserBank reference that must be released before the
    /// field is replaced or cleared.
    /// </summary>
    IEnumerable<MemberData>
		m_memberList = null;
	/// <summary>
	/// Entry chosen by the latest confirm action; RemoveSelectItem removes it from the list.
	/// </summary>
	UIMemberListItem
		m_selected = null;
    /// <summary>
    /// Number of entries marked in room-creation mode, recounted by PickupToRoom and shown against
    /// the maximum of 5.
    /// </summary>
    int
        m_selectedNum = 0;
    /// <summary>
    /// Popup or pending command that blocks further actions. It is a UnityEngine.Object, so its ==
    /// null check is also true once the object is destroyed, which frees the lock without any
    /// explicit reset.
    /// </summary>
    Object
		m_lock = null;
    UIGuide
        m_guide;
    SkitPlayer
        m_skit;

    System.Action<ResultType>
		m_closeCallback = null;

    int m_getFollowerOffset;

    /// <summary>
    /// True until the first SetMemberList call; only that first fill plays the items' transition
    /// animation.
    /// </summary>
    bool
        m_isFirst = true;

    /// <summary>
    /// User whose follow or follower list is shown; 0 from Create means the local player and is
    /// replaced in Start.
    /// </summary>
    int
        m_targetUserID;

    /// <summary>
    /// Before Start runs, m_targetUserID can still be 0, and then this is false.
    /// </summary>
    public bool targetIsMe
    {
        get
        {
            return m_targetUserID == Work.userData.userID;
        }
    }

    /// <summary>
    /// Takes one UserBank reference per given member; OnDestroy or the next SetMemberList gives it
    /// back. A null list makes Start fetch the list from the server instead.
    /// </summary>
    public static UIMemberList Create(GameObject prefab, IEnumerable<MemberData> memberList = null, System.Action<ResultType> closeCallback = null, int targetUserID = 0)
	{
		UIMemberList instance = Utility.Instantiate<UIMemberList>(prefab);
		instance.m_memberList = memberList;
        instance.m_closeCallback = closeCallback;
        instance.m_targetUserID = targetUserID;
        if (memberList != null)
        {
            foreach(MemberData member in memberList)
            {
                UserBank.Get(member);
            }
        }
        return instance;
	}
	void Start()
	{
        // Done here rather than in Create so that a target of 0 always ends up as the local player
        // before any request uses it.
        if (m_targetUserID == 0)
        {
            m_targetUserID = Work.userData.userID;
        }

        // 制限距離
        m_scrollList.transform.Translate(0.0f, -UIScreen.difference.y, 0.0f);
        m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2.0f);

        // The layout has to be loaded before any handler, movie label or text below can be set on
        // it.
        m_layout.Load(m_layout.lwfName, false);
        m_layout.AddButtonReleaseHandler("in_hit_btn_sort", OpenSort);
        m_layout.AddButtonReleaseHandler("in_hit_btn_oder_updown", ReverseSort);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Close);

        m_layout.GotoAndPlayMovie("btn_page", "invisible");
        m_layout.GotoAndPlayMovie("btn_sort_set_mc", Work.memberSortSettings.sortLabel);
        // Ascending order shows the "oder_down" label and descending shows "oder_up"; SetOrder
        // keeps the same mapping.
        m_layout.GotoAndPlayMovie("btn_oder_updown", Work.memberSortSettings.bAscending ? "oder_down" : "oder_up");
        if (m_buttonSet)
        {
            m_buttonSet.transform.Translate(0.0f, UIScreen.difference.y * -2.0f, 0.0f);
            m_buttonSet.Load(m_buttonSet.lwfName, false);
            m_buttonSet.GotoAndPlayMovie("summary_btn_set", "summary_decide");
            m_buttonSet.GotoAndPlayMovie("btn_decide", "on");
            m_buttonSet.AddButtonReleaseHandler("in_hit_btn_decide", OnDecide);
        }
        if (m_layoutTab)
        {
            m_layoutTab.Load(m_layoutTab.lwfName, false);
        }

        string a_layoutID = null;
		switch (m_type) {
        case MemberListType.ReceiveRequest:
        case MemberListType.SendRequest:
            a_layoutID = "request_admission";
            // Clearing the counter only for the local player's received requests marks them as
            // seen; the SendRequest tab leaves it alone.
            if (targetIsMe && m_type == MemberListType.ReceiveRequest)
            {
                Work.homeInfo.recordCounter.request = 0;// フレンド申請受諾済み数
            }
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FrinedRequest));
            break;
        case MemberListType.FriendList:
            // フレンド一覧
            a_layoutID = "friend_summary";
            if (targetIsMe)
            {
                Work.homeInfo.recordCounter.friend = 0;// 知り合い数
            }
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FrinedList));
            break;
        case MemberListType.FriendRoomCreation:
        case MemberListType.AddRoomMember:
            // ルーム新規作成
            a_layoutID = "member_select";
            break;

        case MemberListType.RoomMember:
            a_layoutID = "member_summary";
            break;

        case MemberListType.FriendSearch:
            m_layout.SetText("txt_user_id", Work.userData.playerID);
            // Tutorial step 1104 runs the friend search skit. Its "wait_back" event continues the
            // skit and puts a tap guide on the back button, drawn at z 10.
            if (Work.tutorial.Step == 1104)
            {
                MenuDock.SetActiveBack(true);
                MenuDock.SetActiveAllBtn(false);
                m_skit = SkitPlayer.Create("friend03", null, TutorialMenuDock.GetBackBtnLayout());
                m_skit.AddEventHandler("wait_friend_list", cb => { });
                m_skit.AddEventHandler("wait_back", cb =>
                    {
                        cb();
                        m_guide = UIGuide.Create("tap", TutorialMenuDock.GetBackBtnLayout(), "btn_back_base");
                        Utility.SetZ(m_guide.transform, 10.0f);
                    });
            }
            a_layoutID = "player_search";
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FrinedSearch));
            break;

        case MemberListType.FriendRoomMain:
            a_layoutID = "room_main";
            break;

        case MemberListType.FollowList:
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FollowFollower));
            a_layoutID = "follow";
            break;

        case MemberListType.FollowerList:
            // During the follow tutorial the back button and the other dock buttons are disabled,
            // and the skit's "wait_select_status_btn" event points a tap guide at the detail
            // button.
            if (TutorialManager.isFollowTutorialRunning())
            {
                MenuDock.SetActiveBack(false);
                MenuDock.SetActiveAllBtn(false);
                m_skit = SkitPlayer.Create("follow06", null, TutorialMenuDock.GetBackBtnLayout());
                m_skit.AddEventHandler("wait_select_status_btn", cb =>
                {
                    cb();
                    m_guide = UIGuide.Create("tap", m_layout, "_root.btn_detail.btn_detail");
                });
            }
            if (targetIsMe)
            {
                Work.homeInfo.recordCounter.follower = 0;// 被フォロー済み数
            }
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FollowFollower));
            a_layoutID = "follower";
            break;

        case MemberListType.InviteSuccessList:
            a_layoutID = "iinvite_list";
            break;

		default:
			Debug.Log("Unknown MemberListType. " + m_type);
			a_layoutID = "member";
			break;
		}
		// The mode picks which frame of the body movie shows; modes not named above fall back to
		// "member".
		m_layout.GotoAndPlayMovie(m_bodyName, a_layoutID);

        switch (m_type) {
        case MemberListType.ReceiveRequest:
        case MemberListType.SendRequest:
            // Both tab buttons flip between received and sent requests, and they are ignored while
            // a popup or request is pending. Only this button also clears the request counter when
            // it switches to ReceiveRequest.
            m_layoutTab.AddButtonReleaseHandler("in_hit_request", () =>
            {
                if (m_lock == (Object)null)
                {
                    if (m_type == MemberListType.ReceiveRequest)
                    {
                        ChangeType(MemberListType.SendRequest);
                    }
                    else if (m_type == MemberListType.SendRequest)
                    {
                        ChangeType(MemberListType.ReceiveRequest);
                        Work.homeInfo.recordCounter.request = 0;// フレンド申請受諾済み数
                    }
                }
            });
            m_layoutTab.AddButtonReleaseHandler("in_hit_wait_admission", () =>
            {
                if (m_lock == (Object)null)
                {
                    if (m_type == MemberListType.ReceiveRequest)
                    {
                        ChangeType(MemberListType.SendRequest);
                    }
                    else if (m_type == MemberListType.SendRequest)
                    {
                        ChangeType(MemberListType.ReceiveRequest);
                    }
                }
            });
            break;

        case MemberListType.FriendRoomCreation:
            m_layout.SetText("txt_tips", string.Empty);
            break;

		case MemberListType.RoomMember:
		case MemberListType.AddRoomMember:
			// Room members can leave the room or switch to AddRoomMember to invite friends.
			m_layout.AddButtonReleaseHandler("in_hit_btn_exit", OnRoomFallOut);
			m_layout.AddButtonReleaseHandler("in_hit_btn_member_plus", OnRoomInvite);
			break;

        case MemberListType.FriendSearch:
            m_layout.AddButtonReleaseHandler("in_hit_btn_recommend", () =>
            {
                OnFriendSearch(UIFriendSearch.SearchType.Recommend);
            });
            m_layout.AddButtonReleaseHandler("in_hit_btn_id_seach", () =>
            {
                OnFriendSearch(UIFriendSearch.SearchType.PlayerID);
            });
            m_layout.AddButtonReleaseHandler("in_hit_btn_name_seach", () =>
            {
                OnFriendSearch(UIFriendSearch.SearchType.UserName);
            });
			break;

		case MemberListType.FriendRoomMain:
			m_layout.AddButtonReleaseHandler("in_hit_btn_friend_chat", () =>
			{
				// These two buttons only write a log warning.
				Debug.LogWarning("OpenChat");
			});
			m_layout.AddButtonReleaseHandler("in_hit_btn_room_member", () =>
			{
				Debug.LogWarning("OpenRoomMemberList");
			});
			break;

        case MemberListType.FollowList:
        case MemberListType.FollowerList:
            m_layout.AddButtonReleaseHandler("in_hit_follow", () =>
            {
                // The follow tab is locked during the follow tutorial so the player stays on the
                // follower list; the follower tab is not locked.
                if (!TutorialManager.isFollowTutorialRunning())
                {
                    ChangeType(MemberListType.FollowList);
                }
            });
            m_layout.AddButtonReleaseHandler("in_hit_follower", () =>
            {
                ChangeType(MemberListType.FollowerList);
            });
            // The follower bonus detail is offered only on the local player's own list; for anyone
            // else the button is set to "off".
            if (Work.userData.userID == m_targetUserID)
            {
                m_layout.AddButtonReleaseHandler("in_hit_btn_detail", () =>
                {
                    // A UnityEngine.Object converts to true only while it exists, so this returns
                    // while a popup or request is still alive.
                    if ((bool)m_lock)
                    {
                        return;
                    }
                    // The bonus list is fetched only when the cache is empty. A failed fetch just
                    // returns, with no popup opened.
                    if (Work.followerBonusList.Count == 0)
                    {
                        m_lock = ApiCommand.GetFollowerBonusList(gameObject, (r, e) =>
                        {
                            if (r == null || e != null)
                            {
                                return;
                            }
                            Work.Import(r);

                            OpenFollowerBonusPopup();
                        });
                        LoadingIcon.Add(m_lock);
                    }
                    else
                    {
                        OpenFollowerBonusPopup();
                    }
                });
                m_layout.GotoAndPlayMovie("_root.btn_detail", "reset");
            }
            else
            {
                m_layout.GotoAndPlayMovie("_root.btn_detail", "off");
            }
            break;
        }

        Refresh();

        // A list given to Create is shown at once; with no list, the mode's data is requested.
        if (m_memberList != null)
		{
			SetMemberList(m_memberList);
		}
		else
		{
			RequestMemberList();
		}
	}


	/// <summary>
	/// Unity calls OnEnable before Start, and then the layout is not loaded yet, so the isLoaded
	/// checks leave the first fill to Start. On later re-enables the friend and follow lists are
	/// rebuilt from the cached Work data.
	/// </summary>
	void OnEnable()
	{
        switch (m_type)
        {
        case MemberListType.ReceiveRequest:
        case MemberListType.SendRequest:
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FrinedRequest));
            break;

        case MemberListType.FriendList:
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FrinedList));
            if (m_layout.isLoaded)
            {
                SetMemberList(Work.friends);
                Refresh();
            }
            break;

        case MemberListType.FriendSearch:
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FrinedSearch));
            break;

        case MemberListType.FollowList:
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FollowFollower));
            if (m_layout.isLoaded)
            {
                SetMemberList(Work.follows);
                Refresh();
            }
            break;

        case MemberListType.FollowerList:
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.FollowFollower));
            if (m_layout.isLoaded)
            {
                SetMemberList(Work.followers);
                Refresh();
            }
            break;
        }
    }


    void OnDestroy()
    {
        if (m_memberList != null)
        {
            foreach (MemberData member in m_memberList)
            {
                UserBank.Release(member);
            }
            m_memberList = null;
        }
    }

    //--------------------------------------------------------------------------------
    /// <summary>リスト表示切り替え</summary>
    /// <param name="type">formTypeListType</param>
    //--------------------------------------------------------------------------------
    private void ChangeType(MemberListType type)
	{
		// Switching to the current mode does nothing, so tapping the tab that is already active
		// neither reloads nor plays a sound.
		if(m_type == type)
		{
			return;
		}
		m_type = type;
		string a_layoutID = null;
		// Follow and follower modes set no layout ID here, because Refresh picks their body frame
		// itself.
		switch(m_type)
		{
        case MemberListType.ReceiveRequest:
        case MemberListType.SendRequest:
            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_ui_tabchange", true, true, null);
            a_layoutID = "request_admission";
			break;
		case MemberListType.FriendList:
			a_layoutID = "friend_summary";
			break;
		case MemberListType.FriendRoomCreation:
		case MemberListType.AddRoomMember:
			a_layoutID = "member_select";
			break;
		case MemberListType.RoomMember:
			a_layoutID = "member_summary";
			break;
        case MemberListType.FollowList:
        case MemberListType.FollowerList:
            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_ui_tabchange", true, true, null);
            break;
        default:
			break;
		}
		if(string.IsNullOrEmpty(a_layoutID) == false)
		{
			m_layout.GotoAndPlayMovie(m_bodyName, a_layoutID);
		}
		// The old list's references are released and the scroll list is emptied before the new
		// request, so counters read zero until the data arrives.
		if(m_memberList != null)
		{
			foreach(MemberData member in m_memberList)
			{
				UserBank.Release(member);
			}
			m_memberList = null;
		}

		m_scrollList.ClearList(true);

		Refresh();
		RequestMemberList();
	}

    /// <summary>
    /// Re-sorts the current members with the shared sort settings and rebuilds the items; unlike
    /// SetMemberList it takes no new references and always skips the item transitions.
    /// </summary>
    private void SetOrder()
    {
        m_layout.GotoAndPlayMovie("btn_sort_set_mc", Work.memberSortSettings.sortLabel);
        m_layout.GotoAndPlayMovie("btn_oder_updown", Work.memberSortSettings.bAscending ? "oder_down" : "oder_up");

        // Work.SortList is handed m_memberList, so this needs a list to have been set.
        m_memberList = Work.SortList(m_memberList);

        m_scrollList.ClearList(true);
        m_scrollList.ScrollTo(0.0f);
        foreach (MemberData member in m_memberList)
        {
            if (m_ignoreMyself && member.isMe)
            {
                continue;
            }
            // In invite mode, friends already in the room are left out so they cannot be invited
            // twice.
            switch (m_type)
            {
            case MemberListType.AddRoomMember:
                if (Work.friendRoom.Contains(member.userID))
                {
                    continue;
                }
                break;
            }

            UIMemberListItem item = Utility.Instantiate<UIMemberListItem>(m_itemPrefab);
            UITransition t = item.GetComponent<UITransition>();

            if (t != null)
            {
                t.skip = true;
            }


            item.Init(this, m_control, m_type);
            item.SetMemberData(member, m_type);
            m_scrollList.AddItem(item);
        }

        
    }

    private void ReverseSort()
    {
        // The sort direction lives in the shared Work settings, so it carries over to every member
        // list.
        Work.memberSortSettings.bAscending = !Work.memberSortSettings.bAscending;
        SetOrder();
    }

	/// <summary>
	/// Updates the mode's counters and the empty message text; it does not rebuild items, so
	/// callers run it after the list changes.
	/// </summary>
	private void Refresh()
	{
		switch(m_type)
		{
            case MemberListType.ReceiveRequest:
            case MemberListType.SendRequest:
                if (m_layoutTab && m_layoutTab.isLoaded)
                {
                    m_layoutTab.lwf.rootMovie.GotoAndPlay(m_type == MemberListType.SendRequest ? "requesting" : "wait_admission");
                }
                m_layout.SetNumberMovie(m_bodyName + ".friend_counter", Work.friends.Count);
                m_layout.SetNumberMovie(m_bodyName + ".friend_max_counter", Work.friends.Max);
			break;

		case MemberListType.FriendSearch:
		case MemberListType.FriendList:
		case MemberListType.FriendRoomMain:
			m_layout.SetNumberMovie(m_bodyName + ".friend_counter", Work.friends.Count);
			m_layout.SetNumberMovie(m_bodyName + ".friend_max_counter", Work.friends.Max);
			break;
        case MemberListType.RoomMember:
            // Counts m_memberList, which SetMemberList fills from Work.friendRoom, against a fixed
            // maximum of 5.
            m_layout.SetNumberMovie(m_bodyName + ".member_counter",
                m_memberList != null ? m_memberList.Count() : 0);
            m_layout.SetNumberMovie(m_bodyName + ".member_max_counter", 5);
            break;
		case MemberListType.FriendRoomCreation:
            m_layout.SetNumberMovie(m_bodyName + ".member_counter", m_selectedNum);
			m_layout.SetNumberMovie(m_bodyName + ".member_max_counter", 5);
			break;
        case MemberListType.FollowList:
            m_layout.GotoAndPlayMovie(m_bodyName, "follow");
            if (m_memberList != null)
            {
                // Counts the items in the scroll list rather than the members, so the own entry
                // skipped by m_ignoreMyself is not counted.
                m_layout.SetNumberMovie(m_bodyName + ".follow_counter", m_scrollList.Count<UIListItem>());
            }
            m_layout.SetNumberMovie(m_bodyName + ".follow_max_counter", 10);  //最大フォロー数は現在は固定値
            break;

        case MemberListType.FollowerList:
            m_layout.GotoAndPlayMovie(m_bodyName, "follower");
            m_layout.SetNumberMovie(m_bodyName + ".follower_counter", m_scrollList.Count<UIListItem>());
            m_layout.SetNumberMovie(m_bodyName + ".follower_max_counter", Work.userData.maxFollowerCount);
            break;

		default:
			break;
		}

        // The text is set only when the list is empty; SetMemberList decides whether the message
        // is visible. Modes not named below get an empty string.
        if (m_emptyMsg != null && m_scrollList.Count == 0)
        {
            string fanonMsg = string.Empty;

            switch (m_type)
            {
                case MemberListType.ReceiveRequest:
                    fanonMsg = Lang.Get(Lang.Friend.EmptyMsgRecvRequest);
                    break;

                case MemberListType.SendRequest:
                    fanonMsg = Lang.Get(Lang.Friend.EmptyMsgSendRequest);
                    break;

                case MemberListType.FriendList:
                    fanonMsg = Lang.Get(Lang.Friend.EmptyMsgFriend);
                    break;

                case MemberListType.FriendSearch:
                    fanonMsg = Lang.Get(Lang.Friend.EmptyMsgSearch);
                    break;

                case MemberListType.FollowList:
                    fanonMsg = Lang.Get(Lang.Follow.EmptyMsgFollow);
                    break;

                case MemberListType.FollowerList:
                    fanonMsg = Lang.Get(Lang.Follow.EmptyMsgFollower);
                    break;

                case MemberListType.InviteSuccessList:
                    fanonMsg = Lang.Get(Lang.Invite.EmptyInviteList);
                    break;

            }

            m_emptyMsg.text = fanonMsg;
        }

    }

    /// <summary>
    /// The popup becomes the lock. In the follow tutorial it also closes the tap guide and plays
    /// the next skit; when that skit ends, tutorial flag 8 is ended, the recommended user cache is
    /// cleared, and the main menu loads.
    /// </summary>
    private void OpenFollowerBonusPopup()
    {
        if (m_followerBonusPrefab != null)
        {
            m_lock = UIFollowerBonusPopup.Create(m_followerBonusPrefab);
            if (TutorialManager.isFollowTutorialRunning())
            {
                if (m_guide != null)
                {
                    m_guide.Close();
                }
                m_skit = SkitPlayer.Create("follow07", () =>
                {
                    Work.tutorial.EndFlag(8, gameObject, () =>
                    {
                        Work.homeInfo.ClearRecommendUserCache();
                        SceneManager.Load("MainMenu");
                    });
                });
            }
        }
    }

    private void OpenSort()
    {
        if (m_lock == null)
        {
            // After the sort popup's callback, the list is re-sorted and rebuilt.
            m_lock = UIMemberSort.Create(m_sortPrefab, () => { SetOrder(); });
        }
    }

	/// <summary>
	/// Network modes keep their command in m_lock until the reply arrives. Room modes fill at once
	/// from Work.friends or Work.friendRoom.
	/// </summary>
	private void RequestMemberList()
	{
		switch(m_type)
		{
		case MemberListType.ReceiveRequest:
			m_lock = ApiCommand.GetRequestFriend(base.gameObject, OnReceiveRequestMember);
			break;
        case MemberListType.SendRequest:
            m_lock = ApiCommand.GetSendRequest(base.gameObject, OnReceiveRequestMember);
            break;
		case MemberListType.FriendSearch:
			m_lock = ApiCommand.SearchUserByRecommend(base.gameObject, OnReceiveSearchMember);
			break;
		case MemberListType.FriendList:
			m_lock = ApiCommand.GetFriendList(gameObject, OnReceiveRequestMember);
			break;

        case MemberListType.FriendRoomCreation:
        case MemberListType.AddRoomMember:
            SetMemberList(Work.friends);
            break;

        case MemberListType.RoomMember:
            SetMemberList(Work.friendRoom);
			break;

        case MemberListType.FollowList:
            m_lock = ApiCommand.GetFollowList(gameObject, m_targetUserID, OnReceiveRequestMember);
            break;

        case MemberListType.FollowerList:
            m_lock = ApiCommand.GetFollowerList(gameObject, m_targetUserID, 0, 1000, OnReceiveRequestMember);
            break;

        case MemberListType.InviteSuccessList:
            m_lock = ApiCommand.GetSuccessInviteList(gameObject, OnReceiveRequestMember);
            break;


        default:
			break;
		}

		// The loading icon is tied to m_lock, so it is shown for as long as that object exists.
		if(m_lock != null)
		{
			LoadingIcon.Add(m_lock);
		}

    }

	/// <summary>
	/// Handles results from the recommended search. The lists it receives from UserBank.Get already
	/// carry a reference, so SetMemberList is called with addRef false.
	/// </summary>
	void OnReceiveSearchMember(CommandResult result, CommandError error)
	{
		if(error != null || result == null)
		{
			OnClose(ResultType.Error);
			return;
		}

		CommandResult[] members = result.GetChildren("user_list");
        // During the friend tutorial the skit branches on whether anything was found, and the list
        // is still filled, even when empty. Outside the tutorial, an empty result shows a "not
        // found" popup and keeps the previous list.
        if (m_skit != null)
        {
            if (members.Length == 0)
            {
                m_skit.Load("friend04_b");
            }
            else
            {
                m_skit.Load("friend04_a");
            }
        }
        else
        {
            if (members.Length == 0)
            {
                m_lock = MessagePopup.Check(Lang.Get(Lang.Friend.NotFound), null, Lang.Get(Lang.Friend.SearchTitle));
                return;
            }
        }

        List<MemberData> memberList = new List<MemberData>();
        foreach (CommandResult info in members)
        {
            MemberData member = UserBank.Get(info);
            memberList.Add(member);
        }
        SetMemberList(memberList, false);
    }

	/// <summary>
	/// Shared handler for the request, friend, follow, follower and invite lists; the key present
	/// in the reply tells which kind it holds.
	/// </summary>
	void OnReceiveRequestMember(CommandResult result, CommandError error)
	{
		if(error != null || result == null)
		{
			OnClose(ResultType.Error);
			return;
		}

		List<MemberData> memberList = new List<MemberData>();
		foreach(ComValue value in result)
		{
			switch(value.Key)
			{
			case "request_friend":
				{
					foreach(CommandResult info in value.GetChildren())
					{
						MemberData member = UserBank.Get(info);
						// A user who has sent the player a request is flagged and taken out of the
						// cached friend list.
						member.hasRecvRequest = true;
						Work.friends.Remove(member);
						memberList.Add(member);
					}
				}
				break;
			case "friend_list":
				{
					// The whole reply is imported into Work as well, so the cached lists match
					// what is shown.
					Work.Import(result, null);
					foreach(CommandResult info in value.GetChildren())
					{
						MemberData member = UserBank.Get(info);
						memberList.Add(member);
					}
				}
				break;
            case "follow_list":
                {
                    Work.Import(result, null);

                    foreach (CommandResult info in value.GetChildren())
                    {
                        MemberData member = UserBank.Get(info);
                        memberList.Add(member);
                    }
                }
                break;
            case "follower_list":
                {
                    Work.Import(result, null);

                    foreach (CommandResult info in value.GetChildren())
                    {
                        MemberData member = UserBank.Get(info);
                        memberList.Add(member);
                    }
                }
                break;
            case "success_list":
                {
                    foreach (CommandResult info in value.GetChildren())
                    {
                        MemberData member = UserBank.Get(info);
                        memberList.Add(member);
                    }
                }
                break;
            }
		}
		SetMemberList(memberList, false);
		Refresh();
	}

	//--------------------------------------------------------------------------------
	/// <summary>メンバーリストをセットする</summary>
	/// <param name="memberList">IEnumerable<int@MemberData></param>
	//--------------------------------------------------------------------------------
	public void SetMemberList(IEnumerable<MemberData> memberList, bool addRef = true)
	{
		if(m_memberList != null)
		{
			foreach(MemberData member in m_memberList)
			{
				UserBank.Release(member);
			}
			m_memberList = null;
		}

        m_memberList = Work.SortList(memberList);

		if(addRef)
		{
			foreach(MemberData member in m_memberList)
			{
				UserBank.Get(member);
			}
		}

		m_scrollList.ClearList(true);
        m_scrollList.ScrollTo(0.0f);
        foreach (MemberData member in m_memberList)
		{
            if (m_ignoreMyself && member.isMe)
            {
                continue;
            }
            switch (m_type)
			{
			case MemberListType.AddRoomMember:
				if (Work.friendRoom.Contains(member.userID))
				{
					continue;
				}
				break;
			}

			UIMemberListItem item = Utility.Instantiate<UIMemberListItem>(m_itemPrefab);
            // Items are added inactive.
            item.gameObject.SetActive(false);

            // ▼初回はトランジションアニメーションさせる
            if (m_isFirst == false)
            {
                UITransition t = item.GetComponent<UITransition>();
                if (t != null)
                {
                    t.skip = true;
                }
            }
            
			item.Init(this, m_control, m_type);
			item.SetMemberData(member, m_type);
			m_scrollList.AddItem(item);
		}

        // ▼フラグなし
        m_isFirst = false;

        if (m_emptyMsg != null)
        {
            // The empty message is shown only when no item was added, e.g. when the only member is
            // the player and m_ignoreMyself is set.
            m_emptyMsg.gameObject.SetActive(m_scrollList.Count == 0);
        }

	}

    private void OnFriendSearch(UIFriendSearch.SearchType searchType)
    {
        // A recommended search just repeats the request and unloads unused assets. ID and name
        // searches open the search popup, which gets this list, unless something else is open.
        if (searchType == UIFriendSearch.SearchType.Recommend)
        {
            RequestMemberList();
            SingletonMonoBehaviour<ResourceManager>.Instance.UnloadUnusedAssets();
        }
        else
        {
            if (m_lock == null)
            {
                m_lock = UIFriendSearch.Create(m_searchPref, this, searchType);
            }
        }
    }

    /// <summary>
    /// After the player confirms, they leave the current chat room. On success the chat ID is reset
    /// to 0, the main menu loads, and the list closes with Back; on error it closes with Error.
    /// </summary>
    private void OnRoomFallOut()
	{
        if (m_lock == null)
        {
            m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.LeaveConfirm), () =>
            {
                m_lock = ApiCommand.LeaveChatRoom(gameObject, Work.chat.chatID, (result, error) =>
                {
                    if(error != null || result == null)
		            {
			            OnClose(ResultType.Error);
			            return;
		            }
                    Work.chat.chatID = 0;
                    SceneManager.Load("MainMenu");
                    OnClose(ResultType.Back);
		        });
		        LoadingIcon.Add(m_lock);
	        });
        }
    }

	private void OnRoomInvite()
	{
		ChangeType(MemberListType.AddRoomMember);

	}

	/// <summary>
	/// Acts only in room-creation mode and sends the user IDs of all marked entries to create a
	/// chat room.
	/// </summary>
	private void OnDecide()
	{
        if (m_lock)
        {
            return;
        }
		if(m_type == MemberListType.FriendRoomCreation)
		{
			List<int> memberIDList = new List<int>();

			foreach(UIMemberListItem item in m_scrollList)
			{
				if(item.selected) memberIDList.Add(item.memberData.userID);
			}
            m_lock = ApiCommand.CreateChatRoom(gameObject, memberIDList.ToArray(), (result, error) =>
            {
                if (error != null || result == null)
                {
                    OnClose(ResultType.Error);
                    return;
                }
                int code = 0;
                // Any "error" value in the reply closes the list with Error; code 1 gets no
                // separate handling.
                if (result.TryGetInt("error", ref code))
                {
                    switch (code)
                    {
                        case 1: // チャットルーム作成上限数に達しているため、作成できません
                            break;
                        default:
                            break;
                    }
                    OnClose(ResultType.Error);
                    return;
                }

                FriendRoom _fr = new FriendRoom();
                _fr.Import(result.GetChild("friend_chat"));
                // A chat ID of 0 means no room was made, so it is treated as an error.
                if (_fr.chatID == 0)
                {
                    OnClose(ResultType.Error);
                    return;
                }
                _fr.CopyTo(Work.friendRoom);
                Work.chat.chatID = _fr.chatID;	// the room's chat, which OnRoomFallOut leaves
                SceneManager.Load("Friend");
                OnClose(ResultType.CreateRoom);
            });
		    LoadingIcon.Add(m_lock);
	    }
    }

	/// <summary>
	/// Back does nothing while the follow tutorial runs, which keeps the player on the follower
	/// list.
	/// </summary>
	public void Close()
	{
        if (!TutorialManager.isFollowTutorialRunning())
        {
            OnClose(ResultType.Back);
        }
	}

	void OnClose(ResultType result)
	{
        // In invite mode, closing goes back to the room member list instead of destroying the
        // view. This also applies to errors.
        if (m_type == MemberListType.AddRoomMember)
        {
            ChangeType(MemberListType.RoomMember);
            return;
        }
        TransitionManager.Inst.InitLeaveTransition(gameObject);

        // The callback runs before Destroy. References are released later in OnDestroy.
        if (m_closeCallback != null)
        {
            m_closeCallback(result);
        }
        Destroy(gameObject);
	}

    public void OnYellGuild(UIMemberListItem item)
    {
        if (m_lock == null)
        {
            m_lock = UISendYell.Create(item.memberData, () => { item.Refresh(); });
        }
    }

    public void OnYellFriend(UIMemberListItem item)
    {
        if (m_lock == null)
        {
            m_lock = UISendYell.Create(item.memberData, () => { item.Refresh(); });
        }
    }

    /// <summary>
    /// The player cannot send a message to their own entry.
    /// </summary>
    public void OnComment(UIMemberListItem item)
    {
        if (item.memberData.isMe)
        {
            return;
        }
        if (m_lock == null)
        {
            m_lock = UISendYell.Create(item.memberData, () => { item.Refresh(); });
        }
    }

    /// <summary>
    /// Called when an item leaves the list; clearing m_selected keeps RemoveSelectItem from using a
    /// removed item.
    /// </summary>
    public void OnRemoveItem(UIMemberListItem item)
    {
        m_scrollList.RemoveItem(item);
        if (item == m_selected)
        {
            m_selected = null;
        }
    }

    private void RemoveSelectItem()
    {
        m_scrollList.RemoveItem(m_selected, true);
        m_selected = null;
    }

	/// <summary>
	/// After a confirm popup, a friend request is sent. The object returned by CheckFriendError
	/// becomes the lock, and only a null return counts as success. Success value 1 stores the new
	/// request ID, and 2 marks the user as a friend at once.
	/// </summary>
	public void OnFriendRequest(UIMemberListItem item)
	{
		if(m_lock == null)
		{
			m_selected = item;
			m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.RequestConfirm), () =>
			{
				m_lock = ApiCommand.RequestFriend(gameObject, item.memberData.userID, (result, error) =>
				{
					m_lock = Utility.CheckFriendError(result, error);
					if(m_lock == null)
					{
                        int success = result.GetInt("success", 0);
                        switch (success)
                        {
                        case 1:
                            item.memberData.requestID = result.GetInt("request_id", 0);
                                break;
                            case 2:
                            item.memberData.isFriend = true;
                                break;
                        }
                        item.Refresh();

                        // In tutorial step 1104, a successful request moves the tutorial on to
                        // step 1303 and plays the next skit, which ends with a tap guide on the
                        // back button.
                        if (Work.tutorial.Step == 1104)
                        {
                            Work.tutorial.StartStep(1303, gameObject,
                            () =>
                            {
                                m_skit = SkitPlayer.Create("friend05", null, TutorialMenuDock.GetBackBtnLayout());
                                m_skit.AddEventHandler("wait_back", cb =>
                                    {
                                        cb();
                                        m_guide = UIGuide.Create("tap", TutorialMenuDock.GetBackBtnLayout(), "btn_back_base");
                                        Utility.SetZ(m_guide.transform, 10.0f);
                                    }
                                );
                            });
                        }
                    }
				});
				LoadingIcon.Add(m_lock);
			});
		}
	}

	public void OnCacnelFriendRequest(UIMemberListItem item)
	{
		if(m_lock == null)
		{
			m_selected = item;
			m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.RequestReject), () =>
			{
				m_lock = ApiCommand.RejectRequestFriend(gameObject, item.memberData.requestID, (result, error) =>
				{
					m_lock = Utility.CheckFriendError(result, error);
					if(m_lock == null)
					{ 
						// A request ID of 0 means there is no longer any pending request from this
						// player to that user.
						item.memberData.requestID = 0;
                        item.Refresh();
					}
				});
				LoadingIcon.Add(m_lock);
			});
		}
	}

	public void OnFriendRequestApproval(UIMemberListItem item)
	{
		if(m_lock == null)
		{
			m_selected = item;
			m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.RequestApproval), () =>
			{
				m_lock = ApiCommand.ApprovalRequestFriend(gameObject, item.memberData.requestID, (result, error) =>
				{
					m_lock = Utility.CheckFriendError(result, error);
					if(m_lock == null)
					{
						// An approved request is removed from the request list and the member is
						// added to the cached friends.
						RemoveSelectItem();
						Work.friends.Add(item.memberData);
					}
				});
				LoadingIcon.Add(m_lock);
			});
		}
	}

	public void OnFriendRequestReject(UIMemberListItem item)
	{
		if(m_lock == null)
		{
			m_selected = item;
			m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.RequestReject), () =>
			{
				m_lock = ApiCommand.RejectRequestFriend(gameObject, item.memberData.requestID, (result, error) =>
				{
					m_lock = Utility.CheckFriendError(result, error);
					if(m_lock == null)
					{
						RemoveSelectItem();
					}
				});
				LoadingIcon.Add(m_lock);
			});
		}
	}

	/// <summary>
	/// Toggles the entry's mark and recounts all marked items. For example, with two marked,
	/// tapping a third shows 3 against the maximum of 5.
	/// </summary>
	public void PickupToRoom(UIMemberListItem item)
	{
		item.selected = !item.selected;
        m_selectedNum = 0;
        foreach (UIMemberListItem mem in m_scrollList)
        {
            if (mem.selected)
            {
                ++m_selectedNum;
            }
        }
        Refresh();
	}

	public void InviteToRoom(UIMemberListItem item)
	{
		// In invite mode, selected means already invited, so invited entries are ignored; success
		// marks the entry so it cannot be invited again.
		if(m_lock == null && item.selected == false)
		{
			m_selected = item;
			m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.InviteConfirm), () =>
			{
				m_lock = ApiCommand.InviteChatRoom(gameObject, Work.friendRoom.chatID, item.memberData.userID,  (result, error) =>
				{
					m_lock = Utility.CheckFriendError(result, error);
					if(m_lock == null)
					{
						m_selected.selected = true;
					}
				});
				LoadingIcon.Add(m_lock);
			});

		}
	}

    public void RemoveFollow(UIMemberListItem item)
    {
        if (m_lock == null && item.selected == false)
        {
            m_selected = item;
            m_lock = MessagePopup.YesNo(Lang.Get(Lang.Follow.RemoveTxt), () =>
            {
                m_lock = ApiCommand.RemoveFollow(gameObject, item.memberData.userID, (result, error) =>
                {
                    m_lock = Utility.CheckFollowError(result, error);
                    if (m_lock == null)
                    {
                        // On success the member is marked as not followed and dropped from the
                        // cached follows. The item is removed from the list, then the counters are
                        // redrawn.
                        item.memberData.isFollow = false;
                        item.Refresh();
                        Work.follows.Remove(item.memberData);
                        m_selected.selected = true;
                        RemoveSelectItem();
                        Refresh();
                    }
                });
                LoadingIcon.Add(m_lock);
            }, null, Lang.Get(Lang.Follow.RemoveTitle));

        }
    }

    public void RemoveFollower(UIMemberListItem item)
    {
        if (m_lock == null && item.selected == false)
        {
			// A follower can only be removed if they have not logged in for at least 7 days. For
			// example, a last login 3 days ago gives a span under 7 days, and the tap is ignored;
			// at 8 days the confirm popup opens.
			System.TimeSpan limitTimeSpan = new System.TimeSpan(7, 0, 0, 0);		//7日間
			System.TimeSpan loginTime = Work.currentTime - item.memberData.login;	//現在時刻－ログインチェック

			if(limitTimeSpan > loginTime)
			{
				//７日以内にログインしていたら外せない
				return;
			}

            m_selected = item;
            m_lock = MessagePopup.YesNo(Lang.Get(Lang.Follow.RemoveFollowerTxt), () =>
            {
                m_lock = ApiCommand.RemoveFollower(gameObject, item.memberData.userID, (result, error) =>
                {
                    m_lock = Utility.CheckFollowError(result, error);
                    if (m_lock == null)
                    {
                        m_selected.selected = true;
                        RemoveSelectItem();
                        Refresh();
                    }
                });
                LoadingIcon.Add(m_lock);
            }, null, Lang.Get(Lang.Follow.RemoveFollowerTitle));

        }
    }

}
