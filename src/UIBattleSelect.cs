/*
 * Runs the battle selection screen: it shows the war title and countdown, a recommended user's
 * card, and ranking and help buttons, and sends a touch on an area of UIGigantWarInfo to the rank
 * list or the boss list. Start loads both layouts, wires the buttons and requests the boss list;
 * OnGetBossListEnded imports the reply and calls Refresh. Refresh also runs whenever Work.warInfo
 * reports an update while the screen is enabled. m_lock holds the open request or popup, and the
 * ranking, help and back actions do nothing while it is set.
 */
using System;
using System.Linq;
using UnityEngine;
using LWF;

public class UIBattleSelect : MonoBehaviour
{
    //-------------------------------------------------------------------------
    // field
    //-------------------------------------------------------------------------
    [SerializeField] protected UIControl m_control;
    [SerializeField] private LWFObjectEx m_layout;
	[SerializeField] protected LWFObjectEx m_button;
	
	[SerializeField] private GameObject m_bossListPref;
	[SerializeField] private GameObject m_rankListPref;
    [SerializeField] private UIGigantWarInfo m_warInfoUI;
    [SerializeField] private AvatarThumbnail m_recommendThumb;

    [SerializeField]
    private string m_helpFileName;

    /// <summary>
    /// Set only by Create; otherwise Back loads the MainMenu scene instead of destroying the
    /// screen.
    /// </summary>
    private bool m_destroyOnBack;
    private Action m_backCallback;

    /// <summary>
    /// Typed as UnityEngine.Object, so once the referenced object is destroyed Unity's == treats it
    /// as null and the gated actions work again.
    /// </summary>
    protected UnityEngine.Object m_lock;
    private bool m_isDestroyed;


    //-------------------------------------------------------------------------
    // Public funcs
    //-------------------------------------------------------------------------

    public static UIBattleSelect Create(GameObject prefab, Action backCallback = null)
    {
        var instance = Utility.Instantiate<UIBattleSelect>(prefab);
        instance.m_backCallback = backCallback;
        instance.m_destroyOnBack = true;

        return instance;
    }

    private void Awake()
    {
    }

    protected virtual void Start()
    {
        //大枠のレイアウトを表示する
        m_layout.Load(m_layout.lwfName, false);
        m_layout.GotoAndPlayMovie("kyojin_list_title", "select", false);

        //ランキング詳細ボタンを表示する
        m_button.Load(m_button.lwfName, false);
        m_button.GotoAndPlayMovie("kyojin_list_title", "select", false);
        m_button.AddButtonReleaseHandler("in_hit_btn_ranking", OnHitRank);
        m_button.AddButtonReleaseHandler("in_hit_btn_what_kyojin", OnHitHelp);
        m_button.AddButtonReleaseHandler("in_hit_btn_avt_img", OnHitProfile);

        m_button.AddMovieEventHandler("avt_tgt", null, null, null, null, (LWF.Movie m) =>
        {
            //アバター表示位置は通知があったタイミングで決定する
            Point point = ((LWF.Object)m).parent.LocalToGlobal(new Point(m.x, m.y));

            // LWF positions grow downward, so the global y is negated before it is applied to the
            // Unity transform.
            Utility.SetLocalXY(m_recommendThumb.transform, point.x, -point.y);
        }, null, null);

        //大枠のレイアウトを表示する
        m_button.GotoAndPlayMovie("pick_up_pc_base", "invisible", false);
        m_button.GotoAndPlayMovie("btn_follow_base", "off", false);

        m_button.gameObject.SetActive(true);

        // The request is held in m_lock, so ranking, help and back stay inactive while it is held.
        m_lock = ApiCommand.GetBossSelect(gameObject, OnGetBossListEnded);
    }


    protected virtual void OnEnable()
    {
        // UIGigantWarInfo
        m_warInfoUI.touchArea += OnNormalBattle;
        // Subscribed here and removed in OnDisable, so a hidden or destroyed screen receives no
        // war updates or area touches.
        Work.warInfo.updateCallbacks += Refresh;

        // マーキーの更新
        ShowMarquee();
    }

    void OnDisable()
    {
        // UIGigantWarInfo
        m_warInfoUI.touchArea -= OnNormalBattle;
        Work.warInfo.updateCallbacks -= Refresh;
    }

    void Update()
    {
        //WarInfoの更新
        if (m_layout.isLoaded && Work.warInfo.isWarfare)
        {
            // Counts to the final war end when a final area exists; 2 days 3 hours 4 minutes sets
            // the counters to 2, 3 and 4.
            TimeSpan term = TimeSpan.Zero;
            if (Work.warInfo.hasFinalArea)
            {
                term = Work.warInfo.finalWarEndTime - Work.currentTime;
            }
            else
            {
                term = Work.warInfo.warEndTime - Work.currentTime;
            }

            m_layout.SetNumberMovie("_root.kyojin_list_title.current_day", term.Days, false);
            m_layout.SetNumberMovie("_root.kyojin_list_title.current_hour", term.Hours, false);
            m_layout.SetNumberMovie("_root.kyojin_list_title.current_minute", term.Minutes, false);
        }
    }


    protected virtual void OnGetBossListEnded(CommandResult result, CommandError error)
    {
        Work.Import(result);

        // With more equipment than maxEquipNum, the limit popup is shown and held in m_lock; its
        // callback reloads the MainMenu scene.
        if (Work.equipList.Count > Work.userData.maxEquipNum)
        {
            m_lock = UIEquipLimitPopup.Create(() => {
                // メインメニューのリロード
                SceneManager.Load("MainMenu");
            }, true, false);
        }

        // マーキーの更新
        ShowMarquee();

        //リストを表示
        Refresh();
    }

