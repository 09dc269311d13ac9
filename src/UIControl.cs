/*
 * Tracks enabled UI panels in a static list and gives control to one group: the first forced
 * panel, or else the panel nearest in z. A panel that hides others on enable records them in its
 * own hide list and in a shared list of hidden panels, then restores or destroys them when it
 * closes. m_internalCall marks activations made by this class, so the OnEnable and OnDisable of
 * the affected panels skip that logic. OnEnable does nothing until Start has run, and Start
 * replays the first enable.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

public class UIControl : MonoBehaviour
{
	public enum HideMode {
		HideOther,
		DestroyOther,
		HideWithoutMe
	}

	[SerializeField]
	private		string		m_groupName;
	private		bool		m_scrollOff;
	private		bool		m_start;
	
	private		bool		m_hasControl;
	private		bool		m_invalid;
	
	private		bool		m_internalCall;
	
	[SerializeField]
	private		bool		m_hideOther;
	[SerializeField]
	private		bool		m_dontHidden;

	/// <summary>
	/// The control that hid this one; when this one is destroyed, its own hidden controls are
	/// handed on to it.
	/// </summary>
	private		UIControl			m_sealer;
	private		List<UIControl>		m_hideList;
	
	[SerializeField]
	private		bool		m_force;
	[SerializeField]
	private 	bool		m_dockHijack;

	[SerializeField]
	private		HideMode	m_hideMode;
	[SerializeField]
	private		string		m_backGroupName;
	
	public		event Action<bool>	changed;

	// static members /////////////////////////////////////////////////////////

	private static	List<UIControl>		s_activeList	= new List<UIControl>();
	private static	List<UIControl>		s_allHideList	= new List<UIControl>();
	/// <summary>
	/// Group name for every control whose own group is empty; each dock-hijack control sets it when
	/// it is enabled.
	/// </summary>
	private static	string				m_wildName;

	public static void Inspect(Action<UIControl> func)
	{
		s_activeList.ForEach(func);
	}
	
	public static int InstanceCount
	{
		get { return s_activeList.Count; }
	}
	
	/// <summary>
	/// Returns at once with the first forced control met in list order; otherwise picks the
	/// smallest world z, keeping the earlier control on ties, e.g. z values 5, 2, 8 pick the one at
	/// 2; null when the list is empty.
	/// </summary>
	public static string GetTopGroup()
	{
		string		name	= null;
		var			z		= 0f;
		foreach (var i in s_activeList) {
			if (i.m_force)
				return i.groupName;
			
			var pz = i.transform.position.z;
			if (name == null || z > pz) {
				name = i.groupName;
				z = pz;
			}
		}
		
		return name;
	}
	
	private void Start()
	{
		m_start = true;
		OnEnable();
	}
	
	/// <summary>
	/// Acts only when the next scene is MainMenu and a hidden control's object is named MainMenu;
	/// the shared hidden list is cleared only in that case.
	/// </summary>
	public static void SetActiveHomeFromAllHideList()
	{
		if(s_allHideList.Count > 0)
		{
			if(SceneManager.nextSceneName == "MainMenu")
			{
				UIControl homeControl	= s_allHideList.Find(i => i.name == "MainMenu");
				
				if(homeControl != null)
				{
					homeControl.SetActive(true);
					s_allHideList.Clear();
				}
			}
		}
	}
	
	private void OnEnable()
	{
		if (!m_start)
			return;
		
		s_allHideList.Remove(this);
		
		if (m_dockHijack)
			m_wildName			= m_groupName;
		
		s_activeList.Add(this);

		if (!m_internalCall) {
			if (m_hideOther) {
				m_hideList = new List<UIControl>();

				// Hides every other active control that has its own nonempty group name and is not
				// flagged dontHidden, so controls living on the wild name stay visible.
				if(m_hideMode == HideMode.HideWithoutMe)
				{
					// Targets are collected first because SetActive(false) runs their OnDisable,
					// which removes them from s_activeList while it is being iterated.
					List<UIControl> list	= new List<UIControl>();

					foreach (var i in s_activeList) {
						if (i != this
							&& !string.IsNullOrEmpty(i.m_groupName)
							&& !i.m_dontHidden)
						{
							list.Add(i);
						}
					}

					foreach (var i in list)
					{
						i.m_sealer				= this;

						i.SetActive(false);
						m_hideList.Add(i);
						s_allHideList.Add(i);
					}
				}
				else
				{
					List<UIControl> list	= new List<UIControl>();

					foreach (var i in s_activeList) {
						// Compares effective group names, so controls sharing this group,
						// including through the wild name, stay visible.
						if (i.groupName != groupName && !i.m_dontHidden)
							list.Add(i);
					}

					foreach (var i in list) {
						i.m_sealer			= this;

						i.SetActive(false);
						m_hideList.Add(i);
						s_allHideList.Add(i);
					}
					
					if(m_hideMode == HideMode.DestroyOther)
					{
						// Also takes a control of the back group that was already hidden and adds
						// it to this hide list, though not a second time to s_allHideList.
						UIControl other		= s_allHideList.Find((i) => i.groupName == m_backGroupName);

						if(other)
						{
							other.m_sealer	= this;

							other.SetActive(false);
							m_hideList.Add(other);
						}						
					}
				}
			}
			
			var top = GetTopGroup();
			foreach (var i in s_activeList)
				i.SetControl(i.groupName == top);
		}
	}
	
	private void OnDisable()
	{
		if (!m_start)
			return;
		
		s_activeList.Remove(this);
		
		// When the control that supplied the wild name leaves, the name passes to the remaining
		// dock-hijack control with the smallest z, or stays empty if there is none.
		if (m_dockHijack && m_wildName == m_groupName) {
			m_wildName			= string.Empty;
			
			var z = 0f;
			foreach (var i in s_activeList) {
				if (i.m_dockHijack) {
					var pz = i.transform.position.z;
					if (string.IsNullOrEmpty(m_wildName) || z > pz) {
						m_wildName = i.m_groupName;
						z = pz;
					}
				}
			}
		}

		BackEventNotice		getNode			= gameObject.GetComponent<BackEventNotice>();
		bool				isNoticeAll		= getNode != null && getNode.IsCallNoticeAll;
		
		// Nothing is restored for internal deactivations, during scene loads, or when this
		// object's BackEventNotice reports notice-all.
		if (!m_internalCall && !SceneManager.isLoading && !isNoticeAll) {
			if (m_hideList != null) {
				if(m_hideMode == HideMode.HideOther || m_hideMode == HideMode.HideWithoutMe)
				{
					foreach (var i in m_hideList) {
						if (!i)
							continue;
						
						i.m_sealer			= null;
						i.SetActive(true);
					}
				}
				else
				{
					// In DestroyOther mode only scene roots and back-group controls come back;
					// every other hidden control is destroyed.
					foreach (var i in m_hideList) {
						if (!i)
							continue;
						
						BackEventNotice		getOtherNode	= i.gameObject.GetComponent<BackEventNotice>();

						if((getOtherNode != null && getOtherNode.IsSceneRoot)
							|| i.groupName == m_backGroupName)
						{
							i.m_sealer			= null;
							i.SetActive(true);
						}
						else
						{
							i.InternalDestroy();
						}
					}
				}
				
				m_hideList			= null;
			}
			
			var top = GetTopGroup();
			foreach (var i in s_activeList)
				i.SetControl(i.groupName == top);
		}
	}
	
	private void OnDestroy()
	{
		s_allHideList.Remove(this);
		
		if (m_internalCall)
			return;
		
		BackEventNotice		getNode			= gameObject.GetComponent<BackEventNotice>();
		bool				isNoticeAll		= getNode != null && getNode.IsCallNoticeAll;
		
		if(SceneManager.isLoading || isNoticeAll)
		{
			if(s_activeList.Count <= 2)	//	DestroyNotice by Self & Hide GameObject by Other
			{
				SetActiveHomeFromAllHideList();
			}

			return;
		}
		
		// Hidden controls are passed to this control's own sealer, so they stay hidden until that
		// one closes; without a sealer they are shown again.
		if (m_hideList != null) {
			foreach (var i in m_hideList) {
				if (!i)
					continue;
				
				if (m_sealer) {
					if (m_sealer != i)
						i.m_sealer			= m_sealer;
					m_sealer.m_hideList.Add(i);
				} else {
					i.m_sealer				= null;
					i.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Sets the flag around activation so that this control's OnEnable and OnDisable only update
	/// the lists and skip hiding, restoring and control updates.
	/// </summary>
	private void SetActive(bool active)
	{
		m_internalCall						= true;
		gameObject.SetActive(active);
		m_internalCall						= false;
	}
	
	private void InternalDestroy()
	{
		// The flag is left set, so OnDestroy returns before it restores this control's hidden
		// list.
		m_internalCall						= true;
		Destroy(gameObject);
	}

	/// <summary>
	/// changed fires only when the combined hasControl value flips; losing m_hasControl while
	/// invalid raises nothing.
	/// </summary>
	private void SetControl(bool _control)
	{
		var old								= hasControl;
		m_hasControl						= _control;
		if (old != hasControl && changed != null)
			changed(hasControl);
	}
	
	public void SetInvalid(bool state)
	{
		if (m_invalid != state) {
			var old							= hasControl;
			m_invalid						= state;
			if (old != hasControl && changed != null)
				changed(hasControl);
		}
	}
	
	
	/// <summary>
	/// Depth-first walk through nested hide lists; indent grows by one at each level.
	/// </summary>
	public void InspectHideList(Action<UIControl, int> func, int indent = 1)
	{
		if (m_hideList != null) {
			foreach (var i in m_hideList) {
				if (i) {
					func(i, indent);
					i.InspectHideList(func, indent + 1);
				}				
			}
		}
	}

	/// <summary>
	/// An enabled control goes through a full OnDisable and OnEnable under the new name, which
	/// restores and then re-hides what it hides; a disabled one only takes the name.
	/// </summary>
	public void SetGroup(string groupName)
	{
		var old								= enabled;
		enabled								= false;
		m_groupName							= groupName;
		enabled								= old;
	}
	
	public string groupName
	{
		get { return string.IsNullOrEmpty(m_groupName) ? m_wildName : m_groupName; }
	}
	
	public bool hasControl
	{
		get { return m_hasControl && !m_invalid; }
	}
	
	public bool force
	{
		get { return m_force; }
	}

	/// <summary>
	/// Hides this control under the hidden control of targetGroup so it returns when that one is
	/// restored; does nothing if no hidden control has that group.
	/// </summary>
	public void AddTragetHideList(string targetGroup)
	{
		UIControl			other	= s_allHideList.Find((i) => i.groupName == targetGroup);
		
		if(other)
		{
			m_sealer				= other;
			
			if (other.m_hideList == null)
				other.m_hideList	= new List<UIControl>();
			
			gameObject.SetActive(false);
			
			other.m_hideList.Add(this);
			s_allHideList.Add(this);
		}			
	}
}
