/*
 * Shows the ranks of one battle area as a scrolling list and opens the boss list for the rank the
 * player picks. Create or Open supply the area and battle list. Start loads the title layout,
 * fills its counters, and either draws m_battleList at once or asks the server through
 * ApiCommand.GetBossSelect; the reply goes to OnGetBossListEnded, which builds BattleInfo entries
 * before Refresh draws them. Refresh and Clear share m_freeQueue, so rows are recycled across
 * redraws. Back runs the back callback once and then destroys or hides the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LWF;
public class UIBattleRankList : MonoBehaviour, IBattleBossList
{
    //-------------------------------------------------------------------------
    // SerializeField
    //-------------------------------------------------------------------------

    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    protected UIScrollList m_scrollList;
    [SerializeField]
    protected UIControl m_control;
    [SerializeField]
    private GameObject m_itemPref;
    [SerializeField]
    protected GameObject m_bossListPref;


    //-------------------------------------------------------------------------
    // フィールド
    //-------------------------------------------------------------------------

    private Queue m_freeQueue;
    /// <summary>
    /// Battles drawn by Refresh; it may be the very list object held in the area's bossList or the
    /// one handed to Open.
    /// </summary>
    private List<BattleInfo> m_battleList;
    protected BattleAreaInfo m_areaInfo;
    /// <summary>
    /// Set only by Create; when false, Back hides the screen instead of destroying it, so it can be
    /// shown again with Open.
    /// </summary>
    private bool m_destroyOnBack;
    private Action m_backCallback;
    private UnityEngine.Object m_lock;

    //-------------------------------------------------------------------------
    // 公開メソッド
    //-------------------------------------------------------------------------

    public static UIBattleRankList Create(GameObject prefab, BattleAreaInfo areaInfo, Action backCallback = null)
    {
        var instance = Utility.Instantiate<UIBattleRankList>(prefab);
        instance.m_areaInfo = areaInfo;
        instance.m_backCallback = backCallback;
        instance.m_destroyOnBack = true;
        return instance;
    }

    //-------------------------------------------------------------------------
    // Unityのメソッド
    //-------------------------------------------------------------------------

    private void Awake()
    {
        // Holds rows that Clear detached from the scroll list, ready for Refresh to reuse.
        m_freeQueue = new Queue();
    }

    protected virtual void Start()
    {
        //上下にはみ出る分のスクロールを増やす(下は無制限スクロールと取りあう)
        if (m_scrollList != null)
        {
            // Example: with UIScreen.difference.y of 40, the list moves down 40 units and its
            // viewable height grows by 80, covering the extra space at both ends.
            m_scrollList.transform.Translate(0, -UIScreen.difference.y, 0);
            m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2);
        }

        // When an area is set, its bossList replaces any list Open stored before Start ran.
        if (m_areaInfo != null)
        {
            m_battleList = m_areaInfo.bossList;
        }

        // For bossAreaID 7 this gives "area_007_list"; only EVENT_GOLD and ONLY_FINAL swap in a
        // fixed label, EVENT_GOLD choosing "event" or "select" by hasGoldBoss.
        string listLayoutName = string.Format("area_{0:D03}_list", m_areaInfo.bossAreaID);
        switch (m_areaInfo.kind)
        {
            case WarInfo.WarAreaID.EVENT_GOLD:
                listLayoutName = m_areaInfo.hasGoldBoss ? "event" : "select";
                break;

            case WarInfo.WarAreaID.ONLY_FINAL:
                listLayoutName = "final_battle";
                break;
        }

        //大枠のレイアウトを表示する
        m_layout.Load(m_layout.lwfName, false);
        m_layout.GotoAndPlayMovie("kyojin_list_title", listLayoutName, false);
        m_layout.SetNumberMovie("_root.kyojin_list_title.rank_counter", Work.userData.rank, false);
        m_layout.SetNumberMovie("_root.kyojin_list_title.material_have_counter", Work.userData.ticketGold, false);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        // Called once by hand so the remaining-time counters are filled before UpdateLWF draws the
        // first frame.
        Update();
        m_layout.UpdateLWF(0, int.MinValue, int.MinValue, false, false);

        // No list yet means a server request; the reply arrives in OnGetBossListEnded, which
        // builds the list and calls Refresh.
        if (m_battleList == null)
        {
            ApiCommand.GetBossSelect(gameObject, OnGetBossListEnded);
        }
        else
        {
            //リストを表示
            Refresh();
        }

    }

    void OnEnable()
    {
        // マーキーの更新
        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.BossList));
    }

    void Update()
    {
        //WarInfoの更新
        if (m_layout.isLoaded && Work.warInfo.isWarfare)
        {
            // Counts down to finalWarEndTime when a final area exists, else to warEndTime; a span
            // of 1 day 5 hours 30 minutes sets the three counters to 1, 5 and 30.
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

    //-------------------------------------------------------------------------
    // Public funcs
    //-------------------------------------------------------------------------

    public void Open(List<BattleInfo> battleList, Action backCallback = null)
    {
        // Passing null for battleList makes the screen fetch a fresh list from the server instead
        // of drawing one.
        m_battleList = battleList;
        m_backCallback = backCallback;

        gameObject.SetActive(true);

        //レイアウトが初期化されていれば表示も更新
        if (m_layout.isLoaded)
        {
            // Before Start has loaded the layout nothing is drawn here; Start then does the first
            // fetch or Refresh itself.
            if (m_battleList == null)
            {
                ApiCommand.GetBossSelect(gameObject, OnGetBossListEnded);
            }
            else
            {
                //リストを表示
                Refresh();
            }
        }
    }

    public void Back()
    {
        TransitionManager.Inst.InitLeaveTransition(gameObject, true);

        // The callback is cleared after one call so a repeated Back cannot run it twice.
        if (m_backCallback != null)
        {
            m_backCallback();
            m_backCallback = null;
        }

        // Screens built by Create are destroyed; any other instance is only hidden.
        if (m_destroyOnBack)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Clear()
    {
        Transform parent = transform;
        // Each row is moved back under this screen before ClearList so it survives the list being
        // emptied; item.Clear hides it and the queue keeps it for Refresh.
        foreach(UIBattleSelectItem item in m_scrollList)
        {
            item.trans.parent = parent;
            item.Clear();
            m_freeQueue.Enqueue(item);
        }
        m_scrollList.ClearList(false);
    }

    private void OnGetBossListEnded(CommandResult result, CommandError error)
    {
        // The list is emptied before the error check, so a failed request leaves no rows on
        // screen.
        Clear();

        if (error != null)
        {
            return;
        }

        Work.Import(result);

        if (m_battleList == null)
        {
            m_battleList = new List<BattleInfo>();
        }
        else
        {
            // An existing list is refilled in place, so any other holder of the same list object
            // also sees the new entries.
            m_battleList.Clear();
        }

        var bossListResult = result.GetChildren("boss_list");
        foreach (var bossResult in bossListResult)
        {
            var battleInfo = new BattleInfo();
            battleInfo.Import(bossResult);
            m_battleList.Add(battleInfo);
        }


        //リストを表示
        Refresh();
    }

    protected void Refresh()
    {
        Clear();

        if (m_battleList != null)
        {
            // CLOSE battles are dropped and the rest grouped by rank, so a rank whose battles are
            // all CLOSE gets no row; ranks 1, 3, 3 give two rows, rank 3 first.
            var rankBattleDic = m_battleList.Where(i => i.status != BattleInfo.Status.CLOSE).ToLookup(i => i.rank).ToDictionary(i => i.Key, i => i.ToList());
            foreach (var battleList in rankBattleDic.OrderByDescending(i => i.Key))
            {
                // Row status is 1 when any battle of the rank is OPEN, else 3 when all are CLEAR,
                // else 2; OPEN is tested first, so a rank mixing OPEN and CLEAR battles gets 1.
                int status = 2;
                if (battleList.Value.Any(i => i.status == BattleInfo.Status.OPEN))
                {
                    status = 1;
                }
                else if (battleList.Value.All(i => i.status == BattleInfo.Status.CLEAR))
                {
                    status = 3;
                }

                UIBattleSelectItem item = null;
                // Rows come from m_freeQueue first; only new instances need Init, which ties them
                // to this screen.
                if (0 < m_freeQueue.Count)
                {
                    item = m_freeQueue.Dequeue() as UIBattleSelectItem;
                }
                else
                {
                    item = Utility.Instantiate<UIBattleSelectItem>(m_itemPref);
                    item.Init(this);
                }

                item.SetAreaRank(m_areaInfo, battleList.Key, status);
                m_scrollList.AddItem(item);
            }
        }
    }
    
    /// <summary>
    /// Rows pass their layouts here so their buttons share m_control, the same control SelectBattle
    /// checks before acting.
    /// </summary>
    public void UnderControl(LWFObjectEx layout)
    {
        layout.control = m_control;
    }


    // ランク選択時に呼び出される
    public virtual void SelectBattle(UIBattleSelectItem item)
    {
        // Without control the tap is dropped and the screen stays as it is.
        if (!m_control.hasControl)
        {
            return;
        }

        TransitionManager.Inst.InitLeaveTransition(gameObject, true);

        // The screen is hidden, not destroyed, so the boss list's back callback can show it again
        // with its rows intact.
        gameObject.SetActive(false);
        UIBattleBossList.Create(m_bossListPref, item.areaInfo, item.rank, () =>
        {
            gameObject.SetActive(true);
        });
    }

    public void CreateRoom(UIBattleSelectItem item)
    {
    }

    public void SelecteRoom(UIBattleSelectItem item)
    {
    }

    public void EnterPassword(UIBattleSelectItem item)
    {
    }
}
