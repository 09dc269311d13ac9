using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Home screen controller. Every popup, effect, ranking and API call it starts is added to m_lock,
/// and input and follow-up work wait until that lock is released.
/// </summary>
public class HomePortal : MonoBehaviour
{
	[SerializeField]
	protected LWFObjectEx m_layout;

	[SerializeField]
	protected LWFObjectEx m_layoutAvatar;

	[SerializeField]
	protected LWFObjectEx m_layoutButton;

	[SerializeField]
	protected UIControl m_control;

	[SerializeField]
	protected GameObject m_avatarPrefab;

	private HomeAvatar m_avatarList;

	[SerializeField]
	protected Transform m_avatarPoint;

	[SerializeField]
	protected float m_avatarScale;

	private Transform m_avatarCamTrans;

	[SerializeField]
	protected GameObject m_bannerPrefab;

	[SerializeField]
	protected UIScrollList m_scrollList;

	[SerializeField]
	private float m_autoScrollTime;

	[SerializeField]
	protected UIGigantWarHome m_warInfo;

	[SerializeField]
	[Header("未読件数とか")]
	protected LWFNumber m_stockInfo;

	[SerializeField]
	protected LWFNumber m_stockPresent;

	[SerializeField]
	protected LWFNumber m_stockMission;

	[SerializeField]
	protected UIGuage m_missionGuage;

	[SerializeField]
	private GameObject m_loginBonus;

	[SerializeField]
	private GameObject m_titleBackPrefab;

	private int m_naviBossID;

	protected LockObject m_lock;

	/// <summary>
	/// The login bonus, follow bonus, navi skit or info page currently open. Only one can be open
	/// at a time, and each one's close callback clears it and calls CheckOpenBonus to open the
	/// next.
	/// </summary>
	private Object m_bonusLock;

	private bool m_isbattleSelect;

	protected bool m_isTutorial;

	private bool m_purchaseInventoryChecked;

	/// <summary>
	/// Static, so the info web page opens automatically only once per process, not on each return
	/// to this screen.
	/// </summary>
	private static bool s_showInformation;

	private float m_autoScrollDeltaTime;

	protected virtual void Awake()
	{
		m_lock = new LockObject();
		// The avatar is created in Awake rather than Start, because OnEnable runs before Start and
		// reads m_avatarList.
		m_avatarList = Utility.Instantiate<HomeAvatar>(m_avatarPrefab);
		m_avatarList.transform.parent = m_avatarPoint;
		m_avatarList.SetLocalPos(Vector3.zero, m_avatarScale);
		m_avatarList.avatarLayer = m_avatarPoint.gameObject.layer;
	}

