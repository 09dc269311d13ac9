using System;

/// <summary>
/// Row of BattleSkillData: the effect shown for a skill of that kind, attribute and buff.
/// </summary>
[Serializable]
public class BattleSkillKind
{
	public int skill_kind;
	public int attribute;
	public int buff_id;
	public BATTLE_BOMB_EFFECT effectID;
}
