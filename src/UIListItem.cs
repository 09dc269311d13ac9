/*
 * Describes a rectangular list item, width by height, whose transform position is its top-left
 * corner unless the anchor moves that point. The offset property gives the local shift from the
 * top-left pivot to the anchor. viewRect gives the world-space rectangle after lossy scale and
 * rotation, and the selection gizmo draws that same box. transitionList lazily copies the
 * serialized transition array into a list that callers may replace.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リストアイテム
/// </summary>
public class UIListItem : MonoBehaviour {
	/// <summary>
	/// アンカーポイント
	/// </summary>
	public enum Anchor {
		/// <summary>左上</summary>
		TopLeft = 0,

		/// <summary>上</summary>
		TopCenter = 1,

		/// <summary>中心</summary>
		Center = 2,
	}

	/// <summary>
	/// 位置トランジション
	/// </summary>
	[SerializeField]
	private UITransition[] m_TransitionArr = null;
	/// <summary>
	/// Filled from m_TransitionArr on first read; assigning transitionList replaces it.
	/// </summary>
	private List<UITransition> m_TransitionList = null;
	/// <summary>
	/// 位置トランジションのリスト
	/// </summary>
	public List<UITransition> transitionList { get {
		if (m_TransitionList == null) {
			m_TransitionList = new List<UITransition>(m_TransitionArr);
		}
		return m_TransitionList;
	} set {
		m_TransitionList = value;
    } }

	/// <summary>
	/// アンカーポイント
	/// </summary>
	public Anchor anchor;

	/// <summary>
	/// 幅
	/// </summary>
	public float width;

	/// <summary>
	/// 高さ
	/// </summary>
	public float height;

	/// <summary>
	/// Cached by Awake; viewRect reads it directly, so it needs Awake or trans to have run first.
	/// </summary>
	protected Transform m_transform = null;

	/// <summary>
	/// 初期化
	/// </summary>
	protected virtual void Awake() {
		m_transform = transform;
	}

	/// <summary>
	/// デバッグ用表示
	/// </summary>
	protected virtual void OnDrawGizmosSelected() {
		// The editor can draw gizmos before Awake, so the cache is filled here.
		if (m_transform == null) {
			m_transform = transform;
		}

		var _width  = width  * m_transform.lossyScale.x;
		var _height = height * m_transform.lossyScale.y;

		var pl = m_transform.position;
		// Corners run down and right from the position along the rotated axes: top-left,
		// bottom-left, bottom-right, top-right.
		var bl = m_transform.position - m_transform.TransformDirection(Vector3.up * _height);
		var br = m_transform.position + m_transform.TransformDirection(Vector3.right * _width) - m_transform.TransformDirection(Vector3.up * _height);
		var pr = m_transform.position + m_transform.TransformDirection(Vector3.right * _width);

		var o = Vector3.zero;
		// TopCenter moves the box left by half the width, and Center also moves it up by half the
		// height, so a 200 by 80 centred item spans 100 either side and 40 above and below.
		switch (this.anchor) {
			case Anchor.TopCenter: o = m_transform.TransformDirection(Vector3.right * _width * -0.5f); break;
			case Anchor.Center:    o = m_transform.TransformDirection(Vector3.right * _width * -0.5f) + m_transform.TransformDirection(Vector3.up * _height * 0.5f); break;
		}

		pl += o;
		bl += o;
		br += o;
		pr += o;

		Gizmos.color = new Color(0, 1, 0.5f);
		Gizmos.DrawLine(pl, bl);
		Gizmos.DrawLine(bl, br);
		Gizmos.DrawLine(br, pr);
		Gizmos.DrawLine(pr, pl);
	}

	/// <summary>
	/// 基準位置からのオフセット値(uGUIのピボット位置が基準ですので左上)
	/// </summary>
	public Vector2 offset { get {
		Vector2 o = Vector2.zero;
		switch (this.anchor) {
			// A 200 by 80 Center item gives (100, -40); TopLeft gives zero.
			case Anchor.TopCenter: o.x += width * 0.5f;               break;
			case Anchor.Center:    o.x += width * 0.5f; o.y -= height * 0.5f; break;
		}
		return o;
	} }
	
	/// <summary>
	/// 変形オブジェクトを返す
	/// </summary>
	public Transform trans { get {
		if (m_transform == null) {
			m_transform = transform;
		}
		return m_transform;
	} }

	/// <summary>
	/// ビュー位置
	/// </summary>
	public Rect viewRect { get {
		float _width  = width  * m_transform.lossyScale.x;
		float _height = height * m_transform.lossyScale.y;

		var pl = m_transform.position;
		var br = m_transform.position + m_transform.TransformDirection(Vector3.right * _width) - m_transform.TransformDirection(Vector3.up * _height);

		var o = Vector3.zero;
		switch (this.anchor) {
		case Anchor.TopCenter: o = m_transform.TransformDirection(Vector3.right * _width * -0.5f); break;
		case Anchor.Center:    o = m_transform.TransformDirection(Vector3.right * _width * -0.5f) + m_transform.TransformDirection(Vector3.up * _height * 0.5f); break;
		}

		pl += o;
		br += o;

		// Height is negative for an unrotated item: at the origin, 200 by 80 TopLeft gives Rect(0,
		// 0, 200, -80).
		return new Rect(pl.x, pl.y, br.x - pl.x, br.y - pl.y);
	} }
}
