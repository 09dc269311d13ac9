/*
 * Lists what a gacha gave, either equipment or items, and calls the end callback when destroyed.
 * Both Create overloads add one row per entry at creation, before Start loads the layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャで手に入ったものの一覧. 閉じると終了コールバックを呼ぶ.
/// </summary>
public class UIGachaResultInfoList : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIScrollList m_scrollList;
	[SerializeField] UIControl m_control;
	[SerializeField] GameObject m_itemPrefab;

	Action m_endCallback;

	public static UIGachaResultInfoList Create(GameObject prefab, List<EquipData> equipList, Action endCallback)
	{
		var list = Utility.Instantiate<UIGachaResultInfoList>(prefab);
		list.m_endCallback = endCallback;
		equipList.ForEach(i => list.m_scrollList.AddItem(UIGachaResultInfoListItem.Create(list.m_itemPrefab, i, list.m_control)));
		return list;
	}

	public static UIGachaResultInfoList Create(GameObject prefab, List<ItemData> itemList, Action endCallback)
	{
		var list = Utility.Instantiate<UIGachaResultInfoList>(prefab);
		list.m_endCallback = endCallback;
		itemList.ForEach(i => list.m_scrollList.AddItem(UIGachaResultInfoListItem.Create(list.m_itemPrefab, i, list.m_control)));
		return list;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_ok", Close);
	}

	/// <summary>
	/// Because this runs from OnDestroy, the callback fires however the object goes away, not only
	/// through the OK button, and only once.
	/// </summary>
	void OnDestroy()
	{
		if (m_endCallback != null)
		{
			m_endCallback();
			m_endCallback = null;
		}
	}

	public void Close()
	{
		TransitionManager.Inst.InitLeaveTransition(gameObject, true);
		Destroy(gameObject);
	}
}
