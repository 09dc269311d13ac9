// Stand-in for the Applilink ad SDK (UnityApplilink, UnityApplilinkPlugin): no ads; settings are kept, calls do nothing.
public class UnityApplilink
{
	public class Recommend { }

	public static string AppliId { get; set; }
	public static UnityApplilinkPlugin.Env Env { get; set; }

	public static void AddAd<T>(string adName, UnityApplilinkPlugin.AdModel model, string location) { }
	public static void SetUserId(string userId) { }
	public static void Resume() { }
}

public class UnityApplilinkPlugin
{
	public enum Env { development }
	public enum AdModel { UnityApplilinkPluginRecommend2 }
}
