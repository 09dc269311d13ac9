/*
 * Drives one equipment row in a list. On the first SetEquip it loads the LWF layout, the icon and
 * the optional cost-over overlay. For each item it then picks an error state from the list type
 * and shows one status value chosen by the sort order. It also toggles the equipped, new,
 * evolution, favourite and selection marks. The error state greys the thumbnail and is exposed
 * through errorID, and SetLimitCost and SetActive later re-grey or restore the thumbnail against a
 * cost limit or an active flag.
 */
using System;
using UnityEngine;

public class UIEquipListItem : MonoBehaviour
{
	private const	string				kMarkName				= "item_select";
	private const	string				kStatusName				= "status_counter";

	[SerializeField]	private	LWFObjectEx			m_layout;
	[SerializeField]	private	LWFObjectEx			m_icon;
	[SerializeField]	private	LWFObjectEx			m_over;
	[SerializeField]	private	EquipThumb			m_thumb;
	private				EquipData					m_equip;
	private				Lang.Equip					m_errorID;
	private				bool						m_selected;
	private				int							m_selectIndex;

		/// <summary>
		/// 初期化
		/// </summary>
	private void Init()
	{
		// Loading happens only while the layout is unloaded, so reused rows skip it.
		if(!m_layout.isLoaded)
		{
			m_layout.Load(m_layout.lwfName, false);
			m_layout.GotoAndPlayMovie("_root.summary_item_set", "item", false);
			// Every counter text starts blank, so counters that the current sort order does not
			// fill stay empty.
			m_layout.SetText("txt_attack_counter", string.Empty);
			m_layout.SetText("txt_armor_counter", string.Empty);
			m_layout.SetText("txt_lv_counter", string.Empty);
			m_layout.SetText("txt_cost_counter", string.Empty);
			// With the components disabled, this class redraws them only through its own UpdateLWF
			// calls after each change.
			m_layout.enabled = false;
	
			m_icon.Load(m_icon.lwfName, false);
			m_icon.GotoAndPlayMovie("_root.summary_item_set", "icn", false);
			m_icon.factory.zRate = 0f;
			m_icon.enabled = false;
	
			if(m_over != null)
			{
				// The overlay loads the icon's LWF file, not its own lwfName.
				m_over.Load(m_icon.lwfName, false);
				m_over.GotoAndPlayMovie("_root.summary_item_set", "cost_over", false);
				m_over.gameObject.SetActive(false);
			}

			// Wide thumbnails shift all layers by -16 on both axes; a width of 120 triggers the
			// shift, while exactly 100 does not.
			if(m_thumb.width > 100f)
			{
				m_layout.Move(-16f, -16f);
				m_icon.Move(-16f, -16f);
				if(m_over != null)		m_over.Move(-16f, -16f);
			}

			m_errorID	= Lang.Equip.ErrorNone;
		}
	}
	
		/// <summary>
		/// クリア
		/// </summary>
	public void Clear()
	{
		gameObject.SetActive(false);
		m_thumb.Clear();
		m_equip		= null;
	}
	
