/*
 * Boss-wait phase: each frame while it is enabled, it drains Work.commandStackList under a lock
 * and reacts to server replies. A GetBossAction reply imports battle status and hands over to
 * battleStateBoss, or to battleStateWin when vd_state is 2. A SetTurnEndStatus reply goes to its
 * callback or, with none set, requests the boss attack. Broadcast publish messages go to the
 * weapon, revive and retire callbacks or add another player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleStateBossWait : BattleStateMachine {

	/// <summary>
	/// Null callbacks are skipped, except m_turnEndStatusRecieve: when it is null, a
	/// SetTurnEndStatus reply sends GET_BOSS_ATTACK instead.
	/// </summary>
	Action<CommandResult> m_bossAttackRecieve;
	Action<CommandResult> m_weaponResultRecieve;
	Action<CommandResult> m_turnEndStatusRecieve;
	
	void Update() {
		lock (Work.commandStackList) {
			// Walks from the end so that removing the current entry leaves the indices still to
			// visit unchanged.
			for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
				var info = Work.commandStackList [i];
				Debug.Log (info.mCommandName);
				if (info.mCommandResultData == null) {
					Debug.LogWarning ("CommandResultNoData");	
					// Drops the entry and moves on to the next one.
					Work.commandStackList.Remove(info);
					continue;
				}

				switch (info.mCommandName) {
				case "boss_battle.SetTurnEndStatus":
					if (m_turnEndStatusRecieve == null) {
						var comArgs = new System.Collections.Generic.Dictionary<string, object>();
	                    BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.GET_BOSS_ATTACK, comArgs);                    
					} else {
						m_turnEndStatusRecieve (info.mCommandResultData);
					}

					break;
				case "boss_battle.GetBossAction":
					Work.battleData.ImportStatus (info.mCommandResultData.GetChild ("battle"));
					// A state of 2 goes straight to Win. The boss action callback is then skipped
					// and this entry is removed before returning.
					if (Work.battleData.vd_state == 2) {
						Work.commandStackList.Remove(info);
						// Entries at lower indices stay in the list for whichever phase reads it
						// next, because this component is now disabled.
						enabled = false;
						BattleState.Instance.battleStateWin.enabled = true;
						return;
					}
					if (m_bossAttackRecieve != null) {
						m_bossAttackRecieve (info.mCommandResultData);
					}

					// The loop keeps running after this break, so later entries in this frame are
					// still handled here even though the phase is now disabled.
					enabled = false;
					BattleState.Instance.battleStateBoss.enabled = true;
					break;
				case "publish" :

					if( info != null )
					{
						if(info.mCommandResultData.GetString("command_name",null)!=null)
						{
							switch(info.mCommandResultData.GetString("command_name",null))
							{
							
							case "boss_battle.SetTurnEndStatus":
								if (m_weaponResultRecieve != null) {
									m_weaponResultRecieve (info.mCommandResultData);
								}
								break;
							case "boss_battle.GetStartStatus":
								// Skips the start status of the local player; another player's
								// user data is added to the battle player list.
								if(info.mCommandResultData.GetInt("user_id",0) != (int)Work.myPlayer.userID)
								{
									Work.ImportBtPlayerList(new CommandResult[]{info.mCommandResultData.GetChild("user")});
								}
								break;

							case "boss_battle.ContinueBattle":
								if(m_PlayerRevive != null)
								{
									m_PlayerRevive(info.mCommandResultData);
								}
								break;
                            case "boss_battle.Retire":
                                if (m_PlayerRetire != null)
                                {
                                    m_PlayerRetire(info.mCommandResultData);
                                }
                                break;
							}
						}
						
					}

					break;
				}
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
