/*
 * Drives a card's drag in world space from the UI camera pointer. DragBegan starts following the
 * pointer. Each frame tracks velocity, marks movement past 10 units and fires a long press after
 * 0.5s held still; on release it decides drop or flick and calls the end callback. TraceBegan
 * makes another card follow a leader at the offset between their base points and end with the
 * leader's result. Cards that are not dropped glide back to their base point.
 */
using System;
using UnityEngine;

/// <summary>
/// カードのドラッグ / フリック / 長押しを扱う. 離すと基準点に戻るか、ドロップとして終わる.
/// </summary>
public class UIDragger : MonoBehaviour {
	const float kMoveThreshold = 10f;	// これ以上動いたらドラッグ中
	const float kLongPressTime = 0.5f;	// 動かさずにこれだけ押すと長押し
	const float kDropDistance = 80f;	// 基準点からこれだけ上で離すとドロップ
	const float kFlickSpeed = 1500f;	// 上向きにこの速さ(単位/秒)以上で離すとフリック
	const float kReturnRate = 0.3f;		// 基準点へ戻る補間率(毎フレーム)

	Transform m_transform;
	Vector3 m_basePoint;
	Vector2 m_offset;
	Vector2 m_beganPos;
	Vector2 m_prevPos;
	Vector2 m_velocity;
	float m_pressTime;
	bool m_dragged;
	bool m_moving;
	bool m_longPress;
	bool m_returning;
	bool m_lastDrop;
	bool m_lastFlick;
	UIDragger m_target;
	Action<bool, bool> m_endCallback;
	Action m_longPressCallback;

	void Awake() {
		m_transform = transform;
		// The base point starts at the initial position.
		m_basePoint = m_transform.position;
	}

	static Vector2 pointer {
		get { return UICamera.instance.ScreenToWorldPoint((Vector3)InputEvent.mousePosition); }
	}

	/// <summary>
	/// 指の位置からドラッグを始める. hasOffset なら指とカードのずれを保つ.
	/// </summary>
	public void DragBegan(Action<bool, bool> endCallback, bool hasOffset, Action longPressCallback) {
		m_endCallback = endCallback;
		m_longPressCallback = longPressCallback;
		m_target = null;
		m_beganPos = m_prevPos = pointer;
		// With hasOffset the card keeps its grab offset, and otherwise it jumps onto the pointer
		// once moving.
		m_offset = hasOffset ? (Vector2)m_transform.position - m_beganPos : Vector2.zero;
		m_velocity = Vector2.zero;
		m_pressTime = 0f;
		m_dragged = true;
		m_moving = m_longPress = m_returning = false;
	}

	/// <summary>
	/// 別のドラッグに付いて動き、その終わりと同じ結果で終わる.
	/// </summary>
	public void TraceBegan(UIDragger target, Action<bool, bool> endCallback) {
		m_target = target;
		m_endCallback = endCallback;
		m_longPressCallback = null;
		m_dragged = true;
		m_moving = m_longPress = m_returning = false;
	}

	public void SetBasePoint(Vector2 position, bool move) {
		SetBasePoint(new Vector3(position.x, position.y, m_basePoint.z), move);
	}

	/// <summary>
	/// move なら基準点まで動いていく. そうでなければ(ドラッグ中以外)その場に置く.
	/// </summary>
	public void SetBasePoint(Vector3 position, bool move) {
		m_basePoint = position;
		if (move) {
			// While dragged, the new base point is only stored, and the card glides there after
			// release unless it is dropped.
			m_returning = !m_dragged;
		} else if (!m_dragged) {
			m_returning = false;
			Utility.SetXY(m_transform, m_basePoint);
		}
	}

	/// <summary>
	/// ドラッグを取りやめて基準点に戻す. 終了コールバックはドロップ無しで呼ぶ.
	/// </summary>
	public void Cancel() {
		if (m_dragged) {
			// Cancel reports no drop, so the card returns to its base point.
			End(false, false);
		}
	}

