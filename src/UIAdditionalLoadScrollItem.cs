using UnityEngine;

/// <summary>
/// リストの最後に置く「続きを読み込む」行. 表示されたら止めておいた通信を始め、終わったら消える.
/// </summary>
public class UIAdditionalLoadScrollItem : UIListItem
{
	[SerializeField] LWFObjectEx m_layout;

	UIScrollList m_scrollList;
	ApiCommand m_command;

	public static UIAdditionalLoadScrollItem Create(GameObject prefab, UIScrollList scrollList, UIControl control, ApiCommand command)
	{
		var item = Utility.Instantiate<UIAdditionalLoadScrollItem>(prefab);
		item.m_scrollList = scrollList;
		item.m_command = command;
		// The command waits until the row comes into view.
		command.enabled = false;

		item.m_layout.Load(item.m_layout.lwfName, false);
		item.m_layout.control = control;
		item.width = item.m_layout.lwf.width;
		item.height = item.m_layout.lwf.height;
		item.m_layout.GotoAndPlayMovie("_root", "loading", false);
		return item;
	}

	void Update()
	{
		// Update runs only while the row is shown. A finished command is destroyed, and then the
		// row goes.
		if (m_command == null)
		{
			m_scrollList.RemoveItem(this, true);
		}
		else if (!m_command.enabled)
		{
			m_command.enabled = true;
		}
	}
}
