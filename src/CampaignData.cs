using System;

/// <summary>
/// キャンペーン (campaign_list の要素 {kind, start_time, end_time}).
/// </summary>
public class CampaignData
{
	public int kind;			// CSDEF.CAMPAIGN の CAMPAIGN_KIND_*
	public DateTime startTime;
	public DateTime endTime;

	public CampaignData(CommandResult param)
	{
		kind = param.GetInt("kind");
		startTime = param.GetDateTime("start_time", DateTime.MinValue);
		endTime = param.GetDateTime("end_time", DateTime.MaxValue);
	}

	public bool isActive { get { return startTime <= Work.currentTime && Work.currentTime < endTime; } }
}
