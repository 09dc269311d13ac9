using UnityEngine;
using System;

/// <summary>
/// Calls back once after a wait in seconds of game time, then removes itself. It lives in the
/// current scene, so a scene change drops a pending wait.
/// </summary>
public class BattleGeneralWait : MonoBehaviour
{
	private float m_waitTime;
	private Action m_callback;

	public static BattleGeneralWait Create(float waitTime, Action callback)
	{
		BattleGeneralWait wait = new GameObject("BattleGeneralWait").AddComponent<BattleGeneralWait>();
		wait.m_waitTime = waitTime;
		wait.m_callback = callback;
		return wait;
	}

	void Update()
	{
		m_waitTime -= Time.deltaTime;
		if (m_waitTime <= 0.0f) {
			Destroy(gameObject);
			if (m_callback != null) {
				Action callback = m_callback;
				m_callback = null;
				callback();
			}
		}
	}
}
