/*
 * Keeps the latest chat logs for one chat, at most kLogMax, in ascending commentID order. Logs
 * arrive singly through Add or in server batches through Refresh and Import, and either path
 * raises updated when the list changes. m_refreshID links the two: Import sets it to -1 so no
 * further fetch is made, while Add sets it to the last stored ID on a gap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChatData
{
	public const int kLogMax = 30;

	int m_chatID;
	public event Action<ChatData> changeChatID;

	public int chatID {
		get { return m_chatID; }
		// Setting the same ID does nothing; a new ID drops the old logs and any pending fetch
		// before listeners are told.
		set {
			if ( m_chatID != value ) {
				Clear();
				m_chatID = value;
				if ( changeChatID != null ) {
					changeChatID( this );
				}
			}
		}
	}

	int m_refreshID;
	ApiCommand m_refresh;

	List<ChatLog> m_logs;

	public event Action<ChatData> updated;

	public ChatData()
	{
		m_chatID = 0;
		m_logs = new List<ChatLog>();
		m_refreshID = 0;
	}

	public void Clear()
	{
		m_refreshID = 0;
		m_logs.Clear();
		if ( m_refresh ) {
			GameObject.Destroy( m_refresh );
			m_refresh = null;
		}
	}

	/// <summary>
	/// A freshly cleared chat has m_refreshID 0 and so needs a fetch; -1 after Import stops further
	/// fetches.
	/// </summary>
	public bool needRefresh {
		get {
			return m_chatID != 0 && !( m_refreshID < 0 );
		}
	}

	// 利用者はこのコマンドを待つ
	public ApiCommand Refresh( GameObject owner )
	{
	    // Only one request runs at a time; repeated calls return the pending command, or null when
	    // nothing is pending or needed.
	    if ( needRefresh && m_refresh == null ) {
			m_refresh = ApiCommand.GetComments( owner, m_chatID, m_refreshID, kLogMax, delegate ( CommandResult result, CommandError error ) {
				m_refresh = null;
				if ( result != null ) {
					Import( result.GetChildren( "comment_list" ) );
				}
			});
	    }
	    return m_refresh;
	}

    public void ImportComment( CommandResult param )
    {
    	ChatLog log = new ChatLog();
    	log.Import( param );
    	Add( log );
    }

    public void Import( CommandResult[] commentParams )
    {
		bool logged = false;
		foreach ( CommandResult param in commentParams ) {
			int commentID = param.GetInt( "comment_id", 0 );
			ChatLog log = m_logs.Find( i => i.commentID == commentID ); //欠損がないか見る
			if ( log == null ) {
				log = new ChatLog();
				log.Import( param );
				m_logs.Add( log );
				logged = true;
			}
		}
		m_logs.Sort( ChatLog.Compare );
		m_refreshID = -1;
		if ( logged ) {
			m_logs.Sort( delegate( ChatLog x, ChatLog y ) { return x.commentID.CompareTo( y.commentID ); } ); // 昇順
			// For example, 35 logs after merging lose the 5 lowest IDs, keeping the newest 30.
			if ( kLogMax <= m_logs.Count ) {
				m_logs.RemoveRange( 0, m_logs.Count - kLogMax );
			}

			if ( updated != null ) {
		    	updated( this );
			}
		}
    }

	public void Add( ChatLog log )
	{
		if ( m_logs.FindIndex( i => i.commentID == log.commentID ) >= 0 ) {
			Debug.Log( "Log already register." );
			return;
		}
		if ( 0 < m_logs.Count ) {
			int top = m_logs[ m_logs.Count - 1 ].commentID;
			// A prevCommentID that differs from the last stored ID means logs were missed, so the
			// next Refresh starts from that ID.
			if ( log.prevCommentID != top ) {
				m_refreshID = top;
			}
		}
		m_logs.Add( log );
		if ( kLogMax < m_logs.Count ) {
			m_logs.RemoveAt( 0 );
		}

		if ( updated != null ) {
	    	updated( this );
		}
    }

	public List<ChatLog> GetLogs( int commentID )
	{
		List<ChatLog> logs = m_logs.FindAll( i => i.commentID > commentID );
		logs.Sort( ChatLog.InvCompare ); // 降順
		return logs;
	}

    public ChatLog this[ int index ] {
		// Index 0 is the newest log; indices at or past Count give null.
		get { return ( index < m_logs.Count ) ? m_logs[ m_logs.Count - 1 - index ] : null; }
    }

	public int Count { get { return m_logs.Count; } }
	public int Max	 { get { return kLogMax; } }

	public int topCommentID {
		get { return ( 0 < m_logs.Count ) ? m_logs[ m_logs.Count - 1 ].commentID : 0; }
	}
}
