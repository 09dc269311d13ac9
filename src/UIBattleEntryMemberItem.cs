/*
 * Shows one participant of a battle room: name, comment, level, life, combined stats, follower
 * count, relationship tags, alert state and avatar. Init loads the layout once, sizes the list
 * item from it, and hands the layout to the observer's control; Clear resets it to an empty npc
 * look; SetPlayerInfo shows or hides the item and fills it through SetRoomInfoMember. Profile
 * opens the profile for the shown player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleEntryMemberItem : UIListItem
{
    [SerializeField]
    LWFObjectEx m_layout = null;

    BtPlayerData m_playerData = null;

    [SerializeField]
    AvatarThumbnail m_thumb = null;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init(IBattleBossList observer, UIControl control)
    {
        // A loaded layout means Init already ran, so later calls do not reload it or register it
        // again.
        if (m_layout.isLoaded)
        {
            return;
        }

        m_layout.Load(m_layout.lwfName);
        m_layout.interactiveInView = true;

        Clear();

        // The item takes the layout's size so the scroll list can place it.
        width = m_layout.lwf.width;
        height = m_layout.lwf.height;

        observer.UnderControl(m_layout);
    }

    /// <summary>
    /// UIを初期状態に戻します。
    /// </summary>
    public void Clear()
    {
        if (m_layout.isLoaded)
        {
            m_layout.GotoAndPlayMovie("kyojin_join_list_item", "npc");
            m_layout.SetText("txt_name", string.Empty);
            m_layout.SetText("txt_comment", string.Empty);
            m_layout.GotoAndPlayMovie("lv_counter", "digit_yoko");
            m_layout.GotoAndPlayMovie("hp_counter", "digit_yoko");
            m_layout.GotoAndPlayMovie("attack_counter", "digit_yoko");
            m_layout.GotoAndPlayMovie("follower_counter", "digit_yoko");
            m_layout.GotoAndPlayMovie("friend_foiiow_tag1", "invisible");
            m_layout.GotoAndPlayMovie("friend_foiiow_tag2", "invisible");
            m_layout.GotoAndPlayMovie("icn_alert_base", "wait");
            m_thumb.gameObject.SetActive(false);
        }

        // Reset even when the layout is not loaded, so the next SetPlayerInfo with any player
        // redraws.
        m_playerData = null;
    }

    public void SetPlayerInfo(BtPlayerData playerData)
    {
        // The same reference skips the redraw; null hides the item and leaves the old display in
        // place.
        if (m_playerData == playerData)
        {
            return;
        }

        m_playerData = playerData;

        gameObject.SetActive(!(m_playerData == null));
        if (m_playerData == null)
        {
            return;
        }

        SetRoomInfoMember();
    }

    private void SetRoomInfoMember()
    {
        m_layout.GotoAndPlayMovie("kyojin_join_list_item", (m_playerData.isMe) ? "my_pc" : "pc");
        m_layout.SetText("txt_name", m_playerData.name, false);
        m_layout.SetText("txt_comment", m_playerData.comment, false);

        // The attack counter shows offense, defense and maximum life added together; 120, 80 and
        // 300 show 500.
        int offense = m_playerData.offense + m_playerData.defense + m_playerData.lifeMax;

        m_layout.SetNumberMovie("_root.kyojin_join_list_item.lv_counter", m_playerData.level, false);
        m_layout.SetNumberMovie("_root.kyojin_join_list_item.hp_counter", m_playerData.life, false);
        m_layout.SetNumberMovie("_root.kyojin_join_list_item.attack_counter", offense, false);
        m_layout.SetNumberMovie("_root.kyojin_join_list_item.follower_counter", m_playerData.followerCount, false);

        // Up to two tags fill the slots in order, friend first, then the follow relation. A friend
        // who is also a mutual follow gets friend and w_follow; a follower only gets follower and
        // an invisible second tag.
        Queue<string> follow = new Queue<string>();
        if (m_playerData.isFriend)
        {
            follow.Enqueue("friend");
        }

        if (m_playerData.isFollow)
        {
            follow.Enqueue(m_playerData.isFollower ? "w_follow" : "follow");
        }
        else if (m_playerData.isFollower)
        {
            follow.Enqueue("follower");
        }

        m_layout.GotoAndPlayMovie("friend_foiiow_tag1", (follow.Count > 0) ? follow.Dequeue() : "invisible");
        m_layout.GotoAndPlayMovie("friend_foiiow_tag2", (follow.Count > 0) ? follow.Dequeue() : "invisible");
        // Any non-zero phaseStatus shows the sally icon; zero shows wait.
        m_layout.GotoAndPlayMovie("icn_alert_base", (m_playerData.phaseStatus != 0) ? "sally" : "wait");

        m_thumb.SetContext(m_playerData.style);
        m_thumb.gameObject.SetActive(true);
    }

    void Profile()
    {
        if (m_playerData != null)
        {
			// The profile is opened from a MemberData built only from the user id.
			MemberData member = new MemberData(m_playerData.userID);
            UserProfile.Create(member, null);
        }
    }
}
