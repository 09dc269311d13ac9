using UnityEngine;
using System;

/// <summary>
/// Tension gained by an attack: a ball flies from the player to the tension gauge (SetEndPos, set
/// by UICommandLog) and calls back on arrival, so the gauge rises when it lands.
/// </summary>
public class TensionBall : MonoBehaviour
{
	private const float FlyTime = 0.5f;

	private static Vector3 s_endPos;

	private Vector3 m_startPos;
	private float m_time;
	private Action m_callback;

	public static void SetEndPos(Vector3 pos)
	{
		s_endPos = pos;
	}

	/// <summary>
	/// isMe: the tension comes from a player rather than from an NPC helper; both balls fly the
	/// same way.
	/// </summary>
	public static TensionBall Create(Transform attached, bool isMe, Action callback)
	{
		TensionBall ball = new GameObject("TensionBall").AddComponent<TensionBall>();
		ball.m_startPos = attached.position;
		ball.transform.position = ball.m_startPos;
		ball.m_callback = callback;
		return ball;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		transform.position = Vector3.Lerp(m_startPos, s_endPos, m_time / FlyTime);
		if (m_time >= FlyTime) {
			Destroy(gameObject);
			if (m_callback != null) {
				m_callback();
				m_callback = null;
			}
		}
	}
}
