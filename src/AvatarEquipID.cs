/// <summary>
/// アバターアイテムの種類 (avatar_list の kind). 値は CSDEF.AVATAR の AVATAR_KIND_*.
/// </summary>
public enum AvatarEquipID
{
	FACE = CSDEF.AVATAR.AVATAR_KIND_FACE,
	HAIR = CSDEF.AVATAR.AVATAR_KIND_HAIR,
}
