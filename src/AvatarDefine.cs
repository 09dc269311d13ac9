/// <summary>
/// Declares the hook points where avatar effects attach and the motion identifiers; a MotionId is
/// multiplied by 10000 when packed into the avatar's motion key.
/// </summary>
public class AvatarDefine
{
	public enum HookId
	{
		origin = 0,
		body = 1
	}
	/// <summary>
	/// Values from battle_attack_go on are numbered consecutively starting at 1.
	/// </summary>
	public enum MotionId
	{
		unknown = 0,
		battle_attack_go = 1,
		battle_attack_return,
		battle_attack_1,
		battle_attack_2,
		battle_attack_3,
		battle_run,
		battle_idle,
		battle_jump,
		battle_win,
		battle_knockback,
		battle_lose_in_1,
		battle_lose_in_2,
		battle_lose_idle,
		battle_lose_out,
		battle_weapon,
		battle_change,
		battle_back_fly,
		battle_back_catch,
		battle_back_fall,
		battle_back_attack,
		mypage_idle,
		mypage_excise,
		mypage_pride,
		mypage_jump,
		mypage_swing,
		mypage_rest,
		mypage_bore,
		mypage_boxing,
		mypage_pushup,
		mypage_swing_2,
		battle_abnormal,
		battle_change_1,
		battle_change_2,
		battle_damage,
		battle_idle_dmg,
		battle_wake,
		battle_skill_1,
		battle_skill_2,
		battle_cutin,
		battle_lose_out2,
		battle_back_damage
	}
}
