/*
 * The battle result screen that lists the other human players and lets the user send each a friend
 * request. Start fills one numbered slot per player. A request first asks for confirmation, then
 * calls the API, and marks the slot "requested" on success. m_lock holds whichever popup or
 * command is active, and both requests and the next button wait while it is set or the tutorial
 * lock is on. Destroying the screen fires m_endInvoke.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル結果: 一緒に戦ったプレイヤーにフレンド申請する画面.
/// </summary>
public class UIResultFriend : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] InvokeObject m_endInvoke;

	List<BtPlayerData> m_players = new List<BtPlayerData>();
	bool m_tutorialLock;
	Object m_lock;

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.GotoAndPlayMovie("_root", "friend");
		m_layout.AddButtonReleaseHandler("in_hit_btn_next", OnNext);

		// 自分と NPC 以外のプレイヤーが "member{番号}" の欄に並ぶ
		m_players = Work.playerListAll.FindAll(i => i.isUser && !i.isMe);
		for (int i = 0; i < m_players.Count; i++)
		{
			var player = m_players[i];
			// Slots are numbered from 1, so the first player uses "member01", "txt_name01" and
			// "in_hit_btn_friend01".
			int no = i + 1;
			m_layout.GotoAndPlayMovie(string.Format("member{0:D2}", no), player.isFriend ? "requested" : "normal");
			m_layout.SetText(string.Format("txt_name{0:D2}", no), player.name);
			m_layout.SetNumberMovie(string.Format("_root.member{0:D2}.lv_counter", no), player.level);
			// player and no are locals created inside the loop, so each button's handler keeps its
			// own player and slot.
			m_layout.AddButtonReleaseHandler(string.Format("in_hit_btn_friend{0:D2}", no), () => OnFriendRequest(player, no));
		}
	}

	void OnDestroy()
	{
		// Runs whenever this screen is destroyed, including through OnNext.
		m_endInvoke.Invoke();
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	void OnFriendRequest(BtPlayerData player, int no)
	{
		// m_lock is a Unity object, so once its popup or command object is gone it tests false.
		if (m_lock || m_tutorialLock || player.isFriend) return;

		m_lock = MessagePopup.YesNo(Lang.Get(Lang.Friend.RequestConfirm), () =>
		{
			m_lock = ApiCommand.RequestFriend(gameObject, player.userID, (result, error) =>
			{
				// On success this is null, which releases the lock and lets the slot change.
				m_lock = Utility.CheckFriendError(result, error);
				if (m_lock == null)
				{
					m_layout.GotoAndPlayMovie(string.Format("member{0:D2}", no), "requested");
				}
			});
			LoadingIcon.Add(m_lock);
		});
	}

	void OnNext()
	{
		if (m_lock || m_tutorialLock) return;
		Destroy(gameObject);
	}

	public void tutorialLock()
	{
		m_tutorialLock = true;
		m_layout.GotoAndPlayMovie("btn_next", "off");
	}

	public void tutorialUnLock()
	{
		m_tutorialLock = false;
		m_layout.GotoAndPlayMovie("btn_next", "on");
	}
}
