/*
 * Drives the battle HUD. Start loads the LWF layouts and runs the Init steps that wire button and
 * movie event handlers. It then subscribes to Work's command-log, result, phase and state events
 * and to the WebSocketManager connection callbacks, all of which OnDestroy removes again. Per
 * frame only the turn timer gauge updates; it reads Work.battleData.AttackIntervalTime and uses
 * the duration that OnPhaseChanged sets. Other code pushes changes through the public methods,
 * which turn Work data into LWF frames, gauge ratios and short-lived popups. Layouts shown by
 * these methods are hidden again by the "end" handlers registered in InitMenu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIMenu : MonoBehaviour
{
    /// <summary>
    /// Display state of the fall gauge, derived in UpdateBossLife from postureStatus and the gauge
    /// ratio. Only a change of this value replays the gauge's LWF frames.
    /// </summary>
    enum FallStateType
    {
        Unknown,	//未定義
        Down,		//ダウンチャンス
        DownAlert,	//ダウンチャンス(演出)
        Parts,		//部位チャンス
        PartsAlert,	//部位チャンス(演出)
    }


    /// <summary>
    /// LWF instance name of the turn icon. It is driven with the phase frames "player"/"kyojin" and
    /// the alert frames "time_alert"/"normal".
    /// </summary>
    const string TurnInsName = "timer_icn";
    /// <summary>
    /// Start loads these layouts before any Init step touches their movies.
    /// </summary>
    [SerializeField] LWFObjectEx[] m_layouts;

    /// <summary>
    /// Holds the popup created by Escape, so at most one exists. A destroyed popup compares equal
    /// to null under Unity's overloaded check, which lets a later Escape create a new one.
    /// </summary>
    MonoBehaviour m_lock;
    /// <summary>
    /// Cached in Awake and used as the parent for the escape popup and for reward balls.
    /// </summary>
    Transform m_transform;

    void Awake()
    {
        m_transform = transform;
    }

    // Use this for initialization
    void Start()
    {
        // 画像管理の初期化
        foreach (LWFObjectEx layout in m_layouts)
        {
            // The isLoaded check keeps a layout that is already loaded from being loaded again.
            if(layout.isLoaded == false)
            layout.Load(layout.lwfName);
        }
        
        // These run after the loading loop because they call into the loaded layouts. InitMessage
        // loads its own billboard layout.
        InitMenu();
        InitPlayer();
        InitBossGuage();
        InitChat();
        InitItem();
        InitMessage();
        InitTimeGuage();


        // Created only in Start, so the boss buff methods must not run before Start.
        m_bossBuffList = new List<UIEnemyBuffIcon>();

        // Each subscription here has a matching removal in OnDestroy.
        Work.commandLog.changed += OnChangedLog;
        Work.result.resultUpdated += OnResultUpdate;

        Work.battleData.phaseChanged += OnPhaseChanged;
        Work.battleData.stateChanged += OnStateChanged;

        // The socket callbacks are registered only when the manager exists; OnDestroy checks the
        // same condition before removing them.
        if (WebSocketManager.Instance != null)
        {
            WebSocketManager.Instance.connectedCallback += OnSocketConnected;
            WebSocketManager.Instance.disconnectedCallback += OnSocketDisConnected;
        }

        // Runs the phase handler once with the current phase, so the turn icon, frame and timer
        // gauge match the battle at startup without waiting for a change event.
        OnPhaseChanged(Work.battleData.phase);

        // Set last, so IsInitEnd reports true only after every subscription and the first phase
        // sync.
        m_initEnd = true;
    }

    void OnDestroy()
    {
        FinalizePlayer();

        Work.commandLog.changed -= OnChangedLog;
        Work.result.resultUpdated -= OnResultUpdate;

        Work.battleData.phaseChanged -= OnPhaseChanged;
        Work.battleData.stateChanged -= OnStateChanged;

        if (WebSocketManager.Instance != null)
        {
            WebSocketManager.Instance.connectedCallback -= OnSocketConnected;
            WebSocketManager.Instance.disconnectedCallback -= OnSocketDisConnected;
        }
    }


    /// <summary>
    /// The timer gauge is the only part needing per-frame work; everything else updates on events
    /// or public calls.
    /// </summary>
    void Update()
    {
        UpdateTimeGuage();
    }

    #region メニュー
    [SerializeField, Header("メニュー")] LWFObjectEx m_menuLayout;
    /// <summary>
    /// Passed to UIEscapePopup.Create by Escape. Changing it with SetEscapeCallback affects only
    /// popups created afterwards.
    /// </summary>
    UnityEngine.Object m_escapeCallbackOwner;
    System.Action m_escapeCallback;



    /// <summary>
    /// True means the frames currently show "open". InitMenu starts it at true so SetFrameLayout
    /// plays a transition only on a real change.
    /// </summary>
    bool m_openFrame;
    /// <summary>
    /// Can be set through the property before Start; InitMenu then reads it to choose the button's
    /// first frame.
    /// </summary>
    bool m_disableButton;
    void InitMenu()
    {
        // Releasing the menu button opens the escape popup.
        m_menuLayout.AddButtonReleaseHandler("in_hit_btn_menu", Escape);
        m_menuLayout.GotoAndPlayMovie("btn_menu", m_disableButton ? "off" : "on");
        m_openFrame = true;

        // -1 matches no round, so the first ShowRound call always displays.
        m_dispRound = -1;

        // Each "end" handler deactivates its layout, which lets the Show methods use activeSelf to
        // tell whether an animation is still running.
        m_roundLayout.AddEventHandler("end", (LWF.Movie m, LWF.Button b) => { m_roundLayout.gameObject.SetActive(false); });
        // Moves the two warning bands by UIScreen.difference.y in opposite vertical directions.
        m_telopLayout.MoveMovie("warning_band_base01", 0, -UIScreen.difference.y);
        m_telopLayout.MoveMovie("warning_band_base02", 0, UIScreen.difference.y);
        m_naviLayout.AddEventHandler("end", (LWF.Movie m, LWF.Button b) => { m_naviLayout.gameObject.SetActive(false); });
        m_cutinLayout.AddEventHandler("end", (LWF.Movie m, LWF.Button b) => { m_cutinLayout.gameObject.SetActive(false); });
        // Keeps the Unity-side cut-in thumbnail at the position and alpha of the LWF placeholder
        // movie.
        m_cutinLayout.AddMovieEventHandler("avt_tgt", null, null, null, null, (LWF.Movie m) =>
        {
            // Converts the placeholder's local point to LWF global coordinates; y is negated to
            // map it onto the Unity local position.
            LWF.Point p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            m_cutinThumb.transform.SetLocalXY(p.x, -p.y);
            m_cutinThumb.SetAlpha(m.alpha);
        });
        // Same tracking for the skill-name text, which also copies the placeholder's scale.
        m_cutinLayout.AddMovieEventHandler("txt_tgt", null, null, null, null, (LWF.Movie m) =>
        {
            LWF.Point p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            m_cutinText.transform.SetLocalXY(p.x, -p.y);
            m_cutinText.transform.localScale = new Vector3(m.scaleX, m.scaleY, 1);
            m_cutinText.SetAlpha(m.alpha);
        });
        m_finishLayout.AddEventHandler("end", (LWF.Movie m, LWF.Button b) => { m_finishLayout.gameObject.SetActive(false); });
        // The finisher thumbnail copies the alpha of the placeholder's parent, not of the
        // placeholder itself.
        m_finishLayout.AddMovieEventHandler("avt_img", null, null, null, null, (LWF.Movie m) =>
        {
            m_finisherThumb.SetAlpha(m.parent.alpha);
        });
        // Keeps the boss name text over the name placeholder in the menu layout.
        m_menuLayout.AddMovieEventHandler("kyojin_name_tgt", null, null, null, null, (LWF.Movie m) =>
        {
            LWF.Point p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            m_bossName.transform.SetLocalXY(p.x, -p.y);
        });
        // The fail gauge follows the placeholder's position and its parent's scale.
        m_menuLayout.AddMovieEventHandler("tgt_gauge", null, null, null, null, (LWF.Movie m) =>
        {
            LWF.Point p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
            m_failGuage.transform.SetLocalXY(p.x, -p.y);
            m_failGuage.transform.localScale = new Vector3(m.parent.scaleX, m.parent.scaleY, 1);
        });
    }

    /// <summary>
    /// Creates the popup only when none exists and parents it under this HUD.
    /// </summary>
    public void Escape()
    {
        if (m_lock == null)
        {
            m_lock = UIEscapePopup.Create(m_escapeCallbackOwner, m_escapeCallback);
            m_lock.transform.parent = m_transform;
        }
    }

    /// <summary>
    /// The setter acts only on a real change. While the menu layout is not loaded it only stores
    /// the value, and InitMenu applies it later.
    /// </summary>
    public bool disableButton{
        get { return m_disableButton; }
        set {
            if(m_disableButton != value)
            {
                m_disableButton = value;

                if (m_menuLayout.isLoaded)
                {
                    m_menuLayout.GotoAndPlayMovie("btn_menu", m_disableButton ? "off" : "on");
                }
            }
        }
    }
    #endregion

    #region プレイヤー
    [SerializeField, Header("プレイヤー")]
    LWFObjectEx m_statusLayout;
    /// <summary>
    /// Slot 0 is reserved for the local player; other players fill slots by their viewIndex.
    /// </summary>
    [SerializeField] UIPlayerStatus[] m_playerStatus;




    [SerializeField] float m_stateDisplayTime;

    /// <summary>
    /// Every slot is initialised with the shared status layout first. Only the local player gets
    /// data and a refresh here; the others wait for OnBtPlayerConnected.
    /// </summary>
    void InitPlayer()
    {
        foreach (var player in m_playerStatus)
        {
            player.Init(m_statusLayout);
        }

        // 自分だけ特別に入れる
        m_playerStatus[0].SetPlayerData(Work.myPlayer);
        m_playerStatus[0].Refresh();
    }

    void FinalizePlayer()
    {
    }

    /// <summary>
    /// Skips players that are already shown and players with a viewIndex of 5 or more. Otherwise
    /// the slot at viewIndex receives the data, whatever that slot held before.
    /// </summary>
    public void OnBtPlayerConnected(BtPlayerData playerData)
    {
        if (GetStatus(playerData) != null) return;
        if (playerData.viewIndex >= 5) return;

        UIPlayerStatus status = m_playerStatus[playerData.viewIndex];
        status.SetPlayerData(playerData);
    }

    /// <summary>
    /// Linear search that compares each slot's data with the given player; returns null when no
    /// slot holds it.
    /// </summary>
    UIPlayerStatus GetStatus(BtPlayerData playerData)
    {
        return Array.Find(m_playerStatus, (i) =>
        {
            return i.data == playerData;
        });
    }



    /// <summary>
    /// Refreshes only slots that have data, so empty slots are left untouched.
    /// </summary>
    public void UpdateUserLife()
    {
        foreach (var player in m_playerStatus)
        {
            if (player.data != null)
                player.Refresh();
        }

    }

    /// <summary>
    /// Calling this repeatedly adds only players not yet shown, because OnBtPlayerConnected skips
    /// the rest.
    /// </summary>
    public void UpdatePlayerStatusList()
    {
        Work.playerList.ForEach(OnBtPlayerConnected);

    }

    /// <summary>
    /// For the local player the position argument is ignored: the counter spawns at slot 0's
    /// lifeCounterPoint and true is passed as the third argument.
    /// </summary>
    public void ShowLifeCounter(int value, Vector3 position, bool isMe = false)
    {
        if (isMe)
        {
            LifeCounter.Create(
                value,
                m_playerStatus[0].lifeCounterPoint.position,
                true
            );
        }
        else
        {
            LifeCounter.Create(
                value,
                position
            );
        }
    }
    #endregion

    #region ボス
    [SerializeField, Header("ボス")] TextMesh m_bossName;


    [SerializeField] UIGuage m_bossGuage;
    /// <summary>
    /// Colour sets chosen in UpdateBossLife: index 0 by default, 1 for boss state 2, and 2 for
    /// states 3 and 4. At least three entries are needed.
    /// </summary>
    [SerializeField] UIGuageData[] m_bossGuageData;
    /// <summary>
    /// Shows either the remaining knock-down amount or the parts HP, depending on the boss's
    /// posture.
    /// </summary>
    [SerializeField] UIGuage m_failGuage;

    [SerializeField] Transform m_bossBuffPoint;
    [SerializeField] UIEnemyStuck m_bossBuffGauge;
    [SerializeField] GameObject m_buffIconPrefab;
    /// <summary>
    /// Horizontal spacing between buff icons: icon i sits at i times this width from
    /// m_bossBuffPoint. For example, a width of 40 places icons at 0, 40 and 80.
    /// </summary>
    [SerializeField] float m_buffIconWidth;
    /// <summary>
    /// List order is display order; after a removal, RefreshBossBuff shifts the later icons left.
    /// </summary>
    List<UIEnemyBuffIcon> m_bossBuffList;


    void InitBossGuage()
    {
        BtBossData bossData = Work.GetBossData();
        if (bossData != null)
        {
            // A zero hpMax yields 0 instead of dividing by zero; for example, hp 300 with hpMax
            // 1200 starts the gauge at 0.25.
            m_bossGuage.Init(bossData.hpMax > 0 ? (float)bossData.hp / (float)bossData.hpMax : 0);
            m_menuLayout.GotoAndPlayMovie("kyojin_attribute_icn", "attribute_" + Work.db.GetAttribute(bossData.Attribute).label);

            m_menuLayout.GotoAndPlayMovie("battle_fall_gauge_normal", "normal");

            m_bossName.text = bossData.name;
            m_bossName.gameObject.SetActive(!string.IsNullOrEmpty(m_bossName.text));
        }

        // These sentinels force the first UpdateBossLife to re-initialise the fail gauge and to
        // pick a frame.
        m_postureStatus = -1;
        m_fallStateType = FallStateType.Unknown;
        m_failGuage.Init(1);
    }

    /// <summary>
    /// Last posture seen. A change makes UpdateBossLife call Init on the fail gauge instead of
    /// SetRatio.
    /// </summary>
    int m_postureStatus;
    FallStateType m_fallStateType;
    public void UpdateBossLife()
    {
        BtBossData bossData = Work.GetBossData();
        if (bossData != null)
        {

            // ゲージ色更新（暫定
            switch (bossData.state)
            {
                case 3:
                case 4:
                    m_bossGuage.SetGuageData(m_bossGuageData[2]);
                    break;
                case 2:
                    m_bossGuage.SetGuageData(m_bossGuageData[1]);
                    break;
                default:
                    m_bossGuage.SetGuageData(m_bossGuageData[0]);
                    break;
            }


            // HP更新
            m_bossGuage.SetRatio(bossData.hp, bossData.hpMax);


            // 倒れるゲージ更新
            float failGuageRatio = 1;
            // Posture 0 shows the remaining knock-down share, e.g. max 100 with current 70 gives
            // 0.3. Posture 1 shows the parts HP share. Any other posture, or a zero maximum,
            // leaves the ratio at 1.
            switch (bossData.postureStatus)
            {
                case 0:
                    if (bossData.knockDownGuageMax > 0)
                    {
                        failGuageRatio = (float)(bossData.knockDownGuageMax - bossData.knockDownGuage) / (float)bossData.knockDownGuageMax;
                    }
                    break;
                case 1:
                    if (bossData.partsMaxHP > 0)
                    {
                        failGuageRatio = (float)bossData.partsHP / (float)bossData.partsMaxHP;
                    }
                    break;
            }

            // A posture switch re-initialises the gauge at the new ratio, because the two postures
            // measure different quantities.
            if (m_postureStatus != bossData.postureStatus)
            {
                m_failGuage.Init(failGuageRatio);
                m_postureStatus = bossData.postureStatus;
            }
            else {
                m_failGuage.SetRatio(failGuageRatio);
            }
            var backupStateType = m_fallStateType;
            switch (bossData.postureStatus)
            {
                case 0:
                    // A ratio of 0.1 or less switches to the alert state: 0.3 gives Down, 0.08
                    // gives DownAlert. Other postures keep the previous state.
                    m_fallStateType = (failGuageRatio > 0.1f ? FallStateType.Down : FallStateType.DownAlert);
                    break;
                case 1:
                    m_fallStateType = (failGuageRatio > 0.1f ? FallStateType.Parts : FallStateType.PartsAlert);
                    break;
            }

            // Frames are replayed only on a state change, so repeated updates do not restart the
            // animations.
            if (backupStateType != m_fallStateType)
            {
                // Stays "invisible" for Unknown.
                string frame = "invisible";
                switch (m_fallStateType)
                {
                    case FallStateType.Down:
                        frame = "normal";
                        break;
                    case FallStateType.Parts:
                        frame = "parts";
                        break;
                    case FallStateType.DownAlert:
                        frame = "telop_down";
                        break;
                    case FallStateType.PartsAlert:
                        frame = "parts_alert";
                        break;
                }

                m_menuLayout.GotoAndPlayMovie("battle_fall_gauge_base", frame);
                // The root expands only in DownAlert; every other state returns it to "normal".
                m_menuLayout.GotoAndPlayMovie("_root", m_fallStateType == FallStateType.DownAlert ? "expansion" : "normal" );
            }
        }
    }

    /// <summary>
    /// A buff ID already shown is ignored. If instantiation returns null, nothing is added.
    /// </summary>
    public void AddBossBuff(int buffID)
    {
        UIEnemyBuffIcon icon = m_bossBuffList.Find((i) => i.buffType == buffID);
        if (icon != null)
        {
            return;
        }

        icon = Utility.Instantiate<UIEnemyBuffIcon>(m_buffIconPrefab);
        if (icon != null)
        {
            icon.transform.parent = m_bossBuffPoint;
            icon.transform.localPosition = Vector3.zero;
            icon.buffType = buffID;

            m_bossBuffList.Add(icon);
            RefreshBossBuff();
        }
    }

    /// <summary>
    /// Does nothing when the ID has no icon; otherwise the icon is destroyed and the rest are
    /// repositioned.
    /// </summary>
    public void RemoveBossBuff(int buffID)
    {
        UIEnemyBuffIcon icon = m_bossBuffList.Find((i) => i.buffType == buffID);
        if(icon != null)
        {
            m_bossBuffList.Remove(icon);
            Destroy(icon.gameObject);
            RefreshBossBuff();
        }
    }

    /// <summary>
    /// Destroys every icon, empties the list and then runs the layout pass on the empty list.
    /// </summary>
    public void ClearBossBuff()
    {
        foreach (var icon in m_bossBuffList)
        {
            Destroy(icon.gameObject);
        }

        m_bossBuffList.Clear();
        RefreshBossBuff();
    }

    void RefreshBossBuff()
    {
        for (int i = 0; i < m_bossBuffList.Count; i++)
        {
            m_bossBuffList[i].transform.SetLocalX(i * m_buffIconWidth);
        }
    }

    /// <summary>
    /// Passes the buff ID and the two ratios straight to the buff gauge.
    /// </summary>
    public void UpdateBossBuffRatio(int buffID, float from_ratio, float to_ratio)
    {
        m_bossBuffGauge.SetBuffRate(
            buffID,
            from_ratio,
            to_ratio
        );
    }

    /// <summary>
    /// ボスのライフゲージ表示を確定させます
    /// </summary>
    public void FixBossLife()
    {
        m_bossGuage.Fix();
    }

    /// <summary>
    /// Repeats the boss setup from InitBossGuage but leaves the posture, fall state and fail gauge
    /// as they are.
    /// </summary>
    public void TutorialDataSet()
    {
        BtBossData bossData = Work.GetBossData();
        if (bossData != null)
        {
            m_bossGuage.Init(bossData.hpMax > 0 ? (float)bossData.hp / (float)bossData.hpMax : 0f);
            m_menuLayout.GotoAndPlayMovie("kyojin_attribute_icn", "attribute_" + Work.db.GetAttribute(bossData.Attribute).label);

            m_menuLayout.GotoAndPlayMovie("battle_fall_gauge_normal", "normal");

            m_bossName.text = bossData.name;
            m_bossName.gameObject.SetActive(!string.IsNullOrEmpty(m_bossName.text));
        }
    }

    /// <summary>
    /// Creates an upward arrow guide in the menu layout's control and places it at the fail gauge's
    /// world position.
    /// </summary>
    public UIGuide MakeBossDownGuageGuide()
    {
        UIGuide guide = UIGuide.Create("arrow_up", m_menuLayout.control);
        guide.transform.position = m_failGuage.gameObject.transform.position;

        return guide;
    }
    #endregion



    #region タイムゲージ
    [SerializeField, Header("タイムゲージ")] LWFObjectEx m_turnLayout;
    [SerializeField] UIGuage m_timeGuage;
    [SerializeField] UIGuageData[] m_timeGuageData;

    /// <summary>
    /// -1 means no time has been displayed yet, so the next reading always counts as a change.
    /// </summary>
    int m_dispTurnTime;			//!< 現在の表示ターン時間
    /// <summary>
    /// Set to -1 during the enemy phase, which stops the change check in UpdateTimeGuage.
    /// </summary>
    int m_turnDuration;			//!< 総ターン時間
    bool m_alertTurnTime;       //!< 残り時間警告中フラグ
    float m_deltaTurnTime;      //!< 時間補完用の変数

    /// <summary>
    /// m_turnDuration is not reset here; it is set at the first phase change, which Start triggers.
    /// </summary>
    void InitTimeGuage()
    {
        m_dispTurnTime = -1;
        m_alertTurnTime = false;
    }

    /// <summary>
    /// Handles a new reading only while the duration is non-negative (the player phase) and the
    /// displayed value differs from AttackIntervalTime.
    /// </summary>
    void UpdateTimeGuage()
    {
        m_deltaTurnTime -= Time.deltaTime;

        if (m_turnDuration >= 0 && m_dispTurnTime != Work.battleData.AttackIntervalTime)
        {
            m_deltaTurnTime = 0;
            m_dispTurnTime = (int)Work.battleData.AttackIntervalTime;
            // The duration grows to the largest remaining time seen, so the first reading of a
            // turn becomes its full length. For example, a first reading of 30 sets the duration
            // to 30, and a later 12 draws a ratio of 0.4.
            m_turnDuration = Mathf.Max(m_turnDuration, m_dispTurnTime);

            // The gauge is hidden for a zero duration, after the boss is defeated, and during
            // battle start.
            if (m_turnDuration == 0
                || Work.battleData.BattleState == BATTLE_STATE.BOSS_DEFEAT
                || Work.battleData.BattleState == BATTLE_STATE.START
            )
            {
                m_timeGuage.gameObject.SetActive(false);
            }
            else
            {
				m_timeGuage.gameObject.SetActive(true);
				// タイムアラート
                if (!m_alertTurnTime && m_dispTurnTime <= 5)
                {
                    m_turnLayout.GotoAndPlayMovie(TurnInsName, "time_alert");
                    m_alertTurnTime = true;
                }
                else if (m_alertTurnTime && m_dispTurnTime > 5)
                {
                    m_turnLayout.GotoAndPlayMovie(TurnInsName, "normal");
                    m_alertTurnTime = false;
                }

                // Gauge colour set 1 is used while alerting, set 0 otherwise.
                m_timeGuage.SetGuageData(m_timeGuageData[m_alertTurnTime ? 1 : 0]);
            }
        }

        // The ratio is set every frame while the gauge is active, separately from the change
        // check. The enemy phase deactivates the gauge, so the -1 duration is not used here.
        if(m_timeGuage.gameObject.activeInHierarchy)
		    m_timeGuage.SetRatio(Work.battleData.AttackIntervalTime / (float)m_turnDuration );
        
    }

    /// <summary>
    /// The player phase restarts timing from the last displayed time; a -1 left by the enemy phase
    /// becomes 0 and then grows through Mathf.Max on the next reading. The enemy phase and any
    /// other phase set both values to -1 and hide the gauge.
    /// </summary>
    void OnPhaseChanged(BATTLE_PHASE phase)
    {
        // フレーム制御
        string insName = string.Empty;
        switch (phase)
        {
            case BATTLE_PHASE.PLAYER:
                insName = "player";
                m_turnDuration = Mathf.Max(0, m_dispTurnTime);
                SetFrameLayout(true);
                break;

            case BATTLE_PHASE.ENEMY:
            default:
                insName = "kyojin";
                m_turnDuration = m_dispTurnTime = -1;
                m_timeGuage.gameObject.SetActive(false);
                SetFrameLayout(false);
                break;
        }

        if (!string.IsNullOrEmpty(insName))
            m_turnLayout.GotoAndPlayMovie(TurnInsName, insName);

        // Every player slot also receives the phase change.
        foreach (var status in m_playerStatus)
        {
            status.OnPhaseChanged(phase);
        }
    }

    void OnStateChanged(BATTLE_STATE state)
    {
      
    }

    /// <summary>
    /// Copies each player's score from the log, looking users up by userID and NPCs by npcID; a
    /// player with no log entry keeps their old score. Scores are sorted descending and ranked
    /// densely, so scores 500, 500 and 300 give ranks 1, 1 and 2, with the previous rank saved in
    /// beforeRank. An empty log skips the ranking but the score displays are still refreshed.
    /// </summary>
    void OnChangedLog(CommandLog history)
    {
        if (history.Count != 0)
        {
            int rank = 0;
            int lastScore = -1;
            List<BtPlayerData> sortedList = new List<BtPlayerData>();
            foreach (var player in Work.playerList)
            {
                CommandLogData log = player.isUser ? history.GetLog(player.userID) : history.GetLogNpcID(player.npcID);
                if (log != null)
                {
                    player.scorePoint = log.score;
                }
                sortedList.Add(player);
            }

            // Subtracting x from y puts higher scores first.
            sortedList.Sort((x, y) => y.scorePoint - x.scorePoint);

            foreach (var player in sortedList)
            {
                if (lastScore != player.scorePoint)
                {
                    lastScore = player.scorePoint;
                    rank++;
                }
                player.beforeRank = player.scoreRank;
                player.scoreRank = rank;
            }
        }

        foreach (var status in m_playerStatus)
        {
            status.RefreshScore();
        }
    }

    /// <summary>
    /// Copies score, rank and previous rank from the result's ranking list; players not found in it
    /// keep their values. No slot is refreshed here.
    /// </summary>
    void OnResultUpdate(BtResult result)
    {
        if (result == null) return;

        foreach (var player in Work.playerList)
        {
            BtPlayerData target = player;
            // Local copy captured by the search lambdas below.
            int index;
            if (target.isUser)
            {
                index = result.rankingList.FindIndex((i) => i.userID == target.userID);
            }
            else
            {
                index = result.rankingList.FindIndex((i) => i.npcID == target.npcID);
            }

            if (index >= 0)
            {
                target.scorePoint = result.rankingList[index].score;
                target.scoreRank = result.rankingList[index].rank;
                target.beforeRank = result.rankingList[index].beforeRank;
            }
        }
    }

    /// <summary>
    /// Same arrow guide as MakeBossDownGuageGuide, placed at the timer gauge.
    /// </summary>
    public UIGuide MakeTimerGuide()
    {
        UIGuide guide = UIGuide.Create("arrow_up", m_menuLayout.control);
        guide.transform.position = m_timeGuage.gameObject.transform.position;

        return guide;
    }
    #endregion

    #region チャット
    [SerializeField, Header("チャット")] LWFObjectEx m_chatLayout;
    [SerializeField] UIBattleChat m_chat;

    public UIBattleChat chat { get { return m_chat; } }

    void InitChat()
    {
        // The chat button toggles the chat based on whether its GameObject is active.
        m_chatLayout.AddButtonReleaseHandler("in_hit_btn_chat", () => {
            if (m_chat.gameObject.activeSelf)
            {
                m_chat.Close();
            }
            else
            {
                m_chat.Open(null);
            }
        });
        // This checks WebSocketManager.Instance for null, like Start and OnDestroy.
        m_chatLayout.GotoAndPlayMovie("btn_chat", (WebSocketManager.Instance != null && WebSocketManager.Instance.connected) ? "on" : "off");
    }

    /// <summary>
    /// Hides the connection-status layout and switches the chat button on; the frame change is
    /// skipped while the chat layout is not loaded.
    /// </summary>
    void OnSocketConnected()
    {
        m_connectStatus.gameObject.SetActive(false);
        if (m_chatLayout.isLoaded)
        {
            m_chatLayout.GotoAndPlayMovie("btn_chat", "on");
        }
    }

    /// <summary>
    /// Mirror of OnSocketConnected: shows the status layout and switches the chat button off.
    /// </summary>
    void OnSocketDisConnected()
    {
        m_connectStatus.gameObject.SetActive(true);
        if (m_chatLayout.isLoaded)
        {
            m_chatLayout.GotoAndPlayMovie("btn_chat", "off");
        }
    }
    #endregion

    #region 報酬関係
    /// <summary>
    /// InitItem registers these three points as ball end positions for reality 1, 2 and 3, so at
    /// least three entries are needed.
    /// </summary>
    [SerializeField, Header("報酬関連")] Transform[] m_rewardPoint;
    [SerializeField] LWFObjectEx m_cutinReward;
    /// <summary>
    /// -1 matches no count, so the first SetReward always displays.
    /// </summary>
    int m_dispReward;

    void InitItem()
    {
        m_dispReward = -1;

        RewardBall.SetEndPos(m_rewardPoint[0].position, 1);
        RewardBall.SetEndPos(m_rewardPoint[1].position, 2);
        RewardBall.SetEndPos(m_rewardPoint[2].position, 3);
    }

    /// <summary>
    /// Negative counts are clamped to 0, and nothing plays unless the count differs from the last
    /// one shown. The count only gates the update; the digits shown come from
    /// GetRewardNum(reality). A reality outside 1 to 3 records the count but changes no frame.
    /// </summary>
    void SetReward(int count, int reality)
    {
        count = Mathf.Max(0, count);
        if(m_dispReward != count)
        {
            m_dispReward = count;

            switch (reality)
            {
                case 1:
                    m_menuLayout.GotoAndPlayMovie("get_item_n_base", "get");
                    m_menuLayout.SetNumberMovie("_root.get_item_n_base.get_item_n_counter", Work.battleData.GetRewardNum(reality));
                    break;

                case 2:
                    m_menuLayout.GotoAndPlayMovie("get_item_r_base", "get");
                    m_menuLayout.SetNumberMovie("_root.get_item_r_base.get_item_r_counter", Work.battleData.GetRewardNum(reality));
                    break;

                case 3:
                    m_menuLayout.GotoAndPlayMovie("get_item_sr_base", "get");
                    m_menuLayout.SetNumberMovie("_root.get_item_sr_base.get_item_sr_counter", Work.battleData.GetRewardNum(reality));
                    break;
            }
        }
    }

    /// <summary>
    /// 報酬を取得した時のボール生成
    /// </summary>
    /// <param name="attached"></param>
    /// <param name="reality"></param>
    public void RewardBallCreate(Transform attached, int reality)
    {
        // While a reward cut-in is still active, the new request is dropped and no ball is created
        // for it.
        if(m_cutinReward.gameObject.activeSelf)
        {
            return;
        }

        // Re-initialised so the cut-in plays from its start.
        m_cutinReward.lwf.Init();
        m_cutinReward.GotoAndPlayMovie("battle_get_treasure_set", "start");

        switch (reality)
        {
            case 1:
                m_cutinReward.GotoAndPlayMovie("tex_treasure_base", "treasure_n");
                break;

            case 2:
                m_cutinReward.GotoAndPlayMovie("tex_treasure_base", "treasure_r");
                break;

            case 3:
                m_cutinReward.GotoAndPlayMovie("tex_treasure_base", "treasure_sr");
                break;
        }

        // When the cut-in signals "vanish", it is hidden and a ball spawns from the attached
        // transform. When the ball finishes, SetReward receives rewardNum minus
        // RewardBall.rewardNum.
        m_cutinReward.SetEventHandler("vanish", (LWF.Movie m, LWF.Button b) => {
            m_cutinReward.gameObject.SetActive(false);
            var ball = RewardBall.Create(attached, reality, () => {
                SetReward(Work.battleData.rewardNum - RewardBall.rewardNum, reality);
            });
            ball.transform.parent = m_transform;
        });

        m_cutinReward.gameObject.SetActive(true);
    }
    #endregion

    #region メッセージ
    [SerializeField, Header("状態制御")] LWFObjectEx m_billboardLayout;
    [SerializeField] TextMesh m_billboardText;
    /// <summary>
    /// Maximum text width; wider text is squashed horizontally to fit.
    /// </summary>
    [SerializeField] float m_billboardWidth;
    [SerializeField] float m_billboardDuration;
    Transform m_billboardTextTrans;
    System.Action m_billboardEnd;

    /// <summary>
    /// Loads the billboard layout, steps it once at time 0, turns off the component and hides the
    /// object.
    /// </summary>
    void InitMessage()
    {
        m_billboardTextTrans = m_billboardText.transform;
        m_billboardLayout.Load(m_billboardLayout.lwfName);
        m_billboardLayout.UpdateLWF(0);
        m_billboardLayout.enabled = false;
        m_billboardLayout.gameObject.SetActive(false);
    }

    /// <summary>
    /// The scale is reset to 1 before measuring, so the bounds reflect unscaled text. The new scale
    /// is min(1, max width / text width): max 400 with text 500 gives 0.8, narrower text stays at
    /// 1, and zero width gives 0. A new call replaces any pending callback without running it.
    /// </summary>
    public void SetMessage(string message, System.Action endCallback = null)
    {
        m_billboardLayout.gameObject.SetActive(true);
        m_billboardTextTrans.localScale = Vector3.one;
        m_billboardText.text = message;
        m_billboardEnd = endCallback;

        float width = m_billboardText.renderer.bounds.size.x;
        float ratio = width <= 0 ? 0 : Mathf.Min(1f, m_billboardWidth / width);
        m_billboardTextTrans.localScale = new Vector3(ratio, 1, 1);
    }

    public bool GetMessageActive()
    {
        // Returns false when the billboard's GameObject compares equal to null.
        if (m_billboardLayout.gameObject == null)
        {
            return false;
        }

        return m_billboardLayout.gameObject.activeSelf;
    }

    /// <summary>
    /// The billboard is cleared and hidden before the callback runs, and the callback runs at most
    /// once.
    /// </summary>
    public void EndMessage()
    {
        m_billboardText.text = string.Empty;
        m_billboardLayout.gameObject.SetActive(false);
        if (m_billboardEnd != null)
        {
            m_billboardEnd();
            m_billboardEnd = null;
        }
    }
    #endregion

    #region 振動関係
    /// <summary>
    /// Shaken by GetDamaged with the amount and duration set below.
    /// </summary>
    [SerializeField, Header("振動関連")] GameObject m_shaker;
    [SerializeField] Vector3 m_shakeAmount;
    [SerializeField] float m_shakeDuration;

    #endregion


    #region 状態制御
    [SerializeField, Header("アナウンス")] LWFObjectEx m_roundLayout;
    [SerializeField] LWFObjectEx m_telopLayout;
    [SerializeField] LWFObjectEx m_naviLayout;
    [SerializeField] LWFObjectEx m_connectStatus;


    [SerializeField, Header("カットイン")] LWFObjectEx m_cutinLayout;
    [SerializeField] AvatarThumbnail m_cutinThumb;
    [SerializeField] TextMesh m_cutinText;


    [SerializeField] LWFObjectEx m_finishLayout;
    [SerializeField] AvatarThumbnail m_finisherThumb;
    

    /// <summary>
    /// Plays transitions only when the state changes; the chat layout uses "visible" and "other"
    /// for open and closed.
    /// </summary>
    void SetFrameLayout(bool open)
    {
        if (m_openFrame != open)
        {
            m_menuLayout.GotoAndPlayMovie("_root", open ? "open" : "close");
            m_chatLayout.GotoAndPlayMovie("_root", open ? "visible" : "other");

            m_openFrame = open;
        }
    }

    int m_dispRound;
    /// <summary>
    /// The same round number is ignored. Reactivates the layout that its "end" handler hid earlier.
    /// </summary>
    public void ShowRound(int round)
    {
        if (m_dispRound != round)
        {
            m_dispRound = round;
            m_roundLayout.gameObject.SetActive(true);
            m_roundLayout.GotoAndPlayMovie("_root.round_base", "in");
            m_roundLayout.SetNumberMovie("_root.round_base.round_counter_mc", m_dispRound);
        }
    }

    public enum TelopType
    {
        Warning = 0,
        Danger = 1,
    }
    /// <summary>
    /// Warning plays "anger" and Danger plays "hianger"; every call replays the frame, even when
    /// the telop is already showing.
    /// </summary>
    public void ShowTelop(TelopType type = TelopType.Warning)
    {
        if (!m_telopLayout.gameObject.activeSelf)
        {
            m_telopLayout.gameObject.SetActive(true);
        }

        m_telopLayout.GotoAndPlayMovie("_root", (int)type == 0 ? "anger" : "hianger");
    }

    public void HideTelop()
    {
        if(m_telopLayout.gameObject.activeSelf)
        {
            m_telopLayout.gameObject.SetActive(false);
        }
    }

    //  ナビ制御用内部enum
    public enum NaviType
    {
        appear,
        atk,
        anger,
        fall_a,
        fall_b,
        fall_c,
        destruct_a,
        destruct_b,
        destruct_c,
        success,    //クリア
        arms_get,
        kyojin_stuck,
    }

    /// <summary>
    /// The enum member's name is used as the frame label, so names must match the battle_announce
    /// labels.
    /// </summary>
    public void ShowNavi(NaviType type)
    {
        ShowNavi(type.ToString());
    }

    /// <summary>
    /// "in" plays only when the layout is not already showing; otherwise just the label changes.
    /// Before the label is set, three movies are sent back to frame 0.
    /// </summary>
    public void ShowNavi(string label)
    {
        if (!m_naviLayout.gameObject.activeSelf)
        {
            m_naviLayout.gameObject.SetActive(true);
            m_naviLayout.GotoAndPlayMovie("_root", "in");
        }

        m_naviLayout.GotoAndPlayMovie("navi_w_01", 0);
        m_naviLayout.GotoAndPlayMovie("navi_w_02", 0);
        m_naviLayout.GotoAndPlayMovie("navi_m_02", 0);

        m_naviLayout.GotoAndPlayMovie("battle_announce", label);
    }

    /// <summary>
    /// Plays "out"; the "end" handler registered in InitMenu then deactivates the layout.
    /// </summary>
    public void HideNavi()
    {
        if (m_naviLayout.gameObject.activeSelf)
        {
            m_naviLayout.GotoAndPlayMovie("_root", "out");
        }
    }

    public bool CheckShowNavi()
    {
        // activeInHierarchy also reports false when a parent object is inactive.
        return m_naviLayout.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Ignored while a cut-in is showing, so a new style or skill name is not applied until it
    /// hides. A null style falls back to the local player's style. Alpha starts at 0 and is then
    /// driven by the movie handlers from InitMenu.
    /// </summary>
    public void ShowCutin(AvatarContext style = null, string skillName = null)
    {
        if (!m_cutinLayout.gameObject.activeSelf)
        {
            m_cutinLayout.gameObject.SetActive(true);
            m_cutinLayout.lwf.Init();
            m_cutinLayout.lwf.rootMovie.Play();
            m_cutinThumb.SetContext(style == null ? Work.myPlayer.style : style);
            m_cutinThumb.SetAlpha(0);
            m_cutinText.SetAlpha(0);
            m_cutinText.text = skillName;
        }
    }

    public void HideCutin()
    {
        if (m_cutinLayout.gameObject.activeSelf)
        {
            m_cutinLayout.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored while the layout is showing; otherwise sets the name text and thumbnail, and the
    /// thumbnail's alpha then follows the movie handler.
    /// </summary>
    public void ShowFinishBlow(UserBase user)
    {
        if (!m_finishLayout.gameObject.activeSelf)
        {
            m_finishLayout.gameObject.SetActive(true);
            m_finishLayout.GotoAndPlayMovie("_root", "in");
            m_finishLayout.SetText("txt_pc_name", user.name);
            m_finisherThumb.SetContext(user.style);
            m_finisherThumb.SetAlpha(0);
        }
    }

    public void HideFinishBlow()
    {
        if (m_finishLayout.gameObject.activeSelf)
        {
            m_finishLayout.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stored for popups created by later Escape calls.
    /// </summary>
    public void SetEscapeCallback(UnityEngine.Object owner, System.Action escapeCallback)
    {
        m_escapeCallbackOwner = owner;
        m_escapeCallback = escapeCallback;
    }

    public void GetDamaged()
    {
        // Shakes m_shaker with the inspector values; Shake below moves the boss gauge instead,
        // using values from the caller.
        iTween.ShakePosition(m_shaker, m_shakeAmount, m_shakeDuration);
    }

    public void Shake(Vector3 amount, float duration)
    {
        iTween.ShakePosition(m_bossGuage.gameObject, amount, duration);
    }

    /// <summary>
    /// 画面表示制御の種類
    /// </summary>
    public enum Visiblity : int
    {
        Full,           //!< フル表示
        LifeAndChat,    //!< ライフとチャットのみ
        ChatOnly,       //!< チャットのみ
        Invisible,      //!< 完全非表示
    }

    /// <summary>
    /// For one visibility mode, lists objects with the active state each should take.
    /// </summary>
    [System.Serializable]
    struct InvisibleSetting
    {
        public Visiblity m_visiblity;

        [System.Serializable] public struct setting
        {
            public bool m_visible;
            public GameObject m_object;
        }
        public setting[] m_objects;
    }

    [SerializeField, Header("表示制御")] InvisibleSetting[] m_invisibleObjects;

    /// <summary>
    /// 表示を切り替えます
    /// </summary>
    /// <param name="visiblity">表示モード</param>
    public void SetVisible(Visiblity visiblity)
    {
        // Uses the first setting whose mode matches. Listed objects that are null are skipped, and
        // unlisted objects keep their current state.
        InvisibleSetting setting = Array.Find(m_invisibleObjects, (i) =>
        {
            return i.m_visiblity == visiblity;
        });


        foreach (var obj in setting.m_objects)
        {
            if (obj.m_object != null)
                obj.m_object.SetActive(obj.m_visible);
        }
    }

    /// <summary>
    /// UIの方の初期化が完了しているか
    /// </summary>
    /// <returns>初期化完了したらtrue</returns>
    bool m_initEnd = false;
    /// <summary>
    /// Becomes true once Start has finished all of its setup.
    /// </summary>
    public bool IsInitEnd()
    {
        return m_initEnd;
    }

    #endregion
}
