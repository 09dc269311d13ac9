/*
 * Player phase: each frame while it is enabled, it first runs the check-update callback, then
 * drains Work.commandStackList under a lock. Replies to the local player's own commands (arms,
 * protector, weapon, NPC, revive and tutorial settings) update Work and fire the player callbacks.
 * Publish messages relay other players' actions, which are imported through Import or NpcImport
 * and passed to the mob callbacks. Nothing in this class switches phases; handover is left to the
 * callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleStatePlayer : BattleStateMachine
{
	/// <summary>
	/// Null callbacks are skipped throughout; the Set methods below replace them in groups.
	/// </summary>
	Action<CommandResult> m_playerAttackRecieve;
	Action<CommandResult> m_mobAttackRecieve;
	
	Action<CommandResult> m_playerProtectorRecieve;
	Action<CommandResult> m_mobProtectorRecieve;
	Action<CommandResult> m_npcPlayerAttackRecieve;

	Action m_checkUpdate;

	void Update()
    {
		// Runs before queued replies each frame, even when the list is empty.
		if (m_checkUpdate != null) {
			m_checkUpdate();
		}

        lock (Work.commandStackList) {
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
                var info = Work.commandStackList [i];
                Debug.Log (info.mCommandName);
                // As in the other phases, a reply without data is dropped and processing continues.
                if (info.mCommandResultData == null) {
                    Debug.LogWarning ("CommandResultNoData");
                    Work.commandStackList.Remove (info);
                    continue;
                }

                switch (info.mCommandName) {
                    // Own arms attack: with a command_result, it records last_attack_flag and
                    // passes that child to the attack callback; without one, the card lock is
                    // released through CardUnLock(false). In both cases the full reply and its
                    // user child are imported afterwards, so the callback runs before that import.
                    case "boss_battle.UseArmsCommand":
                        var result = info.mCommandResultData.GetChild("command_result");
                        if (result != null) {
                            Work.battleData.LastAttackFlag = result.GetBool("last_attack_flag", false);
                            if (m_playerAttackRecieve != null) {
                                m_playerAttackRecieve (result);
                            }
                        } else {
                            BattleState.Instance.battleManager.CardUnLock (false);
                        }

						Work.Import( info.mCommandResultData,null);
						Work.myPlayer.Import(info.mCommandResultData.GetChild("user"));
                        break;

					case "boss_battle.UseProtectorCommand":
						var protectorResult = info.mCommandResultData.GetChild("command_result");
						if(protectorResult !=null)
						{
							var commandLog = info.mCommandResultData.GetChild("command_log");
							if(commandLog != null)
							{
								Work.commandLog.Import(commandLog);
							}

							// Picks the local player's entry out of user_list by user_id; if no
							// entry matches, Array.Find returns null and that null is passed to
							// myPlayer.Import.
							Work.myPlayer.Import(Array.Find<CommandResult>(protectorResult.GetChildren("user_list"),(CommandResult  p) =>{return p.GetInt("user_id",0) == (int)Work.myPlayer.userID;}));
							if(m_playerProtectorRecieve != null)
							{
								m_playerProtectorRecieve(protectorResult);
							}
						}
						else
						{
							BattleState.Instance.battleManager.CardUnLock(false);
						}
						

						break;

					case "weapon.UseWeapon":

						if( info == null )
						{
							return;
						}
						// Clears the local weapon list only when the reply has no error code;
						// error defaults to 0 when absent.
						if( info.mCommandResultData.GetInt("error", 0) == 0 )
						{
							Work.userData.weapon.Clear();
						}
						break;
					case "boss_battle.ContinueBattle":
						if(m_PlayerRevive != null)
						{
							m_PlayerRevive(info.mCommandResultData);
						}
						break;

                    // Own NPC command: battle status and boss data are imported before the NPC
                    // callback, so it sees updated state. NpcImport then loads the command log,
                    // and a missing npc_command_result skips both the callback and the log.
                    case "boss_battle.UseNpcCommand":
                        if (info != null)
                        {
                            Work.battleData.ImportStatus(info.mCommandResultData.GetChild("battle"));
                            Work.ImportBossData(info.mCommandResultData.GetChildren("boss"));

                            var npcAttacker = info.mCommandResultData.GetChild("npc_command_result");
                            if( npcAttacker != null && m_npcPlayerAttackRecieve != null )
                            {
                                m_npcPlayerAttackRecieve(npcAttacker);
                            }


                            NpcImport(npcAttacker);
                        }
                        break;

                    case "boss_battle.SetTutorialTension":
                        if (info.mCommandResultData != null)
                        {
                            Work.commandLog.SetTutorialTension(info.mCommandResultData.GetInt("tension", 0));
                        }
                        break;

                    case "boss_battle.SetTutorialKnockDownGauge":
                        if (info.mCommandResultData != null && Work.GetBossData(0) !=null)
                        {
                            Work.GetBossData(0).knockDownGuage = info.mCommandResultData.GetInt("knock_down_gauge", 0);
                        }
                        break;

                    // Broadcasts carry the original command in command_name; a message without
                    // one, or with a name not listed, is dropped.
                    case "publish":

						if( info != null )
						{
							if(info.mCommandResultData.GetString("command_name",null)!=null)
							{
								switch(info.mCommandResultData.GetString("command_name",null))
								{
								// Another player's normal or arms attack: boss and battle status
								// are imported through Import first, then the whole message goes
								// to the mob attack callback.
								case "boss_battle.UseCommand":
									Import (info.mCommandResultData);
									if (m_mobAttackRecieve != null) {
										m_mobAttackRecieve (info.mCommandResultData);
									}
									break;
								case "boss_battle.UseArmsCommand":
									Import (info.mCommandResultData);
									if (m_mobAttackRecieve != null) {
										m_mobAttackRecieve (info.mCommandResultData);
									}
									break;
								case "boss_battle.UseProtectorCommand":					
									var commandLog = info.mCommandResultData.GetChild("command_log");
									if(commandLog != null)
									{
										Work.commandLog.Import(commandLog);
									}
									
									if(m_mobProtectorRecieve != null)
									{
										m_mobProtectorRecieve(info.mCommandResultData);
									}

									break;
								// A weapon use by any player is imported into Work.weapon; the
								// local reply above only clears Work.userData.weapon.
								case "weapon.UseWeapon":
									Work.weapon.Import(info.mCommandResultData);
									break;
								case "boss_battle.GetStartStatus":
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
                                case "boss_battle.UseNpcCommand":
                                    Work.battleData.ImportStatus(info.mCommandResultData.GetChild("battle"));
                                    Work.ImportBossData(info.mCommandResultData.GetChildren("boss"));

                                    var npcAttacker = info.mCommandResultData.GetChild("npc_command_result");
                                    if (npcAttacker != null && m_npcPlayerAttackRecieve != null)
                                    {
                                        m_npcPlayerAttackRecieve(npcAttacker);
                                    }


                                    NpcImport(npcAttacker);
                                    break;

								}
							}
							
						}

						break;
					}
                // Every entry is removed after its case, recognised or not, so each reply is
                // handled at most once.
                Work.commandStackList.Remove (info);
                
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    /// <summary>
    /// Callbacks for own attacks, other players' attacks and NPC attacks; passing null for one
    /// turns off that notification.
    /// </summary>
    public void SetAttackCallback(Action<CommandResult> playerAttackRecieve, Action<CommandResult> mobAttackRecieve, Action<CommandResult> npcPlayerAttackRecieve) {
        m_playerAttackRecieve = playerAttackRecieve;
        m_mobAttackRecieve = mobAttackRecieve;
		m_npcPlayerAttackRecieve = npcPlayerAttackRecieve;
	}

    public void SetProtectorCallback(Action<CommandResult> playerProtectorRecieve, Action<CommandResult> mobProtectorRecieve) {
        m_playerProtectorRecieve = playerProtectorRecieve;
        m_mobProtectorRecieve = mobProtectorRecieve;
    }

	public void SetCheckUpdateCallback(Action checkUpdateFunc)
	{
		m_checkUpdate = checkUpdateFunc;
	}

    /// <summary>
    /// Imports the boss list and battle status from another player's message, then its command log.
    /// When user_id is present but GetBtPlayer finds no such player, the command log is skipped; a
    /// message without user_id always has its log imported.
    /// </summary>
    void Import(CommandResult result)
    {
        Work.ImportBossData(result.GetChildren("boss"));
		Work.battleData.ImportStatus(result.GetChild("battle"));

		int btPlayerID = 0;

		if( result.TryGetInt("user_id",ref btPlayerID))
		{
			var player = Work.GetBtPlayer(btPlayerID, 0);
			if(player == null )
			{
				return;
			}
		}
		var commandLog = result.GetChild("command_log");
		if(commandLog != null)
		{
			Work.commandLog.Import(commandLog);
		}
	}

	/// <summary>
	/// Imports only the command log of an NPC result; a null result or a missing log does nothing.
	/// </summary>
	void NpcImport(CommandResult result)
	{
		if (result != null) {
			var commandLog = result.GetChild("command_log");
			if (commandLog != null) {
				Work.commandLog.Import (commandLog);
			}
		}
		
	}
}
