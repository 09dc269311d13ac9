/*
 * Redraws the home war panel every frame. It shows peace or warfare and, during a war, the days,
 * hours and minutes left until the final area's end or, without a final area, the war's end.
 */
using System;
using UnityEngine;

/// <summary>
/// ホームの巨神戦情報 (戦争中か、残り時間).
/// </summary>
public class UIGigantWarHome : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	void Start()
	{
		m_layout.Load(m_layout.lwfName, false);
	}

	void Update()
	{
		if (!m_layout.isLoaded) return;

		bool warfare = Work.warInfo.isWarfare;
		m_layout.GotoAndPlayMovie("_root", warfare ? "warfare" : "peace", false);
		if (warfare)
		{
			TimeSpan remain = (Work.warInfo.hasFinalArea ? Work.warInfo.finalWarEndTime : Work.warInfo.warEndTime) - Work.currentTime;
			m_layout.SetNumberMovie("_root.current_day", remain.Days);
			m_layout.SetNumberMovie("_root.current_hour", remain.Hours);
			m_layout.SetNumberMovie("_root.current_minute", remain.Minutes);
		}
	}
}
