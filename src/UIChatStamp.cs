/*
 * Chat stamp button whose hit test is a box of m_size centered on the transform, built the same
 * way as UIChatPhrase's.
 */
using UnityEngine;

/// <summary>
/// チャットのスタンプボタン. 表示は StampObject、タップ判定は m_size の箱.
/// </summary>
public class UIChatStamp : StampObject
{
	[SerializeField] Vector2 m_size;

	public bool Contains(Vector2 position)
	{
		var t = transform;
		var w = m_size.x * t.lossyScale.x;
		var h = m_size.y * t.lossyScale.y;
		// Rotation is ignored, and only lossyScale stretches the box.
		return new Rect(t.position.x - w * 0.5f, t.position.y - h * 0.5f, w, h).Contains(position);
	}
}
