/*
 * One row of the information list. Init loads the layout once and wires the detail button to the
 * receive callback most recently stored by SetData. Clear drops both data and callback, so a
 * pooled row does nothing when tapped.
 */
using UnityEngine;
using System;
using DetectTouch = Detector<TouchInfo>;

public class UIInformationListItem : UIListItem {

	[SerializeField] LWFObjectEx m_layout = null;
	[SerializeField] int m_msgLengthMax;

	InformationData m_data;

	Action<UIInformationListItem> m_onReceive;

	public InformationData data { get { return m_data; } }

	public void Init(UIControl control)
	{
		if(m_layout.isLoaded) return;
		m_onReceive = null;
		m_layout.control = control;
		m_layout.interactiveInView = true;
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddButtonReleaseHandler("in_hit_btn_detail", ()=>{if(m_onReceive != null) m_onReceive(this);});
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
	}

	public void Clear()
	{
		m_data = null;
		m_onReceive = null;
	}

	public void SetData(InformationData data, Action<UIInformationListItem> onReceive)
	{
		m_data = data;
		m_onReceive = onReceive;

		string plainText = Utility.GetPlainText(m_data.message);
		// Shows the title plus the first line of the plain-text message, cut to m_msgLengthMax
		// with "..." appended. With a max of 10, "Hello\nWorld" gives "Hello", and a 25-character
		// single line gives its first 10 characters plus "...". A newline at index 0 counts as no
		// newline.
		int newLine = plainText.IndexOf("\n");
		newLine = newLine > 0 ? newLine : plainText.Length;
		if(newLine > m_msgLengthMax)
		{
			plainText = plainText.Substring(0, m_msgLengthMax) + "...";
		}
		else
		{
			plainText = plainText.Substring(0, newLine);
		}
		m_layout.SetText("txt_content", m_data.title + "\n" + plainText);
		m_layout.SetText("txt_time_limit", data.beginDate.ToString(Lang.Get(Lang.System.DateTimeFormat)));
	}

	public void Received()
	{
	}
}