    private void Refresh()
    {
        // Parameterless form used as a Work.warInfo.updateCallbacks handler; it always draws from
        // the current Work.warInfo.
        Refresh(Work.warInfo);
    }

    private void Refresh(WarInfo warInfo)
    {

        // OnEnable subscribes before Start loads the layout, so an early update is skipped here.
        if (!m_layout.isLoaded)
        {
            return;
        }

        // The thumbnail and the card frame are switched together, so the card and its avatar
        // appear and disappear as one.
        if (Work.homeInfo.hasRecommendUser)
        {
            m_recommendThumb.SetContext(Work.homeInfo.recommendUser.style);
            m_recommendThumb.gameObject.SetActive(true);

            m_button.SetText("txt_pc_name", Work.homeInfo.recommendUser.name, false);
            m_button.SetText("txt_content", Work.homeInfo.recommendUser.message);
            m_button.GotoAndPlayMovie("pick_up_pc_base", "visible", false);
        }
        else {
            m_recommendThumb.gameObject.SetActive(false);
            m_button.GotoAndPlayMovie("pick_up_pc_base", "invisible", false);
        }


        // Title frame is final_battle during a war with a final area, battle during other wars,
        // and select outside a war.
        if (warInfo.isWarfare)
        {
            //戦の表示切り替え
            m_layout.GotoAndPlayMovie("kyojin_list_title", warInfo.hasFinalArea ? "final_battle" : "battle", false);
        }
        else
        {
            //戦が始まるまでの戦表示切り替え
            m_layout.GotoAndPlayMovie("kyojin_list_title", "select", false);
        }

        RefreshButton(warInfo);
    }

    /// <summary>
    /// Outside a war only the title frame changes; the ranking and help buttons keep the frames
    /// they already had.
    /// </summary>
    protected virtual void RefreshButton(WarInfo warInfo)
    {
        //戦のボタン切り替え
        if (warInfo.isWarfare)
        {
            m_button.GotoAndPlayMovie("kyojin_list_title", warInfo.hasFinalArea ? "final_battle" : "battle", false);
            m_button.GotoAndPlayMovie("btn_ranking_base", "normal", false);
            m_button.GotoAndPlayMovie("btn_what_kyojin_base", "normal", false);
        }
        else
        {
            //戦が始まるまでのボタン切り替え
            m_button.GotoAndPlayMovie("kyojin_list_title", "select", false);
        }

    }

    private void OnHitRank()
    {
        // The ranking screen is held in m_lock, so later ranking, help or back taps are ignored
        // until it is destroyed.
        if (m_lock == null)
        {
            m_lock = UIRanking.Create(UIRanking.Type.Point);
        }
    }

    private void OnHitHelp()
    {
        if (m_lock == null)
        {
            // m_lock stays empty while the help text loads; a missing or non-text asset shows
            // nothing.
            ResourceManager.Instance.Load("Help/" + m_helpFileName, (asset) =>
            {
                TextAsset txtAsset = asset as TextAsset;
                if (txtAsset == null)
                {
                    return;
                }

                m_lock = MessagePopup.Check(txtAsset.text, null, Lang.Get(Lang.BattleSelect.AboutWarTitle), false, true);
            }, null, false);
        }
    }

    protected virtual void OnHitProfile()
    {
        // The profile is built from a new MemberData wrapping the recommended user.
        if (Work.homeInfo.hasRecommendUser)
        {
            UserProfile.Create(new MemberData(Work.homeInfo.recommendUser), null);
        }
    }

    // ノーマル戦をタッチ
    protected virtual void OnNormalBattle(int bossAreaID)
    {
        if (!m_control.hasControl)
        {
            return;
        }

        // An unknown area ID shows a message and leaves the screen unchanged.
        BattleAreaInfo areaInfo = Work.warInfo.battleAreaList.Find(i => i.bossAreaID == bossAreaID);
        if (areaInfo == null)
        {
            MessagePopup.Check(Lang.Get(Lang.System.Making), null, null, false, true);
            return;
        }

        // Only the title layout is hidden; the opened screen's back callback shows it again.
        m_layout.gameObject.SetActive(false);

        // ONLY_NORMAL areas whose bosses span two or more ranks go to the rank list, so ranks 1,
        // 1, 2 form two groups and qualify; every other case opens the boss list with rank 0.
        if (areaInfo.kind == WarInfo.WarAreaID.ONLY_NORMAL && areaInfo.bossList.GroupBy(i => i.rank).Count() >= 2)
        {
            UIBattleRankList.Create(m_rankListPref, areaInfo, () => {
                m_layout.gameObject.SetActive(true);
            });
        }
        else
        {
            UIBattleBossList.Create(m_bossListPref, areaInfo, 0 , () => {
                m_layout.gameObject.SetActive(true);
            });
        }
    }

    public void Back()
    {
        // Back does nothing while m_lock is held.
        if (m_lock == null)
        {
            TransitionManager.Inst.InitLeaveTransition(gameObject, true);

            if (m_backCallback != null)
            {
                m_backCallback();
                m_backCallback = null;
            }

            if (m_destroyOnBack)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
            else
            {
                SceneManager.Load("MainMenu");
            }
        }
    }

    // マーキー
    private void ShowMarquee()
    {
        // The final battle marquee wins over the rare one, which wins over the normal one.
        if (Work.warInfo.hasFinalArea)
        {
            // 最終戦マーキー
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Map_LastBattle));
        }
        else if (Work.warInfo.hasRereBoss)
        {
            // レア札マーキー
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Map_Rare));
        }
        else
        {
            // 通常のマーキー
            MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Map_Normal));
        }
    }
}
