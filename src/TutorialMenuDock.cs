using UnityEngine;

/// <summary>
/// Menu dock of the scenes that run tutorials: a MenuDock that can also cover the whole UI (so
/// only the tutorial's guide takes touches) and lends its back button layout to the tutorial skits
/// and guides. With a plain MenuDock in the scene the two do nothing / give null.
/// </summary>
public class TutorialMenuDock : MenuDock
{
	[SerializeField]
	private GameObject m_cover;

	public static void CoverAllUI(bool cover)
	{
		TutorialMenuDock dock = s_instance as TutorialMenuDock;
		if (dock != null && dock.m_cover != null) {
			dock.m_cover.SetActive(cover);
		}
	}

	public static LWFObjectEx GetBackBtnLayout()
	{
		TutorialMenuDock dock = s_instance as TutorialMenuDock;
		return dock != null ? dock.m_backKey : null;
	}
}