	/// <summary>
	/// 状態を捨ててすぐ基準点に置く. コールバックは呼ばない.
	/// </summary>
	public void ResetPosition() {
		// Callbacks are dropped along with the state, so a pending end or long press never fires.
		m_endCallback = null;
		m_longPressCallback = null;
		m_target = null;
		m_dragged = m_moving = m_longPress = m_returning = false;
		Utility.SetXY(m_transform, m_basePoint);
	}

	void Update() {
		if (m_dragged && m_target != null) {
			if (m_target.isDragged) {
				// The follower keeps its base-point offset from the leader: a leader at (100,50)
				// with base points (0,0) for the leader and (20,0) for the follower puts the
				// follower at (120,50).
				Utility.SetXY(m_transform, (Vector2)m_target.m_transform.position + (Vector2)(m_basePoint - m_target.m_basePoint));
			} else {
				// Once the leader is no longer dragged, its stored drop and flick results end this
				// follower too.
				End(m_target.m_lastDrop, m_target.m_lastFlick);
			}
		} else if (m_dragged) {
			Vector2 pos = pointer;
			if (InputEvent.IsTouch) {
				m_pressTime += Time.deltaTime;
				// Velocity is per second from the last frame's movement, and a zero deltaTime
				// keeps the previous value.
				if (Time.deltaTime > 0f) m_velocity = (pos - m_prevPos) / Time.deltaTime;
				m_prevPos = pos;
				if (!m_moving && (pos - m_beganPos).magnitude > kMoveThreshold) {
					m_moving = true;
				}
				// A long press fires only while the card is still unmoved after 0.5s, and only
				// once per drag.
				if (!m_moving && !m_longPress && m_pressTime >= kLongPressTime) {
					m_longPress = true;
					if (m_longPressCallback != null) {
						m_longPressCallback();
					}
				}
				// The card stays put until the pointer passes the 10-unit threshold.
				if (m_moving) {
					Utility.SetXY(m_transform, pos + m_offset);
				}
			} else {
				// On release, a flick needs upward speed above 1500 units/s while moving, and a
				// drop is either a flick or a card more than 80 units above its base. A card
				// released 100 units up at 500 units/s is a drop but not a flick, and a still tap
				// is neither.
				bool isFlicked = m_moving && m_velocity.y > kFlickSpeed;
				bool isDrop = isFlicked || (m_moving && m_transform.position.y - m_basePoint.y > kDropDistance);
				End(isDrop, isFlicked);
			}
		} else if (m_returning) {
			// Each frame moves 30% of the remaining distance and snaps to the base once within 1
			// unit.
			Vector2 pos = Vector2.Lerp(m_transform.position, m_basePoint, kReturnRate);
			if ((pos - (Vector2)m_basePoint).magnitude < 1f) {
				pos = m_basePoint;
				m_returning = false;
			}
			Utility.SetXY(m_transform, pos);
		}
	}

	void End(bool isDrop, bool isFlicked) {
		m_lastDrop = isDrop;
		m_lastFlick = isFlicked;
		m_dragged = m_moving = m_longPress = false;
		m_target = null;
		m_longPressCallback = null;
		// A dropped card stays where it was let go; otherwise it goes back to the base point.
		m_returning = !isDrop;

		// The callback is copied and cleared before being called, so a new DragBegan made inside
		// it keeps its own callback.
		var callback = m_endCallback;
		m_endCallback = null;
		if (callback != null) {
			callback(isDrop, isFlicked);
		}
	}

	public Vector2 basePoint { get { return m_basePoint; } }
	public bool isDragged { get { return m_dragged; } }
	public bool isLongPress { get { return m_longPress; } }
	/// <summary>
	/// A card gliding back to its base point counts as moving too.
	/// </summary>
	public bool isMoving { get { return m_moving || m_returning; } }
}
