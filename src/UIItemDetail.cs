/*
 * A popup showing one item's name, description, rarity and the count the player owns. Create
 * instantiates the prefab and stores the item ID and an optional close callback before Start runs.
 * Start then loads the layout and fills it from the master item table and the user's inventory.
 * Close runs the callback once and destroys the popup.
 */
using System;
using UnityEngine;

/// <summary>
/// アイテムの詳細ポップアップ (名前 / 説明 / 所持数).
/// </summary>
public class UIItemDetail : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] ItemThumbnail m_thumb;

	int m_itemID;
	Action m_closeCallback;

	public static UIItemDetail Create(int itemID)
	{
		return Create(PrefabCache.Load("UI/Prefabs/ItemDetail"), itemID, null);
	}

	public static UIItemDetail Create(GameObject prefab, int itemID, Action closeCallback = null)
	{
		var ui = Utility.Instantiate<UIItemDetail>(prefab);
		ui.m_itemID = itemID;
		ui.m_closeCallback = closeCallback;
		return ui;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);

		// If the ID is not in the master table, name, description and rarity keep the layout's
		// defaults. The owned count and the thumbnail below are still set.
		MasterItem item;
		if (Work.db_master.item.TryGetValue(m_itemID, out item))
		{
			m_layout.SetText("txt_item_name", item.name);
			m_layout.SetText("txt_item_detail", item.description);
			m_layout.GotoAndPlayMovie("rarity_icn_set", Work.db.GetRarity(item.rarity).label);
		}
		m_layout.SetNumberMovie("_root.item_have_counter", Work.userData.GetItemNum(m_itemID));
		m_thumb.SetItem(m_itemID, ItemThumbnail.Type.Item);
	}

	public void Close()
	{
		// The callback is cleared after it runs, so a second Close cannot call it again.
		if (m_closeCallback != null)
		{
			m_closeCallback();
			m_closeCallback = null;
		}
		Destroy(gameObject);
	}
}
