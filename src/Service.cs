/// <summary>
/// サービス側の区分.
/// </summary>
public static class Service
{
	/// <summary>
	/// 装備の種類 (EquipMaster.kind). 武器は CSDEF.EQUIP.EQUIP_KIND_ARMS, 頭・胴は PROTECTOR_KIND_*.
	/// </summary>
	public enum ItemKind
	{
		ARMS = CSDEF.EQUIP.EQUIP_KIND_ARMS,
		HEAD = CSDEF.EQUIP.PROTECTOR_KIND_HEAD,
		BODY = CSDEF.EQUIP.PROTECTOR_KIND_BODY,
	}
}