	protected virtual void Start()
	{
		UITips.Close(true);
		if (!m_layout.isLoaded)
		{
			m_layout.Load(m_layout.lwfName, false);
		}
		if (!m_layoutAvatar.isLoaded)
		{
			m_layoutAvatar.Load(m_layoutAvatar.lwfName, false);
		}
		if (!m_layoutButton.isLoaded)
		{
			m_layoutButton.Load(m_layoutButton.lwfName, false);
		}
		m_stockInfo.Init(m_layoutButton);
		m_stockPresent.Init(m_layoutButton);
		m_stockMission.Init(m_layoutButton);
		m_layout.AddButtonReleaseHandler("in_hit_btn_point_ranking", OnHitPointRanking);
		m_layout.AddButtonReleaseHandler("in_hit_btn_damage_ranking", OnHitDamageRanking);
		m_layout.AddButtonReleaseHandler("in_hit_btn_battlefield", TransitionWarInfo);
		m_layoutButton.AddButtonReleaseHandler("in_hit_btn_info", OpenWebInfo);
		m_layoutAvatar.GotoAndPlayMovie("_root", "normal", false);
		// Keeps the avatar on the LWF anchor movie every frame. The Y value is negated because
		// LWF's Y axis points down and Unity's points up.
		m_layoutAvatar.AddMovieEventHandler("avt_tgt", null, null, null, null, delegate(LWF.Movie m)
		{
			LWF.Point point = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
			Utility.SetLocalXY(m_avatarPoint, point.x, 0f - point.y);
			m_avatarList.SetAlpha(m.parent.alpha);
		}, null, null);
		InitAvatars();
		foreach (BannerData category in Work.bannerList.GetCategoryList(BannerCategory.Home))
		{
			UIBannerListItem uIBannerListItem = Utility.Instantiate<UIBannerListItem>(m_bannerPrefab);
			uIBannerListItem.Init(category, m_control, OnHitBanner);
			uIBannerListItem.gameObject.SetActive(value: true);
			m_scrollList.AddItem(uIBannerListItem);
		}
		Work.userData.updateCallbacks += OnUserDataUpdated;
		Work.homeInfo.updateCallbacks += OnUpdateHomeInfo;
		Refresh();
		// A pending "mypage.all" refresh is taken off the list before the request goes out, so
		// Update does not send the same request again.
		if (GameManager.refreshList.Contains("mypage.all"))
		{
			GameManager.refreshList.Remove("mypage.all");
			m_lock += ApiCommand.GetMyPage(base.gameObject, OnGetHomeInfo);
		}
		// The callback imports a result whenever one arrives, even when an error is also reported.
		ApiCommand.GetMyInfoCount(base.gameObject, Work.homeInfo.recordCounter.lastUpdateTime, delegate(CommandResult result, CommandError error)
		{
			if (error == null || result != null)
			{
				Work.Import(result);
			}
		}).hideIndicator();
	}

	/// <summary>
	/// Imports the home data (the unread counts with it), then reads the navi boss id. ShowMarquee runs
	/// even when result is null, so a failed request still puts text in the ticker.
	/// </summary>
	private void OnGetHomeInfo(CommandResult result, CommandError error)
	{
		if (result != null)
		{
			Work.Import(result);
			foreach (ComValue item in result)
			{
				switch (item.Key)
				{
				case "navi":
				{
					CommandResult child = item.GetChild();
					int val2 = 0;
					if (child != null && child.TryGetInt("boss_select_id", ref val2))
					{
						m_naviBossID = val2;
					}
					break;
				}
				}
			}
			Refresh();
		}
		ShowMarquee();
	}

	/// <summary>
	/// Does nothing until m_layout is loaded. Calling it early is harmless, and a later call
	/// repaints everything.
	/// </summary>
	private void Refresh()
	{
		if (m_layout.isLoaded)
		{
			m_stockInfo.num = Work.homeInfo.infoCount;
			m_stockPresent.num = Work.homeInfo.presentCount;
			m_stockMission.num = Work.homeInfo.missionCount;
			m_layout.GotoAndPlayMovie("icn_new_base", Work.warInfo.hasNewBoss ? "visible" : "invisible");
			m_layout.GotoAndPlayMovie("icn_rare_kyojin_base", Work.warInfo.hasRereBoss ? "visible" : "invisible");
			m_layoutButton.lwf.rootMovie.GotoAndPlay("visible");
			m_layoutButton.GotoAndPlayMovie("counter_stock_info", (m_stockInfo.num == 0) ? "invisible" : "visible");
			m_layoutButton.GotoAndPlayMovie("counter_stock_present", (m_stockPresent.num == 0) ? "invisible" : "visible");
			m_layoutButton.GotoAndPlayMovie("counter_stock_mission", (m_stockMission.num == 0) ? "invisible" : "visible");
			HomeInfo.DailyMission dailyMission = Work.homeInfo.dailyMission;
			m_layoutButton.GotoAndPlayMovie("btn_mission", dailyMission.HasNorma ? "start" : "normal");
			m_missionGuage.gameObject.SetActive(dailyMission.HasNorma && !dailyMission.IsComplete);
			if (dailyMission.HasNorma)
			{
				m_layoutButton.GotoAndPlayMovie("mission_baloon", (!dailyMission.IsComplete) ? "visible" : "achieve");
				m_layoutButton.SetText("txt_day_mission_name", dailyMission.name);
				// A width of 2 pads each number to two characters. For example, 3 of 10 shows as "
				// 3/10".
				m_layoutButton.SetText("txt_day_mission_counter", $"{dailyMission.count,2}/{dailyMission.norma,2}");
				m_missionGuage.SetRatio(dailyMission.progressRatio);
			}
			m_avatarList.SetVisible(!Work.userData.style.isEmpty);
			foreach (UIListItem item in m_scrollList)
			{
				item.gameObject.SetActive(value: true);
			}
			CheckOpenBonus();
			// Purchase inventory is handled at most once for each time the screen is enabled.
			// OnEnable clears this flag.
			if (PurchaseService.HasInventory && !m_purchaseInventoryChecked)
			{
				SingletonMonoBehaviour<GameManager>.Instance.ProcessPurchaseInvoentory(m_lock);
				m_purchaseInventoryChecked = true;
			}
		}
	}

