/*
 * Shows one help text in a scroll list under a subheading; Create stores the title, text and close
 * callback before Start builds the view.
 */
using UnityEngine;
using System;

public class UIHelpItemDetail : MonoBehaviour {
	[SerializeField]
	LWFObjectEx m_layout = null;
	[SerializeField]
	UIScrollList m_scrollList = null;
	[SerializeField]
	MessageScrollItem m_scrollItem = null;

	UIControl m_control = null;
	string m_title;
	string m_message;
	Action m_callback;

	public static UIHelpItemDetail Create(GameObject prefab, UIControl control, string title, string message, Action callback) {
		UIHelpItemDetail item = Utility.Instantiate<UIHelpItemDetail>(prefab);
		item.m_control = control;
		item.m_callback = callback;
		item.m_title = title;
		item.m_message = message;
		return item;
	}

	void Start() {
		m_layout.Load(m_layout.lwfName, false);
		m_layout.control = m_control;

		m_layout.GotoAndPlayMovie("_root", "edge_base_lw", false);
		m_layout.GotoAndPlayMovie("btn_switch_set", "invisible", false);

		m_scrollItem.Init(m_control);
		m_scrollItem.SetMessage(m_message, true);
		m_scrollList.AddItem(m_scrollItem);

		Refresh();
	}

	/// <summary>
	/// The callback runs once however the object is destroyed, then is cleared; UIHelp uses it to
	/// show its list again.
	/// </summary>
	void OnDestroy() {
		if (m_callback != null) {
			m_callback();
			m_callback = null;
		}
	}

	void Refresh() {
		m_layout.SetText("txt_subhead", m_title);
	}

	public void Back() {
		GameObject.Destroy(gameObject);
	}
}
