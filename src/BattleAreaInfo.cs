/*
 * Represents one boss area for battle, combining master area fields with a server status and a
 * list of bosses; Import fills it from a server result.
 */
using System.Collections.Generic;

// マスタエリア情報 + バトルステータス
public class BattleAreaInfo : BossAreaMaster
{
	public int				status;		// ステータス 0:即出現 1:時間後出現
	
	public List<BattleInfo>	bossList = new List<BattleInfo>();		// ボス情報リスト
	
	public BattleAreaInfo()
	{
		Clear();
	}
	
	// データクリア
	public void Clear()
	{
		bossAreaID		= 0;
		name			= string.Empty;
		kind			= 1;
		status			= 0;
		
		bossList.Clear();
	}
	
	// データ インポート
	public override void Import(CommandResult param)
	{
		int areaID = bossAreaID;
		// TryGetInt writes into bossAreaID directly, so the old ID is saved first; the master
		// record is copied only when the ID changes and exists, and before base.Import so server
		// keys then override it.
		if (param.TryGetInt(kIndexKey, ref bossAreaID)
		&&  areaID != bossAreaID
		&&  Work.db_master.area.ContainsKey(bossAreaID))
		{
			Work.db_master.area[bossAreaID].CopyTo(this);
		}

		base.Import(param);
		foreach (ComValue i in param)
		{
			switch (i.Key)
			{
			case "status":	status = i.GetInt();	break;
			case "boss_list":	i.Export(ImportBossList);	break;
			}
		}
	}
	
	// ボスリスト情報 インポート
	public void ImportBossList(CommandResult[] param)
	{
		bossList.Clear();
		foreach(CommandResult i in param)
		{
			BattleInfo info = new BattleInfo();
			info.Import(i);
			bossList.Add(info);
		}
	}
	
	public bool hasGoldBoss { get { return bossList.FindIndex(i => i.isGoldBoss) >= 0; } }
	
	public bool isBrandnew { get { return status == 1; } } // 出現直後(時間経過で出現した)かのフラグ
}
