/// <summary>
/// Tutorial values set from outside the tutorial itself.
/// </summary>
public static class TutorialFlag
{
	public enum STEP
	{
		/// <summary>An account taken over has finished the tutorial.</summary>
		INHERIT = CSDEF.TUTORIAL.TUTORIAL_STEP_OVER,
	}
}
