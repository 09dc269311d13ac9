/*
 * Shows a popup that either asks the player to confirm joining a battle room or says the room
 * cannot be joined, listing the battle title, owner name, stamina cost, rank and one icon per
 * member slot; in a third mode it offers a choice of two matching methods instead. The two Create
 * overloads instantiate the prefab and set its fields before Start runs. Start fills in default
 * data, loads the LWF layout, wires the buttons and calls Refresh. Confirming or picking a mode
 * clears the close callback before calling Back, so the close callback reports only cancellation
 * or destruction.
 */
using UnityEngine;

//--------------------------------------------------
/// <summary>
/// ルームエントリーポップアップ
/// </summary>
public class UIBattleEntryPopup : MonoBehaviour
{
    //--------------------------------------------------

    /// <summary>
    /// ポップアップ種類
    /// </summary>
    public enum PopupType
    {
        EntryCheck = 0,     // 参加確認
        EntryNG = 1,        // 参加不可
        MatchMode = 2,      // マッチング方法選択
    }

    //--------------------------------------------------

    [SerializeField] protected LWFObjectEx m_layout;            // ルームデフォルトレイアウト
    /// <summary>
    /// Create always overwrites this serialized value, so the Inspector setting matters only when
    /// the popup is placed in a scene without Create.
    /// </summary>
    [SerializeField] protected PopupType m_type;              // ポップアップ種類

    // 
    private BattleInfo m_battleInfo;
    private BattleRoomInfo m_roomInfo;
    /// <summary>
    /// Only Create sets this to true; otherwise it stays false and Back hides the object instead of
    /// destroying it.
    /// </summary>
    private bool m_destroyOnBack;
    private System.Action m_checkCallback;
    /// <summary>
    /// This runs at most once, because each caller nulls it right after invoking it. OnEntryBattle
    /// and OnSelectMode null it before closing.
    /// </summary>
    private System.Action m_closeCallback;
    private System.Action<int> m_matchCallback;

    //--------------------------------------------------

    /// <summary>
    /// プレハブからエントリーポップアップを生成
    /// </summary>
    static public UIBattleEntryPopup Create(
        GameObject prefab,
        BattleInfo battleInfo, BattleRoomInfo roomInfo, PopupType type,
        System.Action checkCallback = null, System.Action closeCallback = null)
    {
        UIBattleEntryPopup popup = Utility.Instantiate<UIBattleEntryPopup>(prefab);

        popup.m_battleInfo = battleInfo;
        popup.m_roomInfo = roomInfo;
        popup.m_type = type;
        popup.m_checkCallback = checkCallback;
        popup.m_closeCallback = closeCallback;
        popup.m_destroyOnBack = true;

        return popup;
    }

    /// <summary>
    /// プレハブからマッチング方法選択ポップアップを生成
    /// </summary>
    static public UIBattleEntryPopup Create(
        GameObject prefab,
        System.Action<int> matchCallback = null, System.Action closeCallback = null)
    {
        UIBattleEntryPopup popup = Utility.Instantiate<UIBattleEntryPopup>(prefab);

        // This overload leaves m_battleInfo and m_roomInfo null. Start replaces them with
        // defaults, and Refresh returns before reading them in MatchMode.
        popup.m_type = PopupType.MatchMode;
        popup.m_matchCallback = matchCallback;
        popup.m_closeCallback = closeCallback;
        popup.m_destroyOnBack = true;

        return popup;
    }

    //--------------------------------------------------

    void Awake()
    {
	}

