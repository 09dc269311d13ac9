/*
 * Parses the login bonus list from a server result into BonusData entries, each with its rewards
 * resolved against master data. Import replaces the whole list and marks it unseen only when it is
 * non-empty.
 */
using System.Collections.Generic;

/// <summary>
/// ログインボーナス (login_bonus [{day, login_schedule_name, navi_id, navi_comment, reward_list [{reward_kind, in_kind_id, value}]}]).
/// 受け取ると bLooked が false になり、ホームで一度だけ表示される.
/// </summary>
public class LoginBonus
{
	public class BonusData
	{
		public class Reward
		{
			public int kind;			// CSDEF.MISSION.REWARD_KIND_* (1:アイテム 2:装備)
			public int value;			// 個数
			public MasterItem item;		// アイテムの時
			public EquipData equip;		// 装備の時

			public Reward(CommandResult param)
			{
				kind = param.GetInt("reward_kind");
				value = param.GetInt("value");
				int id = param.GetInt("in_kind_id");
				// Equipment rewards get a fresh EquipData filled from master when the id is known,
				// and left at defaults otherwise.
				if (kind == CSDEF.MISSION.REWARD_KIND_EQUIP) {
					equip = new EquipData();
					if (Work.db_master.equip.ContainsKey(id)) Work.db_master.equip[id].CopyTo(equip);
				} else if (!Work.db_master.item.TryGetValue(id, out item)) {
					item = new MasterItem();
					item.itemID = id;
				}
			}

			public string GetMsg()
			{
				// Equipment shows its name alone, while items show name and count, so value 3
				// gives "<name> x3".
				return (equip != null) ? equip.name : string.Format("{0} x{1}", item.name, value);
			}
		}

		public int day;						// ログイン日数 (0 なら表示しない)
		public string loginScheduleName;
		public int naviID;
		public string naviComment;
		public List<Reward> rewardList = new List<Reward>();

		public BonusData(CommandResult param)
		{
			day = param.GetInt("day");
			loginScheduleName = param.GetString("login_schedule_name", string.Empty);
			naviID = param.GetInt("navi_id");
			naviComment = param.GetString("navi_comment", string.Empty);
			foreach (CommandResult reward in param.GetChildren("reward_list")) {
				rewardList.Add(new Reward(reward));
			}
		}
	}

	public bool bLooked = true;		// 表示済みか
	public List<BonusData> bonusList = new List<BonusData>();

	public void Import(CommandResult[] param)
	{
		bonusList.Clear();
		foreach (CommandResult i in param) {
			bonusList.Add(new BonusData(i));
		}
		// An empty import counts as already seen, so nothing is shown.
		bLooked = (bonusList.Count == 0);
	}
}
