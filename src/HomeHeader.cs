/*
 * Drives the home screen header. It loads an LWF layout and wires the profile, alert and shop
 * buttons. Every frame it copies Work.userData into the name, level, gold, ruby, stamina,
 * experience and alert widgets, replaying layout movies only when a tracked value changes. Static
 * lock lists let other objects disable the alert, profile and shop buttons until they remove
 * themselves or are destroyed. A push notification of kind 1, or a tap on the alert button,
 * refetches the alert room list; the tap then opens the alert list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HomeHeader : MonoBehaviour
{
    [SerializeField]
    protected LWFObjectEx m_layout;
    [SerializeField]
    private UIString m_userName;
    [SerializeField]
    private UIString m_staminaTimer;
    [SerializeField]
    private LWFNumber m_level;
    [SerializeField]
    private LWFNumber m_gold;
    [SerializeField]
    private LWFNumber m_ruby;
    [SerializeField]
    private LWFNumber m_alert;
    [SerializeField]
    private UINumString m_exp;
    [SerializeField]
    private UIGuage m_expGauge;
    [SerializeField]
    private float m_refreshRepeat;
    [SerializeField]
    private GameObject m_alertListPrefab;
    [SerializeField]
    private GameObject m_stonePrefab;
    [SerializeField]
    private Transform m_stonePoint;
    /// <summary>
    /// Start sets both to -1 so that the first refresh sees a change and plays the stamina movies.
    /// </summary>
    private int m_stamina;
    private int m_staminaMax;
    /// <summary>
    /// Static, so the last shown ruby count outlives this instance. Start and OnEnable resync it,
    /// so changes made while no header was active do not play the gain animation.
    /// </summary>
    private static int s_userdataRuby;
    private static HomeHeader s_instance;
    /// <summary>
    /// Holds the pending alert-list request or the opened alert list. Unity's == treats a destroyed
    /// object as null, so notifications can fetch again only once that object is gone.
    /// </summary>
    private UnityEngine.Object m_lock;
    private void Awake()
    {
        s_instance = this;
    }
    protected virtual void Start()
    {
        // The layout is loaded before any handler or widget is bound to it.
        m_layout.Load(m_layout.lwfName, false);
        m_layout.AddButtonReleaseHandler("in_hit_pc_name", OnProfile);
        m_layout.AddButtonReleaseHandler("in_hit_btn_alert", OnTapAlert);
        m_layout.AddButtonReleaseHandler("in_hit_btn_kstone", OnTapShop);
        m_stamina = m_staminaMax = -1;
        m_userName.Init(m_layout, false);
        m_staminaTimer.Init(m_layout, true);
        m_level.Init(m_layout);
        m_gold.Init(m_layout);
        m_ruby.Init(m_layout);
        m_exp.Init(m_layout);
        m_alert.Init(m_layout);
        m_expGauge.Init(Work.userData.exp, Work.userData.expNext);
        s_userdataRuby = Work.userData.ruby;
        m_ruby.num = Work.userData.ruby;
        this.Refresh();
    }

    private void OnEnable()
    {
        PushNotification.recvNotificationEvent += OnNotification;
        // On first activation Unity calls OnEnable before Start, while the layout is still
        // unloaded, and Start does the sync then. This path covers later re-enables.
        if (!m_layout.isLoaded)
        {
            return;
        }
        s_userdataRuby = Work.userData.ruby;
        m_ruby.num = Work.userData.ruby;
        this.Refresh();
    }

    private void OnDisable()
    {
        PushNotification.recvNotificationEvent -= OnNotification;
    }

    private void OnDestroy()
    {
        // Cleared only when this is still the registered instance, so destroying an older header
        // does not unset a newer one.
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    /// <summary>
    /// Refreshes every frame, and the change checks in OnUseDataChanged keep most movies from
    /// replaying each frame.
    /// </summary>
    private void Update()
    {
        this.Refresh();
    }
    private void Refresh()
    {
        this.OnUseDataChanged(Work.userData);
    }

    /// <summary>
    /// Static lists shared by every header; a non-empty list blocks its button. Add accepts
    /// duplicates and Remove drops one entry, so each Add needs its own Remove. Destroyed
    /// requesters are purged with RemoveAll just before each check.
    /// </summary>
    private static List<UnityEngine.Object> s_alertLocker = new List<UnityEngine.Object>();
    private static List<UnityEngine.Object> s_profileLocker = new List<UnityEngine.Object>();
    private static List<UnityEngine.Object> s_shopLocker = new List<UnityEngine.Object>();

    public static void AddAlertLock(UnityEngine.Object request)
    {
        s_alertLocker.Add(request);
    }
    public static void RemoveAlertLock(UnityEngine.Object request)
    {
        s_alertLocker.Remove(request);
    }
    public static void AddProfileLock(UnityEngine.Object request)
    {
        s_profileLocker.Add(request);
    }
    public static void RemoveProfileLock(UnityEngine.Object request)
    {
        s_profileLocker.Remove(request);
    }
    public static void AddShopLock(UnityEngine.Object request)
    {
        s_shopLocker.Add(request);
    }
    public static void RemoveShopLock(UnityEngine.Object request)
    {
        s_shopLocker.Remove(request);
    }

    private void OnNotification(PushNotificationData receiveData)
    {
        if (receiveData == null)
        {
            return;
        }
        // Only kind 1 triggers a fetch, and not while m_lock still holds a live object.
        if (receiveData.kind == 1 && (m_lock == null))
        {
            m_lock = ApiCommand.GetMatchAlertRoomList(gameObject, delegate(CommandResult result, CommandError error) {
                if ((error == null) || (result != null))
                {
                    Work.Import(result, null);
                    Work.homeInfo.alertCount = Work.alertInfo.Count; 
                }
            });
        }
    }

    private void OnProfile()
    {
        s_profileLocker.RemoveAll(i => i == null);
        if (s_profileLocker.Count != 0)
        {
            return;
        }
        UserProfile.CreateMyself(null);
    }

    private void OnTapAlert()
    {
        // Same tutorial threshold as UpdateAlertBtn, so the button does nothing while it is shown
        // as off.
        if (Work.tutorial.Step < CSDEF.TUTORIAL.TUTORIAL_STEP_OVER)
        {
            return;
        }
        s_alertLocker.RemoveAll(i => i == null);
        if (s_alertLocker.Count != 0)
        {
            return;
        }
        ApiCommand.GetMatchAlertRoomList(gameObject, delegate(CommandResult result, CommandError error) {
            if ((error == null) || (result != null))
            {
                Work.Import(result, null);
                Work.homeInfo.alertCount = Work.alertInfo.Count;
                // Keeping the opened list in m_lock stops notifications from refetching while it
                // is open.
                m_lock = UIAlertBattleEntryList.Create(m_alertListPrefab, null);
            }
        });
    }

    private void OnTapShop()
    {
        s_shopLocker.RemoveAll(i => i == null);
        if (s_shopLocker.Count != 0)
        {
            return;
        }
        // Tapping while already in the shop does nothing.
        if (SceneManager.currentSceneName == "Shop")
        {
            return;
        }
        TransitionManager.Inst.InitLeaveTransition(SceneManager.sceneObject, true);
        SceneManager.Load("Shop");
    }

    private void OnUseDataChanged(UserData userdata)
    {
        m_userName.text = userdata.name;
        m_level.num = userdata.level;
        m_gold.num = userdata.reainforcePt;
        if (s_userdataRuby != userdata.ruby)
        {
            // A gain plays the stone animation and updates the number in its callback, after the
            // stone arrives. A loss updates the number at once.
            if (s_userdataRuby < userdata.ruby)
            {
                StoneAppear.Create(m_stonePrefab, Vector3.zero, m_stonePoint.position, delegate {
                    m_layout.GotoAndPlayMovie("icn_kstone_base", "on", false);
                    m_ruby.num = userdata.ruby;
                });
            }
            else
            {
                m_ruby.num = userdata.ruby;
            }
            s_userdataRuby = userdata.ruby;
        }
        // While boost 6 is active the header shows st_boost and m_staminaMax is not updated.
        if (Work.boostList.InEnable(6))
        {
            m_layout.GotoAndPlayMovie("header_set", "st_boost", false);
        }
        else if (m_staminaMax != userdata.staminaMax)
        {
            m_staminaMax = userdata.staminaMax;
            m_layout.GotoAndPlayMovie("header_set", string.Format("st{0}", m_staminaMax), false);
        }
        if (m_stamina != userdata.stamina)
        {
            m_stamina = userdata.stamina;
            // The plate clip is picked by the max and the frame by current stamina. For example,
            // max 5 and stamina 3 play st3 on st_plate5.
            m_layout.GotoAndPlayMovie(string.Format("st_plate{0}", m_staminaMax), string.Format("st{0}", m_stamina), false);
        }
        string str = string.Empty;
        // The timer text stays empty when stamina is full or no recovery time remains.
        if (m_stamina < m_staminaMax)
        {
            TimeSpan span = TimeSpan.FromSeconds((double) userdata.staminaRecoverSecond);
            if (span.TotalSeconds > 0.0)
            {
                int seconds = Mathf.FloorToInt(Convert.ToSingle(span.TotalSeconds));
                if (span.TotalMinutes < 1.0)
                {
                    str = Lang.Get(Lang.Home.RecoveryTimeS);
                }
                else if (span.TotalHours < 1.0)
                {
                    str = Lang.Get(Lang.Home.RecoveryTimeMS);
                }
                else
                {
                    str = Lang.Get(Lang.Home.RecoveryTimeHMS);
                }
                // The arguments are seconds, minutes and hours, and the chosen format decides
                // which of them appear. For example, 3725 s gives 5, 2 and 1 with the hour format.
                str = string.Format(str, seconds % 60, seconds / 60 % 60, seconds / 3600);
            }
        }
        m_staminaTimer.text = str;
        if ((m_exp.num != userdata.exp) || (m_exp.max != userdata.expNext))
        {
            // With no next threshold the label shows expNext over itself, and the gauge is set to
            // zero directly instead of from a ratio.
            if (userdata.expNext == 0)
            {
                m_exp.Set(userdata.expNext, userdata.expNext);
                m_expGauge.SetRatio(0f);
            }
            else
            {
                m_exp.Set(userdata.exp, userdata.expNext);
                m_expGauge.SetRatio(userdata.exp, userdata.expNext);
            }
        }
        string animeName = "invisible";
        // The shop plus button is hidden without payment, off until the tutorial is complete, and
        // on afterwards.
        if (Work.gameSystemInfo.IsEnablePayment)
        {
            animeName = !Work.tutorial.IsStepComplete ? "off" : "on";
        }
        m_layout.GotoAndPlayMovie("btn_kstone_puls", animeName, false);
        this.UpdateAlertBtn();
    }
    protected virtual void UpdateAlertBtn()
    {
        bool inTutorial = Work.tutorial.Step < CSDEF.TUTORIAL.TUTORIAL_STEP_OVER;
        s_alertLocker.RemoveAll(i => i == null);
        if ((s_alertLocker.Count != 0) || inTutorial)
        {
            // Showing the button as off and setting the count to -1 means that, once unlocked, the
            // real count differs and the badge and button movies replay. For example, count 3
            // becomes -1 while locked, and after unlocking 3 is set and the badge shows.
            m_layout.GotoAndPlayMovie("btn_alert_base", "off", false);
            m_alert.num = -1;
        }
        else if (m_alert.num != Work.homeInfo.alertCount)
        {
            m_alert.num = Work.homeInfo.alertCount;
            // inTutorial is always false in this branch, so only the count decides.
            m_layout.GotoAndPlayMovie("badge_caution_base", ((m_alert.num != 0) && !inTutorial) ? "visible" : "invisible", false);
            m_layout.GotoAndPlayMovie("btn_alert_base", ((m_alert.num != 0) && !inTutorial) ? "normal" : "none", false);
        }
    }
}
