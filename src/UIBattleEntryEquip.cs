/*
 * Lets the player choose an equipment deck before joining a boss battle, then hands over to the
 * standby screen. Start builds the title, the pass code panel, and either the battle item or a
 * rescue member slot, then fills the scroll list with one panel per equip deck and scrolls to the
 * current deck. OnComplete sends a style change only when the shown deck differs from m_iSet, then
 * OnStandby hides this screen and opens standby, whose callbacks show it again or, through
 * OnErrorBack, mark the room as failed. Refresh goes Back whenever the room info no longer
 * describes a usable room.
 */
using UnityEngine;
using System;

public class UIBattleEntryEquip : MonoBehaviour, IBattleBossList
{
    [SerializeField]
    LWFObjectEx m_layout = null;

    [SerializeField]
    LWFObjectEx m_button = null;

    [SerializeField]
    LWFObjectEx m_posMarker = null;

    [SerializeField]
    UIScrollList m_scrollList = null;

    [SerializeField]
    UIControl m_control = null;

    [SerializeField]
    GameObject m_equipPanelPref = null;

    [SerializeField]
    GameObject m_passcodePref = null;

    [SerializeField]
    GameObject m_rescuePref = null;

    [SerializeField]
    LWFObjectEx m_keywordPanel = null;

    [SerializeField]
    UIBattleSelectItem m_entryItem = null;

    [SerializeField]
    UIBattleRescueMemberItem m_rescueUser = null;

    /// <summary>
    /// Index into Work.equipDecks of the deck currently set; deckNo is one-based, so deckNo 3 gives
    /// index 2.
    /// </summary>
    int m_iSet = 0;

    BattleInfo m_battleInfo = null;

    BattleRoomInfo m_roomInfo = null;

    bool m_destroyOnBack = false;

    Action m_backCallback = null;

    [SerializeField]
    GameObject m_standbyPref = null;

    /// <summary>
    /// Holds the open popup or the pending style request; EnterPassword and SelectMember return at
    /// once while it is set.
    /// </summary>
    UnityEngine.Object m_lock;

    public static UIBattleEntryEquip Create(GameObject prefab, BattleInfo battleInfo, BattleRoomInfo roomInfo, Action backCallback = null)
    {
        var battle = Utility.Instantiate<UIBattleEntryEquip>(prefab);

        battle.m_battleInfo = battleInfo;
        battle.m_roomInfo = roomInfo;

        battle.m_backCallback = backCallback;

        battle.m_destroyOnBack = true;

        return battle;
    }

    void Awake()
    {
        // Paired with RemoveAlertLock in OnDestroy, so the header lock lasts for the whole life of
        // this object.
        HomeHeader.AddAlertLock(this);
    }

    void Start()
    {
        if (m_battleInfo == null)
        {
            m_battleInfo = new BattleInfo();
        }

        if (m_roomInfo == null)
        {
            // ソロバトルの場合.
            m_roomInfo = new BattleRoomInfo(m_battleInfo);
            m_roomInfo.name = Work.userData.name;
            m_roomInfo.userNum = 1;
        }

        // Rescue mode needs room id 0 and at least one followed user; it swaps the battle item for
        // the rescue member slot.
        bool rescue = (m_roomInfo.roomID == 0 && Work.follows.Count > 0);

        m_layout.Load(m_layout.lwfName);
        m_layout.GotoAndPlayMovie("kyojin_list_title", rescue ? "arms_rescue" : "arms_prepar");
        m_button.Load(m_button.lwfName);
        m_button.GotoAndPlayMovie("kyojin_list_title", "arms_prepar");

        m_button.AddButtonReleaseHandler("in_hit_btn_complet", OnComplete);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        if (m_keywordPanel != null)
        {
            m_keywordPanel.Load(m_keywordPanel.lwfName);
            m_keywordPanel.AddButtonReleaseHandler("in_hit_battle_password_search", () => EnterPassword(null));
            m_keywordPanel.AddButtonReleaseHandler("in_hit_battle_password", () => EnterPassword(null));
            RefreshPasscode();
        }

        m_posMarker.Load(m_posMarker.lwfName);
        // The marker's root movie is moved by half its size to centre it; a 200 by 40 layout moves
        // by (-100, -20).
        m_posMarker.lwf.rootMovie.Move(m_posMarker.lwf.width * -0.5f, m_posMarker.lwf.height * -0.5f);

        if (m_entryItem != null)
        {
            m_entryItem.gameObject.SetActive(!rescue);
            if (!rescue)
            {
                m_entryItem.Init(this);
                m_entryItem.SetInfo(m_battleInfo, UIBattleSelectItem.ItemType.Open, m_roomInfo);
            }
        }

        if (m_rescueUser != null)
        {
            m_rescueUser.gameObject.SetActive(rescue);
            if (rescue)
            {
                m_rescueUser.Init(this, m_control);
            }
        }

        InitEquipPanel();
    }

    void OnDestroy()
    {
        HomeHeader.RemoveAlertLock(this);
    }

    void LateUpdate()
    {
        UpdateMarker();
    }

