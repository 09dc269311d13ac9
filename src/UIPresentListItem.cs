/*
 * One row of the present list. Init loads the layout once and wires its buttons, and SetData fills
 * the text, button state and thumbnail for a PresentData. Button presses go to callbacks the owner
 * supplies. Clear and Received set the receive callback to null, so later taps do nothing.
 */
using UnityEngine;
using System;

public class UIPresentListItem : UIListItem
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] EquipThumb m_equipThumb;
	[SerializeField] ItemThumbnail m_itemThumb;
	
	PresentData m_data;
	Action<UIPresentListItem> m_onReceive;
	Action<PresentData> m_detailCallback;
	
	public void Init(UIControl control, Action<PresentData> callback)
	{
		// Only the first call wires the handlers; later calls keep the earlier callbacks.
		if(m_layout.isLoaded) {
			return;
		}
		m_onReceive = null;
		m_detailCallback = callback;
		
		m_layout.control = control;
		m_layout.interactiveInView = true;
		m_layout.Load(m_layout.lwfName, false);
		
		m_layout.AddButtonReleaseHandler("in_hit_btn_get", () => {
			if(m_onReceive != null)
			{
				m_onReceive(this);
			}
		});

		m_layout.AddButtonReleaseHandler("in_hit_present_image", OnDetail);
		// When the placeholder image movie fires this event, it is hidden and both thumbnails move
		// to its global position. y is negated to change from layout coordinates to Unity local
		// coordinates.
		m_layout.SetMovieEventHandler(
			"_root.present_item.present_image",
			null, null, null, null,
			m => {
				m.alpha = 0;
				
				var p = m.parent.LocalToGlobal(new LWF.Point(m.x,m.y));
				Utility.SetLocalXY(m_equipThumb.transform, p.x, -p.y);
				Utility.SetLocalXY(m_itemThumb.transform, p.x, -p.y);
			},
			null, null);

		this.width = m_layout.lwf.width;
		this.height = m_layout.lwf.height;
	}
	
	public void Clear()
	{
		m_data = null;
		m_onReceive = null;
	}
	
	public void SetData(PresentData data, Action<UIPresentListItem> onReceive)
	{
		m_data = data;
		m_onReceive = onReceive;

		m_layout.SetText(
			"_root.present_item.txt_time_limit",
			data.limit.ToString("yyyy/M/d H:mまで")
		);

		// A count is added only above one; for example, num 3 gives "Name×3".
		var cntStr = m_data.num > 1 ? ("×" + m_data.num) : string.Empty;
		m_layout.SetText("_root.present_item.txt_item_name", m_data.itemName + cntStr);
		m_layout.SetText("_root.present_item.txt_content", m_data.message);
		// ID 0 marks a present as received, so its get button plays "off".
		if(m_data.presentID == 0)
		{
			m_layout.GotoAndPlayMovie("_root.present_item.btn_get_base", "off", false);
		}
		else
		{
			m_layout.GotoAndPlayMovie("_root.present_item.btn_get_base", "on", false);
		}

		// Equipment wins over an item ID. If there is neither, the thumbnails are left as they
		// were.
		if(m_data.equip != null)
		{
			m_equipThumb.gameObject.SetActive(true);
			m_equipThumb.SetEquip(m_data.equip);
			m_itemThumb.Clear();
			m_itemThumb.gameObject.SetActive(false);
		}
		else if(m_data.itemID != 0)
		{
			m_equipThumb.Clear();
			m_equipThumb.gameObject.SetActive(false);
			m_itemThumb.gameObject.SetActive(true);
			m_itemThumb.SetItem(m_data.itemID,ItemThumbnail.Type.Item);
		}
	}
	
	public void Received()
	{
		m_layout.GotoAndPlayMovie("btn_get", "get_end", false);
		m_onReceive = null;
	}
	
	public PresentData data
	{
		get{return m_data;}
	}
	
	void OnDetail()
	{
		if(m_detailCallback != null)
		{
			m_detailCallback(m_data);
		}
	}
}
