/*
 * Lets the player choose the sort order and direction for one list page. Create reads that page's
 * current setting, the buttons edit m_setting, and Refresh redraws the order buttons. Only OK
 * stores the setting for the page, saves it and calls the changed callback once before closing.
 * Close alone calls neither SetSetting nor Save.
 */
using System;
using UnityEngine;

/// <summary>
/// 装備一覧の並び順ポップアップ. OK でページごとの設定に保存する.
/// </summary>
public class UIEquipSort : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	SortType m_type;
	string m_pageName;
	EquipSortSettings m_setting;
	Action m_changed;

	public static UIEquipSort Create(GameObject prefab, SortType type, string pageName, Action changed)
	{
		var ui = Utility.Instantiate<UIEquipSort>(prefab);
		ui.m_type = type;
		ui.m_pageName = pageName;
		ui.m_changed = changed;
		ui.m_setting = Work.sortSettingsList.GetSetting(pageName);
		return ui;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_ok", OnOk);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
		m_layout.AddButtonReleaseHandler("in_hit_btn_oder_updown", () => { m_setting.bAscending = !m_setting.bAscending; Refresh(); });

		// 並び順ボタンの名前は EquipSortSettings.sortLabel と同じ ("in_hit_btn_lv" など)
		foreach (EquipOrder order in Enum.GetValues(typeof(EquipOrder)))
		{
			if (IsUsable(order))
			{
				// The loop variable is copied so that each handler keeps its own order.
				EquipOrder o = order;
				m_layout.AddButtonReleaseHandler("in_hit_" + Label(o), () => { m_setting.order = o; Refresh(); });
			}
		}
		Refresh();
	}

	/// <summary>
	/// Offense is hidden for protector lists, Defense for arms, and AlbumNo everywhere except the
	/// album; all other orders are usable.
	/// </summary>
	bool IsUsable(EquipOrder order)
	{
		switch (order)
		{
			case EquipOrder.Offense:	return m_type != SortType.Protector && m_type != SortType.AvatarProtector;
			case EquipOrder.Defense:	return m_type != SortType.Arms;
			case EquipOrder.AlbumNo:	return m_type == SortType.Album;
		}
		return true;
	}

	string Label(EquipOrder order)
	{
		var s = m_setting;
		s.order = order;
		return s.sortLabel;
	}

	void Refresh()
	{
		foreach (EquipOrder order in Enum.GetValues(typeof(EquipOrder)))
		{
			// Unusable orders are hidden, the current order is marked active, and the rest show as
			// normal.
			m_layout.GotoAndPlayMovie(Label(order), !IsUsable(order) ? "invisible" : (order == m_setting.order ? "active" : "normal"));
		}
		m_layout.GotoAndPlayMovie("btn_oder_updown", m_setting.bAscending ? "oder_down" : "oder_up");
	}

	void OnOk()
	{
		Work.sortSettingsList.SetSetting(m_pageName, m_setting);
		Work.sortSettingsList.Save(m_pageName);
		if (m_changed != null)
		{
			m_changed();
			m_changed = null;
		}
		Close();
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
