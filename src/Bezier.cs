/*
 * Evaluates a cubic Bezier curve in Bernstein form from four control points fixed at construction.
 */
using UnityEngine;

/// <summary>
/// 3次ベジェ曲線.
/// </summary>
public class Bezier
{
	private Vector3 m_p0, m_p1, m_p2, m_p3;

	public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
	{
		m_p0 = p0;
		m_p1 = p1;
		m_p2 = p2;
		m_p3 = p3;
	}

	/// t (0..1) の位置
	public Vector3 GetPointAtTime(float t)
	{
		float u = 1f - t;
		// At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125; t is not clamped.
		return m_p0 * (u * u * u) + m_p1 * (3f * u * u * t) + m_p2 * (3f * u * t * t) + m_p3 * (t * t * t);
	}
}
