/*
 * Two-finger pinch detector built on Detector. With two or more touches it measures the distance
 * between the first two, begins detection on the first frame, and then sends the change since the
 * last frame as OnPinchUpdate. Fewer touches end it.
 */
using UnityEngine;

/// <summary>
/// 二本指のピンチ検出. 指の間隔の変化量(スクリーン座標)を毎フレーム "OnPinchUpdate" で送る.
/// </summary>
public class PinchDetector : Detector<TouchInfo>
{
	void Update()
	{
		if (Input.touchCount < 2) {
			End();
			return;
		}
		m_info.start = Input.GetTouch(0).position;
		m_info.position = Input.GetTouch(1).position;
		var distance = Vector2.Distance(m_info.start, m_info.position);
		if (!m_detecting) {
			Begin();
		}
		else {
			// Positive deltas mean the fingers spread apart.
			SendMessage("OnPinchUpdate", distance - m_lastDistance);
		}
		m_lastDistance = distance;
	}

	float m_lastDistance;
}
