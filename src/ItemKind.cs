/// <summary>
/// メダル交換所の品物の種類. 値は CSDEF.MEDAL の KIND_*.
/// </summary>
public enum ItemKind
{
	ITEM = CSDEF.MEDAL.KIND_ITEM,
	GEAR = CSDEF.MEDAL.KIND_EQUIP,
	AVATAR = CSDEF.MEDAL.KIND_AVATAR,
}
