/*
 * Lists the player's followed members so one can be picked for a rescue, and reports the choice
 * through the back callback. Start loads the layout and calls Refresh, which sorts Work.follows
 * and fills the scroll list with recycled or new UIBattleRescueMemberItem rows. A row's button
 * calls SelectMember, which passes the member on and then leaves through Back; leaving without a
 * choice passes null instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBattleRescueMember : MonoBehaviour
{
    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    protected UIScrollList m_scrollList;
    [SerializeField]
    protected UIControl m_control;
    [SerializeField]
    private GameObject m_itemPref;
    [SerializeField]
    private TextMesh m_emptyMsg;

    private Queue m_freeQueue;
    /// <summary>
    /// Set only by Create; when false, Back hides rather than destroys the screen.
    /// </summary>
    private bool m_destroyOnBack;
    private Action<MemberData> m_backCallback;

    private UnityEngine.Object m_lock;

    public static UIBattleRescueMember Create(GameObject prefab, Action<MemberData> backCallback = null)
    {
        var instance = Utility.Instantiate<UIBattleRescueMember>(prefab);
        instance.m_backCallback = backCallback;
        instance.m_destroyOnBack = true;
        return instance;
    }

    private void Awake()
    {
        m_freeQueue = new Queue();
    }

    protected virtual void Start()
    {
        //上下にはみ出る分のスクロールを増やす(下は無制限スクロールと取りあう)
        if (m_scrollList != null)
        {
            m_scrollList.transform.Translate(0, -UIScreen.difference.y, 0);
            m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y * 2);
        }

        //大枠のレイアウトを表示する
        m_layout.Load(m_layout.lwfName, false);
        m_layout.GotoAndPlayMovie("kyojin_list_title", "rescue_list", false);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        m_layout.UpdateLWF(0, int.MinValue, int.MinValue, false, false);

        Refresh();
    }

    void OnEnable()
    {
        // マーキーの更新
        MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.BossList));
    }
    public void Back()
    {
        TransitionManager.Inst.InitLeaveTransition(gameObject, true);

        if (m_backCallback != null)
        {
            m_backCallback(null);
            m_backCallback = null;
        }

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
        // Rows go back under this screen and into m_freeQueue before ClearList empties the list,
        // so Refresh can reuse them.
        foreach (UIBattleRescueMemberItem item in m_scrollList)
        {
            item.trans.parent = parent;
            item.Clear();
            m_freeQueue.Enqueue(item);
        }
        m_scrollList.ClearList(false);
    }


    protected void Refresh()
    {
        Clear();

        List<MemberData> rescueablList = Work.follows.ToList();

        // Sorted by nextHelpLast ascending, ties broken by level descending: with equal
        // nextHelpLast, a level 20 member comes before a level 10 member.
        rescueablList.Sort((x, y) => x.nextHelpLast.CompareTo(y.nextHelpLast) == 0 ? y.level - x.level : x.nextHelpLast.CompareTo(y.nextHelpLast));

        foreach (var memberData in rescueablList)
        {
            UIBattleRescueMemberItem item = null;
            if (0 < m_freeQueue.Count)
            {
                item = m_freeQueue.Dequeue() as UIBattleRescueMemberItem;
            }
            else
            {
                item = Utility.Instantiate<UIBattleRescueMemberItem>(m_itemPref);
                // Only new rows are initialised; Init wires their button to SelectMember on this
                // screen.
                item.Init(this, m_control);
            }

            item.SetPlayerInfo(memberData);
            m_scrollList.AddItem(item);
        }

        // The empty message shows only when Work.follows gave no rows.
        if (m_emptyMsg != null) m_emptyMsg.gameObject.SetActive(m_scrollList.Count == 0);
    }

    public void UnderControl(LWFObjectEx layout)
    {
        layout.control = m_control;
    }


    // メンバー選択時に呼び出される
    public virtual void SelectMember(UIBattleRescueMemberItem item)
    {
        if (!m_control.hasControl)
        {
            return;
        }

        // The callback is cleared after delivering the member, so the Back call below does not
        // also pass it null.
        if (m_backCallback != null)
        {
            m_backCallback(item.memberData);
            m_backCallback = null;
        }

        Back();

    }
}
