/*
 * Builds the ranking list shown after a battle. Start sorts the result rankings by ascending rank
 * and matches each to a player in Work.playerListAll, using userID, or npcID when userID is 0. It
 * copies friend and follow status onto that player and adds one UIResultRankingItem per matched
 * row to the scroll list. The screen closes on the next button, or after m_lifeTime seconds when
 * that is positive. Destruction fires m_endInvoke.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResultRankingData
{
	public int rank;
	public int score;
	public int beforeRank;
	public UIResultRanking.Type type;
	public BtPlayerData user;
	public bool finishBlow;
	
	public ResultRankingData(){}
	/// <summary>
	/// Resets every field, with type back to Total.
	/// </summary>
	public void Clear()
	{
		rank = beforeRank = score = 0;
		type = UIResultRanking.Type.Total;
		user = null;
		finishBlow = false;
	}
}

public class UIResultRanking : MonoBehaviour
{
	[SerializeField]
	private LWFObjectEx m_layout;
	[SerializeField]
	private UIControl m_control;
	[SerializeField]
	private UIScrollList m_scrollList;
	[SerializeField]
	private GameObject m_itemPref;
	/// <summary>
	/// Seconds before the screen closes itself; 0 or less disables this.
	/// </summary>
	[SerializeField]
	private float m_lifeTime;
	[SerializeField]
	private InvokeObject m_endInvoke; 
	
	private List<ResultRankingData> m_rankingList = new List<ResultRankingData>();
	
	public enum Type
	{
		Total,
		Interim,
	}
	[SerializeField]
	private Type m_type;
	
	private void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.lwf.rootMovie.GotoAndPlay( m_type == Type.Interim ? "battle" : "ranking" );
		
		m_layout.AddButtonReleaseHandler("in_hit_btn_next",Close);
		
		// Sorts Work.result.rankingList in place; the subtraction comparator puts lower rank
		// numbers first, so 3, 1, 2 becomes 1, 2, 3.
		Work.result.rankingList.Sort( (BtResult.Rank a, BtResult.Rank b) => { return a.rank - b.rank; } );
		foreach( var rank in Work.result.rankingList )
		{
			var resData = new ResultRankingData();
			resData.rank = rank.rank;
			resData.beforeRank = rank.beforeRank;
			resData.score = rank.score;
			resData.type = m_type;

			if( rank.userID != 0 )
			{
				resData.user = Work.playerListAll.Find( (BtPlayerData i) => { return i.userID == rank.userID; } );
				// finishBlow marks the row whose player made the last attack.
				resData.finishBlow = resData.user != null && resData.user.userID == Work.result.lastAttackPlayerID;
			}
			else
			{
				resData.user = Work.playerListAll.Find( (BtPlayerData i) => { return i.npcID == rank.npcID; } );
				resData.finishBlow = resData.user != null && resData.user.npcID == Work.result.lastAttackNpcID;
			}
			
			// Rows with no matching player are dropped, so the list can be shorter than
			// rankingList.
			if( resData.user != null )
			{
				// Writes onto the shared player object, which the item reads through isFriend and
				// the follow flags.
				resData.user.friendStatus = rank.friendStatus;
				resData.user.followStatus = rank.followStatus;
				m_rankingList.Add( resData );
			}
		}
		AddItems( m_rankingList );
		
		if( m_lifeTime > 0.0f )
			Invoke( "Close", m_lifeTime );
	}

	private void OnDestroy()
	{
		m_endInvoke.Invoke();
	}
	
	private void AddItems( List<ResultRankingData> dataList )
	{
		// The list is cleared before filling.
		m_scrollList.ClearList(true);
		foreach( var data in dataList )
		{
			var item = Utility.Instantiate( m_itemPref ).GetComponent<UIResultRankingItem>();
			// Instances whose prefab lacks the item component are skipped.
			if( item != null )
			{
				item.Init( m_control );
				item.SetData( data );
				m_scrollList.AddItem( item );
			}
		}
	}
	
	public void Open()
	{
		gameObject.SetActive( true );
	}
	
	public void Close()
	{
		Destroy( gameObject );
	}
}
