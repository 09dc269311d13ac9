using UnityEngine;
using System;

/// <summary>
/// Effect table of skills and status abnormalities (Resources/Battle/BattleSkillData, Work.battle_skill_eff).
/// A lookup with no row gives null, and the caller shows no effect.
/// </summary>
public class BattleSkillData : ScriptableObject
{
	public BattleSkillKind[] skillKinds = new BattleSkillKind[0];
	public BattleAbnoramlityKind[] abnormalityKinds = new BattleAbnoramlityKind[0];

	public BattleSkillKind GetBattleSkillData(int skillKind, int attribute, int buffID)
	{
		return Array.Find(skillKinds, i => i.skill_kind == skillKind && i.attribute == attribute && i.buff_id == buffID);
	}

	public BattleAbnoramlityKind GetBattleAbnormalityData(int buffID)
	{
		return Array.Find(abnormalityKinds, i => i.buff_id == buffID);
	}
}
