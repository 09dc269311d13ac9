/// <summary>
/// Holds the enumerations that name sound groups, sound categories, individual sound labels and
/// stages. Each enum ends with a _Max member that, because values count up from zero, equals the
/// number of members before it. Master_Max is 2, Category_Max is 4, Stage_Max is 0 because Stage
/// has no other members, and Label_Max is 98 because 98 labels precede it. Adding a label just
/// before Label_Max keeps every existing value. Inserting one higher up shifts the value of every
/// label after it by one.
/// </summary>
public class SoundDefine
{
	public enum Master
	{
		BGM = 0,
		SE = 1,
		Master_Max = 2
	}

	public enum Category
	{
		BGM = 0,
		SE_GM = 1,
		SE_UI = 2,
		SE_MTN = 3,
		Category_Max = 4
	}

	public enum Label 
	{
		se_kyoshin_00_hit_tatakituke,
		se_kyoshin_00_tatakituke,
		se_kyoshin_00_hit_nagiharai,
		se_kyoshin_00_nagiharai,
		se_kyoshin_00_hit_renda,
		se_kyoshin_00_renda,
		se_kyoshin_00_die,
		se_kyoshin_00_down01,
		se_kyoshin_00_down03,
		se_kyoshin_00_entry,
		se_kyoshin_00_guard_pst,
		se_kyoshin_00_idle,
		se_kyoshin_00_jump,
		se_kyoshin_00_jump_p1,
		se_kyoshin_00_noke,
		se_kyoshin_00_shake,
		se_kyoshin_00_wepon_dwn,
		se_eff_fire_01,
		se_eff_ice_01,
		se_eff_thunder,
		se_plyr_atk_ax_01,
		se_plyr_atk_spear_01,
		se_plyr_atk_sword_01,
		se_ui_tap_01,
		bgm_battle_01_a,
		bgm_battle_01_b,
		bgm_battle_00,
		se_kyoshin_04_idle,
		se_kyoshin_04_attack,
		se_kyoshin_04_noke,
		se_eff_guard,
		se_2d_rensa,
		se_kyoshin_01_hit_hasami,
		se_kyoshin_01_hasami,
		se_kyoshin_01_hit_tukisasi,
		se_kyoshin_01_tukisasi,
		se_kyoshin_01_hit_breath,
		se_kyoshin_01_breath,
		se_kyoshin_01_die,
		se_kyoshin_01_down01,
		se_kyoshin_01_down03,
		se_kyoshin_01_entry,
		se_kyoshin_01_guard,
		se_kyoshin_01_idle,
		se_kyoshin_01_jump,
		se_kyoshin_01_jump_p1,
		se_kyoshin_01_noke,
		se_kyoshin_01_shake,
		se_kyoshin_01_wepon_dwn,
		se_kyoshin_00_straight,
		se_plyr_exchange_weapon,
		bgm_battle_02_a,
		bgm_battle_02_b,
		bgm_battle_03_a,
		bgm_battle_03_b,
		bgm_battle_04_a,
		bgm_battle_04_b,
		bgm_battle_entry_00,
		bgm_menu_community,
		bgm_menu_heiki,
		bgm_menu_home,
		bgm_menu_map,
		se_kyoshin_02_idle,
		se_kyoshin_02_ring,
		se_kyoshin_02_noke,
		se_kyoshin_02_kamituki,
		se_kyoshin_02_chargeup,
		se_kyoshin_02_entry,
		se_kyoshin_02_die,
		se_2d_turn_player,
		se_2d_turn_kyoshin,
		se_eff_kaifuku,
		se_eff_bg_thunder_01,
		se_eff_bg_thunder_02,
		se_kyoshin_00_down_01,
		se_kyoshin_00_down_03,
		se_kyoshin_00_violent,
		se_2d_moji_toubatsu,
		se_2d_moji_buki,
		se_2d_result_kyoshin,
		se_2d_result_seikou,
		se_2d_result_shippai,
		se_2d_point,
		se_2d_critical,
		se_2d_percent,
		se_eff_explosion,
		se_eff_fire_02,
		se_eff_ice_02,
		se_eff_thunder_02,
		se_plyr_act_grab,
		se_plyr_act_release,
		se_eff_status_up,
		bgm_battle_down,
		se_kyoshin_02_houkou,
		se_kyoshin_02_tossin,
		se_kyoshin_02_down_01,
		se_kyoshin_02_down_03,
		se_kyoshin_02_violent,
		Label_Max
	}

	public enum Stage
	{
		Stage_Max = 0
	}
}
