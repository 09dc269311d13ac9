/*
 * A full-screen reveal for one reward. AppperRewardItem loads the layout, plays the appear
 * animation and fills in the rarity, thumbnail and name. It ends through Finish, either when the
 * animation sends "end" or when the screen is tapped.
 */
using System;
using UnityEngine;

/// <summary>
/// レアな報酬を大きく見せる演出. 終わるかタップで閉じてコールバックを呼ぶ.
/// </summary>
public class UIRewardItemView : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] EquipThumb m_equipThumb;
	[SerializeField] ItemThumbnail m_itemThumb;

	Action m_callback;

	public void AppperRewardItem(BtResult.Item item, Action callback)
	{
		m_callback = callback;

		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddEventHandler("end", (m, b) => Finish());
		m_layout.AddButtonReleaseHandler("in_hit_touch_screen", Finish);
		m_layout.GotoAndPlayMovie("_root", "appear");
		m_layout.GotoAndPlayMovie("rarity_icn_set", Work.db.GetRarity(item.rarity).label);

		m_equipThumb.gameObject.SetActive(item.equip != null);
		m_itemThumb.gameObject.SetActive(item.equip == null);
		if (item.equip != null)
		{
			m_equipThumb.SetEquip(item.equip);
			m_layout.SetText("txt_item_name", item.equip.name);
		}
		else
		{
			MasterItem master;
			m_itemThumb.SetItem(item.id, ItemThumbnail.Type.Item);
			// If the ID is missing from the master table, the name is left empty.
			m_layout.SetText("txt_item_name", Work.db_master.item.TryGetValue(item.id, out master) ? master.name : string.Empty);
		}
	}

	void Finish()
	{
		// Both the end event and a tap can reach Finish, but clearing the callback means it runs
		// at most once.
		if (m_callback != null)
		{
			m_callback();
			m_callback = null;
		}
		Destroy(gameObject);
	}
}
