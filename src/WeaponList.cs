/*
 * Shows a scrollable list of weapons the server reports as buildable, and lets the player build
 * one. Start fetches the list, turns each entry into a BuildableWeapon through Import, and adds
 * one row per entry from CreateItem. Each row's button calls OpenConfirm for its own entry, which
 * fills the confirmation layout and stores the choice in m_selected. BuildWeapon then sends that
 * choice to the server, and CloseConfirm clears it. While m_lock holds a popup or request, the
 * confirmation cannot be opened and the list cannot be closed.
 */
using UnityEngine;

public class WeaponList : MonoBehaviour
{
	protected class BuildableWeapon
	{
		public int weaponID;

		public string name;

		public int cost;

		public int level;

		public int offense;

		public int next;

		/// <summary>
		/// Keys the switch does not name are skipped, and a missing key leaves its field at 0 or
		/// null. The server's "max_param" value is stored as offense.
		/// </summary>
		public void Import(CommandResult weaponParam)
		{
			foreach (ComValue item in weaponParam)
			{
				switch (item.Key)
				{
				case "weapon_id":
					weaponID = item.GetInt();
					break;
				case "name":
					name = item.GetString();
					break;
				case "cost":
					cost = item.GetInt();
					break;
				case "level":
					level = item.GetInt();
					break;
				case "max_param":
					offense = item.GetInt();
					break;
				case "next_count":
					next = item.GetInt();
					break;
				}
			}
		}
	}

	[SerializeField]
	private UIControl m_control;

	[SerializeField]
	private LWFObjectEx m_layout;

	[SerializeField]
	private UIScrollList m_scrollList;

	[SerializeField]
	private GameObject m_itemPref;

	[SerializeField]
	private UIControl m_confirmControl;

	[SerializeField]
	private LWFObjectEx m_confirmLayout;

	[SerializeField]
	private WeaponThumbnail m_confirmThumb;

	private BuildableWeapon m_selected;

	/// <summary>
	/// UnityEngine.Object's equality treats a destroyed object as null, so the lock lifts once the
	/// held object is destroyed, even though the field is not reset.
	/// </summary>
	private Object m_lock;

	public static WeaponList Create(GameObject prefab)
	{
		return Utility.Instantiate<WeaponList>(prefab);
	}

