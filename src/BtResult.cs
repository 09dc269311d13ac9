/*
 * Holds a battle result parsed from the server: reward lists, rankings, score and the player's
 * pre-battle level values. Import reads only the keys that are present and replaces each received
 * list wholesale. It forwards "user" data to Work.userData and then raises resultUpdated, so
 * listeners see the finished state. Clear resets the per-battle results but keeps levelInfo.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 戦果情報 (battle_result).
/// </summary>
public class BtResult
{
	/// <summary>
	/// 報酬 {reward_kind, in_kind_id, value, rarity}
	/// </summary>
	public class Item
	{
		public int kind;			// CSDEF.BATTLE の REWARD_KIND_* (1:アイテム 2:装備)
		public int id;				// アイテムID / 装備ID
		public int num;
		public int rarity;
		public EquipData equip;		// 装備の時

		public Item(CommandResult param)
		{
			kind = param.GetInt("reward_kind");
			id = param.GetInt("in_kind_id");
			num = param.GetInt("value");
			rarity = param.GetInt("rarity");
			// equip stays null for plain items, and also for equipment whose ID is missing from
			// the master table.
			if (kind == CSDEF.BATTLE.REWARD_KIND_EQUIP && Work.db_master.equip.ContainsKey(id)) {
				equip = new EquipData();
				Work.db_master.equip[id].CopyTo(equip);
			}
		}
	}

	/// <summary>
	/// 順位 {user_id, npc_id, rank, before_rank, score, friend_status, follow_status}
	/// </summary>
	public class Rank
	{
		public int userID;
		public int npcID;
		public int rank;
		public int beforeRank;
		public int score;
		public int friendStatus;
		public int followStatus;

		public Rank(CommandResult param)
		{
			userID = param.GetInt("user_id");
			npcID = param.GetInt("npc_id");
			rank = param.GetInt("rank");
			beforeRank = param.GetInt("before_rank");
			score = param.GetInt("score");
			friendStatus = param.GetInt("friend_status");
			followStatus = param.GetInt("follow_status");
		}
	}

	/// <summary>
	/// 得点 {damage_bonus, tension_bonus, blow_bonus, total_score, result_rank, first_bonus, follow_bonus, get_exp}
	/// </summary>
	public class Score
	{
		public int damageBonus;
		public int tensionBonus;
		public int blowBonus;
		public int totalScore;
		public int resultRank;		// 1(F)..8(SS)
		public int firstBonus;		// % (100 を超えると有効)
		public int followBonus;		// % (100 を超えると有効)
		public int getExp;			// 獲得経験値

		/// <summary>
		/// The parameterless constructor gives an all-zero score, used for the initial and cleared
		/// state.
		/// </summary>
		public Score() {}
		public Score(CommandResult param)
		{
			damageBonus = param.GetInt("damage_bonus");
			tensionBonus = param.GetInt("tension_bonus");
			blowBonus = param.GetInt("blow_bonus");
			totalScore = param.GetInt("total_score");
			resultRank = param.GetInt("result_rank");
			firstBonus = param.GetInt("first_bonus");
			followBonus = param.GetInt("follow_bonus");
			getExp = param.GetInt("get_exp");
		}
	}

	/// <summary>
	/// ユーザーのレベル等の控え
	/// </summary>
	public class LevelInfo
	{
		public int level;
		public int exp;
		public int expNext;
		public int getExp;
		public int rank;
		public int lifeMax;
		public int costArms;
		public int costProtector;
		public int reinforcePt;

		public void Store(UserData user)
		{
			level = user.level;
			exp = user.exp;
			expNext = user.expNext;
			// getExp is read from Work.result.score at the moment Store runs, not from user.
			getExp = Work.result.score.getExp;
			rank = user.rank;
			lifeMax = user.lifeMax;
			costArms = user.costArms;
			costProtector = user.costProtector;
			reinforcePt = user.reainforcePt;
		}
	}

	public bool battleEndFlag;
	public int lastAttackPlayerID;
	public int lastAttackNpcID;
	public Score score = new Score();
	public List<Item> dropItemList = new List<Item>();
	public List<Item> defeatItemList = new List<Item>();
	public List<Item> rankItemList = new List<Item>();
	public List<Rank> rankingList = new List<Rank>();
	/// <summary>
	/// バトル前の値 (Work.InitBattle で控える)
	/// </summary>
	public LevelInfo levelInfo = new LevelInfo();

	/// <summary>
	/// Import の後に呼ばれる
	/// </summary>
	public event Action<BtResult> resultUpdated;

	public void Clear()
	{
		battleEndFlag = false;
		lastAttackPlayerID = lastAttackNpcID = 0;
		// A new Score is assigned, so any references to the old one keep its values.
		score = new Score();
		dropItemList.Clear();
		defeatItemList.Clear();
		rankItemList.Clear();
		rankingList.Clear();
	}

	/// <summary>
	/// battle_result を取り込む. user があればユーザー情報も更新する.
	/// </summary>
	public void Import(CommandResult param)
	{
		// A null result returns before the event is raised. Otherwise resultUpdated fires even
		// when no key matched.
		if (param == null) return;

		foreach (var v in param) {
			switch (v.Key) {
			case "last_attack_user_id":	lastAttackPlayerID = v.GetInt();	break;
			case "last_attack_npc_id":	lastAttackNpcID = v.GetInt();		break;
			// "score" replaces the whole Score object, so fields missing from the child become
			// zero rather than keeping their old values.
			case "score":				score = new Score(v.GetChild());	break;
			case "drop_item_list":		ImportItems(dropItemList, v);		break;
			case "defeat_item_list":	ImportItems(defeatItemList, v);		break;
			case "rank_item_list":		ImportItems(rankItemList, v);		break;
			case "ranking_list":
				rankingList.Clear();
				foreach (CommandResult i in v.GetChildren()) rankingList.Add(new Rank(i));
				break;
			// The user data is updated inside the loop, before the resultUpdated listeners run.
			case "user":				Work.userData.Import(v.GetChild());	break;
			}
		}

		if (resultUpdated != null) resultUpdated(this);
	}

	private static void ImportItems(List<Item> list, ComValue value)
	{
		// Clearing first makes each received list replace the previous one instead of extending
		// it.
		list.Clear();
		foreach (CommandResult i in value.GetChildren()) list.Add(new Item(i));
	}
}