		/// <summary>
		/// 表示
		/// </summary>
	public void SetEquip(EquipData equip, EquipOrder order, EquipListType type)
	{
		if(!m_layout.isLoaded)
		{
			Init();
		}
	
		m_equip = equip;
		gameObject.SetActive(true);
		m_thumb.SetEquip(equip);
		// The error is reset on every call, so a reused row does not keep the previous item's
		// error.
		m_errorID	= Lang.Equip.ErrorNone;

		// エラーチェック
		switch(type)
		{
		// アーム/プロテクターはSerialNoが0の場合、なしアイコン
		case EquipListType.SelectArms:
		case EquipListType.SelectProtector:
			// A serial number of 0 is the "remove" entry, which hides the layout renderer and
			// clears the thumbnail. The else branch restores both, because rows are reused for
			// real items.
			if(m_equip.serialNo == 0)
			{
				m_icon.GotoAndPlayMovie("_root.summary_item_set", "remove", false);
				m_layout.GotoAndPlayMovie("_root.summary_item_set", "remove", false);
				m_layout.renderer.enabled	= false;
				m_thumb.Clear();
			}
			else
			{
				m_icon.GotoAndPlayMovie("_root.summary_item_set", "icn", false);
				m_layout.GotoAndPlayMovie("_root.summary_item_set", "item", false);
				m_layout.renderer.enabled	= true;
			}
				
			if(m_equip.equiped) {	m_errorID	= Lang.Equip.ErrorEquiped;		}
			break;

		// 強化/進化素材
		case EquipListType.List:		
		case EquipListType.ReinforceMaterial:
			// Later checks overwrite earlier ones, so styled beats favourite, which beats
			// equipped; for example, an equipped favourite reports ErrorFavorite.
			if(m_equip.equiped)		{	m_errorID	= Lang.Equip.ErrorEquiped;			}
			if(m_equip.favorite)	{	m_errorID	= Lang.Equip.ErrorFavorite;			}
			if(m_equip.bStyle)		{	m_errorID	= Lang.Equip.ErrorStyled;			}
			break;

		// 強化ベース
		case EquipListType.ReinforceBase:
			if(m_equip.level >= m_equip.levelMax) {	m_errorID	= Lang.Equip.ErrorLevelMax;		}
			break;

		// 進化ベース
		case EquipListType.EvolutionBase:
			// Only exact equality counts here, unlike the >= used for the level cap.
			if(m_equip.evoCount == m_equip.evoCountMax) {	m_errorID	= Lang.Equip.ErrorCantEvolute3;	}
			break;
		}

		// The thumbnail turns grey whenever any error was set above.
		m_thumb.SetColor(m_errorID != Lang.Equip.ErrorNone ? Color.gray : Color.white);

		// ステータス
		switch(order)
		{
		case EquipOrder.Level:
			m_layout.GotoAndPlayMovie(kStatusName, "status_lv", false);
			m_layout.SetText("txt_lv_counter", equip.level.ToString());
			break;

		case EquipOrder.Rarity:
			m_layout.GotoAndPlayMovie(kStatusName, "status_cost", false);
			// The rarity name is shown through the cost counter's text field.
			m_layout.SetText("txt_cost_counter", Work.db.GetRarity(equip.rarity).name);
			break;
			
		case EquipOrder.Serial:
		case EquipOrder.Favorite:
		case EquipOrder.Offense:
		case EquipOrder.Defense:
		case EquipOrder.Equiped:
			// For all these orders, Arms show param as attack and everything else shows it as
			// defense.
			if(m_equip.equipType == EquipType.Arms)
			{
				m_layout.GotoAndPlayMovie(kStatusName, "status_attack", false);
				m_layout.SetText("txt_attack_counter", equip.param.ToString());
			}
			else
			{
				m_layout.GotoAndPlayMovie(kStatusName, "status_defense", false);
				m_layout.SetText("txt_armor_counter", equip.param.ToString());
			}
			break;

		case EquipOrder.Cost:
			m_layout.GotoAndPlayMovie(kStatusName, "status_cost", false);
			m_layout.SetText("txt_cost_counter", equip.cost.ToString());
			break;

		case EquipOrder.Skill:
			m_layout.GotoAndPlayMovie(kStatusName, "skill_name", false);
			// The skill name also reuses the cost counter text field.
			m_layout.SetText("txt_cost_counter", equip.skillName);
			break;
		}

		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);

		// 装備アイコン
		if(type != EquipListType.Equip && type != EquipListType.AllSelectArms && type != EquipListType.AllSelectProtector)
		{
			m_icon.GotoAndPlayMovie("icn_equip", m_equip.equiped ? "visible" : "invisible", false);
		}
		else
		{
			m_icon.GotoAndPlayMovie("icn_equip", "invisible", false);
		}
		m_icon.GotoAndPlayMovie(kMarkName, "invisible", false);

			// NEW表示
		bool	bNew	= (Work.currentTime - equip.timestamp) <= TimeSpan.FromHours(1.0);
		m_icon.GotoAndPlayMovie("icn_new_base", bNew ? "new" : "invisible", false);

