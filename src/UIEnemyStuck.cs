using UnityEngine;

/// <summary>
/// ボスのバフ(足止めなど)の残りゲージ.
/// </summary>
public class UIEnemyStuck : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIGuage m_guage;

	/// <summary>
	/// バフのゲージを from から to へ動かす. to が 0 以下なら消す.
	/// </summary>
	public void SetBuffRate(int buffID, float fromRatio, float toRatio)
	{
		if (!m_layout.isLoaded)
		{
			m_layout.Load(m_layout.lwfName, false);
		}

		bool visible = toRatio > 0f;
		gameObject.SetActive(visible);
		if (!visible) return;

		m_layout.GotoAndPlayMovie("buff_icn", string.Format("buff_{0:D3}", buffID), false);
		m_guage.Init(fromRatio);
		m_guage.SetRatio(toRatio);
	}
}
