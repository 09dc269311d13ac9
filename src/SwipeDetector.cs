/*
 * One-finger swipe detector using mouse button 0. The press records the start, detection begins
 * once the pointer is 10 units away, and every later frame sends the movement since the last frame
 * as OnSwipeUpdate.
 */
using UnityEngine;

/// <summary>
/// 一本指のスワイプ検出. 動いた量(スクリーン座標)を毎フレーム "OnSwipeUpdate" で送る.
/// </summary>
public class SwipeDetector : Detector<TouchInfo>
{
	const float kStartDistance = 10f;

	void Update()
	{
		// A second touch or a release ends the swipe.
		if (Input.touchCount >= 2 || !Input.GetMouseButton(0)) {
			End();
			return;
		}
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			m_info.start = m_info.position = pos;
			return;
		}
		if (!m_detecting) {
			// Below the threshold nothing is sent, so the first delta after Begin is measured from
			// the press point and includes the threshold distance.
			if (Vector2.Distance(pos, m_info.start) < kStartDistance) return;
			Begin();
		}
		var delta = pos - m_info.position;
		m_info.position = pos;
		SendMessage("OnSwipeUpdate", delta);
	}
}
