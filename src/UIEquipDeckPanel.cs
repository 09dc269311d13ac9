/*
 * Draws one equipment set as an item of UIEquip's scroll list. Init loads the layout and wires its
 * buttons to UIEquip's callbacks; a button whose callback is null is hidden or switched off
 * instead. It also ties each slot thumbnail to a target position in the layout. Assigning
 * equipDeck fills the name and stat counters and then redraws the slots and the avatar, and
 * setting order re-sorts the slots. The slot list follows the static UIEquip.tab. While enabled,
 * the panel listens to global tap and hold input and forwards the slot under the touch to UIEquip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIEquipDeckPanel : UIListItem
{
	const string	kNameKey = "txt_set_name";
	const string	instanceName = "_root.arms_equip_set";

	//------------------------------------------------------------------------
	[SerializeField]
	float					m_equipThumbOffset;

	[SerializeField]
	LWFObjectEx		m_layout;

	[SerializeField]
	AvatarThumbnail		m_avatarThumb;

	/// <summary>
	/// One thumbnail per slot. UpdateEquipList fills them by position from the sorted list, so the
	/// array must be at least as long as that list.
	/// </summary>
	[SerializeField]
	UIEquipListItem[]		m_equipThumbArr;

	//------------------------------------------------------------------------
	EquipDeck m_equipDeck;
	EquipOrder m_order;

	Action<EquipData, bool> m_selectEquip;

	Action<UIEquip.Tab> m_tabChange;

	//------------------------------------------------------------------------
  public void Init(UIControl control, EquipOrder order, Action<EquipDeck> doAvatarEdit, Action<EquipDeck> doNameEdit, Action<EquipDeck> doAutoEquip, Action<EquipDeck> doAllEquip, Action<EquipData, bool> doSingleEquip, Action<UIEquip.Tab> doTabChange)
	{
		m_layout.Load(m_layout.lwfName);
    m_layout.control = control;

		// The item's size is taken from the loaded layout, so the list spaces panels by the
		// layout's dimensions.
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;

		m_selectEquip = doSingleEquip;
		m_tabChange = doTabChange;

    //初期状態
    m_layout.SetText(kNameKey,String.Empty);
    m_layout.GotoAndPlayMovie("btn_page_change_next", "invisible");
    m_layout.GotoAndPlayMovie("btn_page_change_back", "invisible");


    //セット名の変更ボタンのイベント登録
		if(doNameEdit != null) m_layout.AddButtonReleaseHandler("in_hit_btn_set_name",			() => { if(m_equipDeck != null) doNameEdit(m_equipDeck); });
    else                   m_layout.GotoAndPlayMovie("btn_set_name_base",           "invisible");

    //アバター変更ボタンのイベント登録
		if(doAvatarEdit != null) m_layout.AddButtonReleaseHandler("in_hit_btn_avt_setting",		() => { if(m_equipDeck != null) doAvatarEdit(m_equipDeck); });
    else                   m_layout.GotoAndPlayMovie("btn_avt_setting_base",        "invisible");

    //右上の強化配分ボタンの処理
		if(doAutoEquip != null) m_layout.AddButtonReleaseHandler("in_hit_btn_strong_arms",	() => { if(m_equipDeck != null) doAutoEquip(m_equipDeck); });
    else                   m_layout.GotoAndPlayMovie("btn_strong_arms_base", "off");		

    //一括装備ボタンの処理
		if(doAllEquip  != null)  m_layout.AddButtonReleaseHandler("in_hit_btn_all_edit",		() => { if(m_equipDeck != null) doAllEquip(m_equipDeck); });
    else                   m_layout.GotoAndPlayMovie("btn_all_edit_base", "off");

    //アーム、アーマーの切り替え
		m_layout.AddButtonReleaseHandler("in_hit_tab_arms",						() => OnChangeTab(UIEquip.Tab.Arms));
		m_layout.AddButtonReleaseHandler("in_hit_tab_armor",					() => OnChangeTab(UIEquip.Tab.Protector));

		// Target names follow the slot index, e.g. i=0 gives "_root.arms_equip_set.arms_tgt01".
		for(int i=0, n=m_equipThumbArr.Length; i<n; i++)
			InitThumbnail(string.Format("{0}.arms_tgt{1:00}", instanceName, i + 1), m_equipThumbArr[i].transform); 
		
		m_order = order;
	}
  
	void InitThumbnail(string path, Transform t)
	{
		// When the target movie's event fires, its position is converted to global layout
		// coordinates and copied to the thumbnail with y negated. Example: global (120, 80) with
		// offset 10 gives local (110, -70).
		m_layout.AddMovieEventHandler(path, null, null, null, null, (m) => {
			var p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
			t.SetLocalXY(p.x - m_equipThumbOffset, -p.y + m_equipThumbOffset);
		});
	}

	public EquipDeck equipDeck
	{
		get { return m_equipDeck; }
		// The value is used right away, so it must not be null. Re-assigning the same set is how
		// callers refresh the panel.
		set
		{
			m_equipDeck = value;

      m_layout.SetText(kNameKey, m_equipDeck.name);

      // The HP counter comes from the user's data, not from the set.
      m_layout.SetNumberMovie(instanceName + ".arms_hp_counter", Work.userData.lifeMax);
		  m_layout.SetNumberMovie(instanceName + ".arms_attack_counter", m_equipDeck.offense);
		  m_layout.SetNumberMovie(instanceName + ".arms_defense_counter", m_equipDeck.defense);
		  m_layout.SetNumberMovie(instanceName + ".arms_cost_counter", m_equipDeck.costArms);
		  m_layout.SetNumberMovie(instanceName + ".arms_cost_max_counter", Work.userData.costArms);
		  m_layout.SetNumberMovie(instanceName + ".armor_cost_counter", m_equipDeck.costProtector);
		  m_layout.SetNumberMovie(instanceName + ".armor_cost_max_counter", Work.userData.costProtector);
		  m_layout.SetNumberMovie(instanceName + ".arms_critical_counter", m_equipDeck.critical);

			UpdateEquipList();

			UpdateThumbnail();
		}
	}

	public EquipOrder order
	{
		get { return m_order; }
    set 
		{ 
			m_order = value;
			UpdateEquipList();
		}
	}

	public void UpdateThumbnail()
	{
		// アバター設定が欠けていたらアバターを規定に戻します
		if(m_equipDeck.style.Arms == 0 || m_equipDeck.style.Body == 0 || m_equipDeck.style.Head == 0 || m_equipDeck.style.Face == 0)
			m_equipDeck.style.SetStyle(Work.db.defaultStyle);

		m_avatarThumb.SetContext(m_equipDeck.style);
	}

	public void UpdateEquipList()
	{
		List<EquipData> equips = null;

		// The tab picks both the sorted list and the layout frame.
		switch(UIEquip.tab)
		{
		case UIEquip.Tab.Arms:
			equips = m_equipDeck.SortArms();
			m_layout.GotoAndPlayMovie(instanceName + ".arms_equip", "arms");
			break;
		case UIEquip.Tab.Protector:
			equips = m_equipDeck.SortProtector();
			m_layout.GotoAndPlayMovie(instanceName + ".arms_equip", "armor");
			break;
		}

		var n = 0;
		foreach(var i in equips)
		{
			// Each entry fills the thumbnail at the same position. A slot with serial 0 hides its
			// thumbnail and shows the empty target marker; e.g. slot n=2 shows "arms_tgt03".
			m_equipThumbArr[n].SetEquip(i, m_order, EquipListType.Equip);
			m_equipThumbArr[n].gameObject.SetActive(i.serialNo > 0);
			m_layout.GotoAndPlayMovie(string.Format("{0}.arms_tgt{1:00}", instanceName, n + 1), i.serialNo == 0 ? "visible" : "invisible");
			n++;
		}
	}

	void OnEnable()
	{
		InputEvent.touchUp += OnTouchUp;
		InputEvent.hold += OnTapHold;

		// Re-runs the setter so a panel shown again reflects data changed while it was disabled.
		if(m_equipDeck != null) equipDeck = m_equipDeck;
	}

	void OnDisable()
	{
		// Unsubscribing here stops hidden panels from answering global input.
		InputEvent.hold -= OnTapHold;
		InputEvent.touchUp -= OnTouchUp;
	}

	void OnChangeTab(UIEquip.Tab tab)
	{
		// The sound plays only on a real change. The callback is always invoked, and UIEquip
		// ignores a repeated tab.
		if(UIEquip.tab != tab)
			SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_ui_tabchange");

		m_tabChange.Invoke(tab);
	}

	// 長押しなら詳細へ
	void OnTapHold(InputEventData e)
	{
		SelectEquip(e, true);
	}

	void OnTouchUp(InputEventData e)
	{
		SelectEquip(e, false);
	}

	void SelectEquip(InputEventData e, bool bHold)
	{
		// 右上の編成ボタンを押した瞬間の誤作動防止
		if(e.tapped && !LWFObjectEx.IsPressAnyButton())
		{
			foreach(var i in m_equipThumbArr)
			{
				if(i.Contains(e.pos))
				{
					m_selectEquip(i.equip, bHold);
					break;
				}
			}
		}
	}
}
