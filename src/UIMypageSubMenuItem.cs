/*
 * One sub-menu button. Create instantiates it, links it back into its MenuData and loads its
 * layout. Refresh redraws its notification badge and campaign icon from the shared Work state. The
 * owning menu chains Refresh so that it reruns whenever the menu is enabled.
 */
using UnityEngine;
using System;

public class UIMypageSubMenuItem : UIListItem
{
	[SerializeField] LWFObjectEx m_layout;

	UIMypageSubMenu.MenuData m_data;
	Action<UIMypageSubMenu.MenuData> m_callback;

	static public UIMypageSubMenuItem Create(GameObject prefab, UIControl ctrl, UIMypageSubMenu.MenuData data, Action<UIMypageSubMenu.MenuData> callback = null)
	{
		var inst = Utility.Instantiate<UIMypageSubMenuItem>(prefab);
		inst.m_callback = callback;
		inst.m_layout.control = ctrl;
		inst.m_data = data;
		// Writes the button back into the shared MenuData, so the menu's data entry can reach its
		// live item.
		inst.m_data.item = inst;
		inst.Init();

		return inst;
	}

	void Init()
	{
		m_layout.Load(m_layout.lwfName);
		// The "off" state is played on the outer set before the label movie is chosen on the inner
		// base.
		if (m_data.off) {
			m_layout.GotoAndPlayMovie ("_root.btn_menu_set", "off", false);
		}
		m_layout.GotoAndPlayMovie("_root.btn_menu_set.btn_menu_base", m_data.label, false);
		// Pressing the hit area hands this item's MenuData to the owner's callback.
		m_layout.AddButtonReleaseHandler("in_hit_btn_menu", delegate() {
			m_callback(m_data);
		});

		// Size comes from the loaded layout, so the scroll list can place the item.
		this.width = m_layout.lwf.width;
		this.height = m_layout.lwf.height;

		Refresh();
	}

	public void Refresh()
	{
		string movieName = "invisible";
		// Labels not listed here leave the badge in whatever state the layout already shows.
		switch(m_data.label)
		{
		case "friend_equip":
			SetBadgeCount(Work.homeInfo.recordCounter.friend);
			break;

		case "friend_request":
			SetBadgeCount(Work.homeInfo.recordCounter.request);
			break;

		case "follow_follwer":
			SetBadgeCount(Work.homeInfo.recordCounter.follower);
			break;

		case "coment":
			SetBadgeCount(Work.homeInfo.recordCounter.comment);
			break;

		case "badge":
			var target = "_root.btn_menu_set.btn_menu_base.badge_caution_base";
			// The title badge only shows or hides and never shows a number.
			movieName = Work.homeInfo.recordCounter.title != 0 ? "visible" : "invisible";
			m_layout.GotoAndPlayMovie(target, movieName, false);
			break;


		}

		//キャンペーン
		var kindId_build = 3;
		var kindId_arms = 4;
		string sale_movieName = "invisible";
		// An active campaign of kind 3 for "build_up" or kind 4 for "arms_sall" shows its icon.
		// Any other label, or no active campaign, plays "invisible".
		switch(m_data.label)
		{
		case "build_up":
			{
				var campaignList  = Work.campaign.GetKindListWithActive(kindId_build);
				if (campaignList != null && campaignList.Count > 0){
					sale_movieName = "build_pt_half";
				}
			}
			break;

		case "arms_sall":
			{
				var campaignList  = Work.campaign.GetKindListWithActive(kindId_arms);
				if (campaignList != null && campaignList.Count > 0 ) {
					sale_movieName = "sale_pt_up";
				}
			}
			break;
		}
		var targetName = "_root.btn_menu_set.btn_menu_base.boost_icn_set";
		// The icon set is driven on every refresh, so an icon left from a finished campaign is
		// hidden again.
		m_layout.GotoAndPlayMovie(targetName, sale_movieName, false);
	}

	void SetBadgeCount(int count)
	{
		var target = "_root.btn_menu_set.btn_menu_base.badge_caution_base";
		// A positive count is shown as a number; zero or a negative count hides the badge.
		if(count > 0)
		{
			m_layout.SetNumberMovie(target, count, false);
		}
		else
		{
			m_layout.GotoAndPlayMovie(target, "invisible", false);
		}
	}

}
