/// <summary>
/// Represents an avatar equipment item built on EquipMaster with the Avatar equip type. Import lets
/// the base class read the server record first, then takes the equip ID from "avatar_id" and stores
/// "kind" in m_avatarKind, which isFace and isHair read.
/// </summary>
public class AvaterItem : EquipMaster 
{
	public AvaterItem() {}
	
	public AvaterItem(int equipID, int avatarKind)  : base(equipID, (int)EquipType.Avatar, 0)
	{
		m_avatarKind = avatarKind;
	}
	
	public override void Import (CommandResult param)
	{
		base.Import (param);
		
		foreach (ComValue v in param)
		{
			switch (v.Key)
			{	
				case "avatar_id":
					m_equipID = v.GetInt();
					break;

				case "kind":
					m_avatarKind = v.GetInt();
					// Only HAIR also copies the kind into the base m_kind; FACE leaves m_kind as
					// the base import set it.
					switch((AvatarEquipID)m_avatarKind)
					{
						case AvatarEquipID.HAIR:
							m_kind = (int)AvatarEquipID.HAIR;
							break;

						case AvatarEquipID.FACE:
							break;
					}
					break;

				case "set_flag":
				case "user_id":
				case "ab_name":
					break;
			}
		}
	}
	/// <summary>
	/// 顔装備かどうか(avatar/evatarビンではフェイスフラグで送られて来たが、なぜかkindでHEADで送られて来るので不正確)
	/// </summary>
	public bool isFace
	{
		get { return m_avatarKind == (int)AvatarEquipID.FACE; }
	}
	/// <summary>
	/// ヘア装備かどうか(avatar/evatarビンではヘアフラグで送られて来たが、なぜかkindでHEADで送られて来るので不正確)
	/// </summary>
	public bool isHair
	{
		get { return m_avatarKind == (int)AvatarEquipID.HAIR; }
	}
}
