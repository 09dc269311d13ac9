/*
 * Serializable record giving an equip kind a name, numeric id, label and EquipType.
 */
using UnityEngine;
using System;

[Serializable]
public class EquipKindData
{
    public string name;
    public int id;
    public string label;
    public EquipType type;
}
