using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuDock : UIParts
{
	/// <summary>
	/// Values start at 2 because 1 is ID_BACK_BTN. These ids must match the SetBtnMovie ids in
	/// Start.
	/// </summary>
	public enum BtnID
	{
		ID_HOME_BTN = 2,
		ID_EQUIP_BTN,
		ID_GACHA_BTN,
		ID_COMMU_BTN,
		ID_MENU_BTN
	}

	private class BtnState
	{
		private LWFObjectEx layout;

		private string name;

		public bool bActive { get; private set; }

		/// <summary>
		/// A button is active by default until it is told otherwise.
		/// </summary>
		public BtnState()
		{
			bActive = true;
		}

		public void SetActive(bool active)
		{
			bActive = active;
			Update();
		}

		public void SetMovie(LWFObjectEx l, string n)
		{
			layout = l;
			name = n;
			Update();
		}

		private void Update()
		{
			if (layout != null)
			{
				if (bActive)
				{
					layout.GotoAndPlayMovie(name, 0);
				}
				else
				{
					layout.GotoAndPlayMovie(name, "off");
				}
				// Forces the LWF to redraw at once, so the new state shows on this frame.
				layout.UpdateLWF(0f, int.MinValue, int.MinValue, false, false);
			}
		}
	}

	public const int ID_BACK_BTN = 1;

	protected static MenuDock s_instance;

	[SerializeField]
	protected HomeMarquee m_marquee;

	[SerializeField]
	protected LWFObjectEx m_backKey;

	private Dictionary<int, BtnState> m_btnList;

	/// <summary>
	/// Kept static so a ShowMarquee call made while no dock exists is applied when a dock enables
	/// or starts.
	/// </summary>
	private static string s_marqueeText;

	private static bool s_marqueeEnable;

	private void Awake()
	{
		m_btnList = new Dictionary<int, BtnState>();
	}

	protected override void Start()
	{
		base.Start();
		m_layout.SetText("txt_marquee", string.Empty);
		m_layout.GotoAndPlayMovie("marquee_base", m_marquee.gameObject.activeSelf ? "visible" : "invisible");
		m_backKey.Load(m_backKey.lwfName, false);
		m_backKey.AddButtonReleaseHandler("in_hit_btn_back", OnBack);
		if (s_marqueeEnable)
		{
			ShowMarquee(s_marqueeText);
		}
		else
		{
			HideMarquee();
		}
		// Registers the movie for each button id. Any state set earlier through SetActiveBtn is
		// applied now.
		SetBtnMovie(1, m_backKey, "_root.footer_set.btn_back_base");
		SetBtnMovie(2, m_layout, "_root.footer_set.btn_home_base");
		SetBtnMovie(3, m_layout, "_root.footer_set.btn_arms_base");
		SetBtnMovie(4, m_layout, "_root.footer_set.btn_gacha_base");
		SetBtnMovie(5, m_layout, "_root.footer_set.btn_friend_base");
		SetBtnMovie(6, m_layout, "_root.footer_set.btn_menu_base");
		Update();
	}

	private void OnEnable()
	{
		// The most recently enabled dock takes over the static instance, and OnDestroy only clears
		// it if it is still this dock.
		s_instance = this;
		if (!m_layout.isLoaded)
		{
			return;
		}
		if (s_marqueeEnable)
		{
			ShowMarquee(s_marqueeText);
		}
		else
		{
			HideMarquee();
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	protected virtual void Update()
	{
		m_layout.GotoAndPlayMovie("_root.footer_set.btn_home_base.btn_home.badge_caution_base", "invisible");
		m_layout.GotoAndPlayMovie("_root.footer_set.btn_arms_base.btn_arms.badge_caution_base", "invisible");
		// The gacha counter is limited to 0..999, and 0 hides the badge.
		int num = Mathf.Clamp(Work.userData.GetItemNum(5), 0, 999);
		m_layout.GotoAndPlayMovie("_root.footer_set.btn_gacha_base.btn_gacha.counter_stock_present", (num != 0) ? "visible" : "invisible");
		m_layout.SetNumberMovie("_root.footer_set.btn_gacha_base.btn_gacha.counter_stock_present.counter", num);
		m_layout.GotoAndPlayMovie("_root.footer_set.btn_friend_base.btn_friend.badge_caution_base", (Work.homeInfo.recordCounter.community != 0) ? "visible" : "invisible");
		m_layout.GotoAndPlayMovie("_root.footer_set.btn_menu_base.btn_guild.badge_caution_base", (Work.homeInfo.recordCounter.menu != 0) ? "visible" : "invisible");
		bool onMainMenu = BackEventNotice.IsInActiveListByName("MainMenu");
		SetActiveBackBtn(!onMainMenu);
	}

	public static void ShowMarquee(string message)
	{
		if ((bool)s_instance && s_instance.m_marquee != null)
		{
			s_instance.m_layout.GotoAndPlayMovie("marquee_base", "visible");
			s_instance.m_marquee.text = message;
			s_instance.m_marquee.gameObject.SetActive(value: true);
		}
		s_marqueeText = message;
		s_marqueeEnable = true;
	}

	public static void HideMarquee()
	{
		if ((bool)s_instance && s_instance.m_marquee != null)
		{
			s_instance.m_layout.GotoAndPlayMovie("marquee_base", "invisible");
			s_instance.m_marquee.gameObject.SetActive(value: false);
		}
		s_marqueeEnable = false;
	}

	protected void SetActiveBackBtn(bool active)
	{
		m_backKey.GotoAndPlayMovie("btn_back", active ? "back" : "top");
		// Moves the back key forward or back in z depending on whether loading or a skit is
		// active.
		Utility.SetLocalZ(m_backKey.transform, (LoadingIcon.isLoading || SkitPlayer.bActive) ? (-1) : (-100));
	}

	private void OnBack()
	{
		// Ignored during a blur transition or while the back button is disabled.
		if (!ScreenTransitionBlur.isTransition && m_btnList[1].bActive)
		{
			BackEventNotice.Notice();
		}
	}

	/// <summary>
	/// Turns on only the given button and turns off the rest. The back button is not an enum
	/// member, so it is left as it is.
	/// </summary>
	public static void SetActiveBtnOtherDisable(BtnID btnID)
	{
		if ((bool)s_instance)
		{
			Array values = Enum.GetValues(typeof(BtnID));
			foreach (BtnID item in values)
			{
				s_instance.SetActiveBtn((int)item, item == btnID);
			}
		}
	}

	public static void SetActiveAllBtn(bool active)
	{
		if ((bool)s_instance)
		{
			Array values = Enum.GetValues(typeof(BtnID));
			foreach (BtnID item in values)
			{
				s_instance.SetActiveBtn((int)item, active);
			}
		}
	}

	public static void SetActiveBack(bool active)
	{
		if ((bool)s_instance)
		{
			s_instance.SetActiveBtn(1, active);
		}
	}

	private void SetActiveBtn(int btnID, bool active)
	{
		if (!m_btnList.TryGetValue(btnID, out var value))
		{
			value = new BtnState();
			m_btnList.Add(btnID, value);
		}
		value.SetActive(active);
	}

	private void SetBtnMovie(int btnID, LWFObjectEx l, string n)
	{
		if (!m_btnList.TryGetValue(btnID, out var value))
		{
			value = new BtnState();
			m_btnList.Add(btnID, value);
		}
		value.SetMovie(l, n);
	}
}
