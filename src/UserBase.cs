/*
 * Holds one user's profile, stats and follow state, filled from a server result by Import. Import
 * clears the object when a different user ID arrives and copies in the current user's own values
 * when the ID is the current user's. It sets friend and follow status through their properties,
 * whose setters keep the shared Work.friends, Work.follows and Work.followers lists in step for
 * users other than the current one. The isFollow and isFollower setters move between the four
 * follow states and adjust the matching counter before handing the new state to followStatus.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザーの共有データ
/// </summary>
public class UserBase
{
	/// <summary>
	/// 識別キー
	/// </summary>
	public const string	userIDKey = "user_id";

	/// <summary>
	/// 名前の最大文字数
	/// </summary>
	public const int NameLength = 8;
		
	/// <summary>
	/// ぴとコメの最大文字数
	/// </summary>
	public const int CommentLength = 35;
	
	/// <summary>
	/// ユーザーID
	/// </summary>
	protected int m_userID;
	/// <summary>
	/// プレイヤーID
	/// </summary>
	protected string m_playerID;
	/// <summary>
	/// 名前
	/// </summary>
	protected string m_name;
	/// <summary>
	/// コメント
	/// </summary>
	protected string m_comment;
	/// <summary>
	/// レベル
	/// </summary>
	protected int m_level;
	/// <summary>
	/// スタイル情報
	/// </summary>
	protected AvatarContext m_style;
	/// <summary>
	/// 装備中のセットからコピーした値
	/// </summary>
	protected int m_lifeMax;
	protected int m_offense;
	protected int m_defense;
	protected int m_critical;
	/// <summary>
	/// フォロー数
	/// </summary>
	protected int m_followCount;
	/// <summary>
	/// フォロワー数
	/// </summary>
	protected int m_followerCount;
	/// <summary>
	/// フォロワー可能数
	/// </summary>
	protected int m_maxFollowerCount;
	/// <summary>
	/// フレンドステータス
	/// </summary>
	protected int m_friendStatus;
	/// <summary>
	/// フォローステータス
	/// </summary>
	protected int m_followStatus;

	/// <summary>
	/// 初期化
	/// </summary>
	public UserBase()
	{
		// Created here so Clear, CopyTo and Import can use the style without null checks.
		m_style = new AvatarContext();
		m_userID = 0;
		m_playerID = m_name = m_comment = string.Empty;
	}

	/// <summary>
	/// 展開したデータを除外する.
	/// </summary>
	public virtual void Clear()
	{
		m_userID = 0;
		m_playerID = m_name = m_comment = string.Empty;
		m_style.Clear();
		// Follow counts and friend or follow status keep their values here.
		m_level = m_lifeMax = m_offense = m_defense = m_critical = 0;
	}

	public void CopyTo(UserBase dst)
	{
		dst.m_userID = m_userID;
		dst.m_playerID = m_playerID;
		dst.m_name = m_name;
		dst.m_comment = m_comment;
		// Style content is copied into dst's own AvatarContext rather than sharing the reference.
		m_style.CopyTo(dst.style);
		dst.m_level = m_level;
		dst.m_lifeMax = m_lifeMax;
		dst.m_offense = m_offense;
		dst.m_defense = m_defense;
		dst.m_critical = m_critical;
		dst.m_followCount = m_followCount;
		dst.m_followerCount = m_followerCount;
		dst.m_maxFollowerCount = m_maxFollowerCount;
		dst.m_friendStatus = m_friendStatus;
		dst.m_followStatus = m_followStatus;
	}
	/// <summary>
	/// データをインポートする.
	/// </summary>
	/// <param name="param">パラメータ</param>
	public virtual void Import(CommandResult param)
	{
		// TryGetInt writes straight into m_userID, so the previous ID is kept to detect a switch.
		int tmpID = m_userID;

		// ユーザーデータ取得
		if (param.TryGetInt(userIDKey, ref m_userID)) {
			// A change from one nonzero ID to another clears stale data and then restores the new
			// ID; a first import from 0 skips the clear.
			if (tmpID != 0 && m_userID != tmpID) {
				tmpID = m_userID;
				Clear();
				m_userID = tmpID;
			}

			m_style.Name = m_userID.ToString();
			// For a separate object that represents the current user, the shared user data is
			// copied in first; keys present in param still overwrite those values in the loop
			// below.
			if (this != Work.userData && isMe) {
				// 自分自身の値を優先
				Work.userData.CopyTo(this);
			}
		}

		foreach (var value in param) {
			switch (value.Key) {
			case "player_id":
				m_playerID = value.GetString();
				break;
			case "user_name":
			case "name":
				m_name = value.GetString();
				break;
			case "comment":
				m_comment = value.GetString();
				break;
			case "level":
				m_level = value.GetInt();
				break;
			case "style":
				value.Export(m_style.Import);
				break;
			case "max_hp":
				m_lifeMax = value.GetInt();
				break;
			case "offense_para":
				m_offense = value.GetInt();
				break;
			case "defense_para":
				m_defense = value.GetInt();
				break;
			case "critical_para":
				m_critical = value.GetInt();
				break;
			case "follow_num":
				m_followCount = value.GetInt();
				break;
			case "follower_num":
				m_followerCount = value.GetInt();
				break;
			case "max_follower":
				m_maxFollowerCount = value.GetInt();
				break;
			case "friend_status":
				// Goes through the property setter rather than the field, so Work's friend list is
				// updated too.
				friendStatus = value.GetInt();
				break;
			case "follow_status":
				followStatus = value.GetInt();
				break;
			}
		}
		// Masking runs after the loop, so it also covers a comment copied in from the shared user
		// data.
		m_comment = NgWord.mask(m_comment, NgWord.MatchType.CHAT, false, true);
	}
	/// <summary>
	/// ユーザーID
	/// </summary>
	/// <value>The user I.</value>
	public int userID {
		get { return m_userID; }
	}
	/// <summary>
	/// プレイヤーID
	/// </summary>
	/// <value>The user I.</value>
	public virtual string playerID {
		get { return m_playerID; }
		protected set { m_playerID = value; }
	}
	/// <summary>
	/// 名前
	/// </summary>
	/// <value>The name.</value>
	public string name {
		get { return m_name; }
	}
	/// <summary>
	/// コメント
	/// </summary>
	/// <value>The comment.</value>
	public string comment {
		get { return m_comment; }
	}
	/// <summary>
	/// レベル
	/// </summary>
	/// <value>The level.</value>
	public int level {
		get { return m_level; }
	}
	/// <summary>
	/// スタイル
	/// </summary>
	/// <value>The style.</value>
	public AvatarContext style {
		get { return m_style; }
	}
	/// <summary>
	/// ライフ限界値
	/// </summary>
	public int lifeMax {
		get { return m_lifeMax; }
	}
	/// <summary>
	/// 攻撃力
	/// </summary>
	public int offense {
		get { return m_offense; }
	}
	/// <summary>
	/// 防御力
	/// </summary>
	public int defense {
		get { return m_defense; }
	}
	/// <summary>
	/// クリティカル率
	/// </summary>
	public int critical {
		get { return m_critical; }
	}
	/// <summary>
	/// フォロー数
	/// </summary>
	public int followCount {
		get { return m_followCount; }
	}
	/// <summary>
	/// フォロワー数
	/// </summary>
	public int followerCount {
		get { return m_followerCount; }
	}
	/// <summary>
	/// フォロワー可能数
	/// </summary>
	public int maxFollowerCount {
		get { return m_maxFollowerCount; }
	}
	/// <summary>
	/// フレンドフラグ
	/// </summary>
	public bool isFriend
	{
		// True when the stored status is 1 or the user is already in Work.friends.
		get { return m_friendStatus == 1 || Work.friends.IsFriend(m_userID); }
		set { friendStatus = value ? 1 : 0; }
	}
	/// <summary>
	/// フォローフラグ
	/// </summary>
	public bool isFollow
	{
		get { return m_followStatus == UserState.FOLLOW || m_followStatus == UserState.FRIEND || Work.follows.IsFollow(userID); }
		set {
			// Following this user raises their follower count. FOLLOWER becomes FRIEND and NONE
			// becomes FOLLOW, each with m_followerCount + 1; other states are left unchanged.
			if (value) {
				switch (m_followStatus) {
				case UserState.FOLLOWER:
					m_followerCount++;
					followStatus = UserState.FRIEND;
					break;
				case UserState.NONE:
					m_followerCount++;
					followStatus = UserState.FOLLOW;
					break;
				}
			}
			else {
				// Unfollowing reverses it: FOLLOW goes to NONE and FRIEND to FOLLOWER, each
				// lowering m_followerCount by one.
				switch (m_followStatus) {
				case UserState.FOLLOW:
					m_followerCount--;
					followStatus = UserState.NONE;
					break;
				case UserState.FRIEND:
					m_followerCount--;
					followStatus = UserState.FOLLOWER;
					break;
				}
			}
		}
	}
	/// <summary>
	/// フォロワーフラグ
	/// </summary>
	public bool isFollower
	{
		get { return m_followStatus == UserState.FOLLOWER || m_followStatus == UserState.FRIEND || Work.followers.IsFollower(userID); }
		set {
			// Mirror of isFollow acting on m_followCount: FOLLOW becomes FRIEND and NONE becomes
			// FOLLOWER, each adding one.
			if (value) {
				switch (m_followStatus) {
				case UserState.FOLLOW:
					m_followCount++;
					followStatus = UserState.FRIEND;
					break;
				case UserState.NONE:
					m_followCount++;
					followStatus = UserState.FOLLOWER;
					break;
				}
			}
			else {
				// Clearing reverses it: FOLLOWER goes to NONE and FRIEND to FOLLOW, each
				// subtracting one.
				switch (m_followStatus) {
				case UserState.FOLLOWER:
					m_followCount--;
					followStatus = UserState.NONE;
					break;
				case UserState.FRIEND:
					m_followCount--;
					followStatus = UserState.FOLLOW;
					break;
				}
			}
		}
	}
	/// <summary>
	/// 自分かどうか
	/// </summary>
	public bool isMe { get { return m_userID == Work.userData.userID; } }
	/// <summary>
	/// フレンドステータス
	/// </summary>
	public int friendStatus {
		get { return m_friendStatus; }
		set {
			// The shared lists are left alone for the current user's own object; the value is
			// stored in every case.
			if (!isMe) {
				switch (value) {
				case 0:
					if (Work.friends.IsFriend(m_userID)) {
						Work.friends.Remove(m_userID);
					}
					break;
				case 1:
					// Only a MemberData can be added to the friend list; values other than 0 and 1
					// only change the stored status.
					var md = this as MemberData;
					if (md != null && !Work.friends.IsFriend(m_userID)) {
						Work.friends.Add(md);
					}
					break;
				}
			}
			m_friendStatus = value;
		}
	}
	/// <summary>
	/// フォローステータス
	/// </summary>
	public int followStatus {
		get { return m_followStatus; }
		set {
			if (!isMe) {
				// Each state makes the follows and followers lists agree with it: NONE removes
				// from both, FOLLOW keeps only follows, FOLLOWER keeps only followers, and FRIEND
				// adds to both. Adding needs a MemberData, while removing works for any user.
				var md = this as MemberData;
				switch (value) {
				case UserState.NONE:
					if (Work.follows.IsFollow(m_userID)) {
						Work.follows.Remove(m_userID);
					}
					if (Work.followers.IsFollower(m_userID)) {
						Work.followers.Remove(m_userID);
					}
					break;
				case UserState.FOLLOW:
					if (md != null && !Work.follows.IsFollow(m_userID)) {
						Work.follows.Add(md);
					}
					if (Work.followers.IsFollower(m_userID)) {
						Work.followers.Remove(m_userID);
					}
					break;
				case UserState.FOLLOWER:
					if (Work.follows.IsFollow(m_userID)) {
						Work.follows.Remove(m_userID);
					}
					if (md != null && !Work.followers.IsFollower(m_userID)) {
						Work.followers.Add(md);
					}
					break;
				case UserState.FRIEND:
					if (md != null) {
						if (!Work.follows.IsFollow(m_userID)) {
							Work.follows.Add(md);
						}
						if (!Work.followers.IsFollower(m_userID)) {
							Work.followers.Add(md);
						}
					}
					break;
				}
			}
			m_followStatus = value;
		}
	}
	
	/// <summary>
	/// 装備セットから値をコピー
	/// </summary>
	/// <param name="equip">Equip I.</param>
	public void SetEquipDeck(EquipDeck equip)
	{
		// Takes offense, defense, critical and the style from the given set.
		m_offense = equip.offense;
		m_defense = equip.defense;
		m_critical = equip.critical;
		equip.style.CopyTo(style);
	}
}
