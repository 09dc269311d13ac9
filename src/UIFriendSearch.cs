/*
 * Searches for players by ID or by name, using text typed on the on-screen keyboard. The word is
 * trimmed when entered, and an empty word is refused before any request is sent. m_lock holds the
 * request or message popup, so a second search waits. Found players come from UserBank and are
 * either handed to the owning member list or, when there is no owner, shown as a profile.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーID / 名前でプレイヤーを探すポップアップ. 見つかったら一覧に渡す.
/// </summary>
public class UIFriendSearch : MonoBehaviour
{
	public enum SearchType
	{
		PlayerID,	// friend.SearchUser search_type 3
		UserName,	// friend.SearchUser search_type 2
		Recommend,	// おすすめ (一覧が自分で取り直す)
	}

	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] Keyboard m_keyboard;

	UIMemberList m_owner;
	SearchType m_type;
	string m_word = string.Empty;
	Object m_lock;

	/// <summary>
	/// 一覧なしで開く (見つかった人のプロフィールを出す)
	/// </summary>
	public static UIFriendSearch Create()
	{
		return Create(PrefabCache.Load("UI/Prefabs/FriendSearch"), null, SearchType.PlayerID);
	}

	public static UIFriendSearch Create(GameObject prefab, UIMemberList owner, SearchType type)
	{
		var ui = Utility.Instantiate<UIFriendSearch>(prefab);
		ui.m_owner = owner;
		ui.m_type = type;
		return ui;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.SetText("txt_subhead", Lang.Get(Lang.Friend.SearchTitle));
		// Only the name search uses the name layout; the PlayerID and Recommend types both show
		// the ID one.
		m_layout.GotoAndPlayMovie("_root", m_type == SearchType.UserName ? "name_search" : "id_search");
		m_layout.SetText("txt_search_word", m_word);
		m_layout.AddButtonReleaseHandler("in_hit_input_word", () =>
		{
			m_keyboard.Open(m_word, (txt) =>
			{
				m_word = (txt ?? string.Empty).Trim();
				m_layout.SetText("txt_search_word", m_word);
			});
		});
		m_layout.AddButtonReleaseHandler("in_hit_btn_search", OnSearch);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
	}

	void OnSearch()
	{
		if (m_lock) return;

		if (string.IsNullOrEmpty(m_word))
		{
			m_lock = MessagePopup.Check(Lang.Get(Lang.Error.InputNullWord), null, Lang.Get(Lang.Friend.SearchTitle), false, true);
			return;
		}

		// UserName searches by name, and every other type searches by player ID.
		m_lock = (m_type == SearchType.UserName)
			? ApiCommand.SearchUserByName(gameObject, m_word, OnSearchEnd)
			: ApiCommand.SearchUserByPlayerID(gameObject, m_word, OnSearchEnd);
		LoadingIcon.Add(m_lock);
	}

	void OnSearchEnd(CommandResult result, CommandError error)
	{
		m_lock = null;
		if (result == null || error != null) return;

		CommandResult[] users = result.GetChildren("user_list");
		if (users.Length == 0)
		{
			m_lock = MessagePopup.Check(Lang.Get(Lang.Friend.NotFound), null, Lang.Get(Lang.Friend.SearchTitle), false, true);
			return;
		}

		// Each UserBank.Get takes the reference that the list releases later.
		var members = new List<MemberData>();
		foreach (var user in users)
		{
			members.Add(UserBank.Get(user));
		}
		if (m_owner != null)
		{
			m_owner.SetMemberList(members, false);
		}
		else
		{
			// Only the first match gets a profile, and every reference is released afterward
			// because no list keeps them.
			UserProfile.Create(members[0], null);
			members.ForEach(UserBank.Release);
		}
		Close();
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
