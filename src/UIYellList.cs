/*
 * Lists the yells posted to one user, fetching twenty at a time. Start requests the first page and
 * waits for the request to finish before loading the layout. OnGetYellEnd parses each reply, and
 * AddYellList appends the rows; after a full page it also adds a load-more row that carries the
 * next request. m_lock blocks replying, deleting and leaving while a request or popup is open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIYellList : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIControl m_control;
	[SerializeField] UIScrollList m_scrollList;
	[SerializeField] GameObject m_itemPrefab;
	[SerializeField] GameObject m_AddLoadItemPrefab;
	[SerializeField] TextMesh m_emptyMsg;
	[SerializeField] GameObject m_sendYellPrefab;
	
	UnityEngine.Object m_lock;
	int m_userID;
	int m_getYellOffset;
	
	static public UIYellList Create(GameObject prefab, int userID)
	{
		var go = Utility.Instantiate<UIYellList>(prefab);
		go.m_userID = userID;
		return go;
	}

	void AddYellList(List<YellData> yellList)
	{
		if (yellList.Count > 0) {
			// Keeps the current position so the view stays put after rows are added. For example,
			// position 20 with 41 items scrolls to 20/41.
			var idx = m_scrollList.Current;
			foreach (var yell in yellList) {
				var item = Utility.Instantiate<UIYellListItem> (m_itemPrefab);
				item.SetYell (yell, this, m_control);
				m_scrollList.AddItem (item);
			}

			// 一件も無くなるまで取得し続ける
			if (yellList.Count == 20) {
				m_getYellOffset += 20;
				ApiCommand comm = ApiCommand.GetYell (this.gameObject, m_userID, m_getYellOffset, 20, OnGetYellEnd);
				var addLoadItem = UIAdditionalLoadScrollItem.Create (m_AddLoadItemPrefab, m_scrollList, m_control, comm);
				addLoadItem.gameObject.layer = m_itemPrefab.layer;
				m_scrollList.AddItem (addLoadItem);
			}

			m_scrollList.ScrollTo ((float)idx / (float)m_scrollList.Count);
		}
		if (m_emptyMsg != null) {
			m_emptyMsg.gameObject.SetActive (m_scrollList.Count == 0);
		}
	}
	
	// Use this for initialization
	IEnumerator Start ()
	{
		// User ID 0 means the player's own list, and viewing it resets the unread comment count.
		if (m_userID == 0) {
			m_userID = Work.userData.userID;
			Work.homeInfo.recordCounter.comment = 0;
		}

		m_scrollList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2);
		
		m_getYellOffset = 0;
		m_lock = ApiCommand.GetYell(this.gameObject, m_userID, m_getYellOffset, 20, OnGetYellEnd);
		LoadingIcon.Add(m_lock);

		// Yields one frame at a time until the first request's object is destroyed.
		while(m_lock)
		{
			yield return null;
		}

		//一瞬ゲォってなるのを回避
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);
    }

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.YellList));
	}
	
	public void Reply(YellData yell)
	{
		if(m_lock == null)
		{
			m_lock = UISendYell.Create(yell.user);
		}
	}
	
	public void Delete(UIYellListItem item, YellData yell)
	{
		// Only the player's own yells can be deleted.
		if(m_lock == null && yell.user.isMe)
		{
			MessagePopup.YesNo (
				Lang.Get (Lang.Friend.YellDeleteConfirm), () => {
				m_lock = ApiCommand.DeleteYell(this.gameObject, yell.yellID, (r,e) => {
					if(e == null){
						// The row is removed only when the delete succeeds.
						m_scrollList.RemoveItem(item, true);
					}
				});
				LoadingIcon.Add(m_lock);
			}
			,null
			, Lang.Get(Lang.Friend.YellDeleteTitle)
			);
		}
	}
	
	public void Back()
	{
		if(m_lock == null)
		{
			TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
			Destroy(this.gameObject);
		}
	}

	void OnGetYellEnd(CommandResult result, CommandError error){
		if(error != null){
			// On error the screen leaves, but Back only acts when m_lock is null.
			Back();
			return;
		}
		
		if(result != null){
			var listVal = new List<YellData>();
			foreach(ComValue val in result){
				switch(val.Key){
				case "yell_list":
					foreach(CommandResult item in val.GetChildren()){
						YellData data = new YellData();
						// receiverID is set before Import, because the reply is parsed per item.
						data.receiverID = m_userID;
						data.Import(item);
						listVal.Add(data);
					}
					break;
				}
			}
			
			AddYellList(listVal);
		}
	}
}
