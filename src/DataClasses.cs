/*
 * Holds client-side records parsed from server command results: weapons, items and bulletin-board
 * chat entries. Each Import walks the key/value pairs of a CommandResult and copies only the keys
 * it recognises, ignoring the rest. ChatLog can also build its own local entries through its
 * constructors, and it masks imported text with NgWord.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rarities = System.Collections.Generic.List<RarityData>;

// 武器
public class WeaponStock
{
	public int serialNo;
	public int weaponID;
	public string name;
	public int level;
	public int attack;
	public int status;			// 購入済みかどうか(0:未所有 1:装備中 2:所持中)
	public DateTime launchTime;

	/// <summary>
	/// status の値 (CSDEF.WEAPON の STATUS_*)
	/// </summary>
	public enum WeaponStatus
	{
		Constructed = CSDEF.WEAPON.STATUS_BUILD,	// 建築中
		Completed = CSDEF.WEAPON.STATUS_COMPLETE,	// 建築済み
		Selected = CSDEF.WEAPON.STATUS_READY,		// 選択中
		Prepare = CSDEF.WEAPON.STATUS_FIRE,			// 出撃準備
		Running = CSDEF.WEAPON.STATUS_USED,			// 出撃中
	}
	
	public WeaponStock() { Clear(); }

	public void Clear()
	{
		weaponID = 0;
		serialNo = 0;
		name = string.Empty;
		level = attack = status = 0;
		launchTime = DateTime.MinValue;
	}
	
	/// <summary>
	/// Does not call Clear first, so any field whose key is missing from param keeps whatever value
	/// it held before this call.
	/// </summary>
	public void Import(CommandResult param)
	{
		foreach (ComValue value in param)
		{
			switch (value.Key)
			{
			case "weapon_serial_no":	serialNo	= value.GetInt();		break;
			case "weapon_id":			weaponID	= value.GetInt();		break;
			case "name":				name		= value.GetString();	break;
			case "level":				level		= value.GetInt();		break;
			// The server's param value is what gets stored as attack.
			case "param":				attack		= value.GetInt();		break;
			case "status":				status		= value.GetInt();		break;
			case "launch_time":			launchTime	= value.GetDate();		break;
			default: break;
			}
		}
	}
}


// アイテム
public class ItemData
{
	private int m_itemID;				// アイテムのID
	private string m_name;				// アイテムの名前
	private string m_description;		// アイテムの説明
	private int m_rarity;				// アイテムのレア度
	private int m_num;					// 所持数量
	private bool m_isNew;				// 新規取得分かどうか
	
	public ItemData() { Clear(); }

	public void Clear()
	{
		m_itemID = 0;
		m_name = string.Empty;
		m_description = string.Empty;
		// Defaults rarity to the id of the first entry in Work.db.rarities; since the constructor
		// calls Clear, that table must be loaded and non-empty before any ItemData is created.
		m_rarity = Work.db.rarities[0].id;
	}
	
	public void Import(CommandResult param)
	{
		Clear();

		foreach (ComValue value in param)
		{
			switch (value.Key)
			{
			case "item_id":			m_itemID = value.GetInt();			break;
			case "name":			m_name = value.GetString();			break;
			case "description":		m_description = value.GetString();	break;
			case "rarity":			m_rarity = value.GetInt();			break;
			case "num":				m_num = value.GetInt();				break;
			case "is_new":			m_isNew = value.GetBool();			break;
			default: break;
			}
		}
	}
	
	public int itemID { get { return m_itemID; } }				// アイテムのID
	public string name { get { return m_name; } }				// アイテムの名前
	public string description {									// アイテムの説明
		get {
			// Filled lazily: an empty description is looked up in the master item table by
			// m_itemID and cached in the field, so later reads skip the lookup.
			if (string.IsNullOrEmpty(m_description)) {
				m_description = Work.db_master.item[m_itemID].description;
			}
			return m_description;
		}
	}
	public int rarity { get { return m_rarity; } }				// アイテムのレア度
	public int num { get { return m_num; } }					// 所持数量
	public bool isNew { get { return m_isNew; } }				// 新規取得分かどうか
}


// 掲示板ログ
public class ChatLog
{
	public const string commentIDKey = "comment_id";
	
	public enum Type {
		Message = 0,
		Stamp = 1,
		System = 2,
	}

	// メンバー
	private int m_commentID;		// コメント ID
	private int m_prevCommentID;	// 新しい順に並んでいるコメント順序ID。
	private ChatLog.Type m_type;	// コメントの種類。
	private int m_userID;			// コメントしたユーザの ID
	private int m_systemID;			// システムメッセージの種類 0 以外のときはシステム以外のパラメータは取得できない。
	private int m_stampID;			// スタンプ以外のときは取得できない。
	
	private string m_name;			// コメントしたユーザの名前
	private string m_message;		// 本文
	private DateTime m_time;		// ログ受信時間
	
	public ChatLog()
	{
		m_time = DateTime.Now;
		m_message = string.Empty;
	}
	
	/// <summary>
	/// Builds a local system entry numbered one past the previous comment, e.g. prevCommentID 41
	/// gives commentID 42.
	/// </summary>
	public ChatLog(int prevCommentID, int systemID)
	{
		m_type = Type.System;
		m_systemID = systemID;
		m_time = DateTime.Now;
		m_commentID = prevCommentID + 1;
		m_prevCommentID = prevCommentID;
		m_message = string.Empty;
	}
	
	public ChatLog(int userID, string name, int prevCommentID, string msg, int stampID)
	{
		m_userID = userID;
		m_stampID = stampID;
		m_name = name;
		m_time = DateTime.Now;
		m_commentID = prevCommentID + 1;
		m_prevCommentID = prevCommentID;
		m_message = (msg != null) ? msg : string.Empty;
		m_type = (m_stampID != 0 ? Type.Stamp : Type.Message);
	}
	
	public void Import(CommandResult param)
	{
		// Resets ids and text so keys absent from this result become zero or empty; m_time is not
		// reset and keeps the constructor's DateTime.Now when created is missing.
		m_commentID		= m_prevCommentID	= m_userID
						= m_systemID		= m_stampID			= 0;
		m_message		= m_name			= string.Empty;
		foreach (ComValue value in param) {
			switch (value.Key) {
			case commentIDKey:			m_commentID		= value.GetInt();	break;
			case "pre_comment_id":		m_prevCommentID	= value.GetInt();	break;
			case "user_id":				m_userID		= value.GetInt();	break;
			case "system_id":			m_systemID		= value.GetInt();	break;
			case "stamp_id":			m_stampID		= value.GetInt();	break;
			case "body":				m_message		= value.GetString();break;
			case "name":				m_name			= value.GetString();break;
			case "created":				m_time			= value.GetDate();	break;
			default: break;
			}
		}

		// System id wins over stamp id: systemID 3 with stampID 7 gives System, systemID 0 with
		// stampID 7 gives Stamp, and both zero give Message.
		if (m_systemID != 0) {
			m_type = Type.System;
		} else {
			m_type = (m_stampID != 0 ? Type.Stamp : Type.Message);
		}

		// Masking runs after all fields are read, so imported name and body are kept only in their
		// masked form.
		m_name = NgWord.mask(m_name, NgWord.MatchType.NAME, true, true);
		m_message = NgWord.mask(m_message, NgWord.MatchType.CHAT, true, true);
	}
	
	// メンバーはすべてプロパティでアクセス
	public int commentID { get { return m_commentID; } }
	public int prevCommentID { get { return m_prevCommentID; } }
	public ChatLog.Type type { get { return m_type; } }
	public int userID { get { return m_userID; } }
	public int systemID { get { return m_systemID; } }
	public int stampID { get { return m_stampID; } }
	public string message { get { return m_message; } }
	public DateTime time { get { return m_time; } }
	public string username { get { return m_name; } }
	
	/// <summary>
	/// Comparison delegates for List.Sort: Compare orders by commentID ascending, InvCompare
	/// descending.
	/// </summary>
	public static int Compare(ChatLog x, ChatLog y) { return x.commentID.CompareTo(y.commentID); }
	public static int InvCompare(ChatLog x, ChatLog y) { return y.commentID.CompareTo(x.commentID); }
}
