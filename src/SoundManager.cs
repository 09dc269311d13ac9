/*
 * Sound manager holding two name-based players, Se and Bgm, created in Awake with volume 100. No
 * audio is produced: the looping Bgm player tracks which names are playing, and the one-shot Se
 * player finishes at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// サウンド管理. Se と Bgm の二つのプレイヤーを持つ。
/// 音を出す装置は無いので、鳴っている BGM の名前と音量だけを覚えておく(SE は鳴らした時点で終わる)。
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	/// <summary>
	/// 名前で鳴らすプレイヤー. loop なら止めるまで鳴り続け(BGM)、そうでなければ一回鳴って終わる(SE)。
	/// </summary>
	public class Player
	{
		readonly bool m_loop;
		readonly List<string> m_playing = new List<string>();

		public Player(bool loop) { m_loop = loop; }

		/// 音量 (%)
		public int Volume { get; set; }

		/// <param name="restart">同じ名前が鳴っていても最初から鳴らす</param>
		/// <param name="overlap">他の音を止めずに重ねて鳴らす</param>
		/// <param name="onEnd">鳴り終わったときに呼ぶ</param>
		public void PlayWithName(string name, bool restart = false, bool overlap = false, Action onEnd = null)
		{
			// Null or empty names are ignored, and onEnd is not called for them.
			if (string.IsNullOrEmpty(name))
				return;
			if (!m_loop) {
				// One-shot playback ends immediately, so onEnd runs synchronously inside this
				// call.
				if (onEnd != null) onEnd();
				return;
			}
			// Without restart, a name already playing is left alone, so playing "a" twice keeps
			// one entry.
			if (!restart && m_playing.Contains(name))
				return;
			// Without overlap, every other name is stopped first.
			if (!overlap)
				m_playing.Clear();
			// Removing and then adding moves the name to the end without making duplicates, so the
			// list holds each name at most once and one Remove stops it.
			m_playing.Remove(name);
			m_playing.Add(name);
		}

		public bool IsPlayingWithName(string name)
		{
			return m_playing.Contains(name);
		}

		/// <param name="id">-1 なら同じ名前のものを全部止める</param>
		public void StopWithName(string name, int id = -1)
		{
			m_playing.Remove(name);
		}

		public void Stop(SoundDefine.Label label)
		{
			// Labels map to names through their enum text.
			StopWithName(label.ToString());
		}

		public void StopAll()
		{
			m_playing.Clear();
		}
	}

	private AssetBundle m_bundle;

	public Player Se { get; private set; }
	public Player Bgm { get; private set; }
	public bool isSetup { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		Se = new Player(false) { Volume = 100 };
		Bgm = new Player(true) { Volume = 100 };
	}

	public void Initialize()
	{
		isSetup = true;
	}

	/// 音のデータ(ダウンロードしたもの)
	public void SetAssetBundle(AssetBundle ab)
	{
		m_bundle = ab;
	}
}
