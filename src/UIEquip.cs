/*
 * Runs the equipment screen, which shows one panel per equipment set in a horizontal scroll list.
 * Start loads the saved sort order and the title and marker layouts. It then either fetches the
 * equipment data, retrying on error, or builds the panels straight away. Stopping the scroll on
 * another set sends a style request, and the current set changes only when that request answers.
 * The panel callbacks lead to avatar edit, rename, auto setting, a single-slot list or a
 * select-all list. Each list pick edits a copy of the current set, checks cost, closes the list
 * and sends SetEquip; the result is imported and the panel redrawn. m_lock holds the pending popup
 * or request and blocks the other actions while it is set, and the static tab tells the panels
 * whether to show arms or protectors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class UIEquip : MonoBehaviour
{
	//----------------------------------
	public enum Tab { Arms, Protector }
	/// <summary>
	/// Read by UIEquipDeckPanel.UpdateEquipList to choose which list it draws, and changed only in
	/// OnChangeTab. It is static, so it starts as Arms, the first enum value, and keeps its value
	/// from one opening of this screen to the next.
	/// </summary>
	public static Tab tab { get ; private set; }

	/// <summary>
	/// Also runs when OnBuildup's close callback reactivates the object, so returning from
	/// reinforce closes any open list and shows the marquee again.
	/// </summary>
	void OnEnable()
	{
		if(m_equipList.gameObject.activeSelf) m_equipList.Close();
		if(m_equipListAll.gameObject.activeSelf) m_equipListAll.Close();
		// 拡張補完でオフになってるかもしれないのでオンにし直す
		if(!m_mainUIObj.activeSelf) m_mainUIObj.SetActive(true);

		// マーキー表示
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Equip));
	}

	void OnDisable()
	{
	}

	//----------------------------------
	const string PAGE_NAME = "EquipChange";
	[SerializeField]
	LWFObjectEx m_layoutTitle;
  [SerializeField]
  UIControl m_control;
  [SerializeField]
  LWFObjectEx m_guideLayout; //チュートリアルのアバター編集誘導レイアウトです

    [SerializeField]
	GameObject m_mainUIObj;

	/// <summary>
	/// Index of the current set in both Work.equipDecks and m_scrollList. The two line up because
	/// ImportPanel adds panels in array order, and only SetEquipDeck writes this field, after a
	/// range check.
	/// </summary>
	int m_iSet;

	/// <summary>
	/// Slot being replaced in the single-pick flow. MoveEquipList sets it and a successful pick
	/// clears it; pick handlers do nothing while it is null.
	/// </summary>
	EquipData m_selected;
  EquipSortSettings m_setting;
	/// <summary>
	/// Popup or request now in progress. Each new one replaces it, and `if(m_lock)` uses Unity's
	/// object test, so a destroyed object unblocks the handlers as null does.
	/// </summary>
	UnityEngine.Object m_lock;

	//----------------------------------
	// 装備パーティセット
	[SerializeField]
	UIScrollList m_scrollList; // 装備スクロールリスト
	[SerializeField]
	LWFObjectEx m_posMarker; // position marker layout
	[SerializeField]
	GameObject m_deckPanelPref; // 装備パーティセットパネルprefab

	// 装備詳細
	[SerializeField]
	GameObject m_detailPref;

	// 強化合成レイアウト
	[SerializeField]
	GameObject m_reinformPref;

  //アバター編集レイアウト
  [SerializeField]
  GameObject m_avatarSettingPref;

  //装備パーティのテキスト編集レイアウト
  [SerializeField]
  GameObject m_textEditPref;
  
  //装備一覧
  [SerializeField]
  UIEquipList m_equipList;
  [SerializeField]
  UIEquipList m_equipListAll;

  [SerializeField]
  GameObject m_SubMenuPref;

	[SerializeField]
	float		  m_swipeDeckThreshold;

	/// <summary>
	/// Last labels sent to the flip buttons. Both start null, so the first LateUpdate always sends
	/// them.
	/// </summary>
	string		m_markerLLabel;
	string		m_markerRLabel;

	//----------------------------------
	void Start()
	{
		m_setting = Work.sortSettingsList.GetSetting(PAGE_NAME);

		// 表示テキスト変更ボタン
		m_layoutTitle.Load(m_layoutTitle.lwfName);
		m_layoutTitle.AddButtonReleaseHandler("in_hit_btn_display", OnNextParam);
		m_layoutTitle.GotoAndPlayMovie("btn_sort_set_mc", GetOrderLabel());
    m_layoutTitle.GotoAndPlayMovie("equip_set_max_counter","num"+ 5);

		// position marker load
		m_posMarker.Load(m_posMarker.lwfName);
		// Shifts the root movie by half its size, e.g. a 200×100 layout moves by (-100, -50), so
		// the markers sit centred on the object.
		m_posMarker.lwf.rootMovie.Move(m_posMarker.lwf.width * -0.5f, m_posMarker.lwf.height * -0.5f);
		m_posMarker.lwf.rootMovie.GotoAndPlay("arms_equip");

		// 装備データが未取得なら取得する
		if(!Work.hasEquipAll || Work.equipDecks == null)
			RequestEquip();
		else
			ImportPanel();
	}

	void LateUpdate()
	{
		// position marker を更新
		if(Work.equipDecks != null)
		{
			// 先に position marker を更新
	    var index = (int)m_scrollList.Current;
			for(var i=0; i<Work.equipDecks.Length; i++)
				m_posMarker.GotoAndPlayMovie(string.Format("pos_marker_{0:00}", (i +1)), i == index ? "active" : "invisible");

			// The counter is 1-based: index 0 shows "num1".
			m_layoutTitle.GotoAndPlayMovie("equip_set_counter", "num"+ (index+1));

			// Flip arrows show only where a neighbour exists. With 3 sets, index 0 hides the left
			// arrow and index 2 hides the right one; a single set hides both.
			var l = (index > 0) ? "visible" : "invisible";
			var r = (index < Work.equipDecks.Length - 1) ? "visible" : "invisible";

			// The flip buttons are replayed only when a label changes, not on every frame like the
			// markers above.
			if(m_markerLLabel != l || m_markerRLabel != r)
			{
				m_markerLLabel = l;
				m_markerRLabel = r;
				m_posMarker.GotoAndPlayMovie("flip_btn_l", m_markerLLabel);
				m_posMarker.GotoAndPlayMovie("flip_btn_r", m_markerRLabel);
			}
		}
	}

	/// <summary>
	/// Stop callback of the scroll list. It snaps to the current index, because a plain scroll can
	/// stop short of the last item. If that index differs from m_iSet, it asks the server to switch
	/// to that set's number. m_iSet and Work move only when the result is non-null, so a failed
	/// call leaves the previous set current.
	/// </summary>
	void ReleseasePanel()
	{
		// 単純なスクロールでは最後まで行かないので補正します
		var index = m_scrollList.Current;
    m_scrollList.ScrollToIndex(index, 0.01f);

		if(m_iSet != index)
		{
			m_lock = ApiCommand.SetStyle(gameObject, Work.equipDecks[index].deckNo, (result, error) => {
				if(result != null)
				{
					Work.Import(result);
					SetEquipDeck(index);
				}
			});
			LoadingIcon.Add(m_lock);
		}
	}

  /// <summary>
  /// Repeats the request after every error, with no delay or limit, and each attempt replaces
  /// m_lock. The first success imports the data and builds the panels.
  /// </summary>
  void RequestEquip()
  {
    m_lock = ApiCommand.GetEquipData(gameObject, (result, error) => {
      if(error != null) // エラーならリトライ
      {
        RequestEquip();
        return;
      }

      Work.Import(result);
      ImportPanel();
    });
    LoadingIcon.Add(m_lock);
  }

	/// <summary>
	/// One panel per entry of Work.equipDecks, in array order, so scroll index i is always set i.
	/// Each panel shares the screen's UIControl and sort order and calls back into the handlers
	/// below.
	/// </summary>
	void ImportPanel()
	{
		// 装備パーティセットを生成
		foreach(var i in Work.equipDecks)	
		{
			var equipDeckPanel = Utility.Instantiate<UIEquipDeckPanel>(m_deckPanelPref);
      equipDeckPanel.Init(m_control,(EquipOrder)m_setting.order,OnEditAvatar, OnEditName, OnAutoSetting, OnSelectAll, OnSelectEquip,OnChangeTab);
			equipDeckPanel.equipDeck = i;
			equipDeckPanel.gameObject.SetActive(true);

      m_scrollList.AddItem(equipDeckPanel);
		}

		// 装備セットパネルの初期化もしてしまう
		SetEquipDeck(Work.equip.deckNo - 1); // selected が選択したもの
		m_scrollList.ScrollToIndex(m_iSet, 0.1f);

		// position update
		m_scrollList.m_stopCallback = ReleseasePanel;

    // While the equip-change tutorial is unfinished, the dock buttons and back button are disabled
    // and the whole UI is covered. Control then passes to OpenTutorial through the tutorial start
    // flag.
    if (!Work.tutorial.CheckEndFlag((int)TutorialLabelData.TUTORIAL_TYPE.EQUIPCHANGE))
    {
      MenuDock.SetActiveAllBtn(false);
      MenuDock.SetActiveBack(false);
      TutorialMenuDock.CoverAllUI(true);
      Work.tutorial.StartFlag((int)TutorialLabelData.TUTORIAL_TYPE.EQUIPCHANGE, gameObject, OpenTutorial);
    }
  }

	void SetEquipDeck(int iSet)
	{
		// Example: with 3 sets, iSet 3 or -1 is rejected, and neither m_iSet nor Work changes.
		if(iSet < 0 || iSet >= Work.equipDecks.Length)
		{
			Debug.LogWarning("bad value. iSet=" + iSet);
			return;
		}

		m_iSet = iSet;
		Work.SetEquipDeck(Work.equipDecks[iSet].deckNo);
	}

	// セットの装備コストを再計算
	void UpdateEquipDeckCost()
	{
		// Redraws the panel for m_iSet only. Counters, slot list and avatar all come from the
		// panel's equipDeck setter.
		var tab = (UIEquipDeckPanel)m_scrollList[m_iSet];
		tab.equipDeck = tab.equipDeck; // 値が変更される get/setを使っているので、同じ値をいれると UpdateEquipList() が呼ばれて表示に反映される
	}


	/*---------------------------------------------
	 * アバター編集
	---------------------------------------------*/
	void OnEditAvatar(EquipDeck equipDeck)
	{
		if(m_lock) return;

		// m_lock stays on the avatar editor until OnAvatarEditEnded clears it, so every other
		// handler is blocked until then.
		m_lock = UIAvatarSetting.Create(m_avatarSettingPref, equipDeck, this, OnAvatarEditEnded);
	}

	void OnAvatarEditEnded()
	{
		// unlock して、scroll lock も解除して、panel のイメージを更新
		m_lock = null;
		// Turns touch and snap scrolling back on before refreshing the avatar image on the current
		// panel.
		m_scrollList.touchScroll = true;
		m_scrollList.adjustScroll = true;
		var tab = (UIEquipDeckPanel)m_scrollList[m_iSet];
		tab.UpdateThumbnail();
	}

	/*---------------------------------------------
	 * 装備パーティ名変更
	---------------------------------------------*/
	void OnEditName(EquipDeck equipDeck)
	{
		if(m_lock) return;

		m_mainUIObj.SetActive(true);
		m_scrollList.touchScroll = true;
		m_scrollList.adjustScroll = true;

		// On submit, m_lock switches from the editor to the rename request. That request's
		// callback writes the text into the set and re-runs the current panel's setter so the new
		// name appears.
		m_lock = UIEditText.Create(m_textEditPref, equipDeck.name, 10, (text) => {
			m_lock = ApiCommand.SetDeckName(gameObject, equipDeck.deckNo, text, (result, error) => {
        equipDeck.name = text;
				var tab = (UIEquipDeckPanel)m_scrollList[m_iSet];
				tab.equipDeck = tab.equipDeck; // 値が変更される get/setを使っているので、同じ値をいれると UpdateEquipList() が呼ばれて表示に反映される
			});
			LoadingIcon.Add(m_lock);
		}, false);
	}

	//-----------------------------------------------------------
	public void Back()
	{
		// Every branch starts the leave transition. With a list open, Back closes it (the
		// single-pick list is checked first) and restores the main UI; with no list open, it opens
		// the sub menu.
		if(m_lock) return;
    
		TransitionManager.Inst.InitLeaveTransition(gameObject);

		if(m_equipList.gameObject.activeSelf)
		{
			m_equipList.Close();
			m_mainUIObj.SetActive(true);
			m_scrollList.touchScroll = true;
			m_scrollList.adjustScroll = true;
		}
		else if(m_equipListAll.gameObject.activeSelf)
		{
			m_equipListAll.Close();
			m_mainUIObj.SetActive(true);
			m_scrollList.touchScroll = true;
			m_scrollList.adjustScroll = true;
		}
		else
		{
			Utility.Instantiate<UIMypageSubMenu>(m_SubMenuPref);
		}
	}

	/*---------------------------------------------
	 * オート装備決定
	---------------------------------------------*/
	void OnAutoSetting(EquipDeck deck)
	{
		if(m_lock) return;

		// The current tab picks the equipment type. When the popup closes, it calls
		// UpdateEquipDeckCost to redraw the current panel.
		var t = tab == Tab.Arms ? EquipType.Arms : EquipType.Protector;
    m_lock = UIEquipStrongSortPopup.Create(deck, t, ()=>UpdateEquipDeckCost());
	}

	// tab 切り替え
	void OnChangeTab(Tab t)
	{
		// Selecting the same tab again does nothing. Otherwise the static tab is changed before
		// every panel redraws, because UpdateEquipList reads it.
		if(tab == t) return;
		tab = t;

		foreach(UIEquipDeckPanel tab_ in m_scrollList)
			tab_.UpdateEquipList();

		if(m_setting.order == EquipOrder.Level)
			m_layoutTitle.GotoAndPlayMovie("btn_sort_set_mc", GetOrderLabel());
	}

  // 表示数値ボタンを押したとき
  void OnNextParam()
  {
    // Cycles Level → Rarity → Serial → Cost → Skill → Level; any other value stays as it is. Each
    // panel's order setter re-sorts its list, and the new order is saved under PAGE_NAME so Start
    // restores it.
    switch(m_setting.order)
    {
      case EquipOrder.Level:  m_setting.order = EquipOrder.Rarity; break;
      case EquipOrder.Rarity: m_setting.order = EquipOrder.Serial;  break;
	  case EquipOrder.Serial:
	    m_setting.order = EquipOrder.Cost;
	    break;
	  case EquipOrder.Cost:
	    m_setting.order = EquipOrder.Skill;
	    break;
      case EquipOrder.Skill:  m_setting.order = EquipOrder.Level;   break;
    }

    m_layoutTitle.GotoAndPlayMovie("btn_sort_set_mc", GetOrderLabel());

    // 全てのscroll listに通達
    foreach(UIEquipDeckPanel panel in m_scrollList)
      panel.order = m_setting.order;

    // 保存
    Work.sortSettingsList.SetSetting(PAGE_NAME, m_setting);
    Work.sortSettingsList.Save(PAGE_NAME);
  }

  string GetOrderLabel()
  {
    // Only Serial depends on the tab: it shows attack for arms and defense for protectors. An
    // order outside the switch falls back to the level label.
    switch(m_setting.order)
    {
      case EquipOrder.Level:  return "display_lv";
      case EquipOrder.Rarity: return "display_rarity";
      case EquipOrder.Serial: return (tab == Tab.Arms) ? "display_attack" : "display_defense";
      case EquipOrder.Cost:	  return "display_cost";
      case EquipOrder.Skill:  return "display_skill";
    }

    return "display_lv" ;
  }

	/*--------------------------------------------------------
   * 装備合成
	--------------------------------------------------------*/
  public void OnBuildup(UIEquipListItem item)
  {
    if (m_lock) { return; }

    // 装備リストを非表示へ
    gameObject.SetActive(false);
    m_lock = UIEquipReinforce.Create(m_reinformPref, item.equip, () => { gameObject.SetActive(true); }, null);
  }


	/*--------------------------------------------------------
	 * 装備詳細
	--------------------------------------------------------*/
	public void OnSelectEquip(EquipData equip, bool bHold)
	{
		// Ignored while anything is pending, while this screen lacks control, or while any layout
		// button is held. The last case keeps a button press from also selecting a slot.
		if(m_lock != null || !m_control.hasControl || LWFObjectEx.IsPressAnyButton())  return;

		// 装備を長押ししたときは詳細へ
		if(bHold == true)
		{
			// 空スロットを長押しされた場合は除外
			if(equip.serialNo == 0) return;

			// From the detail view, the first callback continues into the replacement list; the
			// second redraws the current panel's slots.
			m_lock = UIEquipDetail.Create(m_detailPref, UIEquipDetail.Type.Equippable, equip, () => { MoveEquipList(equip); }, ()=>{ ((UIEquipDeckPanel)m_scrollList[m_iSet]).UpdateEquipList();} );
		}
		// タップ
		else
		{
      SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_ui_tap_02");
      MoveEquipList(equip);
		}
	}

	/// <summary>
	/// Remembers the slot and opens the list of its type with a cost limit. The limit is the user's
	/// capacity, minus the set's current total, plus the replaced item's cost. Example: capacity
	/// 100, set total 80 and slot cost 15 give a limit of 35. Any other type opens nothing, though
	/// m_selected and the leave transition are already set.
	/// </summary>
	void MoveEquipList(EquipData equip)
	{
		m_selected = equip;

		var selectedDeck = Work.equipDecks[m_iSet];

		TransitionManager.Inst.InitLeaveTransition(gameObject);

		switch(m_selected.equipType)
		{
		case EquipType.Arms:
			// Handler is added on every open but only removed after a successful pick. Closing
			// through Back or a failed check leaves it attached, so the other kind's is removed
			// first; a second copy of this one does nothing once m_selected is cleared.
			m_equipList.selectedOne -= OnSelectedProtector;
			m_equipList.selectedOne += OnSelectedArms;
			m_equipList.Open(EquipListType.SelectArms);
			m_equipList.costLimit = Work.userData.costArms - selectedDeck.costArms + m_selected.cost;
			m_mainUIObj.SetActive(false);
			break;

		case EquipType.Protector:
			m_equipList.selectedOne -= OnSelectedArms;
			m_equipList.selectedOne += OnSelectedProtector;
			m_equipList.Open(EquipListType.SelectProtector);
			m_equipList.costLimit = Work.userData.costProtector - selectedDeck.costProtector + m_selected.cost;
			m_mainUIObj.SetActive(false);
			break;

		default:
			break;
		}
	}

	void OnSelectedArms(EquipData equip)
	{
		if(m_selected != null)
		{
			// Works on a copy of the set, so Work.equipDecks changes only when OnSetResult imports
			// the server's answer.
			var deck = new EquipDeck(Work.equipDecks[m_iSet]);
			var preCost = deck.costArms;
			// Example: capacity 100, set total 80, old 15 and new 40 give 105. That is over by 5,
			// so the popup shows 5, 105 and 100, and the list stays open.
			var nowCost = preCost - m_selected.cost + equip.cost;

			if(equip.equiped)
			{
				var msg = Lang.Get(Lang.Equip.ErrorEquiped);
				MessagePopup.Check(msg, null, Lang.Get(Lang.Equip.EquipTitle), false, true);
				return;
			}

			// 容量以上ならエラー表示
			if(nowCost > Work.userData.costArms)
			{
        var num = nowCost - Work.userData.costArms;
				var msg = Lang.Format(Lang.Equip.ErrorCostOver, num, nowCost, Work.userData.costArms);
				MessagePopup.Check(msg, null, Lang.Get(Lang.Equip.CostOverTitle), false, true);
				return;
			}
			// The slot is found by serial in the sorted list, so the position matches the order
			// the panel shows.
			var index = deck.SortArms().FindIndex(i => i.serialNo == m_selected.serialNo);
			deck.ChangeArms(index, equip);
			if(m_equipList.gameObject.activeSelf)
      {
				m_equipList.selectedOne -= OnSelectedArms;
        m_equipList.Close();
        m_mainUIObj.SetActive(true);
        m_scrollList.touchScroll = true;
        m_scrollList.adjustScroll = true;
			}

			m_selected = null;
			// Sends the whole arms serial list of the edited copy and then waits on the request
			// through m_lock.
			m_lock = ApiCommand.SetEquip(gameObject, deck.deckNo, equip.equipType, deck.GetArmsSerials(), OnSetResult);
			LoadingIcon.Add(m_lock);
		}
	}

	/// <summary>
	/// Same flow as OnSelectedArms for protectors: check already-equipped and cost, replace in a
	/// copy, close the list, send the full protector serial list.
	/// </summary>
	void OnSelectedProtector(EquipData equip)
	{
		if(m_selected != null)
		{
			var deck = new EquipDeck(Work.equipDecks[m_iSet]);
			var preCost = deck.costProtector;
			var nowCost = preCost - m_selected.cost + equip.cost;

			if(equip.equiped)
			{
				var msg = Lang.Get(Lang.Equip.ErrorEquiped);
				MessagePopup.Check(msg, null, Lang.Get(Lang.Equip.EquipTitle), false, true);
				return;
			}

			// 容量以上ならエラー表示
			if(nowCost > Work.userData.costProtector)
			{
        var num = nowCost - Work.userData.costProtector;
				var msg = Lang.Format(Lang.Equip.ErrorCostOver, num, nowCost, Work.userData.costProtector);
				MessagePopup.Check(msg, null, Lang.Get(Lang.Equip.CostOverTitle), false, true);
				return;
			}

			// 引数の装備を現在の順番の場所に合わせとく
			var index = deck.SortProtector().FindIndex(i => i.serialNo == m_selected.serialNo);
			deck.ChangeProtector(index, equip);

			if(m_equipList.gameObject.activeSelf)
      {
				m_equipList.selectedOne -= OnSelectedProtector;
        m_equipList.Close();
        m_mainUIObj.SetActive(true);
        m_scrollList.touchScroll = true;
        m_scrollList.adjustScroll = true;
			}

			m_selected = null;
			m_lock = ApiCommand.SetEquip(gameObject, deck.deckNo, equip.equipType, deck.GetProtectorSerials(), OnSetResult);
			LoadingIcon.Add(m_lock);
		}
	}

	/*--------------------------------------------------------
	 * 全選択へ
	--------------------------------------------------------*/
	public void OnSelectAll(EquipDeck deck)
	{
		// Opens the multi-select list for the current tab. Up to 12 picks are allowed, and the
		// set's current serials start selected. The handler is added here and removed only in
		// OnSetAllEquip.
		if(m_lock != null || !m_control.hasControl) return;

		TransitionManager.Inst.InitLeaveTransition(gameObject);

		switch(tab)
		{
		case Tab.Arms:
			m_equipListAll.selectedList += OnSetAllEquip;
			m_equipListAll.selectMax = 12; // 選択可能数
			m_equipListAll.selectSerials = deck.GetArmsSerials(); // 現在の装備
			m_equipListAll.Open(EquipListType.AllSelectArms);
			m_mainUIObj.SetActive(false);
			break;

		case Tab.Protector:
			m_equipListAll.selectedList += OnSetAllEquip;
			m_equipListAll.selectMax = 12;
			m_equipListAll.selectSerials = deck.GetProtectorSerials();
			m_equipListAll.Open(EquipListType.AllSelectProtector);
			m_mainUIObj.SetActive(false);
			break;

		default:
			break;
		}
	}

	void OnSetAllEquip(List<EquipData> equips)
	{
		// Pads the received list in place to 12 with blank entries of the tab's type, e.g. 9 picks
		// gain 3 blanks. A list already at 12 or more is not changed.
		if(equips.Count < 12)
		{
			var num = 12 - equips.Count;
			for(int i=0; i<num; i++)
			{
				var d = new EquipData();
				d.equipType = tab == Tab.Arms ? EquipType.Arms : EquipType.Protector;
				equips.Add(d);
			}
		}

		// A copy again. The whole list goes into it by tab, and the new serials and type are sent.
		var deck = new EquipDeck(Work.equipDecks[m_iSet]);

		int[] serials = null;
		EquipType type = EquipType.Arms;

		switch(tab)
		{
		case Tab.Arms:
			deck.SetArms(equips);
			serials = deck.GetArmsSerials();
			type = EquipType.Arms;
			break;

		case Tab.Protector:
			deck.SetProtectors(equips);
			serials = deck.GetProtectorSerials();
			type = EquipType.Protector;
			break;

		default:
			break;
		}

		if(m_equipListAll.gameObject.activeSelf)
    {
			m_equipListAll.selectedList -= OnSetAllEquip;
      m_equipListAll.Close();
      m_mainUIObj.SetActive(true);
      m_scrollList.touchScroll = true;
      m_scrollList.adjustScroll = true;
		}
		
		m_lock = ApiCommand.SetEquip(gameObject, deck.deckNo, type, serials, OnSetResult);
		LoadingIcon.Add(m_lock);
	}

	void OnSetResult(CommandResult result, CommandError error)
	{

		// Whatever CheckEquipError returns becomes the lock. Null means success: the result is
		// imported and the current panel redrawn; a non-null object keeps actions blocked while it
		// exists.
		m_lock = Utility.CheckEquipError(result, error, null);
		if(m_lock == null)
		{
			Work.Import(result);
			UpdateEquipDeckCost();
		}
	}

  void OpenTutorial()
  {
    // Shows the guide over the avatar button. Pressing it opens the avatar editor for the set
    // matching Work.equip.deckNo, or the first set if none matches, then uncovers the UI and hides
    // the guide.
    m_guideLayout.gameObject.SetActive(true);
    m_guideLayout.Load(m_guideLayout.lwfName);
    m_guideLayout.GotoAndPlayMovie("_root.btn_avt_setting_base", "normal");
    m_guideLayout.AddButtonReleaseHandler("in_hit_btn_avt_setting",
    () =>
    {
      var deck = Array.Find(Work.equipDecks, i => i.deckNo == Work.equip.deckNo);
      if (deck != null)
      {
        OnEditAvatar(deck);
      }
      else
      {
        OnEditAvatar(Work.equipDecks[0]);
      }
      TutorialMenuDock.CoverAllUI(false);
      MenuDock.SetActiveBack(true);
      m_guideLayout.gameObject.SetActive(false);
    }
    );

    //トゥールビヨンスキット
    SkitPlayer.Create("avater01", () => 
    { 
      // When the skit ends, the tutorial is marked finished and the Equip scene is loaded again.
      Work.tutorial.EndFlag((int)TutorialLabelData.TUTORIAL_TYPE.EQUIPCHANGE, gameObject, () => 
          { SceneManager.Load("Equip"); });
    }, m_guideLayout);
  }
}
