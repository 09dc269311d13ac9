/// <summary>
/// アバターアイテムの装備種類 (AvaterItem.kind). 髪は頭の防具として扱われる (AvaterItem.Import).
/// </summary>
public enum AvaterItemKind
{
	Helmet = CSDEF.AVATAR.AVATAR_KIND_HAIR,
}
