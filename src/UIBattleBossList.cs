/*
 * Shows a scrollable list of boss battles for one area and opens the entry list for the one the
 * player picks. Start sets up the background and title layout, then either uses the area's boss
 * list or asks the server for it; OnGetBossListEnded rebuilds the list from the reply before
 * calling Refresh. Refresh sorts the battles, drops some by status and rank, and fills the scroll
 * list with items reused from m_freeQueue, which Clear refills. SelectBattle holds m_lock while a
 * room list request runs, then hides this screen and opens the entry list, whose callback shows it
 * again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIBattleBossList : MonoBehaviour, IBattleBossList
{
    [SerializeField]
    LWFObjectEx m_layout = null;

    [SerializeField]
    protected UIScrollList m_scrollList = null;

    [SerializeField]
    protected UIControl m_control = null;

    [SerializeField]
    private GameObject m_itemPref = null;

    /// <summary>
    /// Pool of UIBattleSelectItem objects that Clear takes out of the scroll list; Refresh dequeues
    /// from it before instantiating new items.
    /// </summary>
    Queue m_freeQueue = null;

    private List<BattleInfo> m_battleList;

    protected BattleAreaInfo m_areaInfo;

    /// <summary>
    /// Zero shows every rank; any other value keeps only battles whose rank equals it exactly.
    /// </summary>
    protected int m_rankFilter = 0;

    /// <summary>
    /// Only Create sets this, so a screen made by Create is destroyed on Back, while any other
    /// instance is only deactivated and can be shown again through Open.
    /// </summary>
    private bool m_destroyOnBack = false;

    private Action m_backCallback;

    /// <summary>
    /// The fields are assigned right after Instantiate, which runs Awake but not Start, so Start
    /// already sees the area, rank filter and callback.
    /// </summary>
    public static UIBattleBossList Create(GameObject prefab, BattleAreaInfo areaInfo, int rank, Action backCallback = null)
    {
        var list = Utility.Instantiate<UIBattleBossList>(prefab);

        list.m_areaInfo = areaInfo;

        list.m_rankFilter = rank;
        list.m_backCallback = backCallback;

        list.m_destroyOnBack = true;

        return list;
    }

    void Awake()
    {
        m_freeQueue = new Queue();
    }

    [SerializeField]
    protected GameObject m_entryListPref;

    /// <summary>
    /// Non-null while a room list request is pending or after Utility.CheckRoomError returned an
    /// object; SelectBattle ignores taps while it is set.
    /// </summary>
    UnityEngine.Object m_lock;

    [SerializeField]
    private Renderer m_backGround = null;

    protected virtual void Start()
    {
		UIGigantWarBG.SnapShot(
			256, 256
			,(RenderTexture texture, Camera camera) =>
			{
				// The texture is stretched by the camera aspect and shifted by half the excess;
				// for a 1920x1080 camera the ratio is about 1.778, the scale x is 1.778 and the
				// offset x is (1 - 1.778) * 0.5, about -0.389.
				float ratio = ((float)camera.pixelWidth / camera.pixelHeight);
				m_backGround.material.mainTexture = texture;
				m_backGround.material.mainTextureScale = new Vector2(ratio, 1.0f );
				m_backGround.material.mainTextureOffset = new Vector2((1.0f-ratio) * 0.5f, 0.0f);
				m_backGround.transform.localScale = new Vector3(UIScreen.width, UIScreen.height, 1.0f);
			}
		);

        if(m_scrollList != null)
        {
            // The list moves down by UIScreen.difference.y and its viewable height grows by twice
            // that; with a difference of 40 it moves 40 down and gains 80 in height.
            m_scrollList.transform.Translate(0.0f, -UIScreen.difference.y, 0.0f);

            m_scrollList.viewableArea = new Vector2(
                m_scrollList.viewableArea.x,
                m_scrollList.viewableArea.y + (UIScreen.difference.y * 2.0f));
        }

        if (m_areaInfo != null)
        {
            m_battleList = m_areaInfo.bossList;
        }

        // The default movie pads the area id to three digits, so bossAreaID 7 gives
        // "area_007_list"; kinds 3 and 2 replace it with a fixed movie.
        var movie = string.Format("area_{0:D03}_list", m_areaInfo.bossAreaID);
        switch (m_areaInfo.kind)
        {
            case 3:
                movie = m_areaInfo.hasGoldBoss ? "event" : "select";
                break;
            case 2:
                movie = "final_battle";
                break;
        }

        m_layout.Load(m_layout.lwfName);
        m_layout.GotoAndPlayMovie("kyojin_list_title", movie);
        m_layout.SetNumberMovie("_root.kyojin_list_title.rank_counter", Work.userData.rank);
        m_layout.SetNumberMovie("_root.kyojin_list_title.material_have_counter", (int)Work.userData.ticketGold);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        // Update is called by hand so the remaining time counters are already set when UpdateLWF
        // draws the first frame.
        Update();

        m_layout.UpdateLWF(0.0f);

        if (m_battleList == null)
        {
            ApiCommand.GetBossSelect(gameObject, OnGetBossListEnded);
        }
        else
        {
            Refresh();
        }
    }

    void OnEnable()
    {
        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.BossList));
    }

    /// <summary>
    /// Counters only change once the layout is loaded and a war is running; the final war end time
    /// wins when there is a final area. A remaining span of 1 day 5 hours 30 minutes 20 seconds
    /// shows 1, 5 and 30, and seconds are dropped.
    /// </summary>
    void Update()
    {
        if (m_layout.isLoaded && Work.warInfo.isWarfare)
        {
            TimeSpan reamin = TimeSpan.Zero;
            if (Work.warInfo.hasFinalArea)
            {
                reamin = Work.warInfo.finalWarEndTime - Work.currentTime;
            }
            else
            {
                reamin = Work.warInfo.warEndTime - Work.currentTime;
            }

            m_layout.SetNumberMovie("_root.kyojin_list_title.current_day", reamin.Days);
            m_layout.SetNumberMovie("_root.kyojin_list_title.current_hour", reamin.Hours);
            m_layout.SetNumberMovie("_root.kyojin_list_title.current_minute", reamin.Minutes);
        }
    }

    /// <summary>
    /// If the layout is not loaded yet, nothing is fetched here; Start then does the fetch or
    /// Refresh once the object runs.
    /// </summary>
    public void Open(List<BattleInfo> battleList, Action backCallback = null)
    {
        m_battleList = battleList;
        m_backCallback = backCallback;

        gameObject.SetActive(true);

        if (m_layout.isLoaded)
        {
            if (m_battleList == null)
            {
                ApiCommand.GetBossSelect(gameObject, OnGetBossListEnded);
            }
            else
            {
                Refresh();
            }
        }
    }

    /// <summary>
    /// The callback is cleared after its call, so a second Back does not run it again.
    /// </summary>
    public void Back()
    {
        TransitionManager.Inst.InitLeaveTransition(gameObject);

        if (m_backCallback != null)
        {
            m_backCallback();
            m_backCallback = null;
        }

        if (m_destroyOnBack)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Items are moved back under this transform before ClearList(false), so they survive the list
    /// reset and can be dequeued by the next Refresh.
    /// </summary>
    protected void Clear()
    {
        Transform parent = transform;

        foreach (UIBattleSelectItem i in m_scrollList)
        {
            i.trans.parent = parent;
            i.Clear();
            m_freeQueue.Enqueue(i);
        }

        m_scrollList.ClearList(false);
    }

    // バトル詳細APIのレスポンスを受け取る
    void OnGetBossListEnded(CommandResult result, CommandError error = null)
    {
        // The list is cleared even on error, so a failed request leaves an empty list.
        Clear();

        if (error != null)
        {
            return;
        }

        // キャッシュデータを取り込む
        Work.Import(result);

        // バトルリストを確保
        if (m_battleList == null)
        {
            // An existing list is cleared in place, so any other holder of the same list object,
            // such as the area's bossList, sees the new contents too.
            m_battleList = new List<BattleInfo>();
        }
        else
        {
            m_battleList.Clear();
        }

        // エリア一件ずつ取り込む
        CommandResult[] areaInfos = result.GetChildren("boss_list");
        for (int i = 0; i < areaInfos.Length; ++i)
        {
            BattleInfo info = new BattleInfo();

            info.Import(areaInfos[i]);

            m_battleList.Add(info);
        }

        Refresh();
    }

    protected void Refresh()
    {
        Clear();

        if (m_battleList != null)
        {
            // Higher rank comes first; equal ranks put the higher priority first; when both match,
            // the higher bossSelectID comes first. For ranks 2 and 3, the rank 3 battle is listed
            // first.
            m_battleList.Sort((BattleInfo a, BattleInfo b) =>
            {
                return (a.rank == b.rank ?
                    ((a.priority == b.priority) ? b.bossSelectID - a.bossSelectID : b.priority - a.priority)//priorityが大きい方優先
                    : b.rank - a.rank);
            });

            foreach (var battleInfo in m_battleList)
            {
                // 非公開などはリストしない.
                if (battleInfo.status == 0)
                {
                    continue;
                }

                if (m_rankFilter != 0
                && m_rankFilter != battleInfo.rank)
                {
                    continue;
                }

                UIBattleSelectItem item = null;
                // Pooled items were already given this observer by Init, so only new instances
                // need Init.
                if (m_freeQueue.Count > 0)
                {
                    item = m_freeQueue.Dequeue() as UIBattleSelectItem;
                }
                else
                {
                    item = Utility.Instantiate<UIBattleSelectItem>(m_itemPref);
                    item.Init(this);
                }

                item.SetInfo(battleInfo, UIBattleSelectItem.ItemType.Open);

                m_scrollList.AddItem(item);
            }
        }
    }

    public void UnderControl(LWFObjectEx layout)
    {
        layout.control = m_control;
    }

    public virtual void SelectBattle(UIBattleSelectItem item)
    {
        // Taps are ignored while another layout owns the shared UIControl.
        if (!m_control.hasControl)
        {
            return;
        }

        if (m_lock != null)
        {
            return;
        }

        m_lock = ApiCommand.GetMatchRoomList(gameObject, item.battleInfo.bossSelectID, string.Empty, (result, error) =>
        {
            // Only a null result from Utility.CheckRoomError moves on to the entry list; any other
            // result stays in m_lock and keeps further selections blocked.
            m_lock = Utility.CheckRoomError(result, error, Back);
            if (m_lock == null)
            {
                TransitionManager.Inst.InitLeaveTransition(gameObject);

                gameObject.SetActive(false);

                item.battleInfo.Import(result);
                // roomCount is copied from the imported room list, so the item can show the count
                // after returning.
                item.battleInfo.roomCount = item.battleInfo.roomList.Count;

			    // When the entry list goes back, this screen is shown again and the chosen item
			    // redraws with its updated battle info.
			    UIBattleEntryList.Create(m_entryListPref, m_areaInfo, item.battleInfo, ()=>{
                    gameObject.SetActive(true);

                    item.Refresh();
                });
            }
        });

        // The loading icon is tied to the same request object that m_lock holds.
        LoadingIcon.Add(m_lock);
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
