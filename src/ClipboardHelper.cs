/*
 * Copies text to the Android clipboard by calling setText on the clipboard system service, which
 * it gets from Unity's current activity. The using blocks release each Java reference.
 */
using UnityEngine;

/// <summary>
/// 端末のクリップボード (Android の ClipboardManager) に文字列を書く。
/// </summary>
public static class ClipboardHelper
{
	public static void SetText(string text)
	{
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
		using (var clipboard = activity.Call<AndroidJavaObject>("getSystemService", "clipboard"))
		{
			clipboard.Call("setText", text);
		}
	}
}