    void InitEquipPanel()
    {
        foreach (var i in Work.equipDecks)
        {
            var equipPanel = Utility.Instantiate<UIEquipPanel>(m_equipPanelPref);
            equipPanel.Init(null, null);
            equipPanel.equipDeck = i;
            equipPanel.gameObject.SetActive(true);
            m_scrollList.AddItem(equipPanel);
        }

        // Panels were added in Work.equipDecks order, so the one-based deckNo minus one is the
        // matching scroll index.
        m_iSet = Work.equip.deckNo - 1;
        m_scrollList.ScrollToIndex(m_iSet, 0f);

        // Refresh can call Back at once if the room is already unusable.
        Refresh();
    }

    /// <summary>
    /// Runs every LateUpdate; marker names use one-based two-digit numbers. With 4 decks and index
    /// 0 current, pos_marker_01 is active, 02 to 04 inactive, the left flip button hidden and the
    /// right one shown.
    /// </summary>
    void UpdateMarker()
    {
        if (Work.equip == null)
        {
            return;
        }

        int i = m_scrollList.Current;

        for (int index = 0; index < Work.equipDecks.Length; ++index)
        {
            m_posMarker.GotoAndPlayMovie(
                string.Format("pos_marker_{0:D2}", index + 1),
                (i == index) ? "active" : "inactive");
        }

        m_posMarker.GotoAndPlayMovie("flip_btn_l", (i > 0 ? "visible" : "invisible"));
        m_posMarker.GotoAndPlayMovie("flip_btn_r", (i < Work.equipDecks.Length - 1 ? "visible" : "invisible"));
    }

    /// <summary>
    /// The leave transition only runs when the object is destroyed; a merely deactivated screen
    /// skips it.
    /// </summary>
    public void Back()
    {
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

    void Refresh()
    {
        // A negative room id, set by OnErrorBack, no members, or an ended room all send the player
        // back.
        if (m_roomInfo.roomID < 0 || m_roomInfo.userNum <= 0 || m_roomInfo.isEnded)
        {
            Back();
        }
    }

    void RefreshPasscode()
    {
        if (m_keywordPanel == null) return;

        if (string.IsNullOrEmpty(m_roomInfo.password))
        {
            m_keywordPanel.GotoAndPlayMovie("edge_password_board", "unlock");
        }
        else
        {
            m_keywordPanel.GotoAndPlayMovie("edge_password_board", "lock");
            m_keywordPanel.SetText("txt_battle_password", m_roomInfo.password);
        }

        // The pass code panel is shown only when the room id is 0.
        m_keywordPanel.gameObject.SetActive(m_roomInfo.roomID == 0);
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
    }

    public void SelecteRoom(UIBattleSelectItem item)
    {
    }

    public void EnterPassword(UIBattleSelectItem item)
    {
        if (m_lock != null)
        {
            return;
        }

		m_lock = UIBattlePassCodePopup.Create(m_passcodePref, (passcode) =>
		{
            // A pass code entered from an item refreshes that item; a null item, as from the
            // keyword panel buttons, refreshes the panel.
            m_roomInfo.password = passcode;
            if (item != null)
                item.Refresh();
            else
                RefreshPasscode();
        });
    }

    public void SelectMember(UIBattleRescueMemberItem item)
    {
        if (m_lock != null)
        {
            return;
        }

        // Tapping while a helper is chosen removes the helper instead of opening the picker.
        if (m_roomInfo.helpMember != null)
        {
            m_roomInfo.helpMember = null;
            item.Reset();
            return;
        }

        m_lock = UIBattleRescueMember.Create(m_rescuePref, (MemberData member) =>
        {
            m_roomInfo.helpMember = member;
            item.SetPlayerInfo(member);
        });
    }

    void OnComplete()
    {
        // m_scrollList.Current is the deck the player is looking at; it is compared with the deck
        // last set.
        int iSet = m_scrollList.Current;
        if (m_iSet != iSet)
        {
            // スタイル設定.
            m_lock = ApiCommand.SetStyle(gameObject, Work.equipDecks[iSet].deckNo, (result, error) =>
            {
                // On failure m_iSet stays unchanged and this screen remains, so the player can try
                // again.
                if (result != null && error == null)
                {
                    Work.Import(result);
                    Work.SetEquipDeck(Work.equipDecks[iSet].deckNo);
                    m_iSet = iSet;

                    OnStandby();
                }
            });

            LoadingIcon.Add(m_lock);
        }
        else
        {
            OnStandby();
        }
    }

    void OnStandby()
    {
		TransitionManager.Inst.InitLeaveTransition(gameObject);

        gameObject.SetActive(false);

        var entryStandby = UIBattleEntryStanby.Create(
            m_standbyPref,
            m_battleInfo, m_roomInfo, 
            () =>
            {
                gameObject.SetActive(true);

                Refresh();
            },
            OnErrorBack);
    }

    /// <summary>
    /// 参戦失敗
    /// </summary>
    void OnErrorBack() {
		// Battle kind 2 or the battle tutorial returns straight to the main menu scene instead of
		// this screen.
		if (m_battleInfo.kind == 2 || Work.battleData.battleTutorialFlag)
		{
			SceneManager.Load("MainMenu");
			return;
		}

        // Room id -1 makes the following Refresh call Back.
        m_roomInfo.roomID = -1;
        gameObject.SetActive(true);
        Refresh();
    }
}
