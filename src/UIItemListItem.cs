/*
 * One row of the item list. Init loads the layout, wires the tap area and takes the row's size
 * from the layout; SetData then fills in the name with the held count and the thumbnail. A tap
 * hands the stored item back through the callback given to Init.
 */
using UnityEngine;

/// <summary>
/// キットが持ってるアイテムリストのリストアイテムコンポーネント
/// </summary>
public class UIItemListItem : UIListItem {

	//------------------------------------------------------------------------------------------------------------------------
	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private ItemThumbnail m_itemThumb;

	private MasterItem m_item;

	private System.Action<MasterItem> m_detailCallback;

	public void Init(UIControl control, System.Action<MasterItem> callback)
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_present_image", OnDetail);
		m_layout.control = control;

		m_detailCallback = callback;

		// The size is read from the layout loaded just above, so the Load call must come first.
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
	}

	public void Clear()
	{
		m_item = null;		
	}

	public void SetData(MasterItem item)
	{
		m_item = item;

		// The count is read from user data at this moment; this row does not update it later.
		string txt = Lang.Format(Lang.Ranking.Reward, m_item.name, Work.userData.GetItemNum(m_item.itemID));
		m_layout.SetText("_root.present_item.txt_item_name", txt);

		m_itemThumb.gameObject.SetActive(true);
		m_itemThumb.SetItem(m_item.itemID, ItemThumbnail.Type.Item);
	}

	private void OnDetail()
	{
		// After Clear, the callback receives null.
		if (m_detailCallback != null) m_detailCallback(m_item);
	}
}
