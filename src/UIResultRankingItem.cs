/*
 * One row of the ranking list. Init loads the layout once and takes its size; SetData fills the
 * rank, score, name, finish-blow icon, avatar and up to two tags.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIResultRankingItem : UIListItem
{
	[SerializeField]
	private LWFObjectEx m_layout;

	[SerializeField]
	private AvatarThumbnail m_avatarThumb;
	
	public void Init( UIControl control )
	{
		// Calling again after loading changes nothing, so the first size is kept.
		if(m_layout.isLoaded)
			return;
		
		m_layout.Load(m_layout.lwfName);
		width = m_layout.lwf.width;
		height = m_layout.lwf.height;
		
		m_layout.interactiveInView = true;

		gameObject.SetActive(true);	// アバター追加される時SetContextされるのでtrueにする
	}
	
	public void Clear()
	{
		// Clears the name and both tag slots so nothing from earlier data remains.
		m_layout.SetText( "txt_pc_name", string.Empty );
		m_layout.GotoAndPlayMovie( "friend_foiiow_tag1", "invisible" );
		m_layout.GotoAndPlayMovie( "friend_foiiow_tag2", "invisible" );
	}
	
	public void SetData( ResultRankingData data )
	{
		// With null data or no user, the row is left as it was.
		if(data == null || data.user == null)
			return;
		
		Clear();
		// Ranks 1 to 3 use dedicated "rankN" labels; higher ranks are drawn as digits.
		if( data.rank < 4 )
			m_layout.GotoAndPlayMovie( "_root.result_ranking_item.ranking_counter", string.Format( "rank{0}", data.rank ) );
		else
			m_layout.SetNumberMovie( "_root.result_ranking_item.ranking_counter", data.rank );
		
		m_layout.SetNumberMovie( "_root.result_ranking_item.rank_total_pt", data.score);
		m_layout.SetText( "txt_pc_name", data.user.name );
		m_layout.GotoAndPlayMovie( "icn_blow_up", data.finishBlow ? "visible" : "invisible" );
		m_layout.GotoAndPlayMovie( "result_ranking_item", data.user.isMe ? "my_pc" : "pc" );
				
		m_avatarThumb.SetContext( data.user.style );

		// Tags fill the two slots in queue order. For a friend who is a mutual follow, Total gives
		// "friend" then "w_follow". In Interim a smaller number is better, so beforeRank 5 with
		// rank 2 gives "up"; beforeRank 0 adds no tag.
		var tags = new Queue<string>();
		switch( data.type )
		{
		case UIResultRanking.Type.Total: {
			if( !data.user.isMe )
			{
				if( data.user.isFriend ) tags.Enqueue( "friend" );
				if( data.user.isFollow ) tags.Enqueue( data.user.isFollower ? "w_follow" : "follow" );
				else if( data.user.isFollower ) tags.Enqueue( "follower" );
			}
		break;}
			
		case UIResultRanking.Type.Interim: {
			if( data.beforeRank != 0 )
			{
				if( data.beforeRank > data.rank ) tags.Enqueue( "up" );
				else if( data.beforeRank < data.rank ) tags.Enqueue( "down" );
				else tags.Enqueue( "keep" );
			}
		break;}
		}

		if( tags.Count > 0 ) m_layout.GotoAndPlayMovie( "friend_foiiow_tag1", tags.Dequeue() );
		if( tags.Count > 0 ) m_layout.GotoAndPlayMovie( "friend_foiiow_tag2", tags.Dequeue() );
	}

}
