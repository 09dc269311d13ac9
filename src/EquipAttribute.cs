/// <summary>
/// 装備の属性. 値は CSDEF.EQUIP の ATTRIBUTE_* (Normal は無属性).
/// </summary>
public enum EquipAttribute
{
	Fire = CSDEF.EQUIP.ATTRIBUTE_FIRE,
	Water = CSDEF.EQUIP.ATTRIBUTE_ICE,
	Earth = CSDEF.EQUIP.ATTRIBUTE_THUNDER,
	Normal = CSDEF.EQUIP.ATTRIBUTE_NONE,
}
