using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Battle communication. Each BATTLE_COM_COMMAND goes to the server as a WebSocket RPC through
/// WebSocketManager; its reply is queued on Work.commandStackList under the RPC name, and after
/// SetEventCallBack the room broadcasts of the other players are queued there as "publish"
/// (their command_name tells the action). The BattleState* phases drain that queue.
/// </summary>
public class BattleComController : MonoBehaviour
{
	/// <summary>
	/// RPC name of each command. The reply handlers in BattleComMachine.cs and BattleState*.cs
	/// switch on these names.
	/// </summary>
	private static readonly Dictionary<BATTLE_COM_COMMAND, string> s_rpcNames = new Dictionary<BATTLE_COM_COMMAND, string>()
	{
		{ BATTLE_COM_COMMAND.GET_START_STATUS,		"boss_battle.GetStartStatus" },
		{ BATTLE_COM_COMMAND.SYNC_LOADING,			"boss_battle.SyncLoading" },
		{ BATTLE_COM_COMMAND.MOVIE_SKIP,			"boss_battle.MovieSkip" },
		{ BATTLE_COM_COMMAND.SYNC_TURN_START,		"boss_battle.SyncTurnStart" },
		{ BATTLE_COM_COMMAND.GET_COMMAND_LIST,		"boss_battle.GetCommand" },
		{ BATTLE_COM_COMMAND.USE_ARMS,				"boss_battle.UseArmsCommand" },
		{ BATTLE_COM_COMMAND.USE_PROTECTOR,			"boss_battle.UseProtectorCommand" },
		{ BATTLE_COM_COMMAND.USE_WEAPON,			"weapon.UseWeapon" },
		{ BATTLE_COM_COMMAND.GET_ADD_COMMAND,		"boss_battle.GetAddCommand" },
		{ BATTLE_COM_COMMAND.SET_TURN_END,			"boss_battle.SetTurnEndStatus" },
		{ BATTLE_COM_COMMAND.GET_BOSS_ATTACK,		"boss_battle.GetBossAction" },
		{ BATTLE_COM_COMMAND.GET_KNOCKDOWN_STATUS,	"boss_battle.GetKnockDownStatus" },
		{ BATTLE_COM_COMMAND.EXEC_OFFENSE_WEAPON,	"boss_battle.ExecOffenseWeapon" },
		{ BATTLE_COM_COMMAND.USE_NPC,				"boss_battle.UseNpcCommand" },
		{ BATTLE_COM_COMMAND.GET_BOSS_INFO,			"boss_battle.GetBossInfo" },
		{ BATTLE_COM_COMMAND.GET_RESULT,			"boss_battle.GetResult" },
		{ BATTLE_COM_COMMAND.CONTINUE_BATTLE,		"boss_battle.ContinueBattle" },
		{ BATTLE_COM_COMMAND.RETIRE,				"boss_battle.Retire" },
		{ BATTLE_COM_COMMAND.TUTORIAL_TENSION,		"boss_battle.SetTutorialTension" },
		{ BATTLE_COM_COMMAND.TUTORIAL_KNOCKDOWN,	"boss_battle.SetTutorialKnockDownGauge" },
		{ BATTLE_COM_COMMAND.DEBUG_FORCE_WIN,		"debug.battle.ForceWin" },
		{ BATTLE_COM_COMMAND.DEBUG_FORCE_LOSE,		"debug.battle.ForceLose" },
	};

	/// <summary>
	/// The last command sent of each kind. BattleBase sends again the ones whose reply has not
	/// come after _CommandCheckTime; such a resend updates the entry, it never adds one.
	/// </summary>
	private List<BattleComData> m_commandList = new List<BattleComData>();
	private bool m_eventCallback;

	public IEnumerable<BattleComData> commandList {
		get { return m_commandList; }
	}

	/// <summary>
	/// The entry screen disconnects when its scene is left, so the battle connects again (and signs
	/// in with the same session) before its first command.
	/// </summary>
	private IEnumerator Start()
	{
		while (WebSocketManager.Instance != null && !WebSocketManager.Instance.connected) {
			WebSocketManager.Instance.Connect();
			yield return new WaitForSeconds(1.0f);
		}
	}

	private void OnDestroy()
	{
		if (m_eventCallback && WebSocketManager.Instance != null) {
			WebSocketManager.Instance.rpcCallback -= OnPublish;
		}
	}

	public bool IsConnect()
	{
		return WebSocketManager.Instance != null && WebSocketManager.Instance.connected;
	}

	/// <summary>
	/// From here on the other players' broadcasts are queued too; before it the battle is not
	/// ready to show them.
	/// </summary>
	public void SetEventCallBack()
	{
		if (!m_eventCallback && WebSocketManager.Instance != null) {
			WebSocketManager.Instance.rpcCallback += OnPublish;
			m_eventCallback = true;
		}
	}

	public void Send(BATTLE_COM_COMMAND command, Dictionary<string, object> payload)
	{
		string rpcName;
		if (!s_rpcNames.TryGetValue(command, out rpcName)) {
			Debug.LogWarning("BattleComController: no RPC for " + command);
			return;
		}
		BattleComData data = m_commandList.Find(i => i.m_commandType == command);
		if (data == null) {
			data = new BattleComData();
			data.m_commandType = command;
			m_commandList.Add(data);
		}
		data.m_payloadData = payload;
		data.m_time = Work.currentTime;
		data.m_resultFlag = false;

		WebSocketManager.Instance.CallAsync(rpcName, payload, this, (CommandResult result, CommandError error) => {
			// A call without a result (call error, lost connection) stays unanswered and is sent
			// again by BattleBase.
			if (result == null) {
				return;
			}
			// Only the reply to the payload sent last answers the command.
			if (data.m_payloadData == payload) {
				data.m_resultFlag = true;
			}
			Push(rpcName, result);
		});
	}

	private void OnPublish(string topics, CommandResult result)
	{
		Push("publish", result);
	}

	/// <summary>
	/// The phases walk the list from the end, so new entries go to the front and are handled in
	/// the order they came.
	/// </summary>
	private void Push(string commandName, CommandResult result)
	{
		var stack = new BattleComStack();
		stack.mCommandName = commandName;
		stack.mCommandResultData = result;
		lock (Work.commandStackList) {
			Work.commandStackList.Insert(0, stack);
		}
	}
}
