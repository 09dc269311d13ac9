/*
 * Runs the client side of a networked boss battle as a set of state components, each of which
 * reads server replies and broadcasts from the shared Work.commandStackList while it is enabled.
 * On every Update a state locks that list, walks it from the last index to the first and
 * dispatches each entry on its command name. Entries named "publish" carry an action broadcast to
 * the room and are dispatched again on their inner command_name. Handlers copy data into the
 * shared Work models and pass results to callbacks set through the Set...Callback methods. A state
 * moves on by disabling itself and enabling another state on BattleState.Instance, and some
 * OnDisable overrides start the next state themselves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// State for the player's chance phase. It handles replies to this player's arms, protector,
/// weapon, draw, NPC and tutorial commands, and broadcasts of other players' actions. It updates
/// Work and forwards the results to the registered callbacks. Nothing in this class disables it, so
/// its Update keeps draining the list until something else turns it off.
/// </summary>
public class BattleStatePlayerChance : BattleStateMachine
{
    /// <summary>
    /// Called with the command_result child of this player's own boss_battle.UseArmsCommand reply,
    /// after LastAttackFlag has been set from that child. It stays null until SetAttackCallback is
    /// called, and each call site checks it for null.
    /// </summary>
    private Action<CommandResult> m_playerAttackRecieve;
    /// <summary>
    /// Called with the whole published data when a UseCommand or UseArmsCommand broadcast arrives,
    /// after the private Import has refreshed boss, battle and log data.
    /// </summary>
    private Action<CommandResult> m_mobAttackRecieve;
    /// <summary>
    /// Called with the command_result of this player's UseProtectorCommand reply, after this
    /// player's own user_list entry has been imported into Work.myPlayer.
    /// </summary>
    private Action<CommandResult> m_playerProtectorRecieve;
    /// <summary>
    /// Called with the whole published protector data, after its command_log has been imported.
    /// </summary>
    private Action<CommandResult> m_mobProtectorRecieve;
    /// <summary>
    /// Called with the npc_command_result child for both direct and published UseNpcCommand
    /// entries, and only when that child exists. The NPC command log is imported after this call.
    /// </summary>
    private Action<CommandResult> m_npcPlayerAttackRecieve;
	/// <summary>
	/// Invoked at the start of each Update, before the lock is taken, so it runs before this
	/// frame's entries are drained.
	/// </summary>
	private Action m_checkUpdate;
	
    /// <summary>
    /// Receives the whole result data of a boss_battle.SetTutorialTension reply, without picking
    /// out any child.
    /// </summary>
    private Action<CommandResult> m_tutorialTension;

    /// <summary>
    /// Runs once per frame while the component is enabled. Walking from the last index down lets
    /// each handled entry be removed without shifting the indexes still to visit. An entry whose
    /// name matches no case still reaches the final Remove, so this state discards every message it
    /// does not handle.
    /// </summary>
    void Update()
    {
        m_checkUpdate?.Invoke();

        // The list is locked for the whole pass because it is shared with whatever fills it. Every
        // callback invoked inside the loop therefore runs while the lock is held.
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

				// Each entry's name is logged before it is checked, including entries this state
				// then drops.
				Debug.Log(stack.mCommandName);
                // An entry without result data cannot be read by any case, so it is logged,
                // removed and skipped before the switch.
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.UseArmsCommand":
                        {
                            // When the reply has a command_result child, LastAttackFlag is set
                            // from it before the callback so the callback can read the new value.
                            // Without that child the cards are unlocked with CardUnLock(false) and
                            // no callback runs. In both branches the whole reply is then imported
                            // into Work, and its user child into Work.myPlayer.
                            CommandResult commandResultCom = stack.mCommandResultData.GetChild("command_result");
                            if(commandResultCom != null)
                            {
                                Work.battleData.LastAttackFlag = commandResultCom.GetBool("last_attack_flag");
                                if (m_playerAttackRecieve != null)
                                {
                                    m_playerAttackRecieve(commandResultCom);
                                }
                            }
                            else
                            {
                                BattleState.Instance.battleManager.CardUnLock(false);
                            }

                            //API共通の戻り値：カードが取得される
                            Work.Import(stack.mCommandResultData);
                            //API共通の戻り値：所持crystalが変更される
                            Work.myPlayer.Import(stack.mCommandResultData.GetChild("user"));
                        }
                        break;

                    case "boss_battle.UseProtectorCommand":
                        {
                            CommandResult commandLogCom;
                            // The command log is imported before the callback so the callback sees
                            // the updated log.
                            commandLogCom = stack.mCommandResultData.GetChild("command_log");

                            if (commandLogCom != null)
                                Work.commandLog.Import(commandLogCom);

                            CommandResult commandResultCom = stack.mCommandResultData.GetChild("command_result");
                            if (commandResultCom != null)
                            {
                                // Array.Find picks the user_list entry whose user_id equals this
                                // player's ID. If no entry matches, it returns null, and that null
                                // is what Work.myPlayer.Import receives.
                                Work.myPlayer.Import(Array.Find(commandResultCom.GetChildren("user_list"), p => p.GetInt("user_id") == Work.myPlayer.userID));
                                if (m_playerProtectorRecieve != null)
                                {
                                    m_playerProtectorRecieve(commandResultCom);
                                }
                            }
                            else
                            {
                                // Without a command_result the cards are unlocked with
                                // CardUnLock(false) and the protector callback is skipped, but the
                                // command log above has already been imported.
                                BattleState.Instance.battleManager.CardUnLock(false);
                            }
                        }
                        break;

                    case "weapon.UseWeapon":
                        // Only an error value of 0 clears the local weapon data; any other value
                        // leaves it untouched.
                        if (stack.mCommandResultData.GetInt("error") == 0)
                        {
                            Work.userData.weapon.Clear();
                        }
                        break;

                    case "boss_battle.GetAddCommand":
                        // The reply is imported before Draw so the attack hand is drawn from the
                        // refreshed data.
                        Work.Import(stack.mCommandResultData);
                        Work.handAttack.Draw();
                        break;

                    case "boss_battle.UseNpcCommand":
                        {
                            if (stack != null)
                            {
                                // Battle status and boss data are imported before the NPC
                                // callback, and the NPC command log only after it. The published
                                // UseNpcCommand case below uses the same order.
                                Work.battleData.ImportStatus(stack.mCommandResultData.GetChild("battle"));
                                Work.ImportBossData(stack.mCommandResultData.GetChildren("boss"));
                                CommandResult commandResultCom = stack.mCommandResultData.GetChild("npc_command_result");
                                if ((commandResultCom != null) && (m_npcPlayerAttackRecieve != null))
                                {
                                    m_npcPlayerAttackRecieve(commandResultCom);
                                }
                                // NpcImport accepts a null result, so it runs even when
                                // npc_command_result is absent.
                                NpcImport(commandResultCom);
                            }
                        }
                        break;
                    case "boss_battle.SetTutorialTension":
                        {
                            m_tutorialTension?.Invoke(stack.mCommandResultData);
                        }
                        break;
                    
                    // A publish entry carries an action broadcast to the room, and its inner
                    // command_name picks the handler. An entry whose command_name is null or
                    // unmatched is dropped by the Remove after the switch.
                    case "publish":
                            {
                                if (stack != null&&stack.mCommandResultData.GetString("command_name")!=null)
                                {
                                    switch (stack.mCommandResultData.GetString("command_name"))
                                    {                                    
                                        case "boss_battle.UseCommand":
                                            {
                                                // Import refreshes boss and battle data before the
                                                // mob callback. The callback therefore sees the new
                                                // state even when Import skips the log because the
                                                // user is unknown.
                                                Import(stack.mCommandResultData);
											
                                                if (m_mobAttackRecieve != null)
                                                    m_mobAttackRecieve(stack.mCommandResultData);
                                            }
                                            break;
                                     
                                        case "boss_battle.UseArmsCommand":
                                            {
                                                Import(stack.mCommandResultData);
                                                if (m_mobAttackRecieve != null)
                                                    m_mobAttackRecieve(stack.mCommandResultData);
                                            }
                                            break;
                                     
                                        case "boss_battle.UseProtectorCommand":
                                        {
                                        	// Unlike this player's own protector reply, no user
                                        	// data is imported here; only the log is updated
                                        	// before the callback.
                                        	CommandResult commandLogCom;
                                            commandLogCom = stack.mCommandResultData.GetChild("command_log");
                                    
                                            if (commandLogCom != null)
                                                Work.commandLog.Import(commandLogCom);

                                            if (m_mobProtectorRecieve != null)
                                                m_mobProtectorRecieve(stack.mCommandResultData);
                                        }
                                        break;
                              
                                        case "weapon.UseWeapon":
                                            // A published weapon use is imported into the shared
                                            // Work.weapon data, whereas this player's own
                                            // UseWeapon reply clears Work.userData.weapon.
                                            Work.weapon.Import(stack.mCommandResultData);
                                            break;
                                     
                                        case "boss_battle.GetStartStatus":
                                            //復帰処理送信者以外なら
                                            if (stack.mCommandResultData.GetInt("user_id") != Work.myPlayer.userID)
                                            {
                                                // The user child is wrapped in a one-element array
                                                // to fit ImportBtPlayerList. For example, a
                                                // broadcast with user_id 7 is imported by player 5,
                                                // while player 7 itself skips it.
                                                Work.ImportBtPlayerList(new CommandResult[] { stack.mCommandResultData.GetChild("user") });
                                            }
                                            break;
                                     
                                        case "boss_battle.ContinueBattle":
                                            // m_PlayerRevive and m_PlayerRetire are not declared
                                            // in this class, so they come from BattleStateMachine.
                                            // Every state here passes them the whole published
                                            // data, and only when they are not null.
                                            if (m_PlayerRevive != null)
                                            {
                                                m_PlayerRevive(stack.mCommandResultData);
                                            }
                                            break;
                                     
                                        case "boss_battle.Retire":
                                            if (m_PlayerRetire != null)
                                            {
                                                m_PlayerRetire(stack.mCommandResultData);
                                            }
                                            break;

                                        case "boss_battle.UseNpcCommand":
                                            {
                                                if (stack != null)
                                                {
                                                    // Same handling as the direct UseNpcCommand reply
                                                    // above, here for an NPC action broadcast to the
                                                    // room.
                                                    Work.battleData.ImportStatus(stack.mCommandResultData.GetChild("battle"));
                                                    Work.ImportBossData(stack.mCommandResultData.GetChildren("boss"));
                                                    CommandResult commandResultCom = stack.mCommandResultData.GetChild("npc_command_result");
                                                    if (commandResultCom != null)
                                                    {
                                                        if (m_npcPlayerAttackRecieve != null)
                                                            m_npcPlayerAttackRecieve(commandResultCom);
                                                    }
                                                    NpcImport(commandResultCom);
                                                }
                                            }
                                            break;
                                }
                            }
                        }
                        break;
                }

                // Every entry that gets this far is removed, whether a case handled it or not.
                Work.commandStackList.Remove(stack);
            }
        }
    }

    /// <summary>
    /// Only defers to the base class, so enabling and disabling this state do no extra work.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Replaces all three attack callbacks at once. Passing null for one turns that notification
    /// off, since each call site checks for null.
    /// </summary>
    public void SetAttackCallback(Action<CommandResult> playerAttackRecieve, Action<CommandResult> mobAttackRecieve, Action<CommandResult> npcPlayerAttackRecieve)
    {
        m_playerAttackRecieve = playerAttackRecieve;
        m_mobAttackRecieve = mobAttackRecieve;
        m_npcPlayerAttackRecieve = npcPlayerAttackRecieve;
    }

	/// <summary>
	/// Replaces both protector callbacks together; a null argument silences that notification.
	/// </summary>
	public void SetProtectorCallback(Action<CommandResult> playerProtectorRecieve, Action<CommandResult> mobProtectorRecieve)
	{
		m_playerProtectorRecieve = playerProtectorRecieve;
		m_mobProtectorRecieve = mobProtectorRecieve;
	}
	
    /// <summary>
    /// The function runs every frame from Update for as long as this state is enabled. A later call
    /// replaces it.
    /// </summary>
    public void SetCheckUpdateCallback(Action checkUpdateFunc)
    {
        m_checkUpdate = checkUpdateFunc;
    }

    public void SetTutorialTensionCallback(Action<CommandResult> tutorialTensinFunc)
    {
        m_tutorialTension = tutorialTensinFunc;
    }
	
    /// <summary>
    /// Refreshes boss and battle status from published attack data, then imports its command_log.
    /// If the data names a user_id that Work.GetBtPlayer does not know, it returns before the log
    /// import. For example, user_id 9 with no player 9 updates boss and battle data but leaves the
    /// log unchanged, while data with no user_id always reaches the log import.
    /// </summary>
    private void Import(CommandResult result)
    {
        Work.ImportBossData(result.GetChildren("boss"));
        Work.battleData.ImportStatus(result.GetChild("battle"));

        int userID = 0;

        if (result.TryGetInt("user_id", ref userID))
        {
            BtPlayerData btPlayData = Work.GetBtPlayer(userID);

            if (btPlayData == null)
            {
                return;
            }
        }

        CommandResult commandLogCom;
        commandLogCom = result.GetChild("command_log");


        if (commandLogCom != null)
            Work.commandLog.Import(commandLogCom);
    }

    /// <summary>
    /// Imports the command_log child of an NPC result. A null result, or one without a log, changes
    /// nothing.
    /// </summary>
    private void NpcImport(CommandResult result)
    {
        if (result != null)
        {
            CommandResult commandLogCom;
            commandLogCom = result.GetChild("command_log");

            if (commandLogCom != null)
                Work.commandLog.Import(commandLogCom);
        }
    }
}

/// <summary>
/// Adds no behaviour of its own. Enabling or disabling it only runs the base class hooks, and
/// having no Update, it reads nothing from the command list.
/// </summary>
public class BattleStatePlayerChanceEnd : BattleStateMachine
{
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
}

/// <summary>
/// Waits for the boss_battle.GetKnockDownStatus reply and then switches to BattleStatePlayerChance.
/// Until then it only follows the reconnect, revive and retire broadcasts of other players.
/// </summary>
public class BattleStatePlayerChanceWait : BattleStateMachine
{
    void Update()
    {
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                // A reply without data is dropped and processing moves on to the next entry.
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.GetKnockDownStatus":
                        {
                            // The reply is imported before both hands are redrawn and before the
                            // boss life, log and tension views are refreshed, so all of them show
                            // the new data.
                            Work.Import(stack.mCommandResultData);

                            Work.handAttack.Draw();
                            Work.handEnchant.Draw();


                            UIMenu uiMenu = BattleState.Instance.battleManager.GetUIMenu();
                            UICommandLog uiCommandLog = BattleState.Instance.battleManager.GetUICommandLog();
                            uiMenu.UpdateBossLife();
                            uiCommandLog.UpdateLog();
                            uiCommandLog.UpdateTension();
                            // Disabling does not stop this pass. Remaining entries at lower
                            // indexes still go through this state's switch and are removed, so
                            // BattleStatePlayerChance never sees them.
                            enabled = false;
                            BattleState.Instance.battleStatePlayerChance.enabled = true;

                        }
                        break;

                        
                    case "publish":
                        {
                            if (stack != null)
                            {
                                // Unlike most publish handlers here, a null command_name is not
                                // screened out first; it simply matches no case.
                                switch (stack.mCommandResultData.GetString("command_name"))
                                {
                                    
                                    case "boss_battle.GetStartStatus":
                                        //復帰処理送信者以外なら
                                        if (stack.mCommandResultData.GetInt("user_id") != Work.myPlayer.userID)
                                        {
                                            Work.ImportBtPlayerList(new CommandResult[] { stack.mCommandResultData.GetChild("user") });
                                        }
                                        break;
                                    
                                    case "boss_battle.ContinueBattle":
                                        if (m_PlayerRevive != null)
                                        {
                                            m_PlayerRevive(stack.mCommandResultData);
                                        }
                                        break;
                                    
                                    case "boss_battle.Retire":
                                        if (m_PlayerRetire != null)
                                        {
                                            m_PlayerRetire(stack.mCommandResultData);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
              
                }

                Work.commandStackList.Remove(stack);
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
/// <summary>
/// Waits for the offense weapon results and records them. It then either leaves control with the
/// registered callback or disables itself. Disabling by any path enables BattleStateSyncTurn
/// through OnDisable.
/// </summary>
public class BattleStatePlayerChanceWeapon : BattleStateMachine
{
    /// <summary>
    /// Invoked after every used weapon result has been imported. While it is null, a completed
    /// ExecOffenseWeapon disables this state at once.
    /// </summary>
    Action m_weaponResultRecieve;

    void Update()
    {
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                // Unlike the other states, missing result data here also ends the state, and
                // OnDisable then moves on to BattleStateSyncTurn. No warning is logged in this
                // case.
                if (stack.mCommandResultData == null)
                {
                    enabled = false;
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.ExecOffenseWeapon":
                        {
                            CommandResult[] weaponResultList = stack.mCommandResultData.GetChildren("used_weapon");
                            // Missing used_weapon data ends the state without importing anything.
                            if (weaponResultList == null)
                            {
                                enabled = false;
                            }
                            else
                            {
                                // Each used_weapon entry is imported through its
                                // weapon_exec_result child, in array order, before the callback
                                // runs. An empty array imports nothing and still reaches the
                                // callback check.
                                foreach (CommandResult result in weaponResultList)
                                {
                                    Work.weapon.ImportResult(result.GetChild("weapon_exec_result"));
                                }
                                // With a callback set, this state stays enabled after calling it
                                // and keeps draining the list on later frames.
                                if (m_weaponResultRecieve != null)
                                {
                                    m_weaponResultRecieve();
                                }
                                else
                                {
                                    enabled = false;
                                }
                            }
                        }
                        break;


                    case "publish":
                        {
                            if (stack != null && stack.mCommandResultData.GetString("command_name") != null)
                            {
                                switch (stack.mCommandResultData.GetString("command_name"))
                                {
                                    
                                    case "boss_battle.GetStartStatus":
                                        //復帰処理送信者以外なら
                                        if (stack.mCommandResultData.GetInt("user_id") != Work.myPlayer.userID)
                                        {
                                            Work.ImportBtPlayerList(new CommandResult[] { stack.mCommandResultData.GetChild("user") });
                                        }
                                        break;
                                    
                                    case "boss_battle.ContinueBattle":
                                        if (m_PlayerRevive != null)
                                        {
                                            m_PlayerRevive(stack.mCommandResultData);
                                        }
                                        break;
                                    
                                    case "boss_battle.Retire":
                                        if (m_PlayerRetire != null)
                                        {
                                            m_PlayerRetire(stack.mCommandResultData);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }

                Work.commandStackList.Remove(stack);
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
        // base.OnDisable runs first, then the turn sync state is enabled. This applies to the
        // three disabling paths in Update and to any disable from elsewhere.
        BattleState.Instance.battleStateSyncTurn.enabled = true;
    }

    /// <summary>
    /// Must be set before the ExecOffenseWeapon reply is processed; otherwise that reply disables
    /// the state instead of calling back. A later call replaces the callback.
    /// </summary>
    public void SetWeaponResultCallback(Action weaponResultCallback)
    {
        m_weaponResultRecieve = weaponResultCallback;
    }
}
/// <summary>
/// Waits for the boss_battle.GetCommand reply and branches three ways on its battle data. A new
/// round goes to BattleStateInterval, and an expired attack timer sends the turn end and goes to
/// BattleStateBossWait. Otherwise the turn data is imported and BattleStatePlayer takes over.
/// </summary>
public class BattleStatePlayerWait : BattleStateMachine
{
    void Update()
    {
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                // A reply without data is dropped and processing moves on to the next entry.
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.GetCommand":
                        {
                            // A reply without a battle child skips both checks and goes straight
                            // to the full import.
                            CommandResult battle = stack.mCommandResultData.GetChild("battle");
                            if (battle != null)
                            {
                                // A round higher than the stored roundNumber starts the next
                                // round. For example, round 3 against a stored 2 imports only the
                                // battle status and switches to BattleStateInterval, skipping the
                                // full import below.
                                if (battle.GetInt("round") > Work.battleData.roundNumber)
                                {
                                    Debug.Log("GetNextBoss!!");
                                    //ボスのデータに順番が存在しない。

                                    Work.battleData.ImportStatus(battle);
                                    // The entry is removed here because the return skips the
                                    // Remove at the end of the loop. Entries at lower indexes stay
                                    // in the list and are read by whichever state runs next.
                                    Work.commandStackList.Remove(stack);
                                    enabled = false;
                                    BattleState.Instance.battleStateInterval.enabled = true;
                                    return;
                                }

                                // When next_attack_float_time is 0 or below, this client sends
                                // SET_TURN_END with an empty payload and switches to
                                // BattleStateBossWait without importing the rest of the reply.
                                if (battle.GetFloat("next_attack_float_time") <= 0)
                                {
                                    Dictionary<string, object> data = new Dictionary<string, object>();
                                    BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.SET_TURN_END, data);
                                    //ターンエンド送信が遅いとターンが止まったままになるので、すぐ送る

                                    enabled = false;
                                    BattleState.Instance.battleStateBossWait.enabled = true;
                                    return;
                                }
                            }
                            

                            // Only the normal case reaches here. The whole reply and its
                            // battle_result are imported, both hands are redrawn, and the boss
                            // life, log and tension views are refreshed before BattleStatePlayer
                            // is enabled.
                            Work.Import(stack.mCommandResultData);
                            //結果取得
                            Work.result.Import(stack.mCommandResultData.GetChild("battle_result"));

                            Work.handAttack.Draw();
                            Work.handEnchant.Draw();


                            UIMenu uiMenu = BattleState.Instance.battleManager.GetUIMenu();
                            UICommandLog uiCommandLog = BattleState.Instance.battleManager.GetUICommandLog();
                            uiMenu.UpdateBossLife();
                            uiCommandLog.UpdateLog();
                            uiCommandLog.UpdateTension();
                            // As in the knock-down case, the loop continues after this, so
                            // lower-index entries are still handled and removed by this state.
                            enabled = false;
                            BattleState.Instance.battleStatePlayer.enabled = true;

                        }
                        break;

                    case "publish":
                        {
                            if (stack != null && stack.mCommandResultData.GetString("command_name") != null)
                            {
                                switch (stack.mCommandResultData.GetString("command_name"))
                                {
                                    case "boss_battle.GetStartStatus":
                                        //復帰処理送信者以外なら
                                        if (stack.mCommandResultData.GetInt("user_id") != Work.myPlayer.userID)
                                        {
                                            Work.ImportBtPlayerList(new CommandResult[] { stack.mCommandResultData.GetChild("user") });
                                        }
                                        break;
                                    
                                    case "boss_battle.ContinueBattle":
                                        if (m_PlayerRevive != null)
                                        {
                                            m_PlayerRevive(stack.mCommandResultData);
                                        }
                                        break;
                                    
                                    case "boss_battle.Retire":
                                        if (m_PlayerRetire != null)
                                        {
                                            m_PlayerRetire(stack.mCommandResultData);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }

                Work.commandStackList.Remove(stack);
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
/// <summary>
/// Restores battle data after a reconnect. Its only handled reply is boss_battle.GetStartStatus,
/// which is imported in full before the reconnect callback runs. Everything else, including
/// published actions, is discarded while this state is enabled.
/// </summary>
public class BattleStateReConnect : BattleStateMachine
{
    /// <summary>
    /// Invoked after the start status has been imported. While null, the import still happens but
    /// nothing is notified.
    /// </summary>
    private Action m_callReconnect;
    void Update()
    {
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.GetStartStatus":
                        Work.ImportStartStatus(stack.mCommandResultData);
                        if (m_callReconnect != null)
                        {
                            m_callReconnect();
                        }
                        break;
                }

                Work.commandStackList.Remove(stack);
            }
        }
    }

    /// <summary>
    /// Does not call base.OnEnable, so whatever the base class does on enabling is skipped for this
    /// state.
    /// </summary>
    protected override void OnEnable()
    {
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// A later call replaces the earlier callback; passing null turns the notification off.
    /// </summary>
    public void SetReConnectCallback(Action callUpdateFunc)
    {
        m_callReconnect = callUpdateFunc;
    }

    /// <summary>
    /// A used_weapon value is handed to Work.userData.weapon.Import through val.Export. The
    /// equip_deck entry is then deleted from the raw data, and only after that is the rest passed
    /// to Work.Import, so Work.Import never sees equip_deck.
    /// </summary>
    private void ReConnectImport(CommandResult result)
    {
        //カスタムハンドラー
        foreach (ComValue val in result)
        {
            // Only the used_weapon key has a custom handler; all other keys are left for
            // Work.Import.
            switch (val.Key)
            {
                case "used_weapon":
                    val.Export(Work.userData.weapon.Import);
                    break;
            }
        }
        //インポートが終わったら不要データを削除
        result.Raw.Remove("equip_deck");

        Work.Import(result);
    }
}
/// <summary>
/// Player state used after a reconnect. It handles NPC results and other players' published actions
/// much like BattleStatePlayerChance. It has no handlers for this player's own arms, protector or
/// weapon replies, and a published UseCommand is dropped.
/// </summary>
public class BattleStateReConnectPlayer : BattleStateMachine
{
    /// <summary>
    /// Invoked every frame before the command list is locked.
    /// </summary>
    private Action m_checkUpdate;
    /// <summary>
    /// Called with the whole published data of a UseArmsCommand broadcast, after Import has run.
    /// </summary>
    private Action<CommandResult> m_mobAttackRecieve;
	/// <summary>
	/// Called with the whole published protector data, after its command_log has been imported.
	/// </summary>
	private Action<CommandResult> m_mobProtectorRecieve;
    /// <summary>
    /// Called with npc_command_result, and only when that child exists, for direct and published
    /// NPC actions.
    /// </summary>
    private Action<CommandResult> m_npcPlayerAttackRecieve;

    void Update()
    {
        m_checkUpdate?.Invoke();

        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

				Debug.Log(stack.mCommandName);
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    // Same order as in BattleStatePlayerChance: battle status and boss data, then
                    // the NPC callback, then the NPC command log.
                    case "boss_battle.UseNpcCommand":
                        {
                            if (stack != null)
                            {
                                Work.battleData.ImportStatus(stack.mCommandResultData.GetChild("battle"));
                                Work.ImportBossData(stack.mCommandResultData.GetChildren("boss"));
                                CommandResult commandResultCom = stack.mCommandResultData.GetChild("npc_command_result");
                                if ((commandResultCom != null) && (m_npcPlayerAttackRecieve != null))
                                {
                                    m_npcPlayerAttackRecieve(commandResultCom);
                                }
                                NpcImport(commandResultCom);
                            }
                        }
                        break;

                    case "publish":
                        {
                            if (stack != null && stack.mCommandResultData.GetString("command_name") != null)
                            {
                                switch (stack.mCommandResultData.GetString("command_name"))
                                {
                                    case "boss_battle.UseArmsCommand":
                                        {
                                            // Import refreshes boss and battle status, and the
                                            // command log unless the user_id is unknown, before
                                            // the mob callback runs.
                                            Import(stack.mCommandResultData);
                                            if (m_mobAttackRecieve != null)
                                                m_mobAttackRecieve(stack.mCommandResultData);
                                        }
                                        break;
                                
                                    case "boss_battle.UseProtectorCommand":
                                    {
                                    	CommandResult commandLogCom;
                                        commandLogCom = stack.mCommandResultData.GetChild("command_log");
                                    
                                        if (commandLogCom != null)
                                            Work.commandLog.Import(commandLogCom);

                                        if (m_mobProtectorRecieve != null)
                                            m_mobProtectorRecieve(stack.mCommandResultData);
                                    }
                                    break;
                              
                                    case "weapon.UseWeapon":
                                        // Another player's weapon use updates the shared
                                        // Work.weapon data.
                                        Work.weapon.Import(stack.mCommandResultData);
                                        break;
                                
                                    case "boss_battle.GetStartStatus":
                                        //復帰処理送信者以外なら
                                        if (stack.mCommandResultData.GetInt("user_id") != Work.myPlayer.userID)
                                        {
                                            Work.ImportBtPlayerList(new CommandResult[] { stack.mCommandResultData.GetChild("user") });
                                        }
                                        break;
                                
                                    case "boss_battle.ContinueBattle":
                                        if (m_PlayerRevive != null)
                                        {
                                            m_PlayerRevive(stack.mCommandResultData);
                                        }
                                        break;
                                
                                    case "boss_battle.Retire":
                                        if (m_PlayerRetire != null)
                                        {
                                            m_PlayerRetire(stack.mCommandResultData);
                                        }
                                        break;

                                    case "boss_battle.UseNpcCommand":
                                        {

                                            if (stack != null)
                                            {
                                                Work.battleData.ImportStatus(stack.mCommandResultData.GetChild("battle"));
                                                Work.ImportBossData(stack.mCommandResultData.GetChildren("boss"));
                                                CommandResult commandResultCom = stack.mCommandResultData.GetChild("npc_command_result");
                                                if ((commandResultCom != null) && (m_npcPlayerAttackRecieve != null))
                                                {
                                                    m_npcPlayerAttackRecieve(commandResultCom);
                                                }
                                                NpcImport(commandResultCom);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }

                // Every entry reaching here is removed, whether a case matched or not.
                Work.commandStackList.Remove(stack);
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

    /// <summary>
    /// Takes two attack callbacks only; this state has no callback for this player's own attacks.
    /// </summary>
    public void SetAttackCallback(Action<CommandResult> mobAttackRecieve, Action<CommandResult> npcPlayerAttackRecieve)
    {
        m_mobAttackRecieve = mobAttackRecieve;
        m_npcPlayerAttackRecieve = npcPlayerAttackRecieve;
    }

	public void SetProtectorCallback(Action<CommandResult> mobProtectorRecieve)
	{
		m_mobProtectorRecieve = mobProtectorRecieve;
	}
	
    public void SetCheckUpdateCallback(Action checkUpdateFunc)
    {
        m_checkUpdate = checkUpdateFunc;
    }

    /// <summary>
    /// Same as BattleStatePlayerChance.Import. Boss and battle status are always imported, and the
    /// command log only when the data has no user_id or names a player that Work.GetBtPlayer knows.
    /// </summary>
    private void Import(CommandResult result)
    {
        Work.ImportBossData(result.GetChildren("boss"));
        Work.battleData.ImportStatus(result.GetChild("battle"));

        int userID = 0;

        if (result.TryGetInt("user_id", ref userID))
        {
            BtPlayerData btPlayData = Work.GetBtPlayer(userID);

            if (btPlayData == null)
            {
                return;
            }
        }

        CommandResult commandLogCom;
        commandLogCom = result.GetChild("command_log");


        if (commandLogCom != null)
            Work.commandLog.Import(commandLogCom);
    }

    /// <summary>
    /// Does nothing for a null result or for one without a command_log child.
    /// </summary>
    private void NpcImport(CommandResult result)
    {
        if (result != null)
        {
            CommandResult commandLogCom;
            commandLogCom = result.GetChild("command_log");

            if (commandLogCom != null)
                Work.commandLog.Import(commandLogCom);
        }
    }
}
/// <summary>
/// Ends the battle for this player once the boss_battle.Retire reply arrives. It blacks the screen
/// out and loads the main menu, and discards every other entry.
/// </summary>
public class BattleStateRetire : BattleStateMachine
{
    void Update()
    {
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {

                    case "boss_battle.Retire":
                        //--------------------
                        //バトル終了
                        //--------------------
                        ScreenTransition.BlackOut(0.0f);
                        // The blackout runs with 0.0f before the scene load starts, and the tips
                        // view is opened after it. Each Retire entry in the list repeats all three
                        // calls.
                        SceneManager.Load("MainMenu");
                        UITips.Open(0);
                        break;
                }

                Work.commandStackList.Remove(stack);
            }
        }
    }

    /// <summary>
    /// Does not call base.OnEnable, so the base class's enabling work is skipped for this state.
    /// </summary>
    protected override void OnEnable()
    {
    }

    protected override void OnDisable()
    {
        // While battleRetireFlag is set, the state turns itself back on as it is being disabled,
        // so it keeps waiting for the Retire reply. base.OnDisable runs either way.
        if (Work.battleData.battleRetireFlag)
            enabled = true;

        base.OnDisable();
    }
}
/// <summary>
/// Battle start state. It applies loading-sync flags from direct and published SyncLoading entries
/// and runs the demo skip when a MovieSkip is published.
/// </summary>
public class BattleStateStart : BattleStateMachine
{
    private Action m_checkUpdate;

    void Update()
    {
        // Invoked each frame before the list is locked.
        m_checkUpdate?.Invoke();

        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                // A reply without data is dropped and processing moves on to the next entry.
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    //スキップロード
                    case "boss_battle.SyncLoading":
                        {
                            // The same ImportLoadSyncFlag call serves both this client's
                            // SyncLoading reply and a published one.
                            Work.battleData.ImportLoadSyncFlag(stack.mCommandResultData);
                        }
                        break;
                    case "publish":
                        {
                            if (stack != null && stack.mCommandResultData.GetString("command_name") != null)
                            {
                                Debug.Log("PUblishName:" + stack.mCommandResultData.GetString("command_name"));
                                switch (stack.mCommandResultData.GetString("command_name"))
                                {

                                    // EntryDemoSkip is reached through the static
                                    // BattleBase._instance, so that instance must exist when a
                                    // MovieSkip broadcast is processed.
                                    case "boss_battle.MovieSkip":
                                        //スキップ実行
                                        BattleBase._instance.EntryDemoSkip();
                                        break;
                                    //スキップロード
                                    case "boss_battle.SyncLoading":
                                        Work.battleData.ImportLoadSyncFlag(stack.mCommandResultData);
                                        break;
                                }
                            }
                        }
                        break;
                }

                Work.commandStackList.Remove(stack);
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

    public void SetCheckUpdateCallback(Action checkUpdateFunc)
    {
        m_checkUpdate = checkUpdateFunc;
    }
}
/// <summary>
/// Turn sync state. Direct and published SyncTurnStart entries update the turn-sync flags, and
/// disabling the state requests the command list and starts BattleStatePlayerWait.
/// </summary>
public class BattleStateSyncTurn : BattleStateMachine
{
    private Action m_checkUpdate;

    void Update()
    {
        m_checkUpdate?.Invoke();

        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                // A reply without data is dropped and processing moves on to the next entry.
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.SyncTurnStart":
                        {
                            // The same ImportTurnSyncFlag call serves both the direct reply and
                            // the published one below.
                            Work.battleData.ImportTurnSyncFlag(stack.mCommandResultData);
                        }
                        break;
                    case "publish":
                        {
                            if (stack != null && stack.mCommandResultData.GetString("command_name") != null)
                            {
                                switch (stack.mCommandResultData.GetString("command_name"))
                                {
                                    case "boss_battle.SyncTurnStart":
                                        Work.battleData.ImportTurnSyncFlag(stack.mCommandResultData);
                                        break;
                                }
                            }
                        }
                        break;
                }

                Work.commandStackList.Remove(stack);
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
        // The request carries the known room user IDs and the serial numbers of held cards. Both
        // are copied into arrays by ToArray at the moment of disabling, so later changes to the
        // Work lists do not alter the sent data.
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("know_room_user_list", Work.playerUserIDList.ToArray());
        data.Add("stock_serial_no_list", Work.holdCardSerialNoList.ToArray());

        BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.GET_COMMAND_LIST, data);

        // Because the send lives in OnDisable, every disable of this state sends a
        // GET_COMMAND_LIST request and enables BattleStatePlayerWait, no matter which code
        // disables it.
        BattleState.Instance.battleStatePlayerWait.enabled = true;
    }

    public void SetCheckUpdateCallback(Action checkUpdateFunc)
    {
        m_checkUpdate = checkUpdateFunc;
    }
}
/// <summary>
/// Waits for the boss_battle.GetResult reply, imports its battle_result into Work.result and then
/// calls the result callback. Without a callback it only logs a warning. It never disables itself.
/// </summary>
public class BattleStateWin : BattleStateMachine
{
    private Action m_onBattleResult;

    void Update()
    {
        lock (Work.commandStackList)
        {
            //コマンド履歴スタックループ
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--)
            {
                BattleComStack stack = Work.commandStackList[i];

                Debug.Log(stack.mCommandName);

                // A reply without data is dropped and processing moves on to the next entry.
                if (stack.mCommandResultData == null)
                {
                    Debug.LogWarning("CommandResultNoData");
                    Work.commandStackList.Remove(stack);
                    continue;
                }

                switch (stack.mCommandName)
                {
                    case "boss_battle.GetResult":
                        //結果取得
                        Work.result.Import(stack.mCommandResultData.GetChild("battle_result"));
                        if (m_onBattleResult != null)
                        {
                            m_onBattleResult();
                        }
                        else
                        {
                            Debug.LogWarning("No Callback");
                        }
                        break;
                }

                Work.commandStackList.Remove(stack);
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

    /// <summary>
    /// Must be set before the GetResult reply is processed; otherwise that reply's data is imported
    /// but nothing is notified.
    /// </summary>
    public void SetBattleResultCallback(Action battleresult)
    {
        m_onBattleResult = battleresult;
    }
}
/// <summary>
/// Has no Update and reads no commands. Its only effect is that disabling it enables
/// lastBattleStateSyncTurn.
/// </summary>
public class LastBattleStateBoss : BattleStateMachine
{
    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // base.OnDisable runs first, then the hand-off, which happens whichever code disables this
        // state.
        BattleState.Instance.lastBattleStateSyncTurn.enabled = true;
    }
}
