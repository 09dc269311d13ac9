/*
 * Shows the player's titles: Start requests the title history, OnReceiveLineup turns each
 * "title_list" child into a TitleData, and Refresh adds one scroll row per title kind, in
 * ascending kind order, each holding every title of that kind.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIAchievement : MonoBehaviour {

	[SerializeField]
	LWFObjectEx m_layout 	= null;	//!< Live描画コンポーネント
	[SerializeField]
	UIScrollList m_scrollList = null;
	[SerializeField]
	GameObject m_itemPrefab = null;
	[SerializeField]
	TextMesh m_emptyMsg = null;

	List<TitleData> m_titleList = null;
	UnityEngine.Object m_lock = null;

	void Start () {
		m_titleList = new List<TitleData>();

		//!< 通知箇所解消
		Work.homeInfo.recordCounter.title = 0;

		// The list is moved down by the screen's extra height and its visible area grown by twice
		// that amount.
		m_scrollList.transform.Translate(0,-UIScreen.difference.y,0);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y*2);
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

		m_lock = ApiCommand.GetTitleHistory(gameObject, OnReceiveLineup);
		LoadingIcon.Add(m_lock);
	}

	void OnEnable() {
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Achivement));
	}

	void OnDestroy() {
	}

	void OnReceiveLineup(CommandResult result, CommandError error) {
		// On error the list and rows are left as they were.
		if(error != null) {
			return;
		}
		m_titleList.Clear();

		CommandResult[] data = result.GetChildren("title_list");
		foreach(CommandResult res in data) {
			TitleData title = new TitleData();
			title.Import(res);
			m_titleList.Add(title);
		}

		Refresh();
	}

	void Refresh() {
		List<int> kindList = new List<int>();
		m_titleList.ForEach(i => {
			if(!kindList.Contains(i.kind)) {
				kindList.Add(i.kind);
			}
		});

		kindList.Sort((a,b) => a-b);

		m_scrollList.ClearList();

		foreach(int kind in kindList) {
			UIAchievementItem item = UIAchievementItem.Create(m_itemPrefab, kind, m_titleList.FindAll(x=> x.kind == kind).ToArray());
			m_scrollList.AddItem(item);
		}
		//!<リストを空にしたときに空のメッセージ表示
		if(m_emptyMsg != null && m_scrollList.Count == 0) {
			m_emptyMsg.gameObject.SetActive(true);
		}
	}

	public void Back() {
		TransitionManager.Inst.InitLeaveTransition(gameObject);
		GameObject.Destroy(gameObject);
	}
}
