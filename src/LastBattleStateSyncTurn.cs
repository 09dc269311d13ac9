using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Turn syncing of the final battle, as BattleStateSyncTurn, but leaving it asks for the command
/// list and waits in the final battle's player-wait state.
/// </summary>
public class LastBattleStateSyncTurn : BattleStateMachine
{
	private Action m_checkUpdate;

	void Update()
	{
		m_checkUpdate?.Invoke();

		lock (Work.commandStackList) {
			for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
				var info = Work.commandStackList [i];
				Debug.Log (info.mCommandName);
				if (info.mCommandResultData == null) {
					Debug.LogWarning ("CommandResultNoData");
					Work.commandStackList.Remove (info);
					continue;
				}

				// The turn-sync flag comes as the reply or as another player's broadcast.
				if (info.mCommandName == "boss_battle.SyncTurnStart" || (info.mCommandName == "publish" && info.mCommandResultData.GetString("command_name") == "boss_battle.SyncTurnStart")) {
					Work.battleData.ImportTurnSyncFlag(info.mCommandResultData);
				}
				Work.commandStackList.Remove (info);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("know_room_user_list", Work.playerUserIDList.ToArray());
		data.Add("stock_serial_no_list", Work.holdCardSerialNoList.ToArray());
		BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.GET_COMMAND_LIST, data);

		BattleState.Instance.lastBattleStatePlayerWait.enabled = true;
	}

	public void SetCheckUpdateCallback(Action checkUpdateFunc)
	{
		m_checkUpdate = checkUpdateFunc;
	}
}