	private void Start()
	{
		// Moves the list down by the screen's extra height and grows its viewable height by twice
		// that. For example, a difference.y of 40 shifts it by 40 and adds 80 to the height.
		m_scrollList.transform.Translate(0f, 0f - UIScreen.difference.y, 0f);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2f);
		m_layout.Load(m_layout.lwfName, false);
		m_layout.GotoAndPlayMovie("guild_title_set", "manufact_summary", false);
		m_layout.SetNumberMovie("_root.guild_title_set.weapon_eng_have_counter", Work.userData.worker, false);
		m_layout.AddButtonReleaseHandler("in_hit_btn_back", Close);
		ApiCommand.GetBuildableWeaponList(base.gameObject, delegate(CommandResult result, CommandError error)
		{
			if (error == null)
			{
				// Rows are added in the order the server returns the entries.
				foreach (CommandResult child in result.GetChildren("buildable_weapon_list"))
				{
					BuildableWeapon buildableWeapon = new BuildableWeapon();
					buildableWeapon.Import(child);
					m_scrollList.AddItem(CreateItem(buildableWeapon));
				}
			}
			else
			{
				// When the fetch fails, the whole list window is removed.
				Object.Destroy(base.gameObject);
			}
		});
	}

	private UIListItem CreateItem(BuildableWeapon bw)
	{
		GameObject gameObject = Utility.Instantiate(m_itemPref);
		gameObject.SetActive(true);
		LWFObjectEx lWFObjectEx = gameObject.GetComponent<LWFObjectEx>();
		lWFObjectEx.Load(lWFObjectEx.lwfName, false);
		lWFObjectEx.factory.zOffset = 10f;
		lWFObjectEx.GotoAndPlayMovie("weapon_item", "manufact_summary", false);
		lWFObjectEx.SetText("txt_weapon_name", bw.name);
		lWFObjectEx.SetNumberMovie("_root.weapon_item.weapon_lv_counter", bw.level, false);
		lWFObjectEx.SetNumberMovie("_root.weapon_item.weapon_eng_need_counter", bw.cost, false);
		lWFObjectEx.SetNumberMovie("_root.weapon_item.next_lv_counter", bw.next, false);
		// The delegate captures this row's bw, so pressing the button opens the confirmation for
		// the weapon shown in that row.
		lWFObjectEx.AddButtonReleaseHandler("in_hit_btn_weapon_manufact", delegate
		{
			OpenConfirm(bw);
		});
		lWFObjectEx.interactiveInView = true;
		lWFObjectEx.control = m_control;
		UIListItem component = gameObject.GetComponent<UIListItem>();
		// The row takes its size from the loaded layout, so the scroll list can place it.
		component.width = lWFObjectEx.lwf.width;
		component.height = lWFObjectEx.lwf.height;
		gameObject.GetComponentInChildren<WeaponThumbnail>().SetWeapon(bw.weaponID);
		return component;
	}

	private void OpenConfirm(BuildableWeapon bw)
	{
		if (!(m_lock != null) && m_control.hasControl)
		{
			m_selected = bw;
			m_confirmLayout.gameObject.SetActive(true);
			// Loading and handler registration happen only on the first open, so later opens do
			// not add the button handlers a second time.
			if (!m_confirmLayout.isLoaded)
			{
				m_confirmLayout.Load(m_confirmLayout.lwfName, false);
				m_confirmLayout.AddButtonReleaseHandler("in_hit_btn_back", CloseConfirm);
				m_confirmLayout.AddButtonReleaseHandler("in_hit_btn_manufact", BuildWeapon);
			}
			m_confirmLayout.SetText("txt_weapon_confirm", string.Empty);
			m_confirmLayout.SetText("txt_weapon_name", m_selected.name);
			m_confirmLayout.SetText("txt_weapon_descript", string.Empty);
			m_confirmLayout.SetNumberMovie("_root.weapon_eng_befor_counter", Work.userData.worker, false);
			// The after-build figure is clamped at zero. With 5 workers and a cost of 8, it shows
			// 0 instead of -3.
			m_confirmLayout.SetNumberMovie("_root.weapon_eng_after_counter", Mathf.Max(0, Work.userData.worker - m_selected.cost), false);
			m_confirmLayout.SetNumberMovie("_root.weapon_attack_counter", m_selected.offense, false);
			m_confirmThumb.SetWeapon(bw.weaponID);
		}
	}

	public void CloseConfirm()
	{
		// This method checks the confirmation's own control rather than m_control.
		if (m_confirmControl.hasControl)
		{
			m_confirmThumb.Clear();
			m_confirmLayout.gameObject.SetActive(false);
			m_selected = null;
		}
	}

	private void BuildWeapon()
	{
		if (m_selected != null)
		{
			// When workers are short, the request is not sent, and the popup becomes the lock
			// until it is destroyed.
			if (Work.userData.worker < m_selected.cost)
			{
				m_lock = MessagePopup.Check(Lang.Get(Lang.Home.LackWorker), null, null, false, true);
				return;
			}
			m_lock = ApiCommand.BuildWeapon(base.gameObject, m_selected.weaponID, delegate(CommandResult result, CommandError error)
			{
				if (error == null)
				{
					// The cost is subtracted locally before the server result is imported, and
					// then the list window is destroyed.
					Work.userData.worker -= m_selected.cost;
					Work.Import(result, null);
					Object.Destroy(base.gameObject);
				}
			});
			LoadingIcon.Add(m_lock);
		}
	}

	public void Close()
	{
		if (!(m_lock != null) && m_control.hasControl)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
