/*
 * Builds a scrollable sub-menu of buttons from the inspector-set MenuData array and sends each
 * press either to a scene load or to a spawned prefab. Awake keeps at most one live sub-menu
 * through the static s_inst. A new menu in a different control group replaces the old one, while a
 * new menu in the same group reactivates the existing one and destroys itself. Start filters
 * entries by display flag and tutorial progress, creates one UIMypageSubMenuItem per entry and
 * chains their Refresh calls so OnEnable can redraw badges. OnDestroy destroys the windows opened
 * here unless they were flagged NoAddUIList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMypageSubMenu : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances; holds windows spawned by OnSelect so that destroying any sub-menu
	/// also destroys them.
	/// </summary>
	static public List<GameObject> s_UIList = new List<GameObject>();
	/// <summary>
	/// The live sub-menu. Awake checks it to decide whether a new instance replaces it or gives way
	/// to it.
	/// </summary>
	static UIMypageSubMenu s_inst = null;

	[Serializable]
	public class MenuData
	{
		public string label;
		public GameObject prefab;
		public string sceneName;
		/// <summary>
		/// When true, the item plays its "off" button state. Start clears it for the entry the
		/// tutorial points at.
		/// </summary>
		public bool off = false;
		/// <summary>
		/// When true, the prefab spawned by OnSelect is not put in s_UIList, so it outlives this
		/// menu's OnDestroy.
		/// </summary>
		public bool NoAddUIList;

		[HideInInspector]
		public UIMypageSubMenuItem item;
	}

	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] UIControl m_control;
	[SerializeField] UIScrollList m_scroll;
	[SerializeField] GameObject m_scrollItemPref;
	[SerializeField] string m_label;
	[SerializeField] MenuData[] m_menuList;
	[SerializeField] GameObject m_backPref;

	Action m_refresh;

	void Awake()
	{
		if(s_UIList == null)
		{
			s_UIList = new List<GameObject>();
		}

		if(s_inst != null)
		{
			// Menus are told apart only by their control group name.
			if(s_inst.m_control.groupName != m_control.groupName)
			{
				var obj = s_inst.gameObject;
				TransitionManager.Inst.InitLeaveTransition(obj, true);

				s_inst = null;
				Destroy(obj);
			}
			else
			{
				// The same group is already showing, so reveal it and drop this copy. The return
				// leaves s_inst pointing at the older instance.
				s_inst.gameObject.SetActive(true);
				Destroy(this.gameObject);
				return;
			}
		}

		s_inst = this;
	}

	void Start()
	{
		if(!m_layout.isLoaded)
		{
			// The list moves down by the screen difference and its viewable height grows by twice
			// that. For example, a difference of 40 turns a height of 600 into 680.
			m_scroll.transform.Translate(0f, -UIScreen.difference.y, 0f);
			m_scroll.viewableArea = new Vector2(m_scroll.viewableArea.x, m_scroll.viewableArea.y + UIScreen.difference.y * 2);

			m_layout.Load(m_layout.lwfName);
			m_layout.GotoAndPlayMovie("_root", m_label, false);
		}

		var skitLauncher = GetComponent<SkitPlayerLauncher>();
		if(skitLauncher != null){
			MenuDock.SetActiveAllBtn(false);
			// For these tutorial states the code forces entry 1 or entry 3 of m_menuList on and
			// gives the skit its label.
			if(Work.tutorial.Step == 1104){
				skitLauncher.label = "friend02";
				m_menuList[1].off = false;
			}else if(Work.tutorial.CheckStartFlag(8) && !Work.tutorial.CheckEndFlag(8)){
				skitLauncher.label = "follow05";
				m_menuList[3].off = false;
			}
		}

		for(int i=0; i<m_menuList.Length; i++)
		{
			var data = m_menuList[i];
			if(! Work.gameSystemInfo.IsDispFlag(data.label)){
				continue;
			}

			// "date_setting" stays hidden until the tutorial step reaches TUTORIAL_STEP_OVER.
			if(data.label == "date_setting" && Work.tutorial.Step < CSDEF.TUTORIAL.TUTORIAL_STEP_OVER){
				continue;
			}

			var item = UIMypageSubMenuItem.Create(m_scrollItemPref, m_control, data, OnSelect);
			// Each item's Refresh is added to one multicast delegate, so OnEnable updates every
			// button with a single call.
			m_refresh += item.Refresh;
			m_scroll.AddItem(item);
		}


		// Indexes the scroll list, which counts only the items that passed the filters above, to
		// aim the skit at the button forced on earlier.
		if(skitLauncher != null){
			if(Work.tutorial.Step == 1104){
				skitLauncher.layout = m_scroll[1].GetComponent<LWFObjectEx>();
			}else if(Work.tutorial.CheckStartFlag(8) && !Work.tutorial.CheckEndFlag(8)){
				skitLauncher.layout = m_scroll[3].GetComponent<LWFObjectEx>();
			}
			skitLauncher.enabled = true;
		}
	}

	void OnEnable()
	{
		if( m_control.groupName == "EquipMenu" ){
			MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.EquipMenu));
		}else if( m_control.groupName == "FriendMenu" ){
			MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.CommunityMenu));
		}else{
			MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.SubMenu));
		}

		// m_refresh stays null when no entry passed the filters, for example when every display
		// flag is off.
		if(m_refresh != null)
		{
			m_refresh();
		}
	}

	void OnDestroy()
	{
		// Entries may already be destroyed elsewhere, so each one is null-checked before Destroy.
		foreach(var ui in s_UIList)
		{
			if(ui != null)
			{
				Destroy(ui);
			}
		}

		s_UIList.Clear();
	}

	void OnSelect(MenuData data)
	{
		// The leave transition starts first. After it, a scene name takes priority over the
		// prefab, and the prefab is tracked in s_UIList unless NoAddUIList is set.
		TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);

		if(!string.IsNullOrEmpty(data.sceneName))
		{
			SceneManager.Load(data.sceneName);
		}
		else if(! data.NoAddUIList)
		{
			s_UIList.Add(Instantiate(data.prefab) as GameObject);
		}
		else
		{
			Instantiate(data.prefab);
		}
	}

	public void Back()
	{
		TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);

		s_inst = null;

		var backEvetNotice = this.gameObject.GetComponent<BackEventNotice>();
		// With no BackEventNotice, isCallNoticeAll is false. The menu is then replaced by
		// m_backPref for "ItemSubMenu", leaves for MainMenu from any other scene, or is just
		// destroyed when already in MainMenu.
		var isCallNoticeAll = (backEvetNotice != null) && backEvetNotice.IsCallNoticeAll;

		if (!isCallNoticeAll && m_control.groupName == "ItemSubMenu") {
			Instantiate(m_backPref);
			Destroy(this.gameObject);
		}
		else if (!isCallNoticeAll && SceneManager.currentSceneName != "MainMenu"){
			SceneManager.Load("MainMenu");
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
}
