/*
 * A help list row: Create stores the title, path and tap callback; Start loads the layout, takes
 * the row size from it and shows the title. Pressing the row's button passes the path to the
 * callback.
 */
using UnityEngine;
using System;

public class UIHelpItem : UIListItem {
	[SerializeField]
	LWFObjectEx m_layout 	= null;	//!< Live描画コンポーネント

	UIControl m_control;
	string m_title;
	string m_path;
	Action<string> m_callback;

	public static UIHelpItem Create(GameObject prefab, UIControl control, string title, string path, Action<string> callback) {
		UIHelpItem item = Utility.Instantiate<UIHelpItem>(prefab);
		item.m_control = control;
		item.m_callback = callback;
		item.m_title = title;
		item.m_path = path;
		return item;
	}

	void Start() {
		m_layout.Load(m_layout.lwfName, false);
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;

		m_layout.control = m_control;
		m_layout.AddButtonReleaseHandler("in_hit_btn_help", OnDetail);
		m_layout.SetText("txt_help", m_title);
	}

	void OnDetail() {
		if (m_callback != null) {
			m_callback.Invoke(m_path);
		}
	}
}
