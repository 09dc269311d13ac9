/// <summary>
/// 防具の種類 (EquipMaster.kind). 値は CSDEF.EQUIP の PROTECTOR_KIND_*.
/// </summary>
public enum EquipKind
{
	Helmet = CSDEF.EQUIP.PROTECTOR_KIND_HEAD,
	Armor = CSDEF.EQUIP.PROTECTOR_KIND_BODY,
}
