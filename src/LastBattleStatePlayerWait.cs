/*
 * Each frame it drains Work.commandStackList under its lock, last entry first, dropping entries
 * without data. A command-list reply either ends the turn at once or imports the battle state,
 * redraws the hands and UI, and enables the player state. Revive and retire broadcasts go to the
 * inherited callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Waits for the command list in the final battle, as BattleStatePlayerWait, and hands over to the
/// final battle's player turn, or to its boss wait when the turn time is already over. The final
/// battle has one boss, so there is no interval between rounds.
/// </summary>
public class LastBattleStatePlayerWait : BattleStateMachine
{
	void Update()
	{
		lock (Work.commandStackList) {
			for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
				var info = Work.commandStackList [i];
				Debug.Log (info.mCommandName);
				if (info.mCommandResultData == null) {
					Debug.LogWarning ("CommandResultNoData");
					Work.commandStackList.Remove (info);
					continue;
				}

				switch (info.mCommandName) {
				case "boss_battle.GetCommand":
					CommandResult battle = info.mCommandResultData.GetChild("battle");
					// With zero or less time left, it sends SET_TURN_END and switches to boss
					// wait; returning here leaves this entry and lower-indexed ones in the list.
					if (battle != null && battle.GetFloat("next_attack_float_time") <= 0) {
						Dictionary<string, object> data = new Dictionary<string, object>();
						BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, data);
						enabled = false;
						BattleState.Instance.lastBattleStateBossWait.enabled = true;
						return;
					}

					// The UI updates below run after these imports and draws, so they show this
					// reply's values.
					Work.Import(info.mCommandResultData);
					Work.result.Import(info.mCommandResultData.GetChild("battle_result"));
					Work.handAttack.Draw();
					Work.handEnchant.Draw();

					UIMenu uiMenu = BattleState.Instance.battleManager.GetUIMenu();
					UICommandLog uiCommandLog = BattleState.Instance.battleManager.GetUICommandLog();
					uiMenu.UpdateBossLife();
					uiCommandLog.UpdateLog();
					uiCommandLog.UpdateTension();
					// Disabling does not stop this loop: the remaining entries of this frame are
					// still handled here.
					enabled = false;
					BattleState.Instance.lastBattleStatePlayer.enabled = true;
					break;

				case "publish":
					switch (info.mCommandResultData.GetString("command_name")) {
					case "boss_battle.GetStartStatus":
						// This player's own start broadcast is skipped; only other players enter
						// the player list.
						if (info.mCommandResultData.GetInt("user_id") != Work.myPlayer.userID) {
							Work.ImportBtPlayerList(new CommandResult[] { info.mCommandResultData.GetChild("user") });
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
				// Handled and unrecognised entries alike are removed.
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
	}
}
