/*
 * Reveals reward items one slot at a time. Start numbers the defeat, drop and rank items into
 * m_itemMap by slot. Each layout "end" event calls OnStepEnd, which moves m_labelCount to the next
 * filled slot, creates a thumbnail that tracks that slot's movie, and plays its "inNN" segment.
 * Items with reality 3 or more first run a separate reveal view. After slot 15 the layout loops;
 * the next button plays "out", and the object is destroyed when that ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIResultReward : MonoBehaviour
{
	[SerializeField]
	private LWFObjectEx m_layout;
	[SerializeField]
	private GameObject m_rewardItemPref;
	[SerializeField]
	private GameObject m_rewardViewPref;

	enum RewardType
	{
		defeat,
		drop,
		rank ,
	}

	/// <summary>
	/// m_itemMap maps slot to item; m_thumbMap holds the thumbnails created so far, keyed the same
	/// way.
	/// </summary>
	private Dictionary<int,BtResult.Item> m_itemMap;
	private Dictionary<int,UIRewardItem> m_thumbMap;

	[SerializeField]
	private InvokeObject m_endInvoke;
	
	/// <summary>
	/// The current slot, starting at 0. At 15 the screen loops on "roop"; 16 means "out" is
	/// playing.
	/// </summary>
	private int m_labelCount;
	
	private void Awake()
	{
		m_itemMap = new Dictionary<int,BtResult.Item>();
		m_thumbMap = new Dictionary<int,UIRewardItem>();
	}
	
	private void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.GotoAndPlayMovie( "_root", "reward" );

		m_layout.AddButtonReleaseHandler("in_hit_btn_next", OnStepOut);
		
		m_layout.GotoAndPlayMovie( "result_reward_set", "in" );
		
		m_layout.AddEventHandler( "end", OnStepEnd );
		
		// Keys start at 1, 6 and 11, so two drop items take 6 and 7. A list longer than five
		// reaches the next base, and Dictionary.Add throws on a key already present.
		for(int i = 0 ; i < Work.result.defeatItemList.Count ; i++ )
			m_itemMap.Add( i+1 , Work.result.defeatItemList[i] );
		
		for(int i = 0 ; i < Work.result.dropItemList.Count ; i++ )
			m_itemMap.Add( i+6 , Work.result.dropItemList[i]) ;

		for( int i = 0; i < Work.result.rankItemList.Count; ++i )
			m_itemMap.Add( i + 11, Work.result.rankItemList[i] );
		
	}

	private void OnDestroy()
	{
		m_endInvoke.Invoke();
	}
	
	/// <summary>
	/// Setting 16 ignores further presses and makes the "end" of "out" destroy the object. Pressing
	/// during the reveals jumps straight to "out".
	/// </summary>
	private void OnStepOut()
	{
		if( m_labelCount != 16 ) {
			m_labelCount = 16;
			m_layout.GotoAndPlayMovie( "result_reward_set", "out" );
		}
	}

	private void OnStepEnd( LWF.Movie movie, LWF.Button button )
	{
		if( m_labelCount >= 16 ) {
			Destroy( gameObject );
			return;
		}

		// Reached once slot 15, filled or not, has been passed.
		if( m_labelCount == 15 ) {
			movie.GotoAndPlay( "roop" );
			return;
		}

		if( m_thumbMap.ContainsKey( m_labelCount ) ) {
			// Moves the finished slot's thumbnail from its creation z of -5 to -1.
			Utility.SetLocalZ(m_thumbMap[m_labelCount].transform, -1);
		}
		
		++m_labelCount;	

		// Empty slots are skipped by recursing, which goes at most to slot 15.
		if( m_itemMap.ContainsKey(m_labelCount) ) {
			AddItem();

			// For example, slot 7 gives "in07".
			string next_label = string.Format( "in{0:D2}", m_labelCount );
			if( m_thumbMap.ContainsKey( m_labelCount ) &&
				m_thumbMap[m_labelCount].reality >= 3 ) {
				AppperRewardItem( m_itemMap[m_labelCount],
				                  () => { movie.GotoAndPlay( next_label ); } );
			}
			else {
				movie.GotoAndPlay( next_label );
			}
		}
		else {
			OnStepEnd( movie, button );
		}
	}

	/// <summary>
	/// Creates one thumbnail per slot. The handler on movie "reward_itemNN" copies that movie's
	/// global position, scale and alpha onto the thumbnail whenever it fires.
	/// </summary>
	private void AddItem()
	{
		string objName = string.Format( "reward_item{0:D2}", m_labelCount );
			
		if(m_itemMap.ContainsKey(m_labelCount) && !m_thumbMap.ContainsKey(m_labelCount) )
		{
			UIRewardItem thumb = AddRewardItem( m_itemMap[m_labelCount] );
			
			m_layout.AddMovieEventHandler( objName, null, null, null, null, ( m ) =>
			{
				var pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
				
				Utility.SetLocalXY( thumb.transform, pos.x, -pos.y );
				thumb.transform.localScale = new Vector3( m.scaleX, m.scaleY, 1.0f );
				
				thumb.gameObject.SetActive(true);
				thumb.SetAlpha(m.alpha);
			} );

			m_thumbMap.Add(m_labelCount, thumb);
		}
	}
	
	private UIRewardItem AddRewardItem(BtResult.Item item)
	{
		UIRewardItem myTrans = Utility.Instantiate<UIRewardItem>( m_rewardItemPref );
		myTrans.transform.parent = this.gameObject.transform;
		myTrans.transform.localPosition = Vector3.zero;
		Utility.SetLocalZ(myTrans.transform, -5);
		myTrans.AddRewardItem(item);
		return myTrans;
	}

	private UIRewardItemView AppperRewardItem(BtResult.Item item,Action callback=null)
	{
		UIRewardItemView myTrans = Utility.Instantiate<UIRewardItemView>( m_rewardViewPref );
		myTrans.transform.parent = this.gameObject.transform;
		myTrans.transform.localPosition = Vector3.zero;
		Utility.SetLocalZ(myTrans.transform, -5);
		myTrans.AppperRewardItem(item,callback);
		return myTrans;
	}
	
	public void Open()
	{
		gameObject.SetActive( true );
	}
	
	public void Close()
	{
		Destroy( gameObject );
	}
	
	/// <summary>
	/// Turns the next button off for a tutorial; tutorialUnLock turns it back on.
	/// </summary>
	public void tutorialLock()
	{
		m_layout.GotoAndPlayMovie( "btn_next", "off" );
	}
	public void tutorialUnLock()
	{
		m_layout.GotoAndPlayMovie( "btn_next", "on" );
	}
}
