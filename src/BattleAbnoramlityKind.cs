using UnityEngine;
using System;

/// <summary>
/// Row of BattleSkillData: the effect attached to an avatar under a status abnormality (buff), and
/// the colour of the boss attack that gives it.
/// </summary>
[Serializable]
public class BattleAbnoramlityKind
{
	public int buff_id;
	public BATTLE_BOMB_EFFECT effectID;
	public Color effect_color = Color.white;
}
