/// <summary>
/// 部位破壊の報酬.
/// </summary>
public class BtBreakReward
{
	public int partsID;		// 部位ID
	public int Rarity;		// 報酬のレアリティ
}