	private void OnGetStartStatusEnded(CommandResult result, CommandError error)
	{
		Object @object = Utility.CheckRoomError(result, error, delegate
		{
			Work.returnRoomInfo.Clear();
		});
		m_lock += @object;
		// A non-null object means CheckRoomError showed a room error, and the battle does not
		// start.
		if (!(@object != null))
		{
			Work.InitBattle();
			BossInfoData value = null;
			if (Work.db_master.battle.TryGetValue(Work.returnRoomInfo.bossSelectID, out value))
			{
				value.CopyTo(Work.battleInfo);
			}
			Work.ImportStartStatus(result);
			// Boss kind 2 loads the LastBattle scene. Every other kind loads the normal Battle
			// scene.
			switch (Work.GetBossData().kind)
			{
			case 2:
				SceneManager.Load("LastBattle");
				break;
			default:
				SceneManager.Load("Battle");
				break;
			}
			UITips.Open(UITips.MissionMode.SkillCard);
			Work.returnRoomInfo.Clear();
		}
	}

	private void OnRetireEnded(CommandResult result, CommandError error)
	{
		Work.returnRoomInfo.Clear();
	}

	protected virtual void Update()
	{
		// A non-zero roomID marks an unfinished battle. It takes priority over effects, the ticker
		// scroll and refreshes until it is cleared.
		if (Work.returnRoomInfo.roomID != 0)
		{
			// For match mode 2 the battle resumes with no prompt and is flagged as a tutorial
			// battle. Other modes ask the player to rejoin or retire.
			if (Work.returnRoomInfo.matchMode == 2)
			{
				if (!m_lock.isLocked)
				{
					Work.battleData.battleTutorialFlag = true;
					m_lock += ApiCommand.GetStartStatus(base.gameObject, OnGetStartStatusEnded);
				}
			}
			else if (!m_lock.isLocked)
			{
				m_lock += MessagePopup.YesNo(Lang.Get(Lang.Battle.BattleReturnRoomBody), delegate
				{
					m_lock += ApiCommand.GetStartStatus(base.gameObject, OnGetStartStatusEnded);
				}, delegate
				{
					m_lock += ApiCommand.Retire(base.gameObject, OnRetireEnded);
				}, Lang.Get(Lang.Battle.BattleReturnRoomTitle));
			}
		}
		else
		{
			// Only step 1301 meets this condition, and it moves the tutorial on to step 1302.
			if (Work.tutorial.Step < 1302 && Work.tutorial.Step > 1300)
			{
				Work.tutorial.StartStep(1302, base.gameObject, delegate
				{
				});
			}
			if (Work.homeInfo.hasEffect && !m_lock.isLocked)
			{
				int effectId = Work.homeInfo.effectList[0];
				// Every queued copy of this effect id is removed, so duplicates play only once.
				Work.homeInfo.effectList.RemoveAll((int i) => i == effectId);
				string label = string.Empty;
				// Ids not listed here leave the label empty, so the id is dropped with no effect
				// played.
				switch (effectId)
				{
				case 1:
					label = "Effect/EffWarStart";
					break;
				case 3:
					label = "Effect/EffWarResultWin";
					break;
				case 4:
					label = "Effect/EffWarResultLose";
					break;
				case 2:
					label = "Effect/EffWarAppear";
					break;
				}
				if (!string.IsNullOrEmpty(label))
				{
					m_lock += LWFEffect.Create(label, this, delegate
					{
						// Win and lose effects open the damage ranking. Other effects go on to the
						// bonus queue.
						if (label == "Effect/EffWarResultWin" || label == "Effect/EffWarResultLose")
						{
							m_lock += UIRanking.Create(UIRanking.Type.Damage);
						}
						else
						{
							CheckOpenBonus();
						}
					});
				}
			}
			if (Work.warInfo.hasRereBoss && m_layout.isLoaded)
			{
				System.TimeSpan timeSpan = Work.warInfo.rareBossEndTime - Work.currentTime;
				// Only minutes and seconds are shown, so an hour or more left wraps around. For
				// example, 1h05m03s shows as "05:03".
				m_layout.SetText("txt_sta", $"{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}");
			}
			if (!m_lock.isLocked && GameManager.refreshList.Contains("mypage.all"))
			{
				GameManager.refreshList.Remove("mypage.all");
				m_lock += ApiCommand.GetMyPage(base.gameObject, OnGetHomeInfo);
			}
			// An interval of 0 turns auto-scroll off. Any touch on any scroll list restarts the
			// countdown.
			if (m_autoScrollTime == 0f || UIScrollList.IsTouchAnyInstance())
			{
				m_autoScrollDeltaTime = 0f;
				return;
			}
			m_autoScrollDeltaTime += Time.deltaTime;
			if (!(m_autoScrollDeltaTime < m_autoScrollTime))
			{
				m_autoScrollDeltaTime = 0f;
				int num = m_scrollList.Current + 1;
				// After the last banner the list wraps back to index 0. With a single banner, num
				// equals Current, so it does not scroll.
				if (num >= m_scrollList.Count)
				{
					num = 0;
				}
				if (num != m_scrollList.Current)
				{
					m_scrollList.ScrollToIndex(num, 2.5f);
				}
			}
		}
	}

