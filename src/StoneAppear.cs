/*
 * Moves a stone object in a straight line from one point to another over m_time seconds, then
 * calls the arrival action once and destroys itself. Create instantiates the prefab, adds the
 * component if it is missing, and places the object at the start.
 */
using System;
using UnityEngine;

/// <summary>
/// 結晶石が増えた時、石が from から to へ飛んでいく演出. 着いたらコールバックを呼んで消える.
/// </summary>
public class StoneAppear : MonoBehaviour
{
	[SerializeField] float m_time = 0.5f;	// 飛ぶ時間(秒)

	Vector3 m_from;
	Vector3 m_to;
	float m_elapsed;
	Action m_arrived;

	public static StoneAppear Create(GameObject prefab, Vector3 from, Vector3 to, Action arrived)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		StoneAppear stone = go.GetComponent<StoneAppear>();
		if (stone == null) stone = go.AddComponent<StoneAppear>();
		stone.m_from = from;
		stone.m_to = to;
		stone.m_arrived = arrived;
		go.transform.position = from;
		return stone;
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		// A non-positive duration finishes in the first frame. With 0.5s, the stone is halfway at
		// 0.25s.
		float t = (m_time > 0f) ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		transform.position = Vector3.Lerp(m_from, m_to, t);
		if (t >= 1f)
		{
			if (m_arrived != null)
			{
				m_arrived();
				// Cleared so it cannot fire again in the frame before Destroy takes effect.
				m_arrived = null;
			}
			Destroy(gameObject);
		}
	}
}