    void Start()
    {
        if (m_battleInfo == null)
        {
            // Defaults let Refresh read names and numbers without null checks when a popup is
            // created without battle data.
            m_battleInfo = new BattleInfo();
        }

        if (m_roomInfo == null)
        {
            // The default room has the current user as owner name and a user count of one.
            m_roomInfo = new BattleRoomInfo(m_battleInfo);
            m_roomInfo.name = Work.userData.name;
            m_roomInfo.userNum = 1;
        }

        m_layout.Load(m_layout.lwfName);

        // Shifting the root movie by minus half its size centres the layout on this object; for a
        // 640x960 layout the shift is (-320, -480).
        m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        // All four handlers are registered whatever the type. Which buttons can actually be
        // pressed depends on the frame Refresh plays.
        m_layout.AddButtonReleaseHandler("in_hit_btn_ok", OnEntryBattle);
        m_layout.AddButtonReleaseHandler("in_hit_btn_close", Back);
        m_layout.AddButtonReleaseHandler("in_hit_btn_anyone", () => OnSelectMode(0));
        m_layout.AddButtonReleaseHandler("in_hit_btn_friend", () => OnSelectMode(1));

        m_layout.GotoAndPlayMovie("_root", "in");

        Refresh();
    }

    void OnDestroy()
    {
        // This covers destruction from outside, so the caller still hears that the popup closed if
        // Back never ran.
        if (m_closeCallback != null)
        {
            m_closeCallback();
            m_closeCallback = null;
        }
    }

    /// <summary>
    /// 表示用情報を反映
    /// </summary>
    protected virtual void Refresh()
    {
        if (m_type == PopupType.MatchMode)
        {
            m_layout.GotoAndPlayMovie("kyojin_popup", "check3");
            return;
        }

        // EntryCheck plays frame "check2" and EntryNG plays "check1".
        m_layout.GotoAndPlayMovie("kyojin_popup", m_type == PopupType.EntryCheck ? "check2" : "check1");
		m_layout.SetText("txt_battle_title", m_battleInfo.name);
		m_layout.SetText("txt_name", m_roomInfo.name);
		m_layout.SetNumberMovie("_root.kyojin_popup.pay_st", m_roomInfo.useStamina);
        m_layout.SetNumberMovie("_root.kyojin_popup.rank_counter", m_battleInfo.rank);
        // Slots are filled in order: friends first, then followers, then other users up to
        // userNum, then empty. With userMax 4, friendNum 1, followNum 1 and userNum 3 the slots
        // are friend, follower, nora, none.
        for (int i = 0; i < m_roomInfo.userMax; ++i)
        {
            string join = "join_none";
            if (i < m_roomInfo.friendNum)
            {
                join = "join_friend";
            }
            else if (i < m_roomInfo.friendNum + m_roomInfo.followNum)
            {
                join = "join_follower";
            }
            else if (i < m_roomInfo.userNum)
            {
                join = "join_nora";
            }
            // The zero-padded format yields names starting at "join_icn_01" for the first slot.
            m_layout.GotoAndPlayMovie(string.Format("join_icn_{0:D02}", (i + 1)), join);
        }
    }

    //--------------------------------------------------

    private void OnEntryBattle()
    {
        // Clearing first stops Back from reporting a cancel after the player confirmed.
        m_closeCallback = null;

        if (m_checkCallback != null)
        {
            m_checkCallback();
            m_checkCallback = null;
        }

		Back ();
    }

    /// <summary>
    /// マッチング方法選択
    /// </summary>
    private void OnSelectMode(int matchMode)
    {
        m_closeCallback = null;

        if (m_matchCallback != null)
        {
            m_matchCallback(matchMode);
            m_matchCallback = null;
        }

        Back();
    }
	
	/// <summary>
	/// Closes exactly like the close button; the signature matches an LWF movie and button handler.
	/// </summary>
	private void OnStepEnd(LWF.Movie movie, LWF.Button button)
	{
		Back();
	}

	public virtual void Back()
	{
		if (m_closeCallback != null)
		{
			m_closeCallback();
			m_closeCallback = null;
		}

		// Popups built by Create are destroyed, which also triggers OnDestroy; a scene-placed
		// popup is only hidden, so it can be shown again.
		if (m_destroyOnBack)
		{
			Object.Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
