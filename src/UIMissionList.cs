/*
 * Runs the mission screen, which has two category tabs (1 and 2) and a toggle between unreceived
 * and received missions. Start requests the mission list, and once the response is imported, Init
 * sets up the layout and buttons and shows tab 1. ChangeTab rebuilds every row from Work.homeInfo
 * and updates the counters and empty messages. Rows call Receive to claim a reward and OpenDetail
 * to view it. m_lock holds the pending request or open popup, and while it is a live object,
 * claiming, detail and back are ignored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMissionList : MonoBehaviour {

	[SerializeField] LWFObjectEx m_layout = null;
	[SerializeField] UIControl m_control = null;
	[SerializeField] UIScrollList m_scrollList = null;
	[SerializeField] GameObject m_itemPrefab = null;
	[SerializeField] GameObject m_stagingPrefab = null;
	[SerializeField] GameObject m_equipDetailPrefab = null;
	[SerializeField] GameObject m_itemDetailPrefab = null;
	[SerializeField] TextMesh m_emptyMsgNotClear = null;
	[SerializeField] TextMesh m_emptyMsgClear = null;

	UnityEngine.Object m_lock = null;
	int m_evCategory;
	MissionData m_ReceivingData;
	bool m_bLogMode;

	bool m_bPlayInStartAnim = true;

	private void Init()
	{
		m_scrollList.transform.Translate(0, -UIScreen.difference.y, 0);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2f);

		m_layout.Load(m_layout.lwfName, false);
		// The new badge shows once and its flag is cleared, so it doesn't reappear on the next
		// opening.
		m_layout.GotoAndPlayMovie("icn_new_base", (Work.homeInfo.hasNewEventMission)?"new":"invisible", false);
		Work.homeInfo.hasNewEventMission = false;
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);
		m_layout.AddButtonReleaseHandler("in_hit_event_mission", ()=>{OnChangeTab(1); m_scrollList.ScrollTo(0.0f);});
		m_layout.AddButtonReleaseHandler("in_hit_achievement", ()=>{OnChangeTab(2); m_scrollList.ScrollTo(0.0f);});
		// Both list buttons toggle the received filter, and every tab or filter change scrolls
		// back to the top.
		m_layout.AddButtonReleaseHandler("in_hit_btn_achieve_list", ()=>{OnChangeLogMode(); m_scrollList.ScrollTo(0.0f);});
		m_layout.AddButtonReleaseHandler("in_hit_btn_noachieve_list", ()=>{OnChangeLogMode(); m_scrollList.ScrollTo(0.0f);});

		m_layout.SetText("_root.naviko.txt_tips", Lang.Get(Lang.Mission.MissionAnnounce));

		ChangeTab(1, false);
	}

	IEnumerator Start()
	{
		m_lock = ApiCommand.GetMissionList(gameObject, OnGetMissionListEnd);
		LoadingIcon.Add(m_lock);
		yield break;
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Mission));
	}

	void OnDisable()
	{
		Work.homeInfo.UpdateMissionCount();
	}

	List<MissionData> GetCurrentMissionData(int evCategory)
	{
		List<MissionData> allData = Work.homeInfo.GetMissionList(evCategory);
		if(allData == null)
		{
			return null;
		}

		List<MissionData> data = new List<MissionData>();
		int lastCategory = -1;

		foreach(MissionData i in allData)
		{
			// Keeps only missions whose received state matches the current mode, so log mode lists
			// received ones.
			if(i.isReceived != m_bLogMode) 
			{
				continue;
			}

			// Within one category, cleared missions never set lastCategory, so they all pass. The
			// first uncleared one also passes and then blocks the rest of that category. For
			// category 5 with A cleared and B and C uncleared, A and B are shown and C is skipped.
			if(i.category != lastCategory)
			{
				data.Add(i);
			
				if(!i.isClear)
				{
					lastCategory = i.category;
				}
			}
			else
			{
				continue;
			}
		}

		return data;
	}
	
	public void Receive(MissionData data)
	{
		if(m_lock) return;
		// Only status 1 can be claimed; after a successful claim the entry is set to status 2.
		if(data.status != 1) return;

		m_ReceivingData = data;

		m_lock = ApiCommand.ReceiveMissionReward(gameObject, data.selectID, OnReceiveMissionRewardEnd);
		LoadingIcon.Add(m_lock);
	}

	public void OnChangeTab(int evCategory)
	{
		// Tapping the active tab again does nothing and plays no sound.
		if(m_evCategory == evCategory) return;
		SoundManager.Instance.Se.PlayWithName("se_ui_tabchange");
		ChangeTab(evCategory, m_bLogMode);
	}

	public void ChangeTab(int evCategory, bool bLogMode)
	{
		m_evCategory = evCategory;
		m_bLogMode = bLogMode;

		int maxCount = 0;
		int completedCount = 0;

		string label = Work.db.GetMissionEventCategory(evCategory).label;
		m_layout.GotoAndPlayMovie("_root", label, false);

		List<MissionData> itemDataList = GetCurrentMissionData(evCategory);

		// 表示
		if(itemDataList != null && itemDataList.Count > 0)
		{
			maxCount = itemDataList.Count;

			m_scrollList.gameObject.SetActive(true);
			// Rows are rebuilt from new instances each time. Only the first build plays the row
			// transition; later builds skip it.
			m_scrollList.ClearList(true);
			foreach(MissionData i in itemDataList)
			{
				var it = Utility.Instantiate<UIMissionListItem>(m_itemPrefab);
				if(!m_bPlayInStartAnim) {
					it.GetComponent<UITransition>().skip = true;
				}
				it.SetMission(i, this, m_control, OpenDetail);
				m_scrollList.AddItem(it);
				// maxCount is the number of rows shown, and completedCount is how many of them are
				// cleared.
				if(i.isClear) completedCount++;
			}
			m_bPlayInStartAnim = false;
		}
		else
		{
			m_scrollList.gameObject.SetActive(false);
		}

		// 値を更新
		if(m_bLogMode)
		{
			m_layout.GotoAndPlayMovie("mission_counter_set", "noachieve", false);
			// UpdateLWF runs right after the frame change, so the change is applied before the
			// counter numbers are set.
			m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
			m_layout.SetNumberMovie("_root.mission_counter_set.mission_counter", completedCount, false);
		}
		else
		{
			m_layout.GotoAndPlayMovie("mission_counter_set", "achieve", false);
			m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
			m_layout.SetNumberMovie("_root.mission_counter_set.mission_counter", completedCount, false);
			m_layout.SetNumberMovie("_root.mission_counter_set.mission_max_counter", maxCount, false);
		}
		
		m_layout.GotoAndPlayMovie("btn_achieve_list_set", (m_bLogMode)?"noachieve":"achieve", false);

		// Each empty message belongs to one mode and appears only when that mode shows no rows.
		m_emptyMsgClear.gameObject.SetActive(m_bLogMode && maxCount == 0);
		m_emptyMsgNotClear.gameObject.SetActive(!m_bLogMode && maxCount == 0);
	}

	void OnChangeLogMode()
	{
		ChangeTab(m_evCategory, !m_bLogMode);
	}

	// 受取中
	void OnGetMissionListEnd(CommandResult result, CommandError error)
	{
		// On a failed response Init never runs, so the layout stays unloaded.
		if(result == null || error != null) return;
		Work.Import(result);
		Init();
	}

	void OnReceiveMissionRewardEnd(CommandResult result, CommandError error)
	{
		if(result == null || error != null) return;
		Work.Import(result);
	
		// If the reward has a staging scene, that scene becomes the lock and the mission is marked
		// claimed at once. Otherwise a message popup names the reward, and the mission is marked
		// only when the popup is confirmed.
		m_lock = UIGacha.GachaResultToGachaStaging(m_stagingPrefab, result, 0);
		if(m_lock == null)
		{
			string thumb = string.Empty;
			
			MasterItem item;
			if(Work.db_master.item.TryGetValue(m_ReceivingData.item1ID, out item))
			{
				// The text is the item name, a multiplication sign and the amount; a value of 3
				// gives the name followed by "×3".
				thumb = item.name + "×" + m_ReceivingData.item1Value;
			}
			else
			{
				thumb = "報酬";
			}
			
			CommandResult user = result.GetChild("user");
			// A "user" child in the result selects the equipment message; otherwise the item
			// message is used.
			string msg = Lang.Format((user != null)? Lang.Mission.MissionEquipRewardGet : Lang.Mission.MissionItemRewardGet, thumb);
			m_lock = MessagePopup.Check(msg, ()=>
			{
				// Marks the local entry as claimed and rebuilds the tab, which moves the mission
				// into the received list without a new request.
				m_ReceivingData.status = 2;
				m_ReceivingData.isReceived = true;

				ChangeTab(m_evCategory, m_bLogMode);
			}, Lang.Get(Lang.Mission.MissionRewardTitle), false, true);
		}
		else
		{
			m_ReceivingData.status = 2;
			m_ReceivingData.isReceived = true;

			ChangeTab(m_evCategory, m_bLogMode);
		}
	}

	void OpenDetail(MissionData data)
	{
		if(m_lock == null)
		{
			// A mission with an equip object opens the equipment detail only when that object is
			// EquipData. All other missions open the item detail for item1ID.
			if(data.equip != null)
			{
				EquipData equipData = data.equip as EquipData;
				if(equipData != null)
				{
					m_lock = UIEquipDetail.Create(m_equipDetailPrefab, UIEquipDetail.Type.ShowOnly, equipData);
				}
			}
			else
			{
				m_lock = UIItemDetail.Create(m_itemDetailPrefab, data.item1ID);
			}
		}
	}

	#region button response

	public void Back()
	{
		if(m_lock == null)
		{
			TransitionManager.Inst.InitLeaveTransition(gameObject, true);
			Destroy(gameObject);
		}
	}

	#endregion
}
