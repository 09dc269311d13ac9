/*
 * Holds one boss-select entry with its open status, copied boss values and room list. Import fills
 * it from server results, while CopyTo duplicates it and Clear resets it.
 */
using System.Collections.Generic;

/// <summary>
/// ボス選択 (マスター) + 開催状態 + ボスの情報 + ルームリスト.
/// </summary>
public class BattleInfo : BossSelectMaster
{
	/// <summary>
	/// 開催状態. 値は CSDEF.BOSS の SELECT_STATUS_*.
	/// </summary>
	public enum Status
	{
		CLOSE = CSDEF.BOSS.SELECT_STATUS_CLOSE,
		NEW = CSDEF.BOSS.SELECT_STATUS_NEW,
		OPEN = CSDEF.BOSS.SELECT_STATUS_OPEN,
		CLEAR = CSDEF.BOSS.SELECT_STATUS_CLEAR,
	}

	public Status status;
	public int roomCount;			// ルーム数

	// BossMaster からコピーされる値
	public string bossName;
	public int bossKind;
	public int attribute;
	public int categoryID;
	public int managementID;

	public List<BattleRoomInfo> roomList = new List<BattleRoomInfo>();

	public void Clear()
	{
		// A fresh instance carries every default, so copying it over this one resets all fields
		// and empties roomList.
		new BattleInfo().CopyTo(this);
	}

	/// <summary>
	/// boss_list の要素、または GetMatchRoomList の結果 (room_list) を取り込む.
	/// </summary>
	public override void Import(CommandResult param)
	{
		int id = bossSelectID;
		// ボス選択IDが変わったらマスターの値を先にコピーする
		if (param.TryGetInt(kIndexKey, ref bossSelectID) && id != bossSelectID && Work.db_master.battle.ContainsKey(bossSelectID)) {
			Work.db_master.battle[bossSelectID].CopyTo(this);
		}
		base.Import(param);

		foreach (var v in param) {
			switch (v.Key) {
			case "status":		status = (Status)v.GetInt();	break;
			case "room_count":	roomCount = v.GetInt();			break;
			case "room_list":
				roomList.Clear();
				foreach (CommandResult room in v.GetChildren()) {
					// Each room is seeded with this entry's bossSelectID and useStamina, which the
					// room's own keys then overwrite.
					BattleRoomInfo info = new BattleRoomInfo(this);
					info.Import(room);
					roomList.Add(info);
				}
				break;
			}
		}
	}

	public void CopyTo(BattleInfo dst)
	{
		base.CopyTo(dst);
		dst.status = status;
		dst.roomCount = roomCount;
		dst.bossName = bossName;
		dst.bossKind = bossKind;
		dst.attribute = attribute;
		dst.categoryID = categoryID;
		dst.managementID = managementID;
		// Copying onto itself would clear the list before re-adding it. The rooms are shared by
		// reference, not duplicated.
		if (dst.roomList != roomList) {
			dst.roomList.Clear();
			dst.roomList.AddRange(roomList);
		}
	}

	/// <summary>
	/// 希少ボスか
	/// </summary>
	public bool isGoldBoss { get { return kind == CSDEF.BOSS.SELECT_KIND_RARE; } }
}
