using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Reward picked up in battle: a ball flies from the boss part to the reward counter of its rarity
/// (SetEndPos, set by UIMenu) and calls back on arrival. rewardNum counts the balls still flying,
/// so the counters show the rewards that have landed.
/// </summary>
public class RewardBall : MonoBehaviour
{
	private const float FlyTime = 0.5f;

	private static Dictionary<int, Vector3> s_endPos = new Dictionary<int, Vector3>();
	private static int s_rewardNum;

	private Vector3 m_startPos;
	private Vector3 m_endPos;
	private float m_time;
	private Action m_callback;
	private bool m_flying = true;

	public static int rewardNum {
		get { return s_rewardNum; }
	}

	public static void SetEndPos(Vector3 pos, int reality)
	{
		s_endPos[reality] = pos;
	}

	public static RewardBall Create(Transform attached, int reality, Action callback)
	{
		RewardBall ball = new GameObject("RewardBall").AddComponent<RewardBall>();
		ball.m_startPos = attached.position;
		ball.transform.position = ball.m_startPos;
		s_endPos.TryGetValue(reality, out ball.m_endPos);
		ball.m_callback = callback;
		s_rewardNum++;
		return ball;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		transform.position = Vector3.Lerp(m_startPos, m_endPos, m_time / FlyTime);
		if (m_time >= FlyTime && m_flying) {
			m_flying = false;
			s_rewardNum--;
			Destroy(gameObject);
			if (m_callback != null) {
				m_callback();
			}
		}
	}

	void OnDestroy()
	{
		// A ball destroyed on the way (scene change) no longer counts as flying.
		if (m_flying) {
			m_flying = false;
			s_rewardNum--;
		}
	}
}
