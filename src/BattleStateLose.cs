/*
 * Lose phase: each frame it drains Work.commandStackList. A GetResult reply's battle_result is
 * loaded into Work.result and the result callback is invoked, with a warning logged when no
 * callback was set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleStateLose : BattleStateMachine
{
	Action m_onBattleResult;

	void Update()
    {
		lock (Work.commandStackList) {
			for (int i = Work.commandStackList.Count - 1; i >= 0; i--) {
				var info = Work.commandStackList [i];
				Debug.Log (info.mCommandName);
				if (info.mCommandResultData == null) {
					Debug.LogWarning ("CommandResultNoData");
					// Removing by index is valid here because the loop runs backwards.
					Work.commandStackList.RemoveAt (i);
					continue;
				}

				switch (info.mCommandName) {
					case "boss_battle.GetResult":
						Work.result.Import( info.mCommandResultData.GetChild("battle_result"));
						if(m_onBattleResult != null)
						{
							m_onBattleResult();
						}
						else
						{
							Debug.LogWarning("No Callback");
						}
						break;
				}
				// Every entry, recognised or not, is removed after handling.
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

	public void SetBattleResultCallback(Action battleresult)
	{
		m_onBattleResult = battleresult;
	}
}
