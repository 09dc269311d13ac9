/*
 * Keeps two tables of integer constants. They start from the built-in CSDEF values and are
 * overwritten by whatever the server sends under "invite" and "equip".
 */
using System;
using System.Collections.Generic;

/// <summary>
/// サーバーから受け取る定数 (cs_define_list {"invite": {名前: 値}, "equip": {名前: 値}}).
/// 受け取るまでは CSDEF の同名の値を使う.
/// </summary>
public class CSDefine
{
	public enum Invite { INVITE_LEVEL_MAX, INVITE_CODE_LENGTH, INVITED_GET_STONE_NUM, INVITE_LEVELUP_REWARD }
	public enum Equip { LEVEL_MAX_N, LEVEL_MAX_R, LEVEL_MAX_SR, LEVEL_MAX_SSR }

	public Dictionary<Invite, int> invite = new Dictionary<Invite, int> {
		{ Invite.INVITE_LEVEL_MAX, CSDEF.INVITE.INVITE_LEVEL_MAX },
		{ Invite.INVITE_CODE_LENGTH, CSDEF.INVITE.INVITE_CODE_LENGTH },
		{ Invite.INVITED_GET_STONE_NUM, CSDEF.INVITE.INVITED_GET_STONE_NUM },
		{ Invite.INVITE_LEVELUP_REWARD, CSDEF.INVITE.INVITE_LEVELUP_REWARD },
	};
	public Dictionary<Equip, int> equip = new Dictionary<Equip, int> {
		{ Equip.LEVEL_MAX_N, CSDEF.EQUIP.LEVEL_MAX_N },
		{ Equip.LEVEL_MAX_R, CSDEF.EQUIP.LEVEL_MAX_R },
		{ Equip.LEVEL_MAX_SR, CSDEF.EQUIP.LEVEL_MAX_SR },
		{ Equip.LEVEL_MAX_SSR, CSDEF.EQUIP.LEVEL_MAX_SSR },
	};

	public void Import(CommandResult param)
	{
		// Categories other than invite and equip are ignored.
		foreach (var v in param) {
			switch (v.Key) {
			case "invite":	Set(invite, v.GetChild());	break;
			case "equip":	Set(equip, v.GetChild());	break;
			}
		}
	}

	private static void Set<T>(Dictionary<T, int> dst, CommandResult src) where T : struct
	{
		if (src == null) return;
		foreach (var v in src) {
			T key;
			// Only names that parse to a member of T are stored; other names are skipped. Entries
			// the server does not send keep their previous value.
			if (Enum.TryParse(v.Key, out key)) dst[key] = v.GetInt();
		}
	}
}
