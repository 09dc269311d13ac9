/*
 * Builds one mission row. SetMission loads the row and counter layouts on first use, picks frames
 * from the mission state and icon, and fills in the texts, reward amount and reward thumbnail. The
 * receive button forwards to the owning UIMissionList, and the reward image calls the detail
 * callback.
 */
using UnityEngine;
using System;
using DetectTouch = Detector<TouchInfo>;

public class UIMissionListItem : UIListItem {
	const string kBaseMc = "_root.comment_history_item";

	[SerializeField] LWFObjectEx m_layout = null;
	[SerializeField] LWFObjectEx m_layoutCounter = null;
	[SerializeField] ItemThumbnail m_itemThumb = null;
	[SerializeField] EquipThumb m_equipThumb = null;

	MissionData m_mission;
	UIMissionList m_observer;
	UnityEngine.Object m_lock = null;

	Action<MissionData> m_detailCallback;
	
	public void SetMission(MissionData data, UIMissionList observer, UIControl control, Action<MissionData> callback)
	{
		m_mission = data;
		m_observer = observer;
		m_detailCallback = callback;
		
		if(!m_layout.isLoaded)
		{
			m_layout.Load(m_layout.lwfName, false);
			m_layout.control = control;
			m_layoutCounter.Load(m_layoutCounter.lwfName, false);
			width = m_layout.lwf.width;
			height = m_layout.lwf.height;
			m_layout.AddButtonReleaseHandler("in_hit_btn_receive", OnReceive);
			m_layout.AddButtonReleaseHandler("in_hit_present_image", OnDetail);
		}
		
		// Cleared and received shows "received", cleared but unreceived shows "normal", and not
		// cleared shows "nonattainment".
		string frameName = (data.isClear)? (data.isReceived)? "received" : "normal" : "nonattainment";
		string frame = "mission";
		string counter = string.Empty;

		// iconID 0, or any value not listed, keeps the "mission" frame with an empty counter
		// label; 1 to 4 pick the event frame and one of four icons.
		switch(data.iconID)
		{
			case 0  : frame = "mission"; break;
			case 1  : frame = "event"; counter = "event_icn_a"; break;
			case 2  : frame = "event"; counter = "event_icn_b"; break;
			case 3  : frame = "event"; counter = "event_icn_c"; break;
			case 4  : frame = "event"; counter = "event_icn_d"; break;
		}
		
		m_layout.GotoAndPlayMovie("btn_receive", frameName, false);
		m_layout.GotoAndPlayMovie("_root.mission_item", frame, false);

		m_layout.GotoAndPlayMovie("_root.mission_item.mission_icn_set", counter, false);

		
		m_layout.SetText("txt_content", data.name);
		m_layout.SetText("txt_name", data.message);
		
		// The amount counter shows only for a positive item1Value.
		if(data.item1Value > 0)
		{
			m_layoutCounter.gameObject.SetActive(true);
			m_layoutCounter.SetNumberMovie("_root.material_have_counter", data.item1Value, false);
		}
		else
		{
			m_layoutCounter.gameObject.SetActive(false);
		}
		
		// Both thumbnails start hidden. Type 1 shows an item when item1ID is nonzero, type 2 shows
		// equipment when one is set, and type 4 shows a fixed item id with the counter hidden.
		// Other types show no thumbnail.
		m_itemThumb.gameObject.SetActive(false);
		m_equipThumb.gameObject.SetActive(false);
		if(m_mission.item1Type == 1)
		{
			if(m_mission.item1ID != 0)
			{
				m_itemThumb.gameObject.SetActive(true);
				m_itemThumb.SetItem(m_mission.item1ID, ItemThumbnail.Type.Item);
			}
		}
		else if(m_mission.item1Type == 2)
		{
			if(m_mission.equip != null)
			{
				m_equipThumb.gameObject.SetActive(true);
				m_equipThumb.SetEquip(m_mission.equip);
			}
		}
		else if(m_mission.item1Type == 4)
		{
			// ナビ
			m_layoutCounter.gameObject.SetActive(false);
			m_itemThumb.gameObject.SetActive(true);
			m_itemThumb.SetItem(1000, ItemThumbnail.Type.Item);
		}
		
		// Applies the frame and text changes to both layouts right away.
		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
		m_layoutCounter.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
	}
	
	void OnReceive()
	{
		// Receive on the list still checks the lock and the status before sending any request.
		if(m_observer != null && m_mission != null)
		{
			m_observer.Receive(m_mission);
		}
	}

	void OnDetail()
	{
		if(m_detailCallback != null)
			m_detailCallback(m_mission);
	}
}
