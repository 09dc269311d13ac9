/// <summary>
/// Tutorial flags of the home screen.
/// </summary>
public static class Tutorial
{
	/// <summary>
	/// The tutorial that follows the recommended user after the avatar setup; the home screen
	/// checks the same follow flag for it (HomePortal).
	/// </summary>
	public const int AVATAR_CUSTOMIZE_0 = CSDEF.TUTORIAL.TUTORIAL_FLAG_FOLLOW;
}
