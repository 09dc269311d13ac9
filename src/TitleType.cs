/// <summary>
/// 称号の区分.
/// </summary>
public static class TitleType
{
	/// <summary>
	/// 称号の種類. 値は CSDEF.TITLE の KIND_*.
	/// </summary>
	public enum KIND
	{
		BATTLE_MERIT = CSDEF.TITLE.KIND_HERO,
		FINAL_DAMAGING = CSDEF.TITLE.KIND_KILLER,
	}
}
