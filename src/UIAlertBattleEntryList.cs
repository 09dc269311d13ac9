/*
 * Screen listing rooms with an active alert. Start loads the layout, builds a Someone row per room
 * in Work.alertInfo with boss data from master, and shows an empty message when no rows exist.
 * Choosing a row checks control and stamina, then hides this screen and opens the equipment
 * screen, which re-shows it on return. Back runs the close callback once and destroys the screen.
 */
using System;
using UnityEngine;

/// <summary>
/// 救援要請 (アラート) が出ているルームの一覧. 選ぶと装備選択から参加する.
/// </summary>
public class UIAlertBattleEntryList : MonoBehaviour, IBattleBossList
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIScrollList m_scrollList;
	[SerializeField] UIControl m_control;
	[SerializeField] GameObject m_itemPref;
	[SerializeField] GameObject m_equipPref;
	[SerializeField] GameObject m_staminaPopupPrefab;
	[SerializeField] TextMesh m_emptyMsg;

	Action m_closeCallback;

	public static UnityEngine.Object Create(GameObject prefab, Action closeCallback)
	{
		var list = Utility.Instantiate<UIAlertBattleEntryList>(prefab);
		list.m_closeCallback = closeCallback;
		return list;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.GotoAndPlayMovie("kyojin_list_title", "alert");
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

		Work.alertInfo.Trim();
		foreach (var room in Work.alertInfo)
		{
			var battleInfo = new BattleInfo();
			BossInfoData master;
			// A room whose boss id is missing from master still gets a row, with a default
			// BattleInfo.
			if (Work.db_master.battle.TryGetValue(room.bossSelectID, out master))
			{
				master.CopyTo(battleInfo);
			}

			var item = Utility.Instantiate<UIBattleSelectItem>(m_itemPref);
			item.Init(this);
			item.SetInfo(battleInfo, UIBattleSelectItem.ItemType.Someone, room);
			m_scrollList.AddItem(item);
		}

		if (m_emptyMsg != null)
		{
			m_emptyMsg.gameObject.SetActive(m_scrollList.Count == 0);
		}
	}

	public void Back()
	{
		TransitionManager.Inst.InitLeaveTransition(gameObject);
		if (m_closeCallback != null)
		{
			m_closeCallback();
			// Cleared so the callback fires at most once.
			m_closeCallback = null;
		}
		Destroy(gameObject);
	}

	public void UnderControl(LWFObjectEx layout)
	{
		layout.control = m_control;
	}

	public void SelectBattle(UIBattleSelectItem item)
	{
	}

	public void CreateRoom(UIBattleSelectItem item)
	{
	}

	public void SelecteRoom(UIBattleSelectItem item)
	{
		// Taps are ignored while another control owns input.
		if (!m_control.hasControl)
		{
			return;
		}

		if (Work.userData.stamina < item.roomInfo.useStamina)
		{
			// Too little stamina opens the recovery popup instead of entering.
			UIStRecoveryPopup.Create(m_staminaPopupPrefab);
			return;
		}

		TransitionManager.Inst.InitLeaveTransition(gameObject);
		gameObject.SetActive(false);
		// The screen is deactivated rather than destroyed, so the equip screen's return action can
		// show it again.
		UIBattleEntryEquip.Create(m_equipPref, item.battleInfo, item.roomInfo, () => gameObject.SetActive(true));
	}

	public void EnterPassword(UIBattleSelectItem item)
	{
	}
}
