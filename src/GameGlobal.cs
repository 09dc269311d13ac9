/// <summary>
/// ゲーム全体で使う定義.
/// </summary>
public static class GameGlobal
{
	/// マッチモード (CSDEF.BATTLE.MATCH_MODE_*)
	public enum MATCH_MODE
	{
		/// <summary>
		/// Each member takes its CSDEF constant's value, so an int match mode casts straight to it.
		/// </summary>
		FREE = CSDEF.BATTLE.MATCH_MODE_FREE,
		FRIEND = CSDEF.BATTLE.MATCH_MODE_FRIEND,
		TUTORIAL = CSDEF.BATTLE.MATCH_MODE_TUTORIAL,
	}
}
