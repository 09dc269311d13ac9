// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): no Play Games service here.
// Activate and SignOut do nothing; sign-in itself goes through the engine's Social.localUser.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

		public static PlayGamesPlatform Instance { get { return s_instance; } }

		public static PlayGamesPlatform Activate() { return s_instance; }

		public void SignOut() { }
	}
}
