/// <summary>
/// One-time tutorials of the screens, by their flag (CSDEF.TUTORIAL TUTORIAL_FLAG_*).
/// </summary>
public static class TutorialLabelData
{
	public enum TUTORIAL_TYPE
	{
		EQUIPCHANGE = CSDEF.TUTORIAL.TUTORIAL_FLAG_EQUIP,	// 装備変更
	}
}
