/*
 * Draws one member row with a rescue button for two screens: the rescue member list and the
 * entry-equip screen. Each Init overload loads the layout once, wires the button to its screen's
 * SelectMember and records which screen owns the row; Reset then puts the layout in its blank
 * state. SetPlayerInfo fills the name, counters, tags and thumbnail. For a rescue-list member who
 * cannot help yet it also enables Update, which shows the waiting time each frame until the member
 * can help again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIBattleRescueMemberItem : UIListItem
{
    //-------------------------------------------------------------------------
    // [SerializeField]
    //-------------------------------------------------------------------------

    [SerializeField]
    private LWFObjectEx m_layout;
    private MemberData m_memberData;
    [SerializeField]
    private AvatarThumbnail m_thumb;
    private enum Type
    {
        MemberList,
        MemberChoice
    }
    /// <summary>
    /// Chosen by the Init overload; decides the button frame in SetRoomInfoMember and whether
    /// Update does anything.
    /// </summary>
    private Type m_type;

    //-------------------------------------------------------------------------
    // プロパティ
    //-------------------------------------------------------------------------

    public MemberData memberData { get { return m_memberData; } }

    //-------------------------------------------------------------------------
    // 公開メソッド
    //-------------------------------------------------------------------------

    // Awakeを待つ
    protected override void Awake()
    {
        base.Awake();
        // Update stays off until SetRoomInfoMember finds a member who cannot help yet.
        enabled = false;
    }


    // UIBattleRescueMember専用の初期化処理
    public void Init(UIBattleRescueMember observer, UIControl control)
    {
        // A loaded layout means Init already ran, so a reused row returns here and its button
        // handler is not added a second time.
        if (m_layout.isLoaded)
        {
            return;
        }

        m_type = Type.MemberList;

        m_layout.Load(m_layout.lwfName, false);
        m_layout.interactiveInView = true;

        width = m_layout.lwf.width;
        height = m_layout.lwf.height;

        observer.UnderControl(m_layout);

        m_layout.AddButtonReleaseHandler("in_hit_btn_rescue", () => observer.SelectMember(this));

        // Puts the row into its blank state before any member is set.
        Reset();
    }

    // UIBattleEntryEquip専用の初期化処理
    public void Init(UIBattleEntryEquip observer, UIControl control)
    {
        if (m_layout.isLoaded)
        {
            return;
        }

        m_type = Type.MemberChoice;

        m_layout.Load(m_layout.lwfName, false);
        m_layout.interactiveInView = true;

        width = m_layout.lwf.width;
        height = m_layout.lwf.height;

        observer.UnderControl(m_layout);

        m_layout.AddButtonReleaseHandler("in_hit_btn_rescue", () => observer.SelectMember(this));

        Reset();
    }


    //　Initの中身を切り出したもの
    public void Reset()
    {
        if (!m_layout.isLoaded)
        {
            return;
        }

        m_layout.GotoAndPlayMovie("kyojin_join_list_item", "rescue_list", false);

        m_layout.GotoAndPlayMovie("btn_rescue_set", "rescue", false);

        m_layout.GotoAndPlayMovie("attack_counter", "digit_yoko", false);
        m_layout.GotoAndPlayMovie("lv_counter", "digit_yoko", false);

        m_layout.SetText("txt_name", string.Empty);

        m_thumb.gameObject.SetActive(false);

        // Clearing the member lets the next SetPlayerInfo pass its same-member check.
        m_memberData = null;
    }

    public void Clear()
    {
        gameObject.SetActive(false);
    }

    // メンバーのデータをセット
    public void SetPlayerInfo(MemberData memberData)
    {
        // Passing the member already shown does nothing; null hides the row.
        if (m_memberData == memberData)
        {
            return;
        }

        m_memberData = memberData;

        gameObject.SetActive(m_memberData == null ? false : true);

        if (m_memberData == null)
        {
            return;
        }
        SetRoomInfoMember();
    }

    // ルーム情報をセットする（参加者）
    private void SetRoomInfoMember()
    {
        m_layout.SetText("txt_name", m_memberData.name, false);
        m_layout.SetText("txt_comment", m_memberData.comment, false);
        m_layout.SetText("txt_next_time", string.Empty);

        // Sum shown in the attack counter: offense 100, defense 80 and lifeMax 500 show 680.
        int parameter = m_memberData.offense + m_memberData.defense + m_memberData.lifeMax;

        m_layout.SetNumberMovie("_root.kyojin_join_list_item.lv_counter", m_memberData.level, false);
        m_layout.SetNumberMovie("_root.kyojin_join_list_item.attack_counter", parameter, false);
        m_layout.SetNumberMovie("_root.kyojin_join_list_item.follower_counter", m_memberData.followerCount, false);
        // Tags fill the two slots in order: friend and follow give friend then follow; follow
        // alone gives follow then invisible; neither leaves both invisible.
        Queue<string> tag = new Queue<string>();
        if (m_memberData.isFriend)
        {
            tag.Enqueue("friend");
        }
        if (m_memberData.isFollow)
        {
            tag.Enqueue("follow");
        }
        m_layout.GotoAndPlayMovie("friend_foiiow_tag1", tag.Count > 0 ? tag.Dequeue() : "invisible", false);
        m_layout.GotoAndPlayMovie("friend_foiiow_tag2", tag.Count > 0 ? tag.Dequeue() : "invisible", false);

        m_thumb.SetContext(m_memberData.style);
        m_thumb.gameObject.SetActive(true);

        switch (m_type)
        {
            case Type.MemberList:
                // The button switches to its waiting frame and Update is enabled to show the time
                // left until canHelp turns true.
                if (!m_memberData.canHelp)
                {
                    m_layout.GotoAndPlayMovie("btn_rescue_set", "rescue_off_time", false);
                    enabled = true;
                }
                break;

            case Type.MemberChoice:
                m_layout.GotoAndPlayMovie("btn_rescue_set", "cancel", false);
                break;
        }
    }

    //-------------------------------------------------------------------------
    // コールバック
    //-------------------------------------------------------------------------

    private void Update()
    {
        if (m_layout.isLoaded && m_memberData != null  && (m_type == Type.MemberList))
        {
            // Once the member can help, the button returns to its rescue frame and Update switches
            // itself off.
            if (m_memberData.canHelp)
            {
                m_layout.GotoAndPlayMovie("btn_rescue_set", "rescue", false);
                enabled = false;
            }
            else
            {
                // The span is added to DateTime(0) so it can be formatted as a clock: 1 hour 5
                // minutes shows "01:05".
                string timeText = new DateTime(0).Add(m_memberData.nextHelpLast).ToString("HH:mm");
                m_layout.SetText("txt_next_time", timeText);
            }
        }
    }

    private void Profile()
    {
        if (m_memberData != null)
        {
            UserProfile.Create(m_memberData, null);
        }
    }

}
