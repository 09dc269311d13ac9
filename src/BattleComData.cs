using System;
using System.Collections.Generic;

/// <summary>
/// A battle command sent by BattleComController: what, with which payload, when, and whether its
/// reply has come.
/// </summary>
public class BattleComData
{
	public BATTLE_COM_COMMAND m_commandType;
	public Dictionary<string, object> m_payloadData;
	public DateTime m_time;
	public bool m_resultFlag;
}
