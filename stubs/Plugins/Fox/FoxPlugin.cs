// Stand-in for the F.O.X analytics SDK (FoxPlugin): nothing is sent.
public static class FoxPlugin
{
	public static void sendStartSession() { }
	public static void sendConversion(string url, string buid) { }
	public static void sendLtv(int ltvId, string buid) { }
	public static void setOptout(bool optout) { }
}
