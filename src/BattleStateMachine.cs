/*
 * Base for every battle phase. Enabling or disabling a phase runs the callbacks given to
 * SetCallback, unless the retire flag or BattleState.lockFlag is set; in that case, enabling is
 * undone at once and disabling runs nothing.
 */
using UnityEngine;
using System;

public abstract class BattleStateMachine : MonoBehaviour
{
    Action m_onEnableCallback;
    Action m_onDisableCallback;

	/// <summary>
	/// Revive and retire handlers shared by subclasses, which invoke them on ContinueBattle and
	/// Retire replies.
	/// </summary>
	protected Action<CommandResult> m_PlayerRevive;
	protected Action<CommandResult> m_PlayerRetire;

	protected virtual void OnEnable()
    {
		if (Work.battleData.battleRetireFlag || BattleState.Instance.lockFlag) {
			this.enabled = false;
			return;
		}
		
        if (m_onEnableCallback != null)
        {
            Debug.Log(this.ToString() + " funcname:" + m_onEnableCallback.Method.Name);
            m_onEnableCallback();
        }
    }

    protected virtual void OnDisable()
    {
		if (Work.battleData.battleRetireFlag || BattleState.Instance.lockFlag) {
			return;
		}
        if (m_onDisableCallback != null)
        {
            m_onDisableCallback();
        }
	}

	public void SetCallback(Action callback_1, Action callback_2)
    {
        m_onEnableCallback = callback_1;
        m_onDisableCallback = callback_2;
    }


	public void SetReviveCallback(Action<CommandResult> reviveFunc,Action<CommandResult> retireFunc)
	{
		m_PlayerRevive = reviveFunc;
		m_PlayerRetire = retireFunc;
	}

}
