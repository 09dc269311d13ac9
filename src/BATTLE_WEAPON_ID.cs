/// <summary>
/// Ids of the siege weapons whose result the battle handles (weapon_id of used_weapon).
/// </summary>
public enum BATTLE_WEAPON_ID
{
	HELL_FIRE = 1,
	LOCK_ON_MISSILE = 2,
	WARSHIP = 3,
}
