/*
 * Describes one multi-battle room. Clear sets the defaults, the BattleInfo constructor seeds the
 * boss and stamina values, and Import overwrites only the keys the server sends.
 */
using System;

/// <summary>
/// マルチバトルのルーム.
/// </summary>
public class BattleRoomInfo
{
	public int roomID;					// ルームID (0:未作成 負:退室済み)
	public int bossSelectID;
	public int userID;					// 作成者のユーザーID
	public string name;					// 作成者の名前
	public string password;
	public int matchMode;				// CSDEF.BATTLE.MATCH_MODE_*
	public BossSelectMaster.BattleRoomStatus status;
	public int userNum;
	public int userMax;
	public int friendNum;
	public int followNum;
	public int useStamina;
	public DateTime startTime;
	public MemberData helpMember;		// 援軍

	public BattleRoomInfo() { Clear(); }

	public BattleRoomInfo(BattleInfo battleInfo) : this()
	{
		bossSelectID = battleInfo.bossSelectID;
		useStamina = battleInfo.useStamina;
	}

	public void Clear()
	{
		roomID = bossSelectID = userID = matchMode = userNum = friendNum = followNum = useStamina = 0;
		// Until the server sends values, userMax defaults to the battle maximum rather than zero,
		// and startTime defaults to DateTime.MinValue.
		userMax = CSDEF.BATTLE.BATTLE_USER_MAX;
		name = password = string.Empty;
		status = default(BossSelectMaster.BattleRoomStatus);
		startTime = DateTime.MinValue;
		helpMember = null;
	}

	public void Import(CommandResult param)
	{
		// Keys that are absent leave the current value in place; helpMember is never set from the
		// server data here.
		foreach (var v in param) {
			switch (v.Key) {
			case "room_id":				roomID = v.GetInt();			break;
			case "boss_select_id":		bossSelectID = v.GetInt();		break;
			case "create_user_id":		userID = v.GetInt();			break;
			case "create_user_name":	name = v.GetString();			break;
			case "password":			password = v.GetString();		break;
			case "match_mode":			matchMode = v.GetInt();			break;
			case "status":				status = (BossSelectMaster.BattleRoomStatus)v.GetInt();	break;
			case "user_num":			userNum = v.GetInt();			break;
			case "user_max":			userMax = v.GetInt();			break;
			case "friend_num":			friendNum = v.GetInt();			break;
			case "follow_num":			followNum = v.GetInt();			break;
			case "use_stamina":			useStamina = v.GetInt();		break;
			case "battle_start_time":	startTime = v.GetDate();		break;
			}
		}
	}

	/// <summary>
	/// Returns 0 when no helper is attached.
	/// </summary>
	public int helpMemberID { get { return (helpMember != null) ? helpMember.userID : 0; } }
	public bool isEnded { get { return status == BossSelectMaster.BattleRoomStatus.end; } }
}
