/*
 * Interval phase between bosses: while it is enabled, it drains Work.commandStackList each frame.
 * A GetBossInfo reply is imported into Work and the change-boss callback runs; entries with other
 * names are discarded unread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleStateInterval : BattleStateMachine {

    Action m_onChangeBoss;

    void Update()
    {
        lock (Work.commandStackList) {
            for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
                var info = Work.commandStackList [i];
                Debug.Log (info.mCommandName);
                if (info.mCommandResultData == null) {
                    Debug.LogWarning ("CommandResultNoData");
                    // A reply without data is dropped and processing moves on to the next entry.
                    Work.commandStackList.Remove (info);
                    continue;
                }

                // Only one command is recognised here, so anything else reaching this phase is
                // removed without effect, including replies that arrive now but are handled by
                // other phases.
                switch (info.mCommandName) {
                    case "boss_battle.GetBossInfo":
                        Work.Import(info.mCommandResultData, null);

                        if(m_onChangeBoss != null)
                        {
                            m_onChangeBoss();
                        }
                        break;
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
	}

    public void SetChangeBossCallback(Action changeBoss)
    {
        m_onChangeBoss = changeBoss;
    }
}
