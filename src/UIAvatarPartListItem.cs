/*
 * One slot of the avatar part list; it holds the shown equip and delegates display and hit testing
 * to its EquipThumb.
 */
using UnityEngine;

public class UIAvatarPartListItem : MonoBehaviour
{
	[SerializeField]
	private EquipThumb m_thumb;
	private EquipMaster m_equip = null;
	public EquipMaster equip
	{
		get
		{
			return m_equip;
		}
	}

	/// <summary>
	/// リストを消す
	/// </summary>
	public void Clear()
	{
		// A cleared slot reports a null equip.
		m_equip = null;

		m_thumb.Clear();
	}

	/// <summary>
	/// リストアイテムにデータを貼る
	/// </summary>
	public void SetEquip(EquipMaster equip)
	{
		m_equip = equip;

		m_thumb.SetEquip(equip);
	}

	public bool Contains(Vector2 pos)
	{
		return m_thumb.Contains(pos);
	}
}
