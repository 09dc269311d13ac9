using System;
using System.Collections.Generic;

/// <summary>
/// BOOST時間帯 (boost [{kind, start_time, end_time}]). kind は CSDEF.CAMPAIGN の BOOST_KIND_*.
/// </summary>
public class BoostList
{
	private List<CampaignData> m_list = new List<CampaignData>();

	public void Import(CommandResult[] param)
	{
		m_list.Clear();
		foreach (CommandResult i in param) {
			m_list.Add(new CampaignData(i));
		}
	}

	/// <summary>
	/// 指定の BOOST が開催中か
	/// </summary>
	public bool InEnable(int kind)
	{
		return m_list.Exists(i => i.kind == kind && i.isActive);
	}
}
