/// <summary>
/// ミッション (マスター + 進行状況).
/// </summary>
public class MissionData : MissionMaster
{
	public int count;			// 達成数
	public int status;			// CSDEF.MISSION の STATUS_* (0:未達成 1:達成 2:受取済み)
	public bool isReceived;		// 報酬受取済みか
	public EquipMaster equip;	// 報酬の装備 (item1Type が装備の時)

	public bool isClear { get { return status >= CSDEF.MISSION.STATUS_CLEAR; } }

	public override void Import(CommandResult param)
	{
		base.Import(param);

		foreach (var v in param) {
			switch (v.Key) {
			case "count":	count = v.GetInt();		break;
			case "status":	status = v.GetInt();	break;
			}
		}
		isReceived = (status == CSDEF.MISSION.STATUS_RECEIVE);

		equip = null;
		if (item1Type == CSDEF.MISSION.REWARD_KIND_EQUIP && Work.db_master.equip.ContainsKey(item1ID)) {
			equip = new EquipData();
			Work.db_master.equip[item1ID].CopyTo(equip);
		}
	}
}
