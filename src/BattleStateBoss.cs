using UnityEngine;

/// <summary>
/// Boss turn phase. Its work happens on leaving: disabling it asks the server to run the offense
/// weapon and starts the chance weapon phase.
/// </summary>
public class BattleStateBoss : BattleStateMachine
{

	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

        // Sent with no arguments. Because this sits in OnDisable, Clear also triggers it when this
        // phase is enabled, unless the lock or retire flag is set, as in the base.
        if (Work.battleData.battleRetireFlag || BattleState.Instance.lockFlag) {
            return;
        }
        var comArgs = new System.Collections.Generic.Dictionary<string, object>();
        BattleState.Instance.battleManager.GetBattleComController().Send(BATTLE_COM_COMMAND.EXEC_OFFENSE_WEAPON, comArgs);

        BattleState.Instance.battleStatePlayerChanceWeapon.enabled = true;
    }
	
}
