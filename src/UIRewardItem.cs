/*
 * A thumbnail for one battle reward. AddRewardItem shows either the equipment or the item
 * thumbnail, keeps the rarity for sorting or display, and leaves the whole object hidden so the
 * result screen can reveal it.
 */
using UnityEngine;

/// <summary>
/// バトル結果の報酬1つのサムネイル (装備かアイテム).
/// </summary>
public class UIRewardItem : MonoBehaviour
{
	[SerializeField] EquipThumb m_equipThumb;
	[SerializeField] ItemThumbnail m_itemThumb;

	int m_reality;

	/// <summary>レア度</summary>
	public int reality { get { return m_reality; } }

	public void AddRewardItem(BtResult.Item item)
	{
		m_reality = item.rarity;
		// Exactly one of the two thumbnails is active: equipment when item.equip is set, otherwise
		// the plain item.
		m_equipThumb.gameObject.SetActive(item.equip != null);
		m_itemThumb.gameObject.SetActive(item.equip == null);
		if (item.equip != null)
		{
			m_equipThumb.SetEquip(item.equip);
		}
		else
		{
			m_itemThumb.SetItem(item.id, ItemThumbnail.Type.Item);
		}
		// 表示は UIResultReward がレイアウトに合わせて出す
		gameObject.SetActive(false);
	}

	public void SetAlpha(float alpha)
	{
		// Alpha is applied to both thumbnails, including the hidden one.
		m_equipThumb.SetAlpha(alpha);
		m_itemThumb.SetAlpha(alpha);
	}
}
