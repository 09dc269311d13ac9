/*
 * Serializable record of a name, numeric id, label and damage effect; its label feeds EquipThumb's
 * arms icon name.
 */
using UnityEngine;
using System;

[Serializable]
public class ArmsTypeData
{
    public string name;
    public int id;
    public string label;
    public BATTLE_BOMB_EFFECT damageEffect;
}
