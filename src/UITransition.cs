/*
 * Slides an object in from an offset each time it is enabled. m_elapsed is -1 while idle.
 */
using UnityEngine;

/// <summary>
/// リストの項目などが表示されるときの位置トランジション.
/// 有効になった次のフレームから、m_offset だけずれた位置から元の位置へ m_time 秒で動く。
/// skip が立っていると動かさない(生成直後に立てても間に合う)。
/// </summary>
public class UITransition : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_offset = new Vector3(64f, 0f, 0f);
	[SerializeField]
	private float m_time = 0.2f;

	public bool skip;
	public UIScrollCamera scrollCamera;		// 項目を映すスクロールカメラ

	private bool m_pending;
	private float m_elapsed = -1f;
	private Vector3 m_base;

	private void OnEnable()
	{
		m_pending = true;
	}

	private void OnDisable()
	{
		// 途中で隠されたら元の位置に戻しておく
		if (m_elapsed >= 0f)
			transform.localPosition = m_base;
		m_elapsed = -1f;
	}

	private void Update()
	{
		if (m_pending) {
			m_pending = false;
			if (skip || m_time <= 0f)
				return;
			// The resting position is read one frame after enabling, so anything that moves the
			// object in that frame is included.
			m_base = transform.localPosition;
			m_elapsed = 0f;
		}
		if (m_elapsed < 0f)
			return;
		m_elapsed += Time.deltaTime;
		// With the default offset (64, 0, 0) and 0.2 seconds, at 0.1 seconds t is 0.5 and the
		// object sits 32 units right of its resting position.
		var t = Mathf.Clamp01(m_elapsed / m_time);
		transform.localPosition = m_base + m_offset * (1f - t);
		if (t >= 1f)
			m_elapsed = -1f;
	}
}