			// 進化表示
		if(equip.evoCount > 0)
		{
			string	movieName	= "_root.summary_item_set.evo_icn_set";
			// The two-digit format gives evoCount 3 → "evo_step03" and pips evo_icn01 to
			// evo_icn03. The pips are gold only when evoCount equals evoCountMax, otherwise
			// silver.
			m_icon.GotoAndPlayMovie(movieName, string.Format("evo_step{0:00}", equip.evoCount), false);
			bool	bMax	= equip.evoCount == equip.evoCountMax;
			for(int i = 0; i < equip.evoCount; i++)
			{
				m_layout.GotoAndPlayMovie(movieName + string.Format(".evo_icn{0:00}", i + 1), bMax ? "gold" : "silver", false);
			}
		}
		else
		{
			m_icon.GotoAndPlayMovie("evo_icn_set", "invisible", false);
		}

		// The field is set directly because the mark was already hidden above.
		m_selected	= false;

		UpdateFavorite();
	}

		/// <summary>
		/// お気に入り更新
		/// </summary>
	public void UpdateFavorite()
	{
		// お気に入り
		bool	bFavorite	= m_equip != null ? m_equip.favorite : false;
		m_icon.GotoAndPlayMovie("icn_favorite", bFavorite ? "visible" : "invisible", false);
		if(bFavorite)
		{
			// Favourites are deselected through the property, so their mark is cleared too.
			selected	= false;
		}

		m_icon.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
	}

		/// <summary>
		/// 選択
		/// </summary>
	public bool selected
	{
		get { return m_selected; }
		set
		{
			// The mark is redrawn only on change, and its frame name is 1-based: selectIndex 0 →
			// "select1".
			if(m_selected != value)
			{
				m_selected	= value;
				m_icon.GotoAndPlayMovie(kMarkName, value ? "select" + (m_selectIndex + 1) : "invisible", false);
				m_icon.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
			}
		}
	}

		/// <summary>
		/// 選択順番
		/// </summary>
	public int selectIndex
	{
		get { return m_selectIndex; }
		set
		{
			if(m_selectIndex != value)
			{
				m_selectIndex	= value;
				// An index change redraws the number only while the row is selected.
				m_icon.GotoAndPlayMovie(kMarkName, m_selected ? "select" + (m_selectIndex + 1) : "invisible", false);
				m_icon.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
			}
		}
	}

		/// <summary>
		/// 制限コスト
		/// </summary>
	public void SetLimitCost(int cost, bool checkEquip)
	{
		if(m_over != null)
		{
			// bSelected is true for an unpicked row, and with checkEquip an equipped item also
			// counts as picked. The overlay shows only for unpicked rows whose cost exceeds the
			// limit, for example cost 12 against a limit of 10.
			bool	bSelected	= checkEquip ? !m_equip.equiped && !m_selected : !m_selected;
			if(m_equip.cost > cost && bSelected)
			{
				m_over.gameObject.SetActive(true);
				m_thumb.SetColor(Color.gray);
			}
			else
			{
				// Under checkEquip, equipped items keep whatever colour they already had.
				if(!m_equip.equiped || !checkEquip)		{	m_thumb.SetColor(Color.white);			}
				m_over.gameObject.SetActive(false);
			}
		}
	}

		/// <summary>
		/// 選択
		/// </summary>
	public void SetActive(bool bActive, bool checkEquip)
	{
		if(m_over != null)
		{
			bool	bSelected	= checkEquip ? !m_equip.equiped && !m_selected : !m_selected;
			// The row greys for any error, or when it is inactive and still unpicked.
			if(m_errorID != Lang.Equip.ErrorNone || (!bActive && bSelected))
			{
				m_thumb.SetColor(Color.gray);
			}
			else
			{
				if(!m_equip.equiped || !checkEquip)		{	m_thumb.SetColor(Color.white);			}
			}
		}
	}

		/// <summary>
		/// 含んでいるか
		/// </summary>
	public bool Contains(Vector2 position)
	{
		// Hit testing is delegated to the thumbnail.
		return m_thumb.Contains(position);
	}
		
		/// <summary>
		/// エラー
		/// </summary>
	public Lang.Equip errorID	{	get { return m_errorID; }	}
		
		/// <summary>
		/// 装備
		/// </summary>
	public EquipData equip		{	get { return m_equip; }		}
}
