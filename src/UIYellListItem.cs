/*
 * Renders one yell entry in a list. SetYell loads the LWF layout, takes the item size from it,
 * fills in the name, message and time, and wires the reply, delete and avatar buttons to the
 * owning UIYellList or the profile window. Refresh sets up to two relationship tags from the
 * yell's friend and follow flags, and it runs again from OnEnable.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;
using LWF;


public class UIYellListItem : UIListItem
{
	private const string kBaseMc	= "_root.comment_history_item";

	[SerializeField] private LWFObjectEx		m_layout;
	[SerializeField] private AvatarThumbnail	m_avatarThumb;

	private YellData		m_yell;

	// 初期化するまでOnEnableしない
	private void OnEnable()
	{
		Refresh();
	}

	// コメントバイトを初期化
	public void SetYell( YellData data, UIYellList observer, UIControl control )
	{
		// A second call is refused, so buttons are not registered twice and the first data stays.
		if ( m_yell != null )
		{
			Debug.LogWarning( "YellListItem already init." );
			return;
		}

		m_yell = data;

		// 画面読み込み
		m_layout.Load( m_layout.lwfName );

		// サイズ取得
		width	= m_layout.lwf.width;
		height	= m_layout.lwf.height;

		// 自分のコメントなら削除表示
		m_layout.GotoAndPlayMovie( kBaseMc, ( m_yell.user.isMe ) ? "delete" : "normal", false );

		// 返信ボタンのセット
		m_layout.AddButtonReleaseHandler( "in_hit_btn_reply", () => observer.Reply( data ) );
		// 削除ボタンのセット
		m_layout.AddButtonReleaseHandler( "in_hit_btn_delete", () => observer.Delete( this, data ) );

		// 返信権を持ってる人の投稿なら返信マーク表示
		bool isBuilder = ( data.receiverID == Work.userData.userID ) && ( data.userID != Work.userData.userID );
		// The mark is on only when the yell was addressed to the current user by someone else,
		// meaning receiverID equals the own userID and userID differs.
		m_layout.GotoAndPlayMovie( "btn_reply", ( isBuilder ) ? "on" : "off", false );

		m_layout.SetText( "txt_name", NgWord.mask( data.user.name, NgWord.MatchType.NAME, true, true ) );
		m_layout.SetText( "txt_comment", NgWord.mask( data.message, NgWord.MatchType.CHAT, false, true ) );

		string time = data.date.ToString( Lang.Get( Lang.System.DateTimeFormat ) );
		m_layout.SetText( "txt_time_arise", time );

		Refresh();

		// アバター設定
		m_avatarThumb.SetContext( data.user.style );
		// アバターを押すとプロフィールウィンドウ展開
		m_layout.AddButtonReleaseHandler( "in_hit_btn_avt_img", Profile );
	}

	private void Refresh()
	{
		// OnEnable can fire before SetYell while m_yell is still null, and this check keeps
		// Refresh out until SetYell has loaded the layout.
		if ( !m_layout.isLoaded )
		{
			return;
		}

		Queue<string> list = new Queue<string>();

		// 相互フォローなら両方表示
		if ( m_yell.isFriend )
		{
			list.Enqueue( "friend" );
		}
		if ( m_yell.isFollow )
		{
			list.Enqueue( ( m_yell.isFollower ) ? "w_follow" : "follow" );
		}
		else
		if ( m_yell.isFollower )
		{
			list.Enqueue( "follower" );
		}
		// Queued labels fill tag1 and then tag2, and any empty slot plays invisible. For example,
		// friend plus follower without follow gives friend and then follower.
		m_layout.GotoAndPlayMovie( "_root.comment_history_item.friend_foiiow_tag1", ( list.Count > 0 ) ? list.Dequeue() : "invisible", false );
		m_layout.GotoAndPlayMovie( "_root.comment_history_item.friend_foiiow_tag2", ( list.Count > 0 ) ? list.Dequeue() : "invisible", false );
	}


	// エール送信者のプロフィールを見る
	private void Profile()
	{
		UserProfile.Create( m_yell.user );
	}
}
