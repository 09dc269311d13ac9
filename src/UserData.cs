/*
 * The logged-in player's data, built on MemberData. Import reads the player's fields from a server
 * result, resets the stamina clock, merges inventory counts, and then fires the player-ID and
 * update events. Currencies live in the same item dictionary and are read by item kind. Stamina is
 * not stored as a live value: stamina and staminaRecoverSecond work it out from the last received
 * value plus staminaGetDelta, which Work.Update advances.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ログイン中のプレイヤーの情報 (Work.userData).
/// 通貨類は所持アイテムとして持つ (アイテムID = CSDEF.ITEM の KIND_*).
/// </summary>
public class UserData : MemberData
{
	public delegate void UpdateCallback(UserData userData);

	/// <summary>
	/// Import の後に呼ばれる
	/// </summary>
	public event UpdateCallback updateCallbacks;
	/// <summary>
	/// プレイヤーIDが変わった時に呼ばれる
	/// </summary>
	public event Action<string> updatePlayerIdCallbacks;

	private Dictionary<int, int> m_items = new Dictionary<int, int>();	// アイテムID -> 所持数
	private int m_exp;
	private int m_expNext;
	private int m_stamina;
	private int m_staminaMax;
	private int m_staminaRecoverSecond;		// 受信時点で次の1回復までの秒数
	private int m_staminaInterval;			// 1回復にかかる秒数
	private int m_costArms;
	private int m_costProtector;
	private int m_maxEquipNum;
	private int m_friendMax;
	private int m_paymentTotal;
	private int m_paymentLimit;

	/// <summary>
	/// スタミナ受信からの経過時間 (Work.Update が加算する)
	/// </summary>
	public TimeSpan staminaGetDelta { get; set; }
	public int friendNum { get; set; }
	/// <summary>
	/// セット中の武器
	/// </summary>
	public readonly WeaponData weapon = new WeaponData();

	public override void Import(CommandResult param)
	{
		// The old ID is saved before the base import, so a change can be detected afterwards.
		string playerID = m_playerID;
		base.Import(param);

		foreach (var value in param) {
			switch (value.Key) {
			case "exp":						m_exp = value.GetInt();				break;
			case "next_exp":				m_expNext = value.GetInt();			break;
			// Receiving stamina restarts the elapsed-time count that the stamina properties use.
			case "stamina":					m_stamina = value.GetInt(); staminaGetDelta = TimeSpan.Zero;	break;
			case "max_stamina":				m_staminaMax = value.GetInt();		break;
			case "stamina_recover_second":	m_staminaRecoverSecond = value.GetInt();	break;
			case "stamina_interval":		m_staminaInterval = value.GetInt();	break;
			case "cost_arms":				m_costArms = value.GetInt();		break;
			case "cost_protector":			m_costProtector = value.GetInt();	break;
			case "max_equip_num":			m_maxEquipNum = value.GetInt();		break;
			case "friend_num":				friendNum = value.GetInt();			break;
			case "max_friend":				m_friendMax = value.GetInt();		break;
			case "payment_total":			m_paymentTotal = value.GetInt();	break;
			case "payment_limit":			m_paymentLimit = value.GetInt();	break;
			case "item_list":
				foreach (CommandResult item in value.GetChildren()) {
					// Each listed item overwrites its count. Items not in the list keep their old
					// counts.
					m_items[item.GetInt("item_id")] = item.GetInt("num");
				}
				break;
			}
		}

		if (playerID != m_playerID && updatePlayerIdCallbacks != null) updatePlayerIdCallbacks(m_playerID);
		if (updateCallbacks != null) updateCallbacks(this);
	}

	public void SetUserName(string name) { m_name = name; }
	public void SetComment(string comment) { m_comment = comment; }

	/// <summary>
	/// This returns the live dictionary, so changes made by the caller change this player's
	/// inventory.
	/// </summary>
	public Dictionary<int, int> GetItemList() { return m_items; }
	public int GetItemNum(int itemID)
	{
		int num;
		// An item the player has never had counts as 0.
		return m_items.TryGetValue(itemID, out num) ? num : 0;
	}
	public void SetItemNum(int itemID, int num) { m_items[itemID] = num; }

	public int ruby { get { return GetItemNum(CSDEF.ITEM.KIND_STONE); } }
	public int reainforcePt { get { return GetItemNum(CSDEF.ITEM.KIND_REINFORCE_POINT); } }
	public int medal { get { return GetItemNum(CSDEF.ITEM.KIND_MEDAL); } }
	public int worker { get { return GetItemNum(CSDEF.ITEM.KIND_WORKER); } set { SetItemNum(CSDEF.ITEM.KIND_WORKER, value); } }
	public int ticketGold { get { return GetItemNum(CSDEF.ITEM.KIND_GOLD_TICKET); } }

	public int exp { get { return m_exp; } }
	public int expNext { get { return m_expNext; } }
	public int costArms { get { return m_costArms; } }
	public int costProtector { get { return m_costProtector; } }
	public int maxEquipNum { get { return m_maxEquipNum; } }
	public int friendMax { get { return m_friendMax; } }
	public int paymentTotal { get { return m_paymentTotal; } }
	public int paymentLimit { get { return m_paymentLimit; } }
	public int staminaMax { get { return m_staminaMax; } }

	/// <summary>
	/// 受信してからの経過時間で回復したスタミナ
	/// </summary>
	public int stamina {
		get {
			double elapsed = staminaGetDelta.TotalSeconds;
			// Before the first recovery is due, or when stamina is full or the interval is not
			// positive, the received value is returned unchanged.
			if (m_stamina >= m_staminaMax || m_staminaInterval <= 0 || elapsed < m_staminaRecoverSecond) return m_stamina;
			// With stamina 5, a maximum of 10, the first recovery in 30 seconds, an interval of 60
			// seconds and 100 seconds elapsed, the result is 5 + 1 + (int)(70 / 60) = 7, capped at
			// 10.
			return Math.Min(m_staminaMax, m_stamina + 1 + (int)((elapsed - m_staminaRecoverSecond) / m_staminaInterval));
		}
	}
	/// <summary>
	/// 次の1回復までの秒数 (満タンなら 0)
	/// </summary>
	public int staminaRecoverSecond {
		get {
			if (stamina >= m_staminaMax || m_staminaInterval <= 0) return 0;
			double elapsed = staminaGetDelta.TotalSeconds - m_staminaRecoverSecond;
			// Before the first recovery, this returns the seconds left rounded up: 10 seconds
			// elapsed against 30 gives 20.
			if (elapsed < 0) return (int)Math.Ceiling(-elapsed);
			// With the same figures and 100 seconds elapsed, 70 % 60 = 10, so 60 - 10 = 50 seconds
			// remain.
			return m_staminaInterval - (int)(elapsed % m_staminaInterval);
		}
	}
}
