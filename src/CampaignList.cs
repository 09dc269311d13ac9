/*
 * Keeps the server's campaign list and answers queries about active campaigns by kind.
 */
using System.Collections.Generic;

/// <summary>
/// 開催中のキャンペーン (campaign_list [{kind, start_time, end_time}]).
/// </summary>
public class CampaignList
{
	private List<CampaignData> m_list = new List<CampaignData>();

	public void Import(CommandResult[] param)
	{
		// Each import replaces the whole list.
		m_list.Clear();
		foreach (CommandResult i in param) {
			m_list.Add(new CampaignData(i));
		}
	}

	/// <summary>
	/// 指定の種類で開催中のもの
	/// </summary>
	public List<CampaignData> GetKindListWithActive(int kind)
	{
		return m_list.FindAll(i => i.kind == kind && i.isActive);
	}

	/// <summary>
	/// 開催中のキャンペーンの告知 (無ければ空)
	/// </summary>
	public string GetActiveMessage()
	{
		// The first active campaign in list order whose kind falls in the range wins. Kind k maps
		// to Lang.Campaign member k - 1; for example, kind 3 maps to member 2.
		CampaignData data = m_list.Find(i => i.isActive && i.kind > CSDEF.CAMPAIGN.CAMPAIGN_KIND_NONE && i.kind <= CSDEF.CAMPAIGN.CAMPAIGN_KIND_BOSS_EVENT_ARMS_UP);
		return (data != null) ? Lang.Get((Lang.Campaign)(data.kind - 1)) : string.Empty;
	}
}
