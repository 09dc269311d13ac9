/*
 * Pairs a command name with the CommandResult that goes with it.
 */
using UnityEngine;

public class BattleComStack
{
	public string mCommandName;
	
	public CommandResult mCommandResultData;
	
}