	private void OnEnable()
	{
		InputEvent.touchDown += OnTouchDown;
		InputEvent.dragged += OnDragged;
		InputEvent.touchUp += OnTouchUp;
		ShowMarquee();
		ScreenTransition.BlackIn(0f);
		if (m_layout.isLoaded)
		{
			if (m_isbattleSelect)
			{
				ReturnWarInfo();
			}
			else if (m_avatarList != null)
			{
				m_avatarList.UpdateContext(Work.userData.style);
				Refresh();
			}
			ApiCommand.GetMyInfoCount(base.gameObject, Work.homeInfo.recordCounter.lastUpdateTime, delegate(CommandResult result, CommandError error)
			{
				if (error == null || result != null)
				{
					Work.Import(result);
				}
			}).hideIndicator();
			// Re-enabling the screen allows another purchase inventory check and restarts the
			// auto-scroll timer.
			m_purchaseInventoryChecked = false;
			m_autoScrollDeltaTime = 0f;
		}
	}

	private void OnDisable()
	{
		InputEvent.touchDown -= OnTouchDown;
		InputEvent.dragged -= OnDragged;
		InputEvent.touchUp -= OnTouchUp;
	}

	private void OnDestroy()
	{
		Work.userData.updateCallbacks -= OnUserDataUpdated;
		Work.homeInfo.updateCallbacks -= OnUpdateHomeInfo;
	}

