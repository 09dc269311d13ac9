/// <summary>
/// Tutorial flags of the popups.
/// </summary>
public static class TutorialPopupData
{
	public static class End_Tutorial_Status
	{
		/// <summary>The reinforce tutorial has been through its result.</summary>
		public const int FINISH_RESULT = CSDEF.TUTORIAL.TUTORIAL_FLAG_REINFORCE;
	}
}
