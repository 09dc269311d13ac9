/*
 * Holds the war period times and the list of battle areas. Import sets whichever time fields
 * appear in the result, and ImportAreaList replaces the whole area list; each of them fires
 * updateCallbacks. The state properties compare those times with Work.currentTime or search the
 * area list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 巨神戦 (戦争) の情報とエリアリスト.
/// </summary>
public class WarInfo
{
	/// <summary>
	/// エリアの種類 (BattleAreaInfo.kind). 値は CSDEF.BOSS の AREA_KIND_*.
	/// </summary>
	public static class WarAreaID
	{
		public const int ONLY_NORMAL = CSDEF.BOSS.AREA_KIND_NORMAL;
		public const int ONLY_FINAL = CSDEF.BOSS.AREA_KIND_FINAL_WAR;
		public const int EVENT_GOLD = CSDEF.BOSS.AREA_KIND_EVENT;
	}

	/// <summary>
	/// Times that have not been received stay at DateTime.MinValue, so isWarfare and hasRereBoss
	/// read false.
	/// </summary>
	public DateTime warStartTime = DateTime.MinValue;
	public DateTime warEndTime = DateTime.MinValue;
	public DateTime finalWarEndTime = DateTime.MinValue;
	public DateTime rareBossEndTime = DateTime.MinValue;
	public List<BattleAreaInfo> battleAreaList = new List<BattleAreaInfo>();

	/// <summary>
	/// war_info か area_list を受け取った後に呼ばれる
	/// </summary>
	public event Action updateCallbacks;

	public void Import(CommandResult param)
	{
		// Keys this class does not know are ignored, and times that are missing keep their
		// previous value.
		foreach (var v in param) {
			switch (v.Key) {
			case "war_start_time":			warStartTime = v.GetDate();		break;
			case "war_end_time":			warEndTime = v.GetDate();		break;
			case "final_war_end_time":		finalWarEndTime = v.GetDate();	break;
			case "rare_boss_end_time":		rareBossEndTime = v.GetDate();	break;
			}
		}
		if (updateCallbacks != null) updateCallbacks();
	}

	public void ImportAreaList(CommandResult[] param)
	{
		// The list is rebuilt from scratch, so areas missing from the result are removed.
		battleAreaList.Clear();
		foreach (CommandResult i in param) {
			BattleAreaInfo area = new BattleAreaInfo();
			area.Import(i);
			battleAreaList.Add(area);
		}
		if (updateCallbacks != null) updateCallbacks();
	}

	/// <summary>
	/// The war period includes its start time but not its end time.
	/// </summary>
	public bool isWarfare { get { return warStartTime <= Work.currentTime && Work.currentTime < warEndTime; } }
	public bool hasFinalArea { get { return battleAreaList.Exists(i => i.kind == WarAreaID.ONLY_FINAL); } }
	public bool hasNewBoss { get { return battleAreaList.Exists(i => i.isBrandnew); } }
	public bool hasRereBoss { get { return Work.currentTime < rareBossEndTime; } }
}
