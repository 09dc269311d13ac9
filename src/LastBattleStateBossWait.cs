/*
 * Final-battle state that drains the shared command result stack each frame while enabled, newest
 * entry first, and routes each result. A turn-end status either triggers a boss-attack request or
 * goes to its callback. A boss action updates battle data and hands control to the win or boss
 * state. Published notices go to their callbacks or update the player list. The setters register
 * callbacks before results arrive, and a null callback means that result is not passed on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Waits for the boss's action in the final battle, as BattleStateBossWait, and moves on to the
/// final battle's victory or boss turn.
/// </summary>
public class LastBattleStateBossWait : BattleStateMachine
{
	Action<CommandResult> m_bossAttackRecieve;
	Action<CommandResult> m_weaponResultRecieve;
	Action<CommandResult> m_turnEndStatusRecieve;

	void Update()
	{
		lock (Work.commandStackList) {
			// Walking from the end lets Remove drop the current entry without shifting the entries
			// still to visit.
			for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
				var info = Work.commandStackList [i];
				Debug.Log (info.mCommandName);
				// Entries without result data are logged and discarded.
				if (info.mCommandResultData == null) {
					Debug.LogWarning ("CommandResultNoData");
					Work.commandStackList.Remove (info);
					continue;
				}

				switch (info.mCommandName) {
				case "boss_battle.SetTurnEndStatus":
					// With no turn-end callback registered, the result instead triggers a
					// GET_BOSS_ATTACK request with empty arguments.
					if (m_turnEndStatusRecieve == null) {
						var comArgs = new Dictionary<string, object>();
						BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.GET_BOSS_ATTACK, comArgs);
					} else {
						m_turnEndStatusRecieve (info.mCommandResultData);
					}
					break;
				case "boss_battle.GetBossAction":
					Work.battleData.ImportStatus (info.mCommandResultData.GetChild ("battle"));
					// A vd_state of 2 switches to the win state, and returning here leaves any
					// lower-indexed entries in the stack for the next reader.
					if (Work.battleData.vd_state == 2) {
						Work.commandStackList.Remove (info);
						enabled = false;
						BattleState.Instance.lastBattleStateWin.enabled = true;
						return;
					}
					if (m_bossAttackRecieve != null) {
						m_bossAttackRecieve (info.mCommandResultData);
					}
					// The boss state takes over, but this loop keeps going and handles the
					// remaining entries in the same frame.
					enabled = false;
					BattleState.Instance.lastBattleStateBoss.enabled = true;
					break;
				case "publish":
					switch (info.mCommandResultData.GetString("command_name", null)) {
					case "boss_battle.SetTurnEndStatus":
						if (m_weaponResultRecieve != null) {
							m_weaponResultRecieve (info.mCommandResultData);
						}
						break;
					case "boss_battle.GetStartStatus":
						// Start statuses from other users are imported into the player list, and
						// the player's own is skipped.
						if (info.mCommandResultData.GetInt("user_id", 0) != (int)Work.myPlayer.userID) {
							Work.ImportBtPlayerList(new CommandResult[]{info.mCommandResultData.GetChild("user")});
						}
						break;
					case "boss_battle.ContinueBattle":
						if (m_PlayerRevive != null) {
							m_PlayerRevive(info.mCommandResultData);
						}
						break;
					case "boss_battle.Retire":
						if (m_PlayerRetire != null) {
							m_PlayerRetire(info.mCommandResultData);
						}
						break;
					}
					break;
				}
				// Every handled entry is removed, including ones whose command name matches no
				// case.
				Work.commandStackList.Remove(info);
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
	}

	public void SetBossActionCallback(Action<CommandResult> bossAttackCallback) {
		m_bossAttackRecieve = bossAttackCallback;
	}

	public void SetWeaponResultCallback(Action<CommandResult> weaponResultCallback) {
		m_weaponResultRecieve = weaponResultCallback;
	}

	public void SetTurnEndStatusCallback(Action<CommandResult> turnEndStatusCallback) {
		m_turnEndStatusRecieve = turnEndStatusCallback;
	}
}
