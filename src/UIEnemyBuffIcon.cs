/*
 * Shows a boss buff icon by loading the layout on first use and jumping its root movie to the
 * label named after the buff type.
 */
using UnityEngine;

/// <summary>
/// ボスに掛かっているバフのアイコン.
/// </summary>
public class UIEnemyBuffIcon : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	int m_buffType;

	/// <summary>
	/// バフID. セットするとそのアイコンを出す.
	/// </summary>
	public int buffType
	{
		get { return m_buffType; }
		set
		{
			m_buffType = value;
			if (!m_layout.isLoaded)
			{
				m_layout.Load(m_layout.lwfName, false);
			}
			// The label is padded to three digits, so a buffType of 7 plays buff_007.
			m_layout.GotoAndPlayMovie("_root", string.Format("buff_{0:D3}", m_buffType), false);
		}
	}
}
