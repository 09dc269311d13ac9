/*
 * Keeps a newest-first history of at most fifteen command log entries, together with the current
 * and total tension. Import merges a server result into that history and skips any result older
 * than the last accepted timestamp. It raises tensionChanged only when tension rises and never
 * raises changed, while Clear, Add and UpdateLog do raise changed. The lookup methods search the
 * list from the front, so they return the newest match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CommandLog
{
    const int kHistoryMax = 15;
    List<CommandLogData> m_logs = new List<CommandLogData>();
    DateTime m_timestamp;
    int m_tension;
    int m_totalTension;

    public CommandLog()
    {
        Clear();
    }

    public event Action<CommandLog> changed;
    public event Action<int, int> tensionChanged;

    public void Clear()
    {
        // With MinValue stored, the staleness check in Import can never skip the next result.
        m_timestamp = DateTime.MinValue;
        m_logs.Clear();
        m_tension = 0;

        if (changed != null)
        {
            changed(this);
        }
    }

	public void ClearLogs()
	{
		// Unlike Clear, keeps the timestamp and tension and raises no changed event.
		m_logs.Clear();
	}
	
    public void Import(CommandResult param)
    {
        DateTime timestamp = param.GetDateTime("timestamp", DateTime.MinValue);
        // Equal timestamps pass, so a repeated result is merged again. A result without the key
        // reads as MinValue and passes only while m_timestamp is still MinValue.
        if (m_timestamp > timestamp)
        {
            Debug.Log("command_log import skipped.");
            return;
        }
        
        m_timestamp = timestamp;

        int oldTension = m_tension;

        foreach (var v in param)
        {
            switch (v.Key)
            {
                case "logs":
                    var children = v.GetChildren();
                    if (children.Length > 0)
                    {
                        // Children are walked last to first and new entries go to the front, so
                        // the first child ends at index 0. An entry whose log_id already exists is
                        // updated in place and keeps its position.
                        for (int i = children.Length-1; i >= 0; --i)
                        {
                            int logID = children[i].GetInt("log_id", 0);
			                CommandLogData data = m_logs.Find(d => d.logID == logID);

			                if (data == null)
			                {
				                data = new CommandLogData();
				                m_logs.Insert(0, data);
			                }
                            data.Import(children[i]);
                        }

                        // Drops the oldest tail entries, e.g. 18 entries lose indexes 15 to 17.
                        if (m_logs.Count > kHistoryMax)
                        {
                            m_logs.RemoveRange(kHistoryMax, m_logs.Count - kHistoryMax);
                        }
                    }
                    break;
                case "timestamp":
                    break;
                case "tension":
                    m_tension = v.GetInt();
                    break;
                case "total_tension":
                    m_totalTension = v.GetInt();
                    break;
            }
        }

        // Called with (new, old) only on an increase; a drop is stored without any event.
        if (oldTension != m_tension && m_tension > oldTension && tensionChanged != null)
        {
            tensionChanged(m_tension, oldTension);
        }
    }

    public void UpdateLog()
    {
        if (changed != null)
        {
            changed(this);
        }
    }


    public void Add(CommandLogData data)
    {
        // Newest entry goes first, and removing a single tail entry restores the limit whenever
        // the list was within it before.
        m_logs.Insert(0, data);
        if (m_logs.Count > kHistoryMax)
        {
            m_logs.RemoveAt(m_logs.Count - 1);
        }

        if (changed != null)
        {
            changed(this);
        }
    }

    /// <summary>
    /// Returns the entries newer than fromLogID. The result is null when fromLogID is already at
    /// the front, and the newer prefix when it is found deeper: index 3 gives entries 0 to 2. When
    /// fromLogID is absent, the live list itself is returned.
    /// </summary>
    public List<CommandLogData> GetDifference(int fromLogID)
    {
        int index = m_logs.FindIndex(i => i.logID == fromLogID);
        if (index == 0) 
        {
            // 最新の状態
            return null;
        }
        return (index > 0) ? m_logs.GetRange(0, index) : m_logs;
    }

    public CommandLogData GetLog(int userID)
    {
        return m_logs.Find(i => i.userID == userID);
    }

    public CommandLogData GetLogNpcID(int npcID)
    {
        return m_logs.Find(i => i.npcID == npcID);
    }

    /// <summary>
    /// Fills top and prev with the two newest entries for userID. Returns true when at least one
    /// exists, with prev left null if only one is found.
    /// </summary>
    public bool GetLog(int userID, out CommandLogData top, out CommandLogData prev)
    {
        top = null;
        prev = null;

        int count = 0;
        foreach (CommandLogData data in m_logs)
        {
            if (data.userID == userID)
            {
                switch (count++)
                {
                    case 0:
                        top = data;
                        break;
                    case 1:
                        prev = data;
                        return true;
                }
            }
        }
        return (top != null);
    }

    public DateTime timestamp{get{return m_timestamp;}}
    public int Count{get{return m_logs.Count;}}
    /// <summary>
    /// An index at or past Count returns null instead of throwing.
    /// </summary>
    public CommandLogData this[int index]{get{return (index < m_logs.Count)? m_logs[index] : null;}}

    public int tension{get{return m_tension;}}
    public int totalTension{get{return m_totalTension;}}

    public void Inspect(Action<CommandLogData> func)
    {
        m_logs.ForEach(func);
    }

    public void SetTutorialTension(int tension_num)
    {
        // Sets both values directly and raises no tensionChanged.
        m_tension = tension_num;
        m_totalTension = tension_num;
    }
}