	private void OnTouchDown(InputEventData e)
	{
	}

	private void OnDragged(Vector2 vec, float time)
	{
	}

	protected virtual void OnTouchUp(InputEventData e)
	{
		// Only taps that reach the 3D scene and are not on the UI count, and only while no other
		// work holds the lock.
		if (m_lock.isLocked || e.touchUI || !e.tapped || !m_control.hasControl)
		{
			return;
		}
		HomeAvatar homeAvatar = null;
		// Picks the touched avatar nearest the camera by z. With one avatar, homeAvatar is always
		// null when this condition is tested.
		if (m_avatarList.memberData != null && m_avatarList.visible && m_avatarList.Contains(e.pos) && ((homeAvatar == null) || (m_avatarList.localPosition.z < homeAvatar.localPosition.z)))
		{
			homeAvatar = m_avatarList;
		}
		if (!(homeAvatar != null))
		{
			return;
		}
		m_lock += UserProfile.Create(homeAvatar.memberData);
	}

	private void InitAvatars()
	{
		OnUserDataUpdated(Work.userData);
	}

	private void OnUpdateHomeInfo(HomeInfo home)
	{
		Refresh();
	}

	private void OnUserDataUpdated(UserData user)
	{
		if (user != null && !user.style.isEmpty)
		{
			if (m_avatarList.memberData == null)
			{
				m_avatarList.name = "Avatar";
				m_avatarList.SetMemberData(user);
			}
			else
			{
				m_avatarList.UpdateContext(user.style);
			}
		}
	}

	public virtual void Back()
	{
		if (!m_lock.isLocked)
		{
			m_lock += MessagePopup.Create(m_titleBackPrefab, MessagePopup.Type.YesNo, Lang.Get(Lang.Home.BackToTop), delegate
			{
				SceneManager.Load("StartUp");
			}, null, Lang.Get(Lang.Home.BackPopupTitle));
		}
	}

	private void OnHitPointRanking()
	{
		if (!m_lock.isLocked)
		{
			m_lock += UIRanking.Create(UIRanking.Type.Point);
		}
	}

	private void OnHitDamageRanking()
	{
		if (!m_lock.isLocked)
		{
			m_lock += UIRanking.Create(UIRanking.Type.Damage);
		}
	}

	private void OnHitBanner(UIBannerListItem banner)
	{
		if (banner != null && banner.data != null)
		{
			LinkManager.Open(banner.data.link);
		}
	}

	private void OpenWebInfo()
	{
		if (!m_lock.isLocked)
		{
			m_lock += UIWebView.CreateInfo(Config.SiteURLInformation, Work.homeInfo.UpdateInfoCount);
		}
	}

	private void ShowMarquee()
	{
		string activeMessage = Work.campaign.GetActiveMessage();
		MenuDock.ShowMarquee(string.IsNullOrEmpty(activeMessage) ? Lang.Get(Lang.Marquee.Home) : activeMessage);
	}

	/// <summary>
	/// Hides the home UI, then loads BattleSelect once the avatar "start" animation sends its "end"
	/// event.
	/// </summary>
	protected virtual void TransitionWarInfo()
	{
		if (m_lock.isLocked)
		{
			return;
		}
		m_isbattleSelect = true;
		m_scrollList.gameObject.SetActive(value: false);
		m_layoutButton.gameObject.SetActive(value: false);
		m_warInfo.gameObject.SetActive(value: false);
		m_layout.GotoAndPlayMovie("btn_battlefield_base", "out");
		m_layoutAvatar.GotoAndPlayMovie("_root", "start");
		m_layoutAvatar.SetEventHandler("end", delegate
		{
			m_avatarList.SetVisible(flag: false);
			SceneManager.Load("BattleSelect");
		});
	}

