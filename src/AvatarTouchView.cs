/*
 * Lets the user drag and pinch-scale this object by touch, keeping its local position inside a
 * rectangle and its scale between multiples of its starting scale. While enabled it listens for
 * touch down, touch up and pinch events. A touch that is not on UI, made while control is allowed,
 * stops any running iTween animations and turns on drag handling until touch up. Disabling it
 * removes these handlers and tweens the object back to its starting position and scale.
 */
using UnityEngine;

public class AvatarTouchView	:	MonoBehaviour , IEPinchListener  {

	[SerializeField] UIControl m_control;
	[SerializeField] Rect  m_movableArea ;
	[SerializeField] float m_moveFactor;
	[SerializeField] float m_interpTime;
	
	Vector3 m_localPositionDef;
	public Rect movableArea{
		get{return m_movableArea;}
		set{m_movableArea = value;}
	}
	
	[SerializeField] float m_scaleMin;
	[SerializeField] float m_scaleMax;
	Vector3 m_scaleDef;
	Vector2 m_localScaleMin, m_localScaleMax;
	Vector3 m_scaleBegan;
	Transform m_transform;
	void Awake () {
		m_transform = transform;
		m_localPositionDef = m_transform.localPosition;
		
		m_scaleDef = m_transform.localScale;
		// Assigning the Vector3 product to a Vector2 drops z. For example, a default scale of
		// (2,2,1) with m_scaleMin 0.5 gives (1,1).
		m_localScaleMin = m_scaleDef * m_scaleMin;
		m_localScaleMax = m_scaleDef * m_scaleMax;
	}
	void OnEnable () {
		InputEvent.touchDown += OnTouchDown;
		InputEvent.touchUp += OnTouchUp;
		InputEvent.AddPinchListener(this);
	}
	void OnDisable () {
		InputEvent.touchDown -= OnTouchDown;
		InputEvent.touchUp -= OnTouchUp;
		// Drag handling is also removed here in case the object is disabled in the middle of a
		// touch.
		InputEvent.dragged -= OnDragged;
		InputEvent.RemovePinchListener(this);
		Reset();
	}
	#region drawing gizmos
	void OnDrawGizmos () {
		if (m_movableArea.width > 0 && m_movableArea.height > 0) {
			Transform trans = transform;
			Rect movableArea = m_movableArea;
			movableArea.width *= trans.localScale.x;
			movableArea.height *= trans.localScale.y;
			// Resizes the rectangle around its own center. A width of 10 at scale 0.5 becomes 5,
			// and x moves right by 2.5.
			movableArea.x += (m_movableArea.width - movableArea.width) * 0.5f;
			movableArea.y += (m_movableArea.height - movableArea.height) * 0.5f;
			
			Vector2 center = movableArea.center;
			if (trans.parent) {
				center.x += trans.parent.position.x;
				center.y += trans.parent.position.y;
			}
			Vector3 size = new Vector3(movableArea.size.x, movableArea.size.y, 0);
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(center, size);
		}
	}
	#endregion
	public void Reset () {
		MoveTo(m_localPositionDef);
		ScaleTo(m_scaleDef);
	}
	public void MoveTo (Vector3 localPos) {
		// Keeps the current z so that only x and y are animated.
		localPos.z = m_transform.localPosition.z;
		iTween.MoveLocalTo(gameObject, localPos, m_interpTime);
	}
	public void ScaleTo (Vector3 scale) {
		iTween.ScaleTo(gameObject, scale, m_interpTime);
	}
	public void MoveTo (Transform point) {
		Vector3 localPos = point.localPosition;
		localPos.z = m_transform.localPosition.z;
		iTween.MoveLocalTo(gameObject, localPos, m_interpTime);
		iTween.ScaleTo(gameObject, point.localScale, m_interpTime);
	}
	void OnTouchDown (InputEventData e) {
		if (!e.touchUI) {
			if (m_control == null || m_control.hasControl) {
				// Removing the tweens stops a Reset or MoveTo animation from fighting the drag.
				var tweens = GetComponents<iTween>();
				foreach (var tween in tweens) {
					Destroy(tween);
				}
				InputEvent.dragged += OnDragged;
			}
		}
	}
	void OnTouchUp (InputEventData e) {
		InputEvent.dragged -= OnDragged;
	}
	void OnDragged (Vector2 vec, float duration) {
		Vector3 localPos = m_transform.localPosition;
		localPos.x += vec.x * m_moveFactor;
		localPos.y += vec.y * m_moveFactor;
		// A zero or negative width or height turns clamping off.
		if (m_movableArea.width > 0 && m_movableArea.height > 0) {
			Rect movableArea = m_movableArea;
			movableArea.width *= m_transform.localScale.x;
			movableArea.height *= m_transform.localScale.y;
			movableArea.x += (m_movableArea.width - movableArea.width) * 0.5f;
			movableArea.y += (m_movableArea.height - movableArea.height) * 0.5f;
			
			localPos.x = Mathf.Clamp(localPos.x, movableArea.xMin, movableArea.xMax);
			localPos.y = Mathf.Clamp(localPos.y, movableArea.yMin, movableArea.yMax);
		}
		m_transform.localPosition = localPos;
	}
	public void OnPinchBegan () {
		m_scaleBegan = m_transform.localScale;
	}
	public void OnPinch (float scale) {
		if (m_control == null || m_control.hasControl) {
			// Scales from the size captured at pinch start, not the current size. For example, a
			// start scale of 1 with a pinch of 1.5 gives 1.5, then the result is clamped.
			Vector3 localPos = m_scaleBegan;
			localPos.x = Mathf.Clamp(localPos.x * scale, m_localScaleMin.x, m_localScaleMax.x);
			localPos.y = Mathf.Clamp(localPos.y * scale, m_localScaleMin.y, m_localScaleMax.y);
			m_transform.localScale = localPos;
			
			// A zero drag clamps the position again, using the area resized for the new scale.
			OnDragged(Vector2.zero, 0);
		}
	}
}
