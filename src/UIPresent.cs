/*
 * Shows the player's present box. It fetches the present list from the server, builds one
 * UIPresentListItem per present, and lets the player receive one present or a batch of at most
 * ten. m_lock holds the pending request or popup and blocks other actions while it exists;
 * m_popupLock does the same for the batch popups. Presents being received are gathered in
 * m_selected. On success, OnReveived sets their presentID to 0, which the code treats as not
 * receivable, and rebuilds the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class UIPresent : MonoBehaviour
{
	/// <summary>
	/// Largest number of presents a single batch request takes.
	/// </summary>
	const int RECV_MAX_AT_ONES = 10;

	enum Step
	{
		List,
		Confirm,
		Result,
	}
	
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] LWFObjectEx m_layoutBtnSet;
	[SerializeField] GameObject m_itemPrefab;
	[SerializeField] UIScrollList m_scrollList;
	[SerializeField] UIControl m_control;
	[SerializeField] GameObject m_equipDetailPrefab;
	[SerializeField] GameObject m_itemDetailPrefab;
	[SerializeField] TextMesh m_emptyMsg;

	Step m_step;
	/// <summary>
	/// A destroyed UnityEngine.Object tests as false, so a lock opens again once its request or
	/// popup object is gone.
	/// </summary>
	UnityEngine.Object m_lock;
	UnityEngine.Object m_popupLock;

	Action m_closeCallback;

	PresentData m_CurrentDetail;
	List<PresentData> m_selected;

	/// <summary>
	/// Set after a successful receive so the rebuilt rows skip their entry transition. Refresh then
	/// resets it.
	/// </summary>
	bool m_isSkipTransition = false;

	static public UIPresent Create(GameObject prefab, EquipData equipBase, System.Action closeCallback = null)
	{
		var inst = Utility.Instantiate<UIPresent>(prefab);
		inst.m_closeCallback = closeCallback;

		return inst;
	}

	void Awake()
	{
		//レイアウト分ずらす
		float y = UIScreen.difference.y;
		m_scrollList.transform.Translate(0f, -y, 0f);
		// The list moves down by the screen difference and its viewable height grows by twice that
		// amount.
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + y * 2);
    }

	// Use this for initialization
	IEnumerator Start ()
	{
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("_root.btn_back.in_hit_btn_back", Back);
		m_layout.SetText("_root.txt_none_accept", Lang.Get(Lang.Present.ReceiveableCount));
		
		m_layoutBtnSet.Load(m_layoutBtnSet.lwfName, false);
		m_layoutBtnSet.AddButtonReleaseHandler("in_hit_btn_get_all", ConfirmGetAll);
		m_layoutBtnSet.AddButtonReleaseHandler("in_hit_btn_arms_all", ConfirmGetAllWithoutEquip);

		// Must exist before SetStep and before either batch button can fire.
		m_selected = new List<PresentData>();

		SetStep(Step.List);
		yield break;
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Present));
	}

	void OnDisable()
	{
		Work.homeInfo.UpdatePresentCount();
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
		// The Confirm case hides the list and empties it. Result has no case here, so it only
		// records the step.
		switch(m_step)
		{
		case Step.List:
			m_layout.gameObject.SetActive(true);
			m_scrollList.gameObject.SetActive(true);

			m_lock = ApiCommand.GetPresentList(this.gameObject, OnPresentListEnded);
			LoadingIcon.Add(m_lock);
			break;

		case Step.Confirm:
			m_layout.gameObject.SetActive(false);
			m_scrollList.gameObject.SetActive(false);

			Clear();
			break;
		}
	}

	void OnPresentListEnded(CommandResult result, CommandError error)
	{
		// On error the list is left as it was.
		if(error != null){
			return;
		}
		Work.Import(result);
		Refresh();
	}

	void Clear()
	{
		m_scrollList.ClearList(true);
	}

	public void Refresh ()
	{
		// Rebuilds every row from Work.homeInfo.presentList. Presents already received stay listed
		// but are not counted. For example, 5 presents with 2 at ID 0 give a counter of 3, and the
		// empty message shows only at 0.
		Clear();

		int receivableCount = 0;

		foreach(var data in Work.homeInfo.presentList)
		{
			UIPresentListItem item = null;
			item = Utility.Instantiate<UIPresentListItem>(m_itemPrefab);
			if (m_isSkipTransition)
				item.GetComponent<UITransition> ().skip = true;
			item.Init(m_control, OpenDetail);
			item.SetData(data, Receive);
			m_scrollList.AddItem(item);

			if(data.presentID != 0){
				++receivableCount;
			}
		}
		m_isSkipTransition = false;

		m_layout.SetNumberMovie("_root.none_accept_counter", receivableCount);
		m_layout.UpdateLWF(0, int.MinValue, int.MinValue, false);

		m_emptyMsg.gameObject.SetActive(receivableCount == 0);
	}

	void ConfirmGetAll()
	{
		if(m_popupLock)
		{
			return;
		}

		m_selected.Clear();
		var targets = Work.homeInfo.presentList.FindAll(i=>{return !i.presentID.Equals(0);});
		var size = targets.Count;
		// Only the first ten receivable presents are kept, in list order. For example, 14 become
		// 10, and 0 stays 0, so GetRange(0, 0) gives an empty batch.
		size = size > RECV_MAX_AT_ONES ? RECV_MAX_AT_ONES: size;

		targets = targets.GetRange(0, size);
		PresentData founded = targets.Find(i => { return i.equip != null;});
		// The equipment limit is checked only when the batch holds equipment. If the limit is hit,
		// the batch is dropped before anything is selected.
		if(founded != null){
			if(CheckOverMaxEquipNum()){
				return;
			}
		}
		m_selected.AddRange(targets);
		CommonConfirm( Lang.Present.ConfirmGetAllTitle1);
	}

	void ConfirmGetAllWithoutEquip()
	{
		if (m_popupLock)
		{
			return;
		}

		m_selected.Clear ();
		// Equipment is left out here, so this path needs no equipment limit check.
		var targets = Work.homeInfo.presentList.FindAll(i => { return  i.type != PresentType.Equip && ! i.presentID.Equals(0);});
		var size = targets.Count;
		size = size > RECV_MAX_AT_ONES ? RECV_MAX_AT_ONES: size;
		m_selected.AddRange(targets.GetRange(0, size));
		CommonConfirm( Lang.Present.ConfirmGetAllTitle2);
	}

	/// <summary>
	/// 選んだプレゼント (m_selected) を受け取るか確認する. 無ければその旨だけ出す.
	/// </summary>
	void CommonConfirm(Lang.Present title)
	{
		// An empty selection only shows a notice popup; no request is sent.
		if(m_selected.Count == 0)
		{
			m_popupLock = MessagePopup.Check(Lang.Get(Lang.Present.AlertNoPresent), null, Lang.Get(title), false, true);
			return;
		}
		// Choosing No empties the selection so the next batch starts fresh.
		m_popupLock = MessagePopup.YesNo(Lang.Get(Lang.Present.ConfirmGetAllMessage), OnGetAll, () => m_selected.Clear(), Lang.Get(title));
	}

	void OnGetAll()
	{
		if(m_lock)
		{
			return;
		}
		// Sends every selected ID in a single request.
		m_lock = ApiCommand.RecevePresent(
			this.gameObject,
			m_selected.ConvertAll(i => i.presentID), 
			OnReveived
		);
		LoadingIcon.Add( m_lock );
	}

	public void Receive(UIPresentListItem item) {
		// Rows already received do nothing.
		if(item.data.presentID == 0)
		{
			return;
		}

		// The limit check runs before the m_lock test. A limit hit puts the limit popup in m_lock.
		if(item.data.equip != null){
			if(CheckOverMaxEquipNum()){
				return;
			}
		}

		if(m_lock)
		{
			return;
		}


		// Recorded so OnReveived can mark this present as received.
		m_selected.Add(item.data);
		
		m_lock = ApiCommand.RecevePresent(
			this.gameObject,
			item.data.presentID, 
			OnReveived
		);
		LoadingIcon.Add(m_lock);
	}

	void OnReveived(CommandResult result, CommandError error)
	{
		// On failure the selection is dropped and the rows keep their IDs, so the player can try
		// again.
		if(result == null || error != null)
		{
			m_selected.Clear();
			return;
		}
		Work.Import(result);

		foreach(var d in m_selected)
		{
			// Zeroing the ID makes the rebuilt row show its "off" button and drops it from the
			// counter.
			d.presentID = 0;
		}
		m_selected.Clear();
		m_isSkipTransition = true;
    	Refresh();
	}

	private bool CheckOverMaxEquipNum()
	{
		// Only holding more equipment than the maximum counts as over the limit. The popup is
		// stored in m_lock, which blocks other actions until it closes.
		if (Work.equipList.Count > Work.userData.maxEquipNum)
		{
			m_lock = UIEquipLimitPopup.Create (null, true);
			return true;
		}
		return false;
	}

	void OpenDetail(PresentData data)
	{
		// Details open only when nothing is pending. Other present types, or equipment that is not
		// EquipData, open nothing.
		if(m_lock == null)
		{
			switch(data.type)
			{
			case PresentType.Item:
				m_lock = UIItemDetail.Create(m_itemDetailPrefab, data.itemID, null);
				break;
			case PresentType.Equip:
				var ed = data.equip as EquipData;
				if(ed != null)
				{
					m_lock = UIEquipDetail.Create(m_equipDetailPrefab, UIEquipDetail.Type.ShowOnly, ed, null, null);
				}
				break;
			}
		}
	}

	public void Back()
	{
		if(m_lock)
		{
			return;
		}

		// From List the screen leaves; from Confirm it returns to List, which fetches the list
		// again.
		switch(m_step)
		{
		case Step.List:
			TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
			Destroy(this.gameObject);
			break;
		case Step.Confirm:
			SetStep(Step.List);
			break;
		}
	}
}
