/*
 * Builds and handles the scrolling list of avatar parts for one category: face, helmet, armor or
 * weapon. SetList first makes sure the equipment data in Work is loaded, requesting it once and
 * calling itself again from the reply. It then clears the list and fills it from Work with the
 * category's fill method. Each fill method instantiates row prefabs holding several
 * UIAvatarPartListItem slots, fills the slots in name order, and records each filled slot in
 * m_itemList. While enabled, the component listens for touch-up events and passes the equip of a
 * tapped slot to selectCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIAvatarPartList : MonoBehaviour
{
	public enum Category
	{
		Unknown,
		Face,
		Helmet,
		Armor,
		Arms,
	};

	[SerializeField]
	private UIScrollList m_scrollList;
	[SerializeField]
	private UIControl m_exclusiveControl;
	[SerializeField]
	private GameObject m_itemPref;
	[SerializeField]
	private TextMesh m_emptyMsg;

	private Category m_category = Category.Unknown;
	private List<UIAvatarPartListItem> m_itemList = new List<UIAvatarPartListItem>();
	/// <summary>
	/// The object returned by the equipment request; while it is set, SetList sends no further
	/// request.
	/// </summary>
	private UnityEngine.Object m_lock = null;

	/// <summary>
	/// Receives the equip of a tapped slot; with no subscriber, taps are ignored.
	/// </summary>
	public event Action<EquipMaster> selectCallback;

	#region MonoBehaviour functions
	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled list from
		// reacting to taps.
		InputEvent.touchUp += OnTapped;
	}

	private void OnDisable()
	{
		InputEvent.touchUp -= OnTapped;
	}
	#endregion

	/// <summary>
	/// タップ時の処理
	/// </summary>
	private void OnTapped(InputEventData e)
	{
		if (!e.tapped)
		{
			return;
		}

		// Taps are handled only when there is no exclusive control or it currently holds control,
		// and only inside the scroll list's area. The slot lookup then hit-tests each filled slot
		// in m_itemList.
		if (m_exclusiveControl == null || m_exclusiveControl.hasControl)
		{
			if (m_scrollList.Contains(e.pos))
			{
				UIAvatarPartListItem item = m_itemList.Find((i) => { return i.Contains(e.pos); });

				if (item != null && selectCallback != null)
				{
					selectCallback(item.equip);
				}
			}
		}
	}

	/// <summary>
	/// リストを消す
	/// </summary>
	public void Clear()
	{
		// Runs on every SetList call that gets past the data check, so the list is rebuilt from
		// scratch each time.
		m_category = Category.Unknown;
		m_itemList.Clear();
		m_scrollList.ClearList(true);
		m_scrollList.ScrollTo(0.0f);
	}

	/// <summary>
	/// カテゴリに応じたリストを作る
	/// </summary>
	public void SetList(Category category)
	{
		// Returns without rebuilding when the requested category equals m_category.
		if (m_category == category)
		{
			return;
		}

		// Until all equipment is loaded, the first call requests it and shows the loading icon.
		// The reply imports the data when present and calls SetList again with the same category,
		// which rebuilds once hasEquipAll is true.
		if (Work.hasEquipAll == false)
		{
			if (m_lock == null)
			{
				m_lock = ApiCommand.GetEquipData(gameObject, (result, e) => {
					
					if (result != null)
					{
						Work.Import(result);
					}

					SetList(category);
				});

				LoadingIcon.Add(m_lock);
			}

			return;
		}

		Clear();

		// Unknown has no case, so it leaves the list cleared.
		switch (category)
		{
			case Category.Face:		SetFaceList();										break;
			case Category.Arms:		SetArmsList(Work.sortSettingsList.GetSetting("AvatarSettingArms"));		break;
			case Category.Helmet:	SetHelmList(Work.sortSettingsList.GetSetting("AvatarSettingHelmet"));	break;
			case Category.Armor:	SetArmorList(Work.sortSettingsList.GetSetting("AvatarSettingArmor"));		break;
		}
	}

	/// <summary>
	/// 武器
	/// </summary>
	private void SetArmsList(EquipSortSettings setting)
	{
		UIAvatarPartListItem[] items = null;
		int index = 0;
		
		// Rows are created on demand. With a four-slot prefab and six weapons, the second row is
		// instantiated when index reaches 4, and its last two slots are cleared below.
		foreach (EquipData data in EquipData.FilterList(Work.armsList, setting))
		{
			if (items == null || index >= items.Length)
			{
				GameObject item = Instantiate(m_itemPref) as GameObject;
				item.SetActive(true);
				items = item.GetComponentsInChildren<UIAvatarPartListItem>();

				// Sorting by name fixes the order in which a row's slots are filled.
				Array.Sort(items, (x, y) => {
					return x.name.CompareTo(y.name);
				});

				index = 0;
				m_scrollList.AddItem(item);
			}

			UIAvatarPartListItem part = items[index++];
			part.SetEquip(data);
			m_itemList.Add(part);
		}

		// Unused slots in the last row are cleared so that they hold no equip.
		while (items != null && index < items.Length)
		{
			items[index++].Clear();
		}

		// When nothing is shown, the message tells two cases apart: a filter that hid every weapon
		// (the full list count differs from the shown count) and having no weapons at all.
		if (m_emptyMsg != null && m_itemList.Count == 0)
		{
			m_emptyMsg.gameObject.SetActive(true);
			
			if (Work.armsList.Count != m_itemList.Count)
			{
				m_emptyMsg.text = Lang.Get(Lang.Equip.EmptyMsgSort);
			}
			else
			{
				m_emptyMsg.text = Lang.Get(Lang.Equip.EmptyMsgEquip);
			}
		}
		else if (m_emptyMsg != null)
		{
			m_emptyMsg.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ヘルム
	/// </summary>
	private void SetHelmList(EquipSortSettings setting)
	{
		UIAvatarPartListItem[] items = null;
		int index = 0;

		// Avatar items of the helmet kind come first, then the filtered helmet protectors. Both
		// loops share items and index, so the second loop continues filling the current row.
		foreach (AvaterItem data in Work.avaterItemList)
		{
			if (data.kind != (int)AvaterItemKind.Helmet)
			{
				continue;
			}

			if (items == null || index >= items.Length)
			{
				GameObject item = Instantiate(m_itemPref) as GameObject;
				item.SetActive(true);
				items = item.GetComponentsInChildren<UIAvatarPartListItem>();

				Array.Sort(items, (x, y) => {
					return x.name.CompareTo(y.name);
				});

				index = 0;
				m_scrollList.AddItem(item);
			}

			UIAvatarPartListItem part = items[index++];
			part.SetEquip(data);
			m_itemList.Add(part);
		}

		foreach (EquipData data in EquipData.FilterList(Work.protectorList, setting))
		{
			if (data.kind != (int)EquipKind.Helmet)
			{
				continue;
			}

			if (items == null || index >= items.Length)
			{
				GameObject item = Instantiate(m_itemPref) as GameObject;
				item.SetActive(true);
				items = item.GetComponentsInChildren<UIAvatarPartListItem>();

				Array.Sort(items, (x, y) => {
					return x.name.CompareTo(y.name);
				});

				index = 0;
				m_scrollList.AddItem(item);
			}

			UIAvatarPartListItem part = items[index++];
			part.SetEquip(data);
			m_itemList.Add(part);
		}

		while (items != null && index < items.Length)
		{
			items[index++].Clear();
		}

		if (m_emptyMsg != null && m_itemList.Count == 0)
		{
			m_emptyMsg.gameObject.SetActive(true);

			// The sort message is chosen when any helmet protector exists but none was shown;
			// avatar helmets are not counted here.
			var list = Work.protectorList.FindAll((i) => {
				return i.kind == (int)EquipKind.Helmet;
			});

			if (list != null && list.Count != m_itemList.Count)
			{
				m_emptyMsg.text = Lang.Get(Lang.Equip.EmptyMsgSort);
			}
			else
			{
				m_emptyMsg.text = Lang.Get(Lang.Equip.EmptyMsgEquip);
			}
		}
		else if (m_emptyMsg != null)
		{
			m_emptyMsg.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// アーマー
	/// </summary>
	private void SetArmorList(EquipSortSettings setting)
	{
		UIAvatarPartListItem[] items = null;
		int index = 0;

		// Only armor-kind entries of the filtered protector list are shown.
		foreach (EquipData data in EquipData.FilterList(Work.protectorList, setting))
		{
			if (data.kind != (int)EquipKind.Armor)
			{
				continue;
			}

			if (items == null || index >= items.Length)
			{
				GameObject item = Instantiate(m_itemPref) as GameObject;
				item.SetActive(true);
				items = item.GetComponentsInChildren<UIAvatarPartListItem>();

				Array.Sort(items, (x, y) => {
					return x.name.CompareTo(y.name);
				});

				index = 0;
				m_scrollList.AddItem(item);
			}

			UIAvatarPartListItem part = items[index++];
			part.SetEquip(data);
			m_itemList.Add(part);
		}
			
		while (items != null && index < items.Length)
		{
			items[index++].Clear();
		}

		if (m_emptyMsg != null && m_itemList.Count == 0)
		{
			m_emptyMsg.gameObject.SetActive(true);

			var list = Work.protectorList.FindAll((i) => {
				return i.kind == (int)EquipKind.Armor;
			});

			if (list != null && list.Count != m_itemList.Count)
			{
				m_emptyMsg.text = Lang.Get(Lang.Equip.EmptyMsgSort);
			}
			else
			{
				m_emptyMsg.text = Lang.Get(Lang.Equip.EmptyMsgEquip);
			}
		}
		else if (m_emptyMsg != null)
		{
			m_emptyMsg.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 顔
	/// </summary>
	private void SetFaceList()
	{
		UIAvatarPartListItem[] items = null;
		int index = 0;

		foreach (AvaterItem data in Work.avaterItemList)
		{
			if (!data.isFace)
			{
				continue;
			}

			if (items == null || index >= items.Length)
			{
				GameObject item = Instantiate(m_itemPref) as GameObject;
				item.SetActive(true);
				items = item.GetComponentsInChildren<UIAvatarPartListItem>();

				Array.Sort(items, (x, y) => {
					return x.name.CompareTo(y.name);
				});

				index = 0;
				m_scrollList.AddItem(item);
			}

			UIAvatarPartListItem part = items[index++];
			part.SetEquip(data);
			m_itemList.Add(part);
		}

		while (items != null && index < items.Length)
		{
			items[index++].Clear();
		}

		// The face list never shows the empty message, even when it has no entries.
		if (m_emptyMsg != null)
		{
			m_emptyMsg.gameObject.SetActive(false);
		}
	}
}
