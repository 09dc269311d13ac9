/*
 * Shows the joinable rooms of one boss battle as a scroll list, with a fixed entry for starting a
 * new room and a passcode search that fetches rooms again. Create fills in the area, battle and
 * back callback, and Start builds the title and calls Refresh, which rebuilds the list from
 * m_battleInfo.roomList. Picking the new entry checks stamina, opens the match-mode popup and
 * builds a one-player room, while picking a listed room checks stamina and joins it directly. Both
 * routes hide this screen and open UIBattleEntryEquip, whose back callback shows this screen again
 * and refreshes the list. m_lock holds the open popup or pending request, and EnterPassword and
 * OpenPopup do nothing while it is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Screen listing the open rooms of one boss battle, with an entry for making a new room and a
/// passcode search.
/// </summary>
public class UIBattleEntryList : MonoBehaviour, IBattleBossList
{
    [SerializeField]
    LWFObjectEx m_layout = null;

    [SerializeField]
    UIScrollList m_scrollList = null;

    [SerializeField]
    protected UIControl m_control = null;

    [SerializeField]
    UnityEngine.GameObject m_itemPref = null;

    [SerializeField]
    UnityEngine.TextMesh m_emptyMsg = null;

    Queue m_freeQueue = null;

    protected BattleAreaInfo m_areaInfo;
    protected BattleInfo m_battleInfo;

    bool m_destroyOnBack = false;

    Action m_backCallback;

    [SerializeField]
    GameObject m_equipPref = null;

    [SerializeField]
    GameObject m_standbyPref = null;

    [SerializeField]
    protected UIBattleSelectItem m_newItem = null;

    [SerializeField]
    GameObject m_popupPref = null;

    [SerializeField]
    GameObject m_passcodePref = null;

    [SerializeField]
    GameObject m_staminaPopupPrefab = null;

    protected UnityEngine.Object m_lock;

    public static UIBattleEntryList Create(GameObject prefab, BattleAreaInfo areaInfo, BattleInfo battleInfo, Action backCallback = null)
    {
        var list = Utility.Instantiate<UIBattleEntryList>(prefab);

        list.m_areaInfo = areaInfo;
        list.m_battleInfo = battleInfo;
        list.m_backCallback = backCallback;

        // A screen made through Create is destroyed on Back, while one placed in the scene keeps
        // the false default and is only deactivated.
        list.m_destroyOnBack = true;

        return list;
    }

    /// <summary>
    /// キャッシュ変数を初期化します。
    /// </summary>
    void Awake()
    {
        m_freeQueue = new Queue();
    }

    protected virtual void Start()
    {
        if(m_scrollList != null)
        {
            // Moves the list down by UIScreen.difference.y and grows its viewable height by twice
            // that, so a difference of 40 moves it down 40 and adds 80 to the height.
            m_scrollList.transform.Translate(0.0f, -UIScreen.difference.y, 0.0f);

            m_scrollList.viewableArea = new Vector2(
                m_scrollList.viewableArea.x,
                m_scrollList.viewableArea.y + (UIScreen.difference.y * 2.0f));
        }

        // The default title movie pads the boss area ID to three digits, so ID 7 gives
        // "area_007_list". Kinds 3 and 2 replace it below.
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
        m_layout.SetNumberMovie("_root.kyojin_list_title.rank_counter", m_battleInfo.rank);
        m_layout.SetNumberMovie("_root.kyojin_list_title.material_have_counter", (int)Work.userData.ticketGold);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        // Called once here so the war countdown is set before the first frame. UpdateLWF(0.0f)
        // then applies the number movies with no elapsed time.
        Update();

        m_layout.UpdateLWF(0.0f);

        // The new-room entry is not added to the scroll list, so Clear does not remove it.
        m_newItem.Init(this);
        m_newItem.SetInfo(m_battleInfo, UIBattleSelectItem.ItemType.New);

        Refresh();
    }

    protected virtual void OnEnable()
    {
        if (m_scrollList != null)
        {
            // Each time the screen shows, the list goes back to the top.
            m_scrollList.ScrollTo(0);
        }

        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.BattleEntry));
    }

    void Update()
    {
        if (m_layout.isLoaded && Work.warInfo.isWarfare)
        {
            // Remaining time runs to the final war's end when a final area exists, otherwise to
            // the war's end. For example, 1 day 3 h 20 min left sets the counters to 1, 3 and 20.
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

    public void Back()
    {
        // The callback runs at most once, because clearing it keeps a second Back from calling it
        // again.
        if (m_backCallback != null)
        {
            m_backCallback();
            m_backCallback = null;
        }

        if (m_destroyOnBack)
        {
            TransitionManager.Inst.InitLeaveTransition(gameObject);

            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void Clear()
    {
        Transform parent = transform;

        foreach (UIBattleSelectItem i in m_scrollList)
        {
            // Each item is put back under this screen and cleared before it is destroyed.
            i.trans.parent = parent;
            i.Clear();

            // Items here are destroyed, not pooled, so m_freeQueue stays empty and Refresh always
            // instantiates new ones.
            Destroy(i.gameObject);
        }

        m_scrollList.ClearList(false);
    }

    void Refresh()
    {
        Clear();

        if (m_battleInfo != null)
        {
            foreach (var room in m_battleInfo.roomList)
            {
                // Only rooms that exist, have members and are not ended are listed.
                if (room.roomID <= 0 || room.userNum <= 0 || room.isEnded)
                    continue;

                UIBattleSelectItem item = null;
                if (m_freeQueue.Count > 0)
                {
                    item = m_freeQueue.Dequeue() as UIBattleSelectItem;
                }
                else
                {
                    item = Utility.Instantiate<UIBattleSelectItem>(m_itemPref);
                    item.Init(this);
                }

                // Every item made or reused here gets the Someone type, unlike the New type of
                // m_newItem.
                item.SetInfo(m_battleInfo, UIBattleSelectItem.ItemType.Someone, room);

                m_scrollList.AddItem(item);
            }
        }

        if (m_emptyMsg != null)
        {
            // The empty message shows when no room passed the filter above.
            m_emptyMsg.gameObject.SetActive(m_scrollList.Count == 0);
        }
    }

    public void UnderControl(LWFObjectEx layout)
    {
        layout.control = m_control;
    }

    public void SelectBattle(UIBattleSelectItem item)
    {
        
    }

    public void CreateRoom(UIBattleSelectItem item)
    {
        // Presses are ignored while the shared UIControl does not have control. SelecteRoom checks
        // the same thing.
        if (!m_control.hasControl)
        {
            return;
        }

        // Too little stamina opens the recovery popup instead of going on; the check uses the
        // battle's cost, while joining uses the room's cost.
        if (Work.userData.stamina < item.battleInfo.useStamina)
        {
            UIStRecoveryPopup.Create(m_staminaPopupPrefab);
            return;
        }
        
        OpenPopup(item.battleInfo);
    }

    public void SelecteRoom(UIBattleSelectItem item)
    {
        if (!m_control.hasControl)
        {
            return;
        }

        if (Work.userData.stamina < item.roomInfo.useStamina)
        {
            UIStRecoveryPopup.Create(m_staminaPopupPrefab);
            return;
        }

        // Joining skips the match-mode popup and goes straight to the equip screen with the room
        // as listed.
        CreateEntry(item.battleInfo, item.roomInfo);
    }

    public void EnterPassword(UIBattleSelectItem item)
    {
        if (m_lock != null)
        {
            return;
        }

        // The popup's callback sends the passcode search. On success the result is imported into
        // m_battleInfo and the list is rebuilt.
        var popup = UIBattlePassCodePopup.Create(m_passcodePref, (passcode) =>
        {
            m_lock = ApiCommand.GetMatchRoomList(gameObject, m_battleInfo.bossSelectID, passcode, (result, error) =>
            {
                // CheckRoomError returns null when there is no error, which clears the lock.
                // Otherwise its return value is kept as the lock and Back is passed to it.
                m_lock = Utility.CheckRoomError(result, error, Back);
                if (m_lock == null)
                {
                    m_battleInfo.Import(result);
                    // Each fetched room keeps the passcode used to find it, for use when joining.
                    m_battleInfo.roomList.ForEach(i => i.password = passcode);
                    Refresh();
                }
            });

            LoadingIcon.Add(m_lock);
        }, null);
        // Parented under this screen, so Unity destroys it along with the screen.
        popup.transform.parent = transform;

        // The popup becomes the lock so no second passcode popup opens while it is up.
        m_lock = popup;
    }

    protected virtual void OpenPopup(BattleInfo battleInfo)
    {
        if (m_lock == null)
        {
            var popup = UIBattleEntryPopup.Create(m_popupPref, matchMode =>
                {
                    SelectPopup(battleInfo, matchMode);
                });
            popup.transform.parent = transform;
            // The popup is held as m_lock, so later CreateRoom presses open no second popup while
            // it is set.
            m_lock = popup;
        }
    }

    protected virtual void SelectPopup(BattleInfo battleInfo, int matchMode)
    {
        // ソロバトルの場合.
        BattleRoomInfo roomInfo = new BattleRoomInfo(battleInfo);
        roomInfo.name = Work.userData.name;
        roomInfo.userNum = 1;
        // The match mode from the popup is stored on the new one-player room.
        roomInfo.matchMode = (int)(GameGlobal.MATCH_MODE)matchMode;

        CreateEntry(battleInfo, roomInfo);
    }

    void CreateEntry(BattleInfo battleInfo, BattleRoomInfo roomInfo)
    {
        TransitionManager.Inst.InitLeaveTransition(gameObject);

        // This screen is hidden, not destroyed. UIBattleEntryEquip's Back calls the callback
        // below, which shows it again and rebuilds the room list. An entry failure there also ends
        // in that Back, because roomID -1 fails its Refresh.
        gameObject.SetActive(false);

        var equipPanel = UIBattleEntryEquip.Create(m_equipPref, battleInfo, roomInfo, () =>
        {
            gameObject.SetActive(true);

            Refresh();
        });
    }
}
