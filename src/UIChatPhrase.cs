/*
 * Chat phrase button holding its id and text, with a hit test on a box of m_size centered on the
 * transform.
 */
using UnityEngine;

/// <summary>
/// チャットの定型文1つ. タップ判定は m_size の箱.
/// </summary>
public class UIChatPhrase : MonoBehaviour
{
	[SerializeField] TextMesh m_text;
	[SerializeField] Vector2 m_size;

	int m_phraseID;

	public void Init(int phraseID)
	{
		m_phraseID = phraseID;
	}

	public void SetText(string text)
	{
		// Null text is shown as empty.
		m_text.text = text ?? string.Empty;
	}

	public bool Contains(Vector2 position)
	{
		var t = transform;
		var w = m_size.x * t.lossyScale.x;
		var h = m_size.y * t.lossyScale.y;
		// The box scales with lossyScale and ignores rotation. A size of 100x40 at scale 1 around
		// (0,0) accepts x from -50 up to 50.
		return new Rect(t.position.x - w * 0.5f, t.position.y - h * 0.5f, w, h).Contains(position);
	}

	public string text { get { return m_text.text; } }
	public int phraseID { get { return m_phraseID; } }
}
