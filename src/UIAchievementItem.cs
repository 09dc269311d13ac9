/*
 * One scroll row per title kind: Create stores the kind and its titles before Start runs, and
 * Start loads the layout, makes a thumbnail per title, picks the movie for the kind and writes
 * each title's count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIAchievementItem : UIListItem {
	[SerializeField]
	LWFObjectEx m_layout 	= null;	//!< Live描画コンポーネント
	[SerializeField]
	ItemThumbnail m_itemThumb = null;

	int m_kind = 0;
	TitleData[] m_dataList = null;
	List<ItemThumbnail> m_itemThumbList = null;

	public static UIAchievementItem Create(GameObject prefab, int kind, TitleData[] dataList) {
		UIAchievementItem item = Utility.Instantiate<UIAchievementItem>(prefab);
		item.m_kind = kind;
		item.m_dataList = dataList;
		item.m_itemThumbList = new List<ItemThumbnail>();
		return item;
	}

	void Start() {
		m_layout.Load(m_layout.lwfName, false);
		// The row size comes from the loaded layout, so Load must run first.
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;

		m_itemThumbList.Clear();
		foreach(TitleData item in m_dataList) {
			ItemThumbnail thumb = Utility.Instantiate<ItemThumbnail>(m_itemThumb.gameObject);
			thumb.gameObject.SetActive(true);
			thumb.transform.parent = transform;
			thumb.transform.SetLocalZ(-1);
			thumb.SetItem(item.titleID, ItemThumbnail.Type.Item);
			m_itemThumbList.Add(thumb);
		}

		string movie = string.Empty;
		// Kinds other than these two get an empty movie name.
		switch(m_kind) {
		case (int)TitleType.KIND.BATTLE_MERIT:
			movie = "battle_merit_title";
			break;
		case (int)TitleType.KIND.FINAL_DAMAGING:
			movie = "final_damaging_tittle";
			break;
		}
		m_layout.GotoAndPlayMovie("_root", movie);

		// All four count texts are cleared, so slots beyond the titles stay blank.
		m_layout.SetText("txt_title_01_num", string.Empty);
		m_layout.SetText("txt_title_02_num", string.Empty);
		m_layout.SetText("txt_title_03_num", string.Empty);
		m_layout.SetText("txt_title_04_num", string.Empty);
		for(int i=0; i<m_itemThumbList.Count; ++i) {
			ItemThumbnail item = m_itemThumbList[i];
			// Each thumbnail follows badge_tgt_01, _02 and so on, with y negated from layout to
			// transform coordinates; item is declared inside the loop, so each handler moves its
			// own thumbnail.
			m_layout.AddMovieEventHandler(string.Format("badge_tgt_{0:D2}", i+1), null, null, null, null, (m) => {
				LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
				item.transform.SetLocalXY(pos.x, -pos.y);
			});
			m_layout.SetText(string.Format("txt_title_{0:D2}_num", i+1), string.Format("x {0}", m_dataList[i].num));
		}
	}
}
