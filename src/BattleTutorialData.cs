using UnityEngine;
using System;

/// <summary>
/// Bosses of the tutorial battles (Resources/Battle/BattleTutorialData, Work.battle_tutorial_data).
/// GameManager loads the bundles of the first one at setup.
/// </summary>
public class BattleTutorialData : ScriptableObject
{
	public BossData[] tutorialBossData = new BossData[0];

	[Serializable]
	public class BossData
	{
		public int StageID;				// Stage{0:D2}
		public int categoryID;			// kyoshin_{0:D2}_{1:D3}
		public int managementID;
		public string texturePath;		// kyoshin_tex_{0}
	}
}
