/*
 * A popup for choosing the member list sort order. Create copies the saved order from
 * Work.memberSortSettings into m_order. Each order button changes only that local copy and redraws
 * the highlight. OnOk writes the copy back, saves it and fires the changed callback once. Close
 * discards the choice.
 */
using System;
using UnityEngine;

/// <summary>
/// メンバー一覧の並び順ポップアップ.
/// </summary>
public class UIMemberSort : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	MemberOrder m_order;
	Action m_changed;

	public static UIMemberSort Create(GameObject prefab, Action changed)
	{
		var ui = Utility.Instantiate<UIMemberSort>(prefab);
		ui.m_changed = changed;
		ui.m_order = Work.memberSortSettings.order;
		return ui;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_ok", OnOk);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);

		// 並び順ボタンの名前は MemberSortSettings.sortLabel と同じ ("in_hit_btn_lv" など)
		foreach (MemberOrder order in Enum.GetValues(typeof(MemberOrder)))
		{
			// The loop variable is copied into a local, so each handler captures its own order.
			MemberOrder o = order;
			m_layout.AddButtonReleaseHandler("in_hit_" + Label(o), () => { m_order = o; Refresh(); });
		}
		Refresh();
	}

	/// <summary>
	/// Gets the button and movie name for an order by setting the order on the settings object and
	/// reading sortLabel.
	/// </summary>
	static string Label(MemberOrder order)
	{
		var s = Work.memberSortSettings;
		s.order = order;
		return s.sortLabel;
	}

	void Refresh()
	{
		foreach (MemberOrder order in Enum.GetValues(typeof(MemberOrder)))
		{
			// Exactly one order's button is shown as "active"; all the others are "normal".
			m_layout.GotoAndPlayMovie(Label(order), order == m_order ? "active" : "normal");
		}
	}

	void OnOk()
	{
		Work.memberSortSettings.order = m_order;
		Work.memberSortSettings.Save();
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