	/// <summary>
	/// Reverses TransitionWarInfo. The UI and the flag are restored only when the "back" animation
	/// ends.
	/// </summary>
	private void ReturnWarInfo()
	{
		m_layout.GotoAndPlayMovie("btn_battlefield_base", "in");
		m_layoutAvatar.GotoAndPlayMovie("_root", "back");
		m_layoutAvatar.SetEventHandler("end", delegate
		{
			m_isbattleSelect = false;
			m_avatarList.SetVisible(flag: true);
			m_scrollList.gameObject.SetActive(value: true);
			m_layoutButton.gameObject.SetActive(value: true);
			m_warInfo.gameObject.SetActive(value: true);
			Refresh();
		});
	}

	/// <summary>
	/// Opens the next pending item in this fixed order: login bonus, follow bonus, navi boss skit,
	/// then the tutorial redirect or the one-time info page. It stops while a bonus is open, while
	/// in tutorial, or while a "mypage.all" refresh is pending, so the queue sees fresh data.
	/// </summary>
	protected virtual void CheckOpenBonus()
	{
		if (m_bonusLock != null || m_isTutorial || GameManager.refreshList.Contains("mypage.all"))
		{
			return;
		}
		if (!Work.loginBonus.bLooked)
		{
			m_bonusLock = UILoginBonus.Create(m_loginBonus, delegate
			{
				m_lock -= m_bonusLock;
				m_bonusLock = null;
				CheckOpenBonus();
			});
			m_lock += m_bonusLock;
			SetVisible(visible: false);
		}
		else if (!Work.followBonus.bLooked)
		{
			OpenFollowBonusWindow();
		}
		else if (m_naviBossID > 0)
		{
			NaviBossSkit();
			SetVisible(visible: false);
		}
		else
		{
			SetVisible(visible: true);
			m_bonusLock = null;
			// Starts the main-menu tutorial only when nothing is running and the server recommends
			// a user of type 5.
			if (!m_lock.isLocked && !Work.homeInfo.hasEffect && !Work.tutorial.CheckEndFlag(8) && Work.userData.maxFollowerCount > 0 && Work.homeInfo.hasRecommendUser && Work.homeInfo.recommendUser.type == 5)
			{
				m_isTutorial = true;
				SceneManager.Load("TutorialMainMenu");
			}
			else if (!s_showInformation)
			{
				m_bonusLock = UIWebView.CreateInfo(Config.SiteURLInformation, delegate
				{
					m_lock -= m_bonusLock;
					m_bonusLock = null;
					CheckOpenBonus();
				});
				m_lock += m_bonusLock;
				s_showInformation = true;
			}
		}
	}

	private void NaviBossSkit()
	{
		string label = $"open_stage{m_naviBossID}";
		m_bonusLock = SkitPlayer.Create(label, delegate
		{
			// The navi id is reset before the queue runs again, so the skit does not repeat.
			m_naviBossID = 0;
			m_lock -= m_bonusLock;
			m_bonusLock = null;
			CheckOpenBonus();
		});
		m_lock += m_bonusLock;
	}

	private void OpenFollowBonusWindow()
	{
		string msg = Lang.Format(Lang.Home.FollowBonusMsg, Work.followBonus.GetMsg());
		m_bonusLock = MessagePopup.Check(msg, delegate
		{
			m_lock -= m_bonusLock;
			m_bonusLock = null;
			CheckOpenBonus();
		}, Lang.Get(Lang.Home.FollowBonus));
		m_lock += m_bonusLock;
		// Set as soon as the popup opens, so a re-entrant check does not open it twice.
		Work.followBonus.bLooked = true;
	}

	protected void SetVisible(bool visible)
	{
		// The parent of m_layout is hidden, not m_layout itself.
		m_layout.transform.parent.gameObject.SetActive(visible);
		m_layoutButton.gameObject.SetActive(visible);
		m_warInfo.gameObject.SetActive(visible);
	}
}
