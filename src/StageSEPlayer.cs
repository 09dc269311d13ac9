/*
 * Plays a repeating schedule of stage sound effects. Each event plays once when the elapsed time
 * reaches its time. Once the elapsed time passes m_repeatTime, the schedule is reloaded and the
 * clock restarts from zero.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージ効果音プレイヤー
/// </summary>
public class StageSEPlayer : MonoBehaviour {
	[SerializeField]
	float m_repeatTime;
	[SerializeField]
	SoundEvent[] m_soundEvents;
	float m_playTime;
	List<SoundEvent> m_playList = new List<SoundEvent>();
	/// <summary>
	/// 起動
	/// </summary>
	void Awake() {
		m_playTime = 0;
		m_playList.AddRange(m_soundEvents);
	}
	/// <summary>
	/// 更新
	/// </summary>
	void Update() {
		m_playTime += Time.deltaTime;
		// Events timed after m_repeatTime never play. A missing label logs a warning, and the
		// event is still dropped.
		List<SoundEvent> range = m_playList.FindAll(i => i.time <= m_playTime);
		foreach (SoundEvent se in range) {
			try {
				SoundManager.Instance.Se.PlayWithName(se.label);
			}
			catch {
				Debug.LogWarning("label not found:" + se.label);
			}
			m_playList.Remove(se);
		}
		if (m_playTime > m_repeatTime) {
			m_playList.Clear();
			m_playTime = 0;
			m_playList.AddRange(m_soundEvents);
		}
	}
	/// <summary>
	/// サウンドイベント
	/// </summary>
	[System.Serializable]
	protected class SoundEvent {
		public float time;			// 時間
		public string	label;		// ラベル
	}
}
