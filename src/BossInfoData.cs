/// <summary>
/// マスターのボス選択 (DBMasterData.battle の値).
/// </summary>
public class BossInfoData : BossSelectMaster
{
	/// <summary>
	/// ボス選択とそのボスのマスター (DBMasterData.boss) の値をコピーする.
	/// </summary>
	public void CopyTo(BattleInfo dst)
	{
		base.CopyTo(dst);
		BossMaster boss;
		if (Work.db_master.boss.TryGetValue(bossID, out boss)) {
			boss.CopyTo(dst);
		}
	}
}
