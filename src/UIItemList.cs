/*
 * Lists the items the player holds in a scroll list and opens a detail window when an entry is
 * tapped. Start builds every row once, in ascending item ID order, from the user's item counts and
 * the master item table. OpenDetail is wired into each row as its tap callback.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤらが持っているアイテムリスト
/// </summary>
public class UIItemList : MonoBehaviour {

	//----------------------------------------------------------
 	// フィールドの定義
 	//----------------------------------------------------------	
	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private UIControl m_control;

	[SerializeField] private UIScrollList m_scrollList;
	[SerializeField] private GameObject m_itemListItemPrefab;
	[SerializeField] private GameObject m_itemDetailPrefab;
	[SerializeField] private int m_kind;					//0の場合はすべてのアイテム
	[SerializeField] private TextMesh m_emptyMsg;

	/// <summary>
	/// Holds the open detail window. For a Unity Object, == null is also true after destruction, so
	/// a new detail can open once the old one is gone.
	/// </summary>
	private Object m_lock;
	
	//----------------------------------------------------------
	void Start()
	{
		m_scrollList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y*2f);

		m_layout.Load(m_layout.lwfName);

		// リスト初期化
		m_layout.GotoAndPlayMovie("_root", "item");

		var itemList = Work.userData.GetItemList();

		List<int> keys = new List<int>();

		// Keys are copied and sorted so rows appear by ascending item ID rather than in dictionary
		// order.
		foreach (var k in itemList.Keys)
		{
			keys.Add(k);
		}

		keys.Sort();

		foreach (int key in keys)
		{
			// Items with a count of zero get no row.
			if (Work.userData.GetItemNum(key) == 0) continue;

			MasterItem item = Work.db_master.item[key];

			// With m_kind 0, every kind except 997 and 998 is shown; any other value shows only
			// that kind.
			if (m_kind == 0)
			{
				if (item.kind == 997 || item.kind == 998) continue;
			}
			else if (item.kind != m_kind) continue;

			UIListItem li = Utility.Instantiate<UIItemListItem>(m_itemListItemPrefab);
			(li as UIItemListItem).Init(m_control, (data) => OpenDetail(data));
			
			(li as UIItemListItem).SetData(item);
		
			m_scrollList.AddItem(li);
		}

		// The empty message is optional. When it is set, it shows only if no row passed the
		// filters.
		if (m_emptyMsg != null)
		{
			bool active = (m_scrollList.Count == 0);
			m_emptyMsg.gameObject.SetActive(active);
		}
	}
	
	/// <summary>
	/// 詳細画面を開く 
	/// </summary>
	void OpenDetail(MasterItem item)
	{
		if (m_lock == null)
		{
			m_lock = UIItemDetail.Create(m_itemDetailPrefab, item.itemID);
		}
	}

	public void Back()
	{
		Destroy(this.gameObject);
	}

}
