/*
 * Keeps one shared MemberData per user id in a reference-counted bank and builds the social lists
 * on top of it: friends, friend rooms, follows, yells, follow bonuses, battle alerts and member
 * sort orders. Lists that hold members take a reference with UserBank.Get when a member enters and
 * give it back with UserBank.Release through their Clear, Remove, Import or finalizer paths; the
 * bank evicts a user once the count reaches zero. Member list imports take the new references
 * before releasing the old ones. The comparers order members by one key and fall back to a fixed
 * chain of keys.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// ユーザバンク
public static class UserBank
{
	/// <summary>
	/// Bank entry pairing a MemberData with the number of Get calls not yet matched by a Release.
	/// </summary>
	private class Cache
	{
		public readonly int userID;
		public readonly MemberData data;
		private int m_refNum;
		
		public Cache(int userID, MemberData data)
		{
			this.userID = userID;
			this.data = data;
		}
		
		public void Ref() { m_refNum++; }
		public void Unref() { m_refNum--; }
		public int RefCount() { return m_refNum; }
	}

	/// <summary>
	/// The player's own record; when it is set, a Get for its id that finds no bank entry stores
	/// this instance instead of creating a new one, so every list showing the player shares it.
	/// </summary>
	public static MemberData me;
	/// <summary>
	/// Keyed by user id; an entry lives while its reference count stays above zero, and every
	/// access takes this lock.
	/// </summary>
	private static Dictionary<int, Cache> m_cache = new Dictionary<int, Cache>();
	
	/// <summary>
	/// Returns the cached record for userID, creating an empty one if absent, and adds one
	/// reference on every path; each call must be balanced by one Release.
	/// </summary>
	public static MemberData Get(int userID)
	{
		lock (m_cache) {
			Cache cache;
			if (!m_cache.TryGetValue(userID, out cache)) {
				MemberData memberData = (me != null && me.userID == userID) ? me : (new MemberData(userID));
				cache = new Cache(userID, memberData);
				m_cache[userID] = cache;
			}
			
			cache.Ref();
			return cache.data;
		}
	}
	
	/// <summary>
	/// Reads user_id (0 when missing) to find or create the entry, then imports param into the
	/// shared record, so every holder of that user sees the new values.
	/// </summary>
	public static MemberData Get(CommandResult param)
	{
		int userID = param.GetInt("user_id", 0);
		lock (m_cache) {
			Cache cache;
			if (!m_cache.TryGetValue(userID, out cache)) {
				MemberData memberData = (me != null && me.userID == userID) ? me : (new MemberData(userID));
				cache = new Cache(userID, memberData);
				m_cache[userID] = cache;
			}

			cache.data.Import(param);
			cache.Ref();
			return cache.data;
		}
	}
	
	/// <summary>
	/// Registers a record the caller built. If the id is already cached with a different instance,
	/// a warning is logged and the cached one is referenced and returned, so callers should use the
	/// return value rather than data.
	/// </summary>
	public static MemberData Get(MemberData data)
	{
		lock (m_cache) {
			Cache cache;
			if (!m_cache.TryGetValue(data.userID, out cache)) {
				cache = new Cache(data.userID, data);
				m_cache[data.userID] = cache;
			} else if (cache.data != data) {
				Debug.LogWarning("UserBank: other data register");
			}
			
			cache.Ref();
			return cache.data;
		}
	}
	
	/// <summary>
	/// Drops one reference and evicts the entry at zero or below; an id not in the bank is ignored.
	/// Lookup is by userID, so releasing any instance with that id counts against the cached entry.
	/// </summary>
	public static void Release(MemberData memberData)
	{
		lock (m_cache) {
			Cache cache = null;
			if (m_cache.TryGetValue(memberData.userID, out cache)) {
				cache.Unref();
				if (cache.RefCount() <= 0) {
					m_cache.Remove(memberData.userID);
				}
			}
		}
	}

	/// <summary>
	/// Releases and then nulls the caller's variable, so a second call on the same variable does
	/// nothing instead of releasing twice.
	/// </summary>
	public static void SafeRelease(ref MemberData memberData)
	{
		if (memberData != null) {
			Release(memberData);
			memberData = null;
		}
	}

	public static int Count { get { lock (m_cache) { return m_cache.Count; } } }

	/// <summary>
	/// Runs func for each entry with its reference count while holding the lock; a func that makes
	/// the bank add or evict an entry changes the dictionary mid-enumeration, which throws.
	/// </summary>
	public static void Inspect(Action<MemberData, int> func)
	{
		lock (m_cache) {
			foreach (var i in m_cache.Values) {
				func(i.data, i.RefCount());
			}
		}
	}
}

// Yell 用
public class YellData
{
	public int yellID;						// Yell の ID
	public MemberData user;					// 情報のユーザー
	public string message;					// メッセージの本文
	public DateTime date;					// 発言日時
	public int receiverID;					// 対象のユーザーID

	protected int m_friendStatus;			// 選択中のプレイヤーとフレンドかどうか（0:まだ / 1:はい）
	protected int m_followStatus;			// フォロー状態を表します
											//	1 - 情報のユーザーは、BrowseMemberのユーザーをフォローしています
											//	2 - 情報のユーザーは、BrowseMemberのユーザーにフォローされています
											//	3 - 双方向にフォローしています

	public void Clear()
	{
		// Gives back the bank reference that Import took. The friend and follow status fields are
		// not reset here; Import overwrites them only when their keys are present.
		if (user != null) UserBank.Release(user);

		yellID = 0;
		user = null;
		message = string.Empty;
		date = DateTime.MinValue;
	}
	
	public void Import(CommandResult param)
	{
		Clear();
		// Takes a reference on the sender's shared record and refreshes it from the same result
		// before the yell's own fields are read.
		user = UserBank.Get(param);

		foreach (ComValue value in param) {
			switch (value.Key) {
			case "yell_id":			yellID = value.GetInt();		break;
			case "message":			message = value.GetString();	break;
			case "friend_status":	m_friendStatus = value.GetInt();	break;
			case "follower_status":	m_followStatus = value.GetInt();	break;
			case "created":			date = value.GetDate();			break;
			default: break;
			}
		}
	}

	//=============================================================

	public int userID { get { return user != null ? user.userID : 0; } }	// ユーザーのID

	public bool isFriend														// フレンドかどうか
	{
		get {
			// True if the result said friend or if Work.friends holds the user, so setting false
			// does not hide a user that the friend list still contains.
			return m_friendStatus == 1 || Work.friends.IsFriend(userID);
		}
		set {
			m_friendStatus = value ? 1 : 0;
		}
	}

	public bool isFollow														// 情報のユーザーは、BrowseMemberのユーザーをフォローしています
	{
		get {
			// Also true whenever Work.follows lists the user, whatever the local status says.
			return m_followStatus == 1 || m_followStatus == 3 || Work.follows.IsFollow(userID);
		}
		// m_followStatus works as two bits, 1 for following and 2 for followed. Setting true turns
		// 0 into 1 and 2 into 3; setting false turns 1 into 0 and 3 into 2; any other value is
		// left unchanged.
		set {
			if (value) {
				switch (m_followStatus) {
				case 0: m_followStatus = 1; break;
				case 2: m_followStatus = 3; break;
				}
			} else {
				switch (m_followStatus) {
				case 1: m_followStatus = 0; break;
				case 3: m_followStatus = 2; break;
				}
			}
		}
	}

	public bool isFollower														// 情報のユーザーは、BrowseMemberのユーザーにフォローされています
	{
		get {
			return m_followStatus == 2 || m_followStatus == 3 || Work.followers.IsFollower(userID);
		}
		// Same scheme on the followed bit: true turns 0 into 2 and 1 into 3, false turns 2 into 0
		// and 3 into 1.
		set {
			if (value) {
				switch (m_followStatus) {
				case 0: m_followStatus = 2; break;
				case 1: m_followStatus = 3; break;
				}
			} else {
				switch (m_followStatus) {
				case 2: m_followStatus = 0; break;
				case 3: m_followStatus = 1; break;
				}
			}
		}
	}
}

// フレンドリスト
public class FriendList : IEnumerable<MemberData>
{
	private List<MemberData> m_list;
	private bool m_isLoaded;

	public FriendList()
	{
		m_list = new List<MemberData>();
		m_isLoaded = false;
	}

	/// <summary>
	/// The finalizer releases bank references, so it runs on the GC finalizer thread; UserBank
	/// locks its Dictionary for every access.
	/// </summary>
	~FriendList()
	{
		m_list.ForEach(UserBank.Release);
	}

	// ================================================
	// implementContainer
	// ================================================
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return m_list.GetEnumerator();
	}

	/// <summary>
	/// Releases every held reference before emptying the list; friendNum and m_isLoaded are left as
	/// they were.
	/// </summary>
	public void Clear()
	{
		m_list.ForEach(UserBank.Release);
		m_list.Clear();
	}

	/// <summary>
	/// New entries are fetched before the old list is released, so users present in both lists
	/// never drop to zero references and are never evicted in between. The new list is put in
	/// place at the end: a member whose friend_status adds him to this list while he is imported
	/// goes to the old one, and is not listed twice.
	/// </summary>
	public void Import(CommandResult[] friendParams)
	{
		List<MemberData> oldList = m_list;
		List<MemberData> list = new List<MemberData>();

		MemberData memberData;
		foreach (CommandResult param in friendParams) {
			memberData = UserBank.Get(param);
			memberData.Import(param);
			list.Add(memberData);
		}
		m_list = list;
		oldList.ForEach(UserBank.Release);
		// The shared friend count follows the imported list size, and Count reads that shared
		// value rather than m_list.
		Work.userData.friendNum = m_list.Count;
		m_isLoaded = true;
	}
	
	/// <summary>
	/// Appends and takes one bank reference with no duplicate check, so adding the same user twice
	/// needs two removals, each releasing one reference.
	/// </summary>
	public void Add(MemberData member)
	{
		m_list.Add(member);
		UserBank.Get(member);
		Work.userData.friendNum = m_list.Count;
	}
	
	public void Remove(MemberData member)
	{
		// Matches by userID rather than by instance, removing only the first matching entry and
		// releasing one reference.
		MemberData target = m_list.Find(i => (i.userID == member.userID));
		if (target != null) {
			m_list.Remove(target);
			UserBank.Release(target);
			Work.userData.friendNum = m_list.Count;
		}
	}
	
	public void Remove(int userID)
	{
		MemberData target = m_list.Find(i => (i.userID == userID));
		if (target != null) {
			m_list.Remove(target);
			UserBank.Release(target);
			Work.userData.friendNum = m_list.Count;
		}
	}

	// ================================================
	// implementContainer
	// ================================================
	public MemberData this[int index] { get {
		// An out-of-range index logs a warning and returns null instead of throwing.
		if (index < 0 || index >= m_list.Count) {
			Debug.LogWarning("FriendIndex error. " + index);
			return null;
		}
		return m_list[index];
	}}

	public MemberData Get(int userID)
	{
		return m_list.Find(i => (i.userID == userID));
	}

	public bool IsFriend(int userID)
	{
		return m_list.FindIndex(i => (i.userID == userID)) >= 0;
	}
	
	/// <summary>
	/// Import, Add and Remove keep friendNum equal to the list size; Clear does not update it.
	/// </summary>
	public int Count { get { return Work.userData.friendNum; } }
	public int Max { get { return Work.userData.friendMax; } }
	public bool isLoaded { get { return m_isLoaded; } }

	public IEnumerator<MemberData> GetEnumerator()
	{
		return m_list.GetEnumerator();
	}
}

// フレンド鯖
public class FriendRoom : IEnumerable<MemberData>
{
	public const string chatIDKey = "chat_id";
	private int m_chatID;					// ルームのID
	private List<MemberData> m_memberList;	// メンバーリスト

	// 仲間リスト用
	private string m_roomName;				// ルームの名前
	/// <summary>
	/// Compared with DateTime.Now by roomListNeedUpdate; DateTime.MinValue makes a refresh due at
	/// once.
	/// </summary>
	private DateTime m_roomTimestamp;		// 有効なデータかどうかのタイムスタンプ
	/// <summary>
	/// Destroyed and nulled by Clear.
	/// </summary>
	private UnityEngine.Object m_roomRequest;		// 対象とするメールリクエストのペイロード

	// コンストラクタ
	public FriendRoom()
	{
		m_memberList = new List<MemberData>();
		m_roomTimestamp = DateTime.MinValue;
	}

	~FriendRoom()
	{
		m_memberList.ForEach(UserBank.Release);
	}

	// 更新通知
	public event Action<FriendRoom> updated;

	// ================================================
	// implementContainer
	// ================================================
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return m_memberList.GetEnumerator();
	}

	// コピー
	public void CopyTo(FriendRoom dst)
	{
		dst.m_chatID = m_chatID;
		dst.m_memberList.ForEach(UserBank.Release);
		dst.m_memberList.Clear();
		dst.m_memberList.AddRange(m_memberList);
		// dst now holds the same MemberData instances, so each needs its own bank reference; Get
		// by userID adds one to the entry that this room's own reference keeps alive.
		dst.m_memberList.ForEach(i => { UserBank.Get(i.userID); });
		dst.m_roomTimestamp = m_roomTimestamp;
		if (dst.updated != null) {
			dst.updated(dst);
		}
	}

	// 破棄
	public void Clear()
	{
		// Releases each member's reference and destroys the request object if there is one;
		// subscribers to updated are kept.
		m_chatID = 0;
		m_roomName = string.Empty;
		m_memberList.ForEach(UserBank.Release);
		m_memberList.Clear();
		m_roomTimestamp = DateTime.MinValue;

		if (m_roomRequest != null) {
			UnityEngine.Object.Destroy(m_roomRequest);
			m_roomRequest = null;
		}
	}

	public void Import(CommandResult param)
	{
		int oldChatID = m_chatID;
		// A changed id with a nonzero previous one means a different room: Clear runs and the new
		// id is restored. E.g. m_chatID 10 and chat_id 12 clears and keeps 12, while a previous id
		// of 0 or an unchanged id only refreshes members.
		if (param.TryGetInt(chatIDKey, ref m_chatID) && m_chatID != oldChatID && oldChatID != 0) {
			oldChatID = m_chatID;
			Clear();
			m_chatID = oldChatID;
		}

		m_roomName = string.Empty;
		param.TryGetString("room_name", ref m_roomName);
		// New members are fetched before the old references are released, so users in both lists
		// keep a positive count and their shared records survive.
		List<MemberData> oldMemberList = m_memberList;
		m_memberList = new List<MemberData>();

		// メンバーの取得
		CommandResult[] memberListParams = param.GetChildren("member_list");
		foreach (CommandResult member in memberListParams) {
			MemberData memberdata = UserBank.Get(member);
			m_memberList.Add(memberdata);
		}
		oldMemberList.ForEach(UserBank.Release);

		// Subscribers are notified only after the new name and member list are in place.
		if (updated != null) updated(this);
	}
	
	// ================================================
	// implementContainer
	// ================================================
	public int chatID { get { return m_chatID; } }
	public string roomName { get { return m_roomName; } }					// ルームの名前
	
	public bool Contains(int userID)
	{
		return m_memberList.FindIndex(i => (i.userID == userID)) >= 0;
	}
	
	public MemberData Get(int userID)
	{
		return m_memberList.Find(i => (i.userID == userID));
	}
	
	public MemberData this[int index] { get {
			if (index < 0 || index >= m_memberList.Count) {
				Debug.LogWarning("FriendIndex error. " + index);
				return null;
			}
			return m_memberList[index];
		}
	}
	
	public int Count { get { return m_memberList.Count; } }
	public int Max { get { return 5; } }

	// ルームリストの取得が必要かどうか
	public bool roomListNeedUpdate()
	{
		// True once the stored timestamp is in the past, including the DateTime.MinValue left by
		// the constructor or Clear.
		return (m_roomTimestamp < DateTime.Now);
	}

	// ================================================
	// implementContainer
	// ================================================
	public IEnumerator<MemberData> GetEnumerator()
	{
		return m_memberList.GetEnumerator();
	}
}

// フォローリスト
public class FollowList : IEnumerable<MemberData>
{
	private List<MemberData> m_list;
	private bool m_isLoaded;

	public FollowList()
	{
		m_list = new List<MemberData>();
		m_isLoaded = false;
	}

	~FollowList()
	{
		m_list.ForEach(UserBank.Release);
	}

	// ================================================
	// implementContainer
	// ================================================
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return m_list.GetEnumerator();
	}

	public void Clear()
	{
		m_list.ForEach(UserBank.Release);
		m_list.Clear();
	}

	/// <summary>
	/// Same swap as the friend list: new references first, old ones released afterwards; no follow
	/// count is updated here.
	/// </summary>
	public void Import(CommandResult[] followParams)
	{
		List<MemberData> oldList = m_list;
		List<MemberData> list = new List<MemberData>();

		MemberData memberData;
		foreach (CommandResult param in followParams) {
			memberData = UserBank.Get(param);
			memberData.Import(param);
			list.Add(memberData);
		}
		m_list = list;
		oldList.ForEach(UserBank.Release);
		m_isLoaded = true;
	}
	
	/// <summary>
	/// Takes one reference without a duplicate check, so each Add needs its own Remove.
	/// </summary>
	public void Add(MemberData member)
	{
		m_list.Add(member);
		UserBank.Get(member);
	}
	
	public void Remove(MemberData member)
	{
		MemberData target = m_list.Find(i => (i.userID == member.userID));
		if (target != null) {
			m_list.Remove(target);
			UserBank.Release(target);
		}
	}
	
	public void Remove(int userID)
	{
		MemberData target = m_list.Find(i => (i.userID == userID));
		if (target != null) {
			m_list.Remove(target);
			UserBank.Release(target);
		}
	}

	// ================================================
	// implementContainer
	// ================================================
	public MemberData this[int index] { get {
			if (index < 0 || index >= m_list.Count) {
				Debug.LogWarning("FriendIndex error. " + index);
				return null;
			}
			return m_list[index];
	}}
	
	public MemberData Get(int userID)
	{
		return m_list.Find(i => (i.userID == userID));
	}
	
	public bool IsFollow(int userID)
	{
		return m_list.FindIndex(i => (i.userID == userID)) >= 0;
	}
	
	public bool IsFollower(int userID)
	{
		return m_list.FindIndex(i => (i.userID == userID)) >= 0;
	}
	
	/// <summary>
	/// Unlike FriendList.Count, this is the live list size.
	/// </summary>
	public int Count { get { return m_list.Count; } }
	public bool isLoaded { get { return m_isLoaded; } }

	public IEnumerator<MemberData> GetEnumerator()
	{
		return m_list.GetEnumerator();
	}
}

// フォローボーナスリスト
public class FollowBonusList : IEnumerable<FollowBonusList.FollowBonus> {
	//フォローボーナス
	public class FollowBonus {
		public int 		id			= 0;		// ボーナスID
		public int 		followerNum	= 0;		// 必要フォロワー数
		public int 		kind		= 0;		// タイプ
		public int		effectValue	= 0;		// 数値
		public string 	effectName;				// "LP+5"等
		
		public FollowBonus(CommandResult param) {
			foreach(ComValue value in param) {
				switch(value.Key) {
				case "bonus_id":		id = value.GetInt();			break;
				case "follower_num":	followerNum = value.GetInt();	break;
				case "kind":			kind = value.GetInt();			break;
				case "value":			effectValue	= value.GetInt();	break;
				default: break;
				}
			}
			// Builds the label from the kind's name and the value, e.g. a kind named ATK with
			// value 3 gives ATK+3.
			effectName = Work.db.GetFollowerBonusKind(kind).name + "+" + effectValue;
		}

		// 必要フォロワー数を満たしているかどうか
		public bool isEnable { get { return (followerNum <= Work.userData.followerCount); } }
	}
	
	private List<FollowBonus> m_list;
	
	public FollowBonusList() {
		m_list = new List<FollowBonus>();
	}
	
	// ================================================
	// implementContainer
	// ================================================
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return m_list.GetEnumerator();
	}
	
	public void Import(CommandResult[] bonusParams) {
		// Each import replaces the whole list and keeps the server's order.
		m_list.Clear();
		
		FollowBonus followBonus;
		foreach( CommandResult param in bonusParams ) {
			followBonus = new FollowBonus(param);
			m_list.Add(followBonus);	
		}
	}
	
	// 確定で次に追加する予定のボーナス
	public FollowBonus Next(int followerCount) {
		// Returns the first bonus in import order whose threshold exceeds followerCount, or null
		// if none does. E.g. thresholds 10, 50 and 100 with a count of 50 give the 100 entry; this
		// is the nearest bonus only when the list is sorted by follower_num ascending.
		return m_list.Find( i => (i.followerNum > followerCount) );
	}

	// ================================================
	// implementContainer
	// ================================================
	public IEnumerator<FollowBonus> GetEnumerator()
	{
		return m_list.GetEnumerator();
	}

	public int Count { get { return m_list.Count; } }
}

// アラート販売情報
public class AlertInfo : IEnumerable<BattleRoomInfo>
{
	private List<BattleRoomInfo> m_list;
	
	public AlertInfo()
	{
		m_list = new List<BattleRoomInfo>();
	}
	
	// ================================================
	// implementContainer
	// ================================================
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return m_list.GetEnumerator();
	}
	
	public void Clear()
	{
		m_list.Clear();
	}
	
	public void Import(CommandResult param)
	{
		// Only battle_list is read; earlier entries are dropped first, and each child becomes a
		// new BattleRoomInfo appended in order.
		Clear();
        foreach (ComValue value in param)
		{
            switch (value.Key)
			{
			case "battle_list":
				foreach (CommandResult battle in value.GetChildren())
				{
					BattleRoomInfo tmp = new BattleRoomInfo();
					tmp.Import(battle);
					m_list.Add(tmp);
                }
                break;
			}
        }
    }

	// 削除しても良い条件
	// ・ユーザー数が 0 以下
	// ・バトルルーム ID が 0 以下
	// ・バトル終了している
	public void Trim()
	{
		// Null entries are removed as well.
		m_list.RemoveAll( i => (i == null || i.roomID <= 0 || i.userNum <= 0 || i.isEnded) );
	}
	
	// ================================================
	// implementContainer
	// ================================================
	public IEnumerator<BattleRoomInfo> GetEnumerator()
	{
		return m_list.GetEnumerator();
	}
	
	public int Count { get { return m_list.Count; } }
}

// MemberSortSettings
public struct MemberSortSettings {
	private const string kOrderKey = "MemberSortSet.order";

	public MemberOrder	order;
	/// <summary>
	/// Not persisted by Load or Save.
	/// </summary>
	public bool			bAscending;

	//------------------------------------------------------
	
	public void Load() { order = (MemberOrder)PlayerPrefs.GetInt(kOrderKey, (int)order); }
	/// <summary>
	/// Only order is stored; Load keeps the current order when no value has been saved yet.
	/// </summary>
	public void Save() { PlayerPrefs.SetInt(kOrderKey, (int)order); }
	
	//------------------------------------------------------
	
	public string sortLabel { get {
		// Level and any value without its own case both map to btn_lv.
		switch(order) {
		case MemberOrder.Level:
		default: return "btn_lv";
		case MemberOrder.Power: return "btn_max_power";
		case MemberOrder.Rank: return "btn_rank";
		case MemberOrder.Follow: return "btn_follow";
		case MemberOrder.Follower: return "btn_follower";
		case MemberOrder.LoginTime: return "btn_login";
		}
	} }
}

// ================================================
//	MemberSortBase
// ================================================
public class MemberSortBase : IComparer<MemberData>
{
	public MemberSortBase( bool bReverse )
	{
		// UVal is returned when a's key is smaller and DVal when it is larger. Without reverse
		// UVal is 1, so larger keys come first: logins 5 and 9 give Compare = 1 and the 9 sorts
		// ahead. bReverse flips both signs.
		UVal = bReverse ? -1 : 1;
		DVal = UVal * -1;
	}

	public int UVal { get; private set; }	// Sort include reverce
	public int DVal { get; private set; }	// Sort include reverce

	public virtual int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
		
		// Tie-break chain: login, rank, total power, level, then follower count; members equal on
		// all five compare as 0.
		if		(a.login		<	b.login)		{	tmp = UVal;		}
		else if	(a.login		>	b.login)		{	tmp = DVal;		}
		else if	(a.rank			<	b.rank)			{	tmp = UVal;		}
		else if	(a.rank			>	b.rank)			{	tmp = DVal;		}
		else if	(a.totalPower	<	b.totalPower)	{	tmp = UVal;		}
		else if	(a.totalPower	>	b.totalPower)	{	tmp = DVal;		}
		else if	(a.level		<	b.level)		{	tmp = UVal;		}
		else if	(a.level		>	b.level)		{	tmp = DVal;		}
		else if	(a.followerCount<	b.followerCount){	tmp = UVal;		}
		else if	(a.followerCount>	b.followerCount){	tmp = DVal;		}
		
		return tmp;
	}
}

// ================================================
//	LoginMemberSort
// ================================================
public class LoginMemberSort : MemberSortBase, IComparer<MemberData>
{
	public LoginMemberSort( bool bReverse ) : base(bReverse) { }
	
	public override int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
		
		if		(a.login		<	b.login)		{	tmp = UVal;		}
		else if	(a.login		>	b.login)		{	tmp = DVal;		}
		
		// Ties on login fall to the base chain, which compares login again before moving on to
		// rank.
		if(tmp == 0) { tmp = base.Compare(a, b); }
		return tmp;
	}
}

// ================================================
//	FollowMemberSort
// ================================================
public class FollowMemberSort : MemberSortBase, IComparer<MemberData>
{

	public FollowMemberSort( bool bReverse ) : base(bReverse) { }

	public override int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
		
		if		(a.followCount	<	b.followCount)	{	tmp = UVal;		}
		else if	(a.followCount	>	b.followCount)	{	tmp = DVal;		}
		
		// Equal follow counts fall back to the base chain starting with login; follow count is not
		// part of that chain.
		if(tmp == 0) { tmp = base.Compare(a, b); }
		return tmp;
	}
}

// ================================================
//	FollowerMemberSort
// ================================================
public class FollowerMemberSort : MemberSortBase, IComparer<MemberData>
{

	public FollowerMemberSort( bool bReverse ) : base(bReverse) { }
	
	public override int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
		
		if		(a.followerCount<	b.followerCount){	tmp = UVal;		}
		else if	(a.followerCount>	b.followerCount){	tmp = DVal;		}
		
		// Ties fall back to the base chain, where follower count is the last key.
		if(tmp == 0) { tmp = base.Compare(a, b); }
		return tmp;
	}
}

// ================================================
//	RankMemberSort
// ================================================
public class RankMemberSort : MemberSortBase, IComparer<MemberData>
{

	public RankMemberSort( bool bReverse ) : base(bReverse) { }
	
	public override int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
	
		if		(a.rank			<	b.rank)			{	tmp = UVal;		}
		else if	(a.rank			>	b.rank)			{	tmp = DVal;		}
		
		// Equal ranks fall back to the base chain, which compares login before rank.
		if(tmp == 0) { tmp = base.Compare(a, b); }
		return tmp;
	}
}

// ================================================
//	PowerMemberSort
// ================================================
public class PowerMemberSort : MemberSortBase, IComparer<MemberData>
{

	public PowerMemberSort( bool bReverse ) : base(bReverse) { }
	
	public override int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
		
		if		(a.totalPower	<	b.totalPower)	{	tmp = UVal;		}
		else if	(a.totalPower	>	b.totalPower)	{	tmp = DVal;		}
		
		// Equal power falls to the base chain, with login compared first.
		if(tmp == 0) { tmp = base.Compare(a, b); }
		return tmp;
	}
}

// ================================================
//	LevelMemberSort
// ================================================
public class LevelMemberSort : MemberSortBase, IComparer<MemberData>
{

	public LevelMemberSort( bool bReverse ) : base(bReverse) { }

	public override int Compare( MemberData a, MemberData b )
	{
		int tmp		= 0;
	
		if		(a.level		<	b.level)		{	tmp = UVal;		}
		else if	(a.level		>	b.level)		{	tmp = DVal;		}
		
		// Equal levels fall to the base chain: login, rank, power, then level again and follower
		// count.
		if(tmp == 0) { tmp = base.Compare(a, b); }
		return tmp;
	}
}
