/*
 * List row for boss, rank or room selection. Init loads the layout once and lets the observer take
 * control of it. SetInfo or SetAreaRank fill the row and call Refresh, which adds the buttons for
 * the current type and plays the matching layout movies. Button taps go back to the observer as
 * SelectBattle, CreateRoom, EnterPassword or SelecteRoom. Rows are reused, so Init and the
 * per-type button registration guard against doing work twice.
 */
using UnityEngine;

/// <summary>
/// ボス選択 / ランク選択 / ルーム選択リストの1行
/// </summary>
public class UIBattleSelectItem : UIListItem
{
	/// <summary>
	/// 行の種類
	/// </summary>
	public enum ItemType
	{
		Open,		// ボス (選ぶとルーム一覧へ)
		New,		// ルームを新しく作る
		Someone,	// 誰かのルームに参加する
	}

	[SerializeField] LWFObjectEx m_layout;

	IBattleBossList m_observer;
	ItemType m_type;
	/// <summary>
	/// One flag per ItemType, indexed by its int value, so the array length must match the enum's
	/// member count.
	/// </summary>
	bool[] m_registered = new bool[3];
	BattleInfo m_battleInfo;
	BattleRoomInfo m_roomInfo;
	BattleAreaInfo m_areaInfo;
	int m_rank;
	int m_rankStatus;

	public BattleInfo battleInfo { get { return m_battleInfo; } }
	public BattleRoomInfo roomInfo { get { return m_roomInfo; } }
	public BattleAreaInfo areaInfo { get { return m_areaInfo; } }
	public int rank { get { return m_rank; } }

	/// <summary>
	/// 初期化 (再利用される行は呼ばれない)
	/// </summary>
	public void Init(IBattleBossList observer)
	{
		m_observer = observer;
		// A reused row keeps its loaded layout and handlers, and only the observer is replaced.
		// The handler lambdas read m_observer at tap time, so they reach the new observer.
		if (m_layout.isLoaded) return;

		m_layout.Load(m_layout.lwfName, false);
		m_layout.interactiveInView = true;
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
		observer.UnderControl(m_layout);
	}

	/// <summary>
	/// The button of a row is named after what it does, and is added once the row's type is
	/// known: "in_hit_btn_select" (boss / rank), "in_hit_btn_create" and "in_hit_btn_password"
	/// (new room / passcode search), "in_hit_btn_join".
	/// </summary>
	void RegisterButton()
	{
		// Handlers are added once per type. A row switched between types keeps the handlers of
		// each, each bound to a different button name.
		if (m_registered[(int)m_type]) return;
		m_registered[(int)m_type] = true;

		switch (m_type)
		{
			case ItemType.Open:		m_layout.AddButtonReleaseHandler("in_hit_btn_select", () => m_observer.SelectBattle(this));	break;
			case ItemType.New:
				m_layout.AddButtonReleaseHandler("in_hit_btn_create", () => m_observer.CreateRoom(this));
				m_layout.AddButtonReleaseHandler("in_hit_btn_password", () => m_observer.EnterPassword(this));
				break;
			case ItemType.Someone:	m_layout.AddButtonReleaseHandler("in_hit_btn_join", () => m_observer.SelecteRoom(this));		break;
		}
	}

	public void Clear()
	{
		// Type and rank keep their values.
		m_battleInfo = null;
		m_roomInfo = null;
		m_areaInfo = null;
	}

	/// <summary>
	/// ボス / ルームの情報をセット
	/// </summary>
	public void SetInfo(BattleInfo battleInfo, ItemType type, BattleRoomInfo roomInfo = null)
	{
		m_battleInfo = battleInfo;
		m_type = type;
		m_roomInfo = roomInfo;
		// Clearing the area info makes Refresh take the boss or room path.
		m_areaInfo = null;
		Refresh();
	}

	/// <summary>
	/// エリアのランクをセット (status 1:挑戦可 2:未クリア 3:全クリア)
	/// </summary>
	public void SetAreaRank(BattleAreaInfo areaInfo, int rank, int status)
	{
		m_areaInfo = areaInfo;
		m_rank = rank;
		m_rankStatus = status;
		// Area rows drop boss and room data and use the Open type, so their button is
		// in_hit_btn_select.
		m_battleInfo = null;
		m_roomInfo = null;
		m_type = ItemType.Open;
		Refresh();
	}

	public void Refresh()
	{
		// Until Init has loaded the layout, setting info only stores data: nothing is drawn and no
		// buttons are added.
		if (!m_layout.isLoaded) return;
		RegisterButton();

		// Area info takes precedence over battle info. With neither set, only the final layout
		// update runs.
		if (m_areaInfo != null)
		{
			m_layout.GotoAndPlayMovie("_root", "rank", false);
			m_layout.SetRankMovie("rank_icn", m_rank);
			// Status is formatted as two digits, so status 3 plays status_03.
			m_layout.GotoAndPlayMovie("rank_state", string.Format("status_{0:D2}", m_rankStatus), false);
		}
		else if (m_battleInfo != null)
		{
			// Stamina defaults to the boss's cost, and a room's own cost replaces it for Someone
			// rows.
			int stamina = m_battleInfo.useStamina;
			switch (m_type)
			{
				case ItemType.Open:
					m_layout.GotoAndPlayMovie("_root", "boss", false);
					m_layout.SetNumberMovie("_root.room_counter", m_battleInfo.roomCount);
					m_layout.GotoAndPlayMovie("icn_new", m_battleInfo.status == BattleInfo.Status.NEW ? "visible" : "invisible", false);
					m_layout.GotoAndPlayMovie("icn_clear", m_battleInfo.status == BattleInfo.Status.CLEAR ? "visible" : "invisible", false);
					break;

				case ItemType.New:
					m_layout.GotoAndPlayMovie("_root", "new_room", false);
					break;

				case ItemType.Someone:
					m_layout.GotoAndPlayMovie("_root", "room", false);
					// Someone rows need a non-null roomInfo, since its fields are read here.
					m_layout.SetText("txt_room_owner", m_roomInfo.name);
					m_layout.SetNumberMovie("_root.member_counter", m_roomInfo.userNum);
					m_layout.SetNumberMovie("_root.member_max_counter", m_roomInfo.userMax);
					// The passcode icon shows only for rooms with a non-empty password.
					m_layout.GotoAndPlayMovie("icn_password", string.IsNullOrEmpty(m_roomInfo.password) ? "invisible" : "visible", false);
					stamina = m_roomInfo.useStamina;
					break;
			}
			m_layout.SetText("txt_boss_name", m_battleInfo.name);
			m_layout.SetRankMovie("rank_icn", m_battleInfo.rank);
			m_layout.SetNumberMovie("_root.stamina_counter", stamina);
		}
		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
	}
}
