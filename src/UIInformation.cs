/*
 * Runs the information screen. Start requests the list from the server, and on success Refresh
 * builds rows from Work.homeInfo.informationList, reusing hidden rows from a pool. Tapping a row
 * opens a message popup. Closing it returns to the list, or leaves for a scene when the entry
 * carries a loadable scene label. m_lock holds the pending request or the popup, and while it is a
 * live object Receive and Back ignore input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIInformation : MonoBehaviour {

	private enum Step
	{
		List,
		Detail,
	}

	[SerializeField] LWFObjectEx m_layout = null;
	[SerializeField] GameObject m_itemPrefab = null;
	[SerializeField] UIScrollList m_scrollList = null;
	[SerializeField] UIControl m_control = null;
	[SerializeField] GameObject m_detailPrefab = null;
	[SerializeField] TextMesh m_emptyMsg = null;

	Step m_step = Step.List;
	UnityEngine.Object m_lock = null;

	System.Action m_closeCallback;

	public static UIInformation Create(GameObject prefab, EquipData equipBase, System.Action closeCallback = null)
	{
		var ui = Utility.Instantiate<UIInformation>(prefab);
		ui.m_closeCallback = closeCallback;

		return ui;
	}
	
	void Awake()
	{
		// Moves the list down by the device height difference and grows its visible height by
		// twice that amount, so the area extends at both edges; a difference of 40 shifts it down
		// 40 and adds 80.
		float deviceOffsetY = UIScreen.difference.y;
		m_scrollList.transform.Translate(0, -deviceOffsetY, 0);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + deviceOffsetY * 2f);
	}
	
	// Use this for initialization
	void Start()
	{
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("_root.btn_back.in_hit_btn_back", Back);
		// The pool has to exist before the list response arrives, because Clear enqueues into it.
		m_freeList = new Queue();

		// イベント通知のリスト更新
		m_lock = ApiCommand.GetMdsList(gameObject, OnInformationListEnded);
		LoadingIcon.Add(m_lock);

		SetStep(Step.List);
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Information));
	}

	void OnDisable()
	{
		Work.homeInfo.UpdateInfoCount();
	}

	void OnDestroy()
	{
		if(m_closeCallback != null)
		{
			m_closeCallback();
			m_closeCallback = null;
		}
	}

	void SetStep(Step step)
	{
		m_step = step;
		switch(m_step)
		{
			case Step.List:
				break;
		}
	}

	void OnInformationListEnded(CommandResult result, CommandError error)
	{
		if(error != null)
		{
			return;
		}
		Work.Import(result);
		Refresh();
	}

	Queue m_freeList;
	private void Clear()
	{
		// Rows are hidden and queued rather than destroyed (ClearList gets false), and Refresh
		// takes rows back from this queue before it instantiates new ones.
		foreach(UIInformationListItem i in m_scrollList)
		{
			i.Clear();
			i.gameObject.SetActive(false);
			m_freeList.Enqueue(i);
		}

		m_scrollList.ClearList(false);
	}

	public void Refresh()
	{
		Clear();

		foreach(InformationData info in Work.homeInfo.informationList)
		{
			// Entries for other platforms get no row, so they also don't count toward the empty
			// check below.
			if(!Utility.CheckPlatform(info.platform)) continue;

			UIInformationListItem item = null;
			if(m_freeList.Count > 0)
			{
				item = m_freeList.Dequeue() as UIInformationListItem;
				item.gameObject.SetActive(true);
			}
			else
			{
				item = Utility.Instantiate<UIInformationListItem>(m_itemPrefab);
				// Only new rows need Init; pooled rows keep their loaded layout and only get new
				// data.
				item.Init(m_control);
			}
			item.SetData(info, Receive);
			m_scrollList.AddItem(item);
		}

		// 無かったらメッセージを映す
		if(m_emptyMsg != null && m_scrollList.Count == 0)
		{
			m_emptyMsg.gameObject.SetActive(true);
		}
	}

	InformationData m_CurrentDetail;
	public void Receive(UIInformationListItem information)
	{
		if(m_lock) return;
		
		m_CurrentDetail = information.data;
		// Both popup callbacks go to CloseDetail, so either way of closing runs the same
		// scene-label handling.
		m_lock = MessagePopup.Create(
			m_detailPrefab,
			MessagePopup.Type.Check,
			m_CurrentDetail.message,
			CloseDetail,
			CloseDetail,
			m_CurrentDetail.title,
			true,true);

		SetStep(Step.Detail);
	}

	public void Back()
	{
		if(m_lock) return;
		
		switch(m_step)
		{
			case Step.List:
			{
				TransitionManager.Inst.InitLeaveTransition(gameObject, true);
				Destroy(gameObject);
				break;
			}
			case Step.Detail:
			{
				SetStep(Step.List);
				break;
			}
		}
	}
	
	public void CloseDetail()
	{
		string label = m_CurrentDetail.label;
		// A label that names a loadable scene acts as a jump target; "MainMenu" closes this screen
		// instead of loading a scene.
		if(!string.IsNullOrEmpty(label) && Application.CanStreamedLevelBeLoaded(label))
		{
			if(label == "MainMenu")
			{
				TransitionManager.Inst.InitLeaveTransition(gameObject, true);
				Destroy(gameObject);
			}
			else
			{
				SceneManager.Load(label);
			}
		}
		else
		{
			SetStep(Step.List);
		}
	}
}
