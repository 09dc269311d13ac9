/*
 * Colors each war area on the map by its state and reports taps as area IDs. Refresh runs on
 * start, on enable and on every war info update, and does nothing until the layout is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 巨神戦の地図. エリアをタッチすると touchArea にエリアIDを渡す (ボタン "in_hit_area_{ID:D3}").
/// </summary>
public class UIGigantWarInfo : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	public event Action<int> touchArea;

	List<int> m_registered = new List<int>();

	void Start()
	{
		m_layout.Load(m_layout.lwfName, false);
		Refresh();
	}

	void OnEnable()
	{
		Work.warInfo.updateCallbacks += Refresh;
		Refresh();
	}

	void OnDisable()
	{
		Work.warInfo.updateCallbacks -= Refresh;
	}

	void Refresh()
	{
		if (!m_layout.isLoaded) return;

		foreach (var area in Work.warInfo.battleAreaList)
		{
			string name = string.Format("area_{0:D3}", area.bossAreaID);
			m_layout.GotoAndPlayMovie(name, area.isBrandnew ? "new" : (area.hasGoldBoss ? "event" : "normal"), false);

			int id = area.bossAreaID;
			// Each area's handler is registered once, however often Refresh runs.
			if (!m_registered.Contains(id))
			{
				m_registered.Add(id);
				m_layout.AddButtonReleaseHandler("in_hit_" + name, () => { if (touchArea != null) touchArea(id); });
			}
		}
	}
}
