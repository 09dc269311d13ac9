/*
 * Fills a scroll list with equipment rows for one list type and reports the player's choice
 * through events. A single tap raises selectedOne, the decide button raises selectedList in the
 * two multi-select types, and the back button raises backed. Open stores the type and loads the
 * layout once, and Refresh rebuilds every cell from the page's sort setting and the type's source
 * list. Taps arrive through InputEvent only while enabled, and m_lock holds an open popup or sort
 * dialog so that every handler waits. After sorting, the current selection is carried over by
 * serial number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装備一覧. 1つ選ぶ (selectedOne) か、まとめて選んで決定する (selectedList, AllSelect 系).
/// </summary>
public class UIEquipList : MonoBehaviour
{
	const string PAGE_NAME = "EquipList";

	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIScrollList m_scrollList;
	[SerializeField] UIControl m_control;
	[SerializeField] GameObject m_itemPref;		// UIEquipListItem を並べた1行 (UIListItem 付き)
	[SerializeField] GameObject m_sortPrefab;
	[SerializeField] TextMesh m_emptyMsg;

	public event Action<EquipData> selectedOne;
	public event Action<List<EquipData>> selectedList;
	public event Action backed;

	EquipListType m_type;
	/// <summary>
	/// int.MaxValue means no limit. Open resets it, so a limit set before Open is lost and must be
	/// set afterward.
	/// </summary>
	int m_costLimit = int.MaxValue;
	List<UIEquipListItem> m_itemList = new List<UIEquipListItem>();
	/// <summary>
	/// Selected cells in pick order; each cell's selectIndex equals its position here.
	/// </summary>
	List<UIEquipListItem> m_selected = new List<UIEquipListItem>();
	UnityEngine.Object m_lock;

	/// <summary>まとめて選べる数</summary>
	public int selectMax { get; set; }
	/// <summary>開いた時に選ばれている装備</summary>
	public int[] selectSerials { get; set; }

	/// <summary>これを超えるコストの装備は選べない表示にする</summary>
	public int costLimit
	{
		get { return m_costLimit; }
		set
		{
			m_costLimit = value;
			// Applies the new limit to cells already built; Refresh applies it to cells it
			// creates.
			m_itemList.ForEach(i => i.SetLimitCost(m_costLimit, false));
		}
	}

	bool isMulti { get { return m_type == EquipListType.AllSelectArms || m_type == EquipListType.AllSelectProtector; } }

	void OnEnable()
	{
		InputEvent.touchUp += OnTapped;
	}

	void OnDisable()
	{
		InputEvent.touchUp -= OnTapped;
	}

	public void Open(EquipListType type)
	{
		m_type = type;
		m_costLimit = int.MaxValue;
		gameObject.SetActive(true);

		// Handlers are added only on the first load, so reopening does not register them twice.
		if (!m_layout.isLoaded)
		{
			m_layout.Load(m_layout.lwfName, false);
			m_layout.AddButtonReleaseHandler("in_hit_btn_back", OnBack);
			m_layout.AddButtonReleaseHandler("in_hit_btn_decide", OnDecide);
			m_layout.AddButtonReleaseHandler("in_hit_btn_sort", OnSort);
		}
		m_layout.GotoAndPlayMovie("btn_decide", isMulti ? "on" : "invisible", false);

		Refresh();
	}

	public void Close()
	{
		Clear();
		gameObject.SetActive(false);
	}

	void Clear()
	{
		m_itemList.Clear();
		m_selected.Clear();
		m_scrollList.ClearList(true);
	}

	void Refresh()
	{
		Clear();

		var setting = Work.sortSettingsList.GetSetting(PAGE_NAME);
		m_layout.GotoAndPlayMovie("btn_sort_set_mc", setting.sortLabel, false);

		List<EquipData> source = Work.equipList;
		switch (m_type)
		{
			case EquipListType.SelectArms:
			case EquipListType.AllSelectArms:			source = Work.armsList;			break;
			case EquipListType.SelectProtector:
			case EquipListType.AllSelectProtector:		source = Work.protectorList;	break;
		}
		var list = EquipData.FilterList(source, setting);

		// 1つ選ぶ時は先頭に「はずす」(シリアル 0) を置く
		if (m_type == EquipListType.SelectArms || m_type == EquipListType.SelectProtector)
		{
			var none = new EquipData();
			none.equipType = (m_type == EquipListType.SelectArms) ? EquipType.Arms : EquipType.Protector;
			list.Insert(0, none);
		}

		UIEquipListItem[] cells = null;
		int index = 0;
		foreach (var equip in list)
		{
			// A prefab row holds several cells, sorted by name so they fill in a fixed order, and
			// a new row is made when the current one is full. With three cells per row and seven
			// items, rows fill 3, 3 and 1, and the loop below clears the last row's two spare
			// cells.
			if (cells == null || index >= cells.Length)
			{
				var row = Instantiate(m_itemPref) as GameObject;
				row.SetActive(true);
				cells = row.GetComponentsInChildren<UIEquipListItem>();
				Array.Sort(cells, (x, y) => x.name.CompareTo(y.name));
				index = 0;
				m_scrollList.AddItem(row);
			}

			var item = cells[index++];
			item.SetEquip(equip, setting.order, m_type);
			item.SetLimitCost(m_costLimit, false);
			m_itemList.Add(item);
		}
		while (cells != null && index < cells.Length)
		{
			cells[index++].Clear();
		}

		// Only the multi-select types restore selectSerials, and a serial of 0 never matches.
		// Select toggles, so a serial listed twice is selected and then deselected, and serials
		// past selectMax are dropped.
		if (isMulti && selectSerials != null)
		{
			foreach (int serial in selectSerials)
			{
				var item = m_itemList.Find(i => serial != 0 && i.equip.serialNo == serial);
				if (item != null) Select(item);
			}
		}

		if (m_emptyMsg != null)
		{
			m_emptyMsg.gameObject.SetActive(m_itemList.Count == 0);
			// The message tells an empty source apart from a filter that hid every item.
			m_emptyMsg.text = Lang.Get(source.Count != 0 ? Lang.Equip.EmptyMsgSort : Lang.Equip.EmptyMsgEquip);
		}
	}

	/// <summary>
	/// Deselecting renumbers the rest to close the gap, and selecting appends only while fewer than
	/// selectMax are picked. With A, B, C at 0, 1, 2, removing B leaves A at 0 and C at 1.
	/// </summary>
	void Select(UIEquipListItem item)
	{
		if (item.selected)
		{
			item.selected = false;
			m_selected.Remove(item);
			for (int i = 0; i < m_selected.Count; i++) m_selected[i].selectIndex = i;
		}
		else if (m_selected.Count < selectMax)
		{
			item.selectIndex = m_selected.Count;
			item.selected = true;
			m_selected.Add(item);
		}
	}

	void OnTapped(InputEventData e)
	{
		// Ignores non-tap touches, taps while a popup is open, taps when this control lacks input,
		// and taps outside the scroll area.
		if (!e.tapped || m_lock != null || !m_control.hasControl || !m_scrollList.Contains(e.pos))
		{
			return;
		}

		var item = m_itemList.Find(i => i.gameObject.activeInHierarchy && i.Contains(e.pos));
		if (item == null)
		{
			return;
		}

		if (isMulti)
		{
			Select(item);
		}
		// 装備中かどうかは選ぶ側が調べる. ほかのエラーはここで止める
		else if (item.errorID != Lang.Equip.ErrorNone && item.errorID != Lang.Equip.ErrorEquiped)
		{
			m_lock = MessagePopup.Check(Lang.Get(item.errorID), null, Lang.Get(Lang.Equip.NormalTitle), false, true);
		}
		else if (selectedOne != null)
		{
			selectedOne(item.equip);
		}
	}

	void OnDecide()
	{
		if (m_lock == null && isMulti && selectedList != null)
		{
			// Sends the picked equipment in selection order.
			selectedList(m_selected.ConvertAll(i => i.equip));
		}
	}

	void OnBack()
	{
		if (m_lock == null && backed != null)
		{
			backed();
		}
	}

	void OnSort()
	{
		if (m_lock != null) return;

		// List types other than the arms and protector ones sort with SortType.All.
		var type = SortType.All;
		switch (m_type)
		{
			case EquipListType.SelectArms:
			case EquipListType.AllSelectArms:			type = SortType.Arms;			break;
			case EquipListType.SelectProtector:
			case EquipListType.AllSelectProtector:		type = SortType.Protector;		break;
		}

		m_lock = UIEquipSort.Create(m_sortPrefab, type, PAGE_NAME, () =>
		{
			// 選択を保ったまま並べ直す
			if (isMulti) selectSerials = m_selected.ConvertAll(i => i.equip.serialNo).ToArray();
			Refresh();
		});
	}
}
