/*
 * Software keyboard that, while open, reads Input.inputString each frame. Characters are appended
 * (digits only in num-pad mode), backspace removes the last one, and Enter or Return ends input:
 * it clears the callbacks and hands the text to the callback. OpenNumPad builds a child object
 * that carries one and destroys itself on end, so its lifetime can hold a LockObject.
 */
using UnityEngine;
using System;

/// <summary>
/// ゲーム内のソフトウェアキーボード.
/// 開いている間、毎フレーム Input.inputString の文字を打ち込み、'\b' で一文字消し、
/// 改行で入力を終えて閉じ、コールバックに文字列を渡す。
/// </summary>
public class Keyboard : MonoBehaviour
{
	private string m_text;
	private Action<string> m_callback;
	private Action m_cancel;
	private bool m_numPad;			// 数字だけ受け付ける
	private bool m_destroyOnEnd;	// OpenNumPad で作ったものは終わったら破棄する

	/// <summary>
	/// Open state is only a non-null callback, so Open with a null callback leaves the keyboard
	/// inert.
	/// </summary>
	private bool isOpen { get { return m_callback != null; } }

	public void Open(string text, Action<string> callback, Action cancel = null)
	{
		m_text = text ?? string.Empty;
		m_callback = callback;
		m_cancel = cancel;
	}

	/// <summary>
	/// 数字キーパッドを開く。返すオブジェクトは入力が終わるまで生きているのでロックに使える。
	/// </summary>
	public static UnityEngine.Object OpenNumPad(GameObject owner, string text, Action<string> callback)
	{
		var go = new GameObject("NumPad");
		go.transform.parent = owner.transform;
		var keyboard = go.AddComponent<Keyboard>();
		keyboard.m_numPad = true;
		keyboard.m_destroyOnEnd = true;
		keyboard.Open(text, callback);
		return keyboard;
	}

	/// 入力せずに閉じる
	public void Close()
	{
		// Cancel is copied first because End nulls it.
		var cancel = m_cancel;
		End();
		if (cancel != null) cancel();
	}

	private void End()
	{
		m_callback = null;
		m_cancel = null;
		if (m_destroyOnEnd) Destroy(gameObject);
	}

	private void Update()
	{
		if (!isOpen) return;
		foreach (var c in Input.inputString) {
			if (c == '\n' || c == '\r') {
				// The callback and text are taken before End clears the fields. Unity defers
				// Destroy to the end of the frame, so the callback still runs on a live object.
				// Characters after the newline in the same frame are dropped.
				var callback = m_callback;
				var text = m_text;
				End();
				callback(text);
				return;
			}
			if (c == '\b') {
				if (m_text.Length > 0) m_text = m_text.Substring(0, m_text.Length - 1);
			}
			else if (!m_numPad || char.IsDigit(c)) {
				m_text += c;
			}
		}
	}
}
