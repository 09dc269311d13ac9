/*
 * Shows one text entry in a scroll list through an LWF layout and fits the row height to the
 * rendered text. Init loads the layout once and sets the data; SetData fills the text and
 * re-enables the component, so the next Update measures the TextMesh and tells the parent list to
 * relayout when the height changes.
 */
using UnityEngine;
using DetectTouch = Detector<TouchInfo>;

public class UIGigantWarInfoTextItem : UIListItem {

	[SerializeField] LWFObjectEx m_layout = null;

	string m_data;

	TextMesh m_textMesh;

	UIScrollList m_scroll;

	public string data { get { return m_data; } }

	public void Init(UIScrollList parent, string data)
	{
		if(m_layout.isLoaded) return;
		m_scroll = parent;
		m_layout.Load(m_layout.lwfName, false);
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
		SetData(data);
	}

	public void Clear()
	{
		m_data = null;
	}

	public void SetData(string data)
	{
		m_data = data;

		m_layout.GotoAndPlayMovie("unread", "invisible", false);
		m_layout.SetText("txt_kyojin_situation", m_data);

		enabled = true;
	}

	void Update()
	{
		if(m_textMesh == null)
		{
			m_textMesh = GetComponentInChildren<TextMesh>();
		}
		if(m_textMesh != null)
		{
			float h = height;
			// The new height is the rendered text height plus 5 units of padding.
			height = m_textMesh.renderer.bounds.size.y + 5f;
			// Measuring stops here and starts again only when SetData re-enables the component.
			enabled = false;
			if(h != height && m_scroll != null)
			{
				m_scroll.RepositionItem ();
			}
		}
	}
}
