/*
 * Shows one saved equipment set as a list entry. Init loads the layout, sizes the entry from it,
 * records a touch rectangle and wires the optional name and avatar edit buttons. Assigning
 * equipDeck fills the name and stat counters and refreshes the avatar thumbnail. The button
 * handlers act on whichever deck is assigned when they fire, and they do nothing before one is
 * assigned.
 */
using System;
using UnityEngine;

public class UIEquipPanel : UIListItem
{
	private const	string				kNameKey				= "txt_set_name";

	[SerializeField]	private	LWFObjectEx			m_layout;
	[SerializeField]	private	AvatarThumbnail		m_thumb;
	[SerializeField]	private	string				m_instanceName;
	private				Rect						m_touchArea;
	private				EquipDeck					m_equipDeck;

		/// <summary>
		/// 初期化
		/// </summary>
	public void Init(Action<EquipDeck> doAvatarEdit, Action<EquipDeck> doNameEdit)
	{
		m_layout.Load(m_layout.lwfName, false);
		width	= m_layout.lwf.width;
		height	= m_layout.lwf.height;
 		m_layout.SetText(kNameKey, string.Empty);

		Transform	tr	= m_layout.transform;
 		// The rectangle hangs below the transform position. For example, a transform at (10, 200)
 		// with a 300×80 layout gives Rect(10, 120, 300, 80). It is captured once, so later moves
 		// are not reflected.
 		m_touchArea		= new Rect(tr.position.x, tr.position.y - m_layout.lwf.height, m_layout.lwf.width, m_layout.lwf.height);

 	    // A null callback hides the matching button instead of wiring it.
 	    if(doNameEdit != null)
		{
	        m_layout.AddButtonReleaseHandler("in_hit_btn_set_name", () =>
			{
				if(m_equipDeck != null)
				{
			        doNameEdit(m_equipDeck);
				}
	        });
		}
		else
		{
			m_layout.GotoAndPlayMovie("btn_set_name_base", "invisible", false);
		}

	    if(doAvatarEdit != null)
		{
	        m_layout.AddButtonReleaseHandler("in_hit_btn_avt_setting", () =>
			{
				if(m_equipDeck != null)
				{
			        doAvatarEdit(m_equipDeck);
				}
	        });
		}
		else
		{
			m_layout.GotoAndPlayMovie("btn_avt_setting_base", "invisible", false);
		}
	}

		/// <summary>
		/// セットする
		/// </summary>
	public EquipDeck equipDeck
	{
		get { return m_equipDeck; }
		set
		{
			m_equipDeck	= value;

	 		m_layout.SetText(kNameKey, m_equipDeck.name);

	 		// A blank inspector value falls back to the arms set, and it is stored so later
	 		// assignments skip this check.
	 		if(string.IsNullOrEmpty(m_instanceName))
			{
				m_instanceName = "_root.arms_equip_set";
			}
			// HP and the cost maxima come from user data, not from the deck.
			m_layout.SetNumberMovie(m_instanceName + ".arms_hp_counter", Work.userData.lifeMax, false);
			m_layout.SetNumberMovie(m_instanceName + ".arms_attack_counter", m_equipDeck.offense, false);
			m_layout.SetNumberMovie(m_instanceName + ".arms_defense_counter", m_equipDeck.defense, false);
			m_layout.SetNumberMovie(m_instanceName + ".arms_cost_counter", m_equipDeck.costArms, false);
			m_layout.SetNumberMovie(m_instanceName + ".arms_cost_max_counter", Work.userData.costArms, false);
			m_layout.SetNumberMovie(m_instanceName + ".armor_cost_counter", m_equipDeck.costProtector, false);
			m_layout.SetNumberMovie(m_instanceName + ".armor_cost_max_counter", Work.userData.costProtector, false);
			m_layout.SetNumberMovie(m_instanceName + ".arms_critical_counter", m_equipDeck.critical, false);

			UpdateThumbnail();			// サムネイル
		}
	}

		/// <summary>
		/// サムネイル更新
		/// </summary>
	public void UpdateThumbnail()
	{
		// If any one of the four style parts is 0, the style is reset to the database default
		// before it reaches the thumbnail.
		if(	m_equipDeck.style.Arms == 0 ||
			m_equipDeck.style.Body == 0 ||
			m_equipDeck.style.Head == 0 ||
			m_equipDeck.style.Face == 0 )
		{
			m_equipDeck.style.SetStyle(Work.db.defaultStyle);
		}				
		m_thumb.SetContext(m_equipDeck.style);
	}

		/// <summary>
		/// 含んでいるか
		/// </summary>
	public bool Contains(Vector2 position)
	{
		// The test uses the rectangle captured in Init.
		return m_touchArea.Contains(position);
	}
}
