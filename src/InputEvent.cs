/*
 * Turns raw mouse, touch and Escape input into static events once per frame, keeping one
 * InputEventData per touch. LateUpdate raises back first, then hands the frame to UpdatePinch when
 * two fingers are down. Otherwise it runs the touch press, hold and release steps, with Move
 * updating positions and raising dragged. Invalidate silences the touch events while the tracking
 * state keeps updating.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 入力イベントの配信元.
/// ゲーム中ずっと残るオブジェクト(GameManager と同じもの)に一つ付けておくと、
/// 毎フレーム LateUpdate でエンジンの Input を読み、タッチ・ドラッグ・長押し・ピンチ・
/// バックキーのイベントを出す。LateUpdate なのは、同じフレームの Update で押された
/// LWF ボタンなどを uiCheck で UI タッチとして拾えるようにするため。
/// pos は UI カメラのワールド座標、screenPos はスクリーン座標。
/// </summary>
public class InputEvent : MonoBehaviour
{
	const float kTapDistance = 20f;		// これ以上動いたらタップではない(スクリーン座標)
	const float kHoldTime = 0.5f;		// 長押しと見なす時間(秒)

	public static event Action<InputEventData> touchDown;
	public static event Action<InputEventData> touchUp;
	public static event Action<InputEventData> hold;
	public static event Action<Vector2, float> dragged;		// スクリーン上の移動量, 押下時間
	public static event Action back;
	public static event Func<Vector2, bool> uiCheck;		// true を返すとそのタッチは UI に触れたことになる

	static InputEvent s_instance;
	static List<IEPinchListener> s_pinchListeners = new List<IEPinchListener>();
	static bool s_invalid;

	InputEventData m_data;
	bool m_touching;
	bool m_holded;
	bool m_pinching;
	float m_pinchBegan;

	public static Vector2 mousePosition { get { return Input.mousePosition; } }
	public static bool IsTouch { get { return Input.GetMouseButton(0); } }
	public static bool IsTouchBegin { get { return Input.GetMouseButtonDown(0); } }
	public static bool IsTouchEnded { get { return Input.GetMouseButtonUp(0); } }

	/// タッチイベントを止める / 再開する
	public static void Invalidate() { s_invalid = true; }
	public static void Validate() { s_invalid = false; }
	public static bool invalid { get { return s_invalid; } }

	public static void AddPinchListener(IEPinchListener listener)
	{
		if (!s_pinchListeners.Contains(listener))
			s_pinchListeners.Add(listener);
	}

	public static void RemovePinchListener(IEPinchListener listener)
	{
		s_pinchListeners.Remove(listener);
	}

	void Awake()
	{
		if (s_instance) {
			// Only the first instance is kept; later instances remove just this component, not
			// their GameObject.
			Destroy(this);
			return;
		}
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	void LateUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && back != null)
			back();

		// While two fingers are down, the frame's touch handling is skipped entirely.
		if (UpdatePinch())
			return;

		Vector2 screen = Input.mousePosition;
		if (Input.GetMouseButtonDown(0)) {
			m_touching = true;
			m_holded = false;
			m_data = new InputEventData();
			m_data.screenPos = screen;
			m_data.posBegan = m_data.pos = m_data.prev = ToUI(screen);
			m_data.tapped = true;
			m_data.touchUI = CheckUI(m_data.pos);
			Raise(touchDown);
		}
		else if (m_touching && Input.GetMouseButton(0)) {
			m_data.duration += Time.deltaTime;
			// touchUI is ORed in every frame, so a single frame over UI marks the whole touch.
			m_data.touchUI |= CheckUI(m_data.pos);
			Move(screen);
			// hold fires at most once per touch, and only while the touch still counts as a tap.
			if (m_data.tapped && !m_holded && m_data.duration >= kHoldTime) {
				m_holded = true;
				Raise(hold);
			}
		}

		if (m_touching && Input.GetMouseButtonUp(0)) {
			m_touching = false;
			Move(screen);
			// 長押しを出したタッチはタップにしない
			if (m_holded)
				m_data.tapped = false;
			Raise(touchUp);
		}
	}

	void Move(Vector2 screen)
	{
		var delta = screen - m_data.screenPos;
		m_data.prev = m_data.pos;
		m_data.screenPos = screen;
		m_data.pos = ToUI(screen);
		// prev, pos and screenPos are updated even without movement, but dragged is raised only
		// for a nonzero screen delta.
		if (delta == Vector2.zero)
			return;
		// The tap limit is checked between pos and posBegan, which are the converted positions.
		if (Vector2.Distance(m_data.pos, m_data.posBegan) > kTapDistance)
			m_data.tapped = false;
		if (dragged != null && !s_invalid)
			dragged(delta, m_data.duration);
	}

	// 二本指のときはピンチだけを扱う
	bool UpdatePinch()
	{
		if (Input.touchCount < 2) {
			m_pinching = false;
			return false;
		}
		var d = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
		// A copy is iterated so listeners can add or remove themselves during the callback.
		var list = s_pinchListeners.ToArray();
		if (!m_pinching) {
			m_pinching = true;
			m_pinchBegan = d;
			m_data.tapped = false;
			foreach (var i in list) i.OnPinchBegan();
		}
		else if (m_pinchBegan > 0f) {
			// The scale is relative to the starting distance; for example, a start of 200 and a
			// current distance of 300 gives 1.5. If the starting distance is 0, OnPinch is never
			// called.
			foreach (var i in list) i.OnPinch(d / m_pinchBegan);
		}
		return true;
	}

	void Raise(Action<InputEventData> ev)
	{
		if (ev != null && !s_invalid)
			ev(m_data);
	}

	static bool CheckUI(Vector2 pos)
	{
		if (Utility.IsTouchUI())
			return true;
		if (uiCheck != null)
			foreach (Func<Vector2, bool> f in uiCheck.GetInvocationList())
				if (f(pos)) return true;
		return false;
	}

	// スクリーン座標 -> UIカメラのワールド座標 (UIカメラが無いシーンではそのまま)
	static Vector2 ToUI(Vector2 screen)
	{
		if (FindObjectOfType(typeof(UICamera)) == null)
			return screen;
		return UICamera.instance.ScreenToWorldPoint(screen);
	}
}
