/*
 * Draws one player's panel in the battle status layout: visibility, name, life gauge and counter,
 * score, rank with its up or down arrow, and the turn icon. Init must run first, because it builds
 * the movie path that every other method uses. SetPlayerData with null hides the panel, and the
 * refresh methods do nothing while no player is set.
 */
using UnityEngine;

/// <summary>
/// バトル画面のプレイヤー1人分の表示 (名前 / ライフ / スコア順位). 描画は UIMenu のステータスレイアウト内の
/// "player_status{番号}" を使う.
/// </summary>
public class UIPlayerStatus : MonoBehaviour
{
	[SerializeField] int m_index;					// レイアウト内の番号 (1 から)
	[SerializeField] UIGuage m_lifeGuage;
	[SerializeField] Transform m_lifeCounterPoint;	// 自分のライフ増減を出す位置

	LWFObjectEx m_layout;
	BtPlayerData m_data;
	string m_movie;

	public BtPlayerData data { get { return m_data; } }
	public Transform lifeCounterPoint { get { return m_lifeCounterPoint; } }

	public void Init(LWFObjectEx layout)
	{
		m_layout = layout;
		// With m_index 3, the path is "_root.player_status03".
		m_movie = string.Format("_root.player_status{0:D2}", m_index);
		m_layout.GotoAndPlayMovie(m_movie, "invisible", false);
		m_lifeGuage.gameObject.SetActive(false);
	}

	public void SetPlayerData(BtPlayerData data)
	{
		m_data = data;
		if (m_data == null)
		{
			m_layout.GotoAndPlayMovie(m_movie, "invisible", false);
			m_lifeGuage.gameObject.SetActive(false);
			return;
		}

		// The panel's frame depends on whether this player is the local one.
		m_layout.GotoAndPlayMovie(m_movie, m_data.isMe ? "myself" : "other", false);
		m_layout.SetText(string.Format("txt_player_name{0:D2}", m_index), m_data.name);
		m_lifeGuage.gameObject.SetActive(true);
		m_lifeGuage.Init(m_data.life, m_data.lifeMax);
		RefreshScore();
	}

	public void Refresh()
	{
		if (m_data == null) return;

		// Refresh updates only life. Score and rank change only through RefreshScore.
		m_lifeGuage.SetRatio(m_data.life, m_data.lifeMax);
		m_layout.SetNumberMovie(m_movie + ".life_counter", m_data.life);
	}

	/// <summary>
	/// Shows the rank and whether it went up or down since the last change.
	/// </summary>
	public void RefreshScore()
	{
		if (m_data == null) return;

		m_layout.SetNumberMovie(m_movie + ".score_counter", m_data.scorePoint);
		m_layout.SetNumberMovie(m_movie + ".rank_counter", m_data.scoreRank);
		string arrow = "invisible";
		// A lower rank number is better: going from rank 3 to rank 2 shows "up". A beforeRank of 0
		// means there is no earlier rank, so no arrow is shown.
		if (m_data.beforeRank != 0 && m_data.scoreRank < m_data.beforeRank) arrow = "up";
		if (m_data.beforeRank != 0 && m_data.scoreRank > m_data.beforeRank) arrow = "down";
		m_layout.GotoAndPlayMovie(m_movie + ".rank_arrow", arrow, false);
	}

	public void OnPhaseChanged(BATTLE_PHASE phase)
	{
		if (m_data == null) return;

		m_layout.GotoAndPlayMovie(m_movie + ".turn_icn", phase == BATTLE_PHASE.PLAYER ? "player" : "kyojin", false);
	}
}
