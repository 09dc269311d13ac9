/*
 * Reports whether an app is installed by asking Android's package manager for its launch intent. A
 * null intent counts as not installed, so packages without a launcher activity also return false.
 */
using UnityEngine;

/// <summary>
/// 端末に入っているアプリの確認. Android のパッケージマネージャに起動インテントがあるかを聞く。
/// </summary>
public static class InstalledApps
{
	public static bool Installed(string appId)
	{
		using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
		using (var packageManager = activity.Call<AndroidJavaObject>("getPackageManager"))
		{
			return packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", appId) != null;
		}
	}
}
