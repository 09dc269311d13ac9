/// <summary>
/// バトルの定数.
/// </summary>
public static class BattleData
{
	public static class CommonData
	{
		/// <summary>
		/// 参加できるバトルの状態 (battle.battle_status). まだ決着していない (CSDEF.BATTLE.BATTLE_STATUS_NORMAL).
		/// それ以外はすでに撃破・終了している.
		/// </summary>
		public const int END_WIN = CSDEF.BATTLE.BATTLE_STATUS_NORMAL;
	}
}
