/// <summary>
/// エリアの種類 (BossAreaMaster.kind).
/// </summary>
public static class BattleArea
{
	/// <summary>
	/// 通常のボスエリア.
	/// </summary>
	public const int Boss = CSDEF.BOSS.AREA_KIND_NORMAL;
}
