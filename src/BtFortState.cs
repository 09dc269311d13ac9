/*
 * Counts users joined to one fort: Join adds one, Defeat subtracts one, Clear resets to zero, and
 * id reads negatives as 0.
 */
using UnityEngine;

public class BtFortState
{
	private int			m_id;		// ID
	private int			m_JoinNum;	// 参加したユーザー数

	/* -- Function -- */
	public BtFortState( int id )
	{
		m_id = id;
		Clear();
	}
	
	// 参加人数のクリア
	public void Clear()
	{
		m_JoinNum = 0;
	}
	
	public int id			{ get{ return( m_id >= 0 ) ? m_id : 0; } }
	public int joinNum		{ get { return m_JoinNum; } }
	
	public void Join( )
	{
		m_JoinNum ++;
	}

	public void Defeat( )
	{
		m_JoinNum --;
	}

}
