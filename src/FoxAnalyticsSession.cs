using UnityEngine;

/// <summary>
/// FOX分析セッション送信クラス
/// </summary>
public class FoxAnalyticsSession: MonoBehaviour
{
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		FoxPlugin.sendStartSession ();
	}

	/// <summary>
	/// OnApplicationPause
	/// </summary>
	/// <param name="pause">pause.</param>
	void OnApplicationPause(bool pause)
	{
		// Only on resume, since Awake already sends the session start at launch.
		if (!pause && wasPaused) {
			FoxPlugin.sendStartSession ();
		}
		wasPaused = pause;
	}

	private bool wasPaused;
}
