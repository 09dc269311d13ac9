/*
 * Keeps the master tables up to date and turns them into lookup dictionaries. The calls run in
 * this order: Initialize, ImportMasterRevision with the server's revisions, a fetch of
 * GetRequestList, ImportMasterData with the rows, and finally LoadMasterAll. Raw tables and their
 * revisions are held as JSON-shaped objects. Battle, boss, item and the others are typed
 * dictionaries keyed by each table's index column.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// マスターデータ.
/// db.CheckRevisionList (ms_revision_list {テーブル名: リビジョン}) と手元のリビジョンを比べ、古いテーブルだけ
/// db.GetMasterData (ms_table_list {テーブル名: [行]}) で取り直す. テーブルとリビジョンは
/// Application.persistentDataPath/master.json に保存して次回の起動でも使う.
/// </summary>
public class DBMasterData
{
	private const string kFileName = "master.json";

	private Dictionary<string, object> m_revisions = new Dictionary<string, object>();	// テーブル名 -> 手元のリビジョン
	private Dictionary<string, object> m_tables = new Dictionary<string, object>();		// テーブル名 -> 行のリスト
	/// <summary>
	/// Holds the revisions from the latest ms_revision_list. A local revision is only ever replaced
	/// with one recorded here.
	/// </summary>
	private Dictionary<string, object> m_serverRevisions = new Dictionary<string, object>();
	/// <summary>
	/// Lists the tables still to fetch, in the order they were found stale, without duplicates.
	/// </summary>
	private List<string> m_requestList = new List<string>();

	public Dictionary<int, BossInfoData> battle = new Dictionary<int, BossInfoData>();
	public Dictionary<int, BossMaster> boss = new Dictionary<int, BossMaster>();
	public Dictionary<int, BossAreaMaster> area = new Dictionary<int, BossAreaMaster>();
	public Dictionary<int, EquipMaster> equip = new Dictionary<int, EquipMaster>();
	public Dictionary<int, AvaterItem> avatar = new Dictionary<int, AvaterItem>();
	public Dictionary<int, MasterItem> item = new Dictionary<int, MasterItem>();
	public Dictionary<int, TitleMaster> title = new Dictionary<int, TitleMaster>();
	public Dictionary<int, PlatformAchievement> achievement = new Dictionary<int, PlatformAchievement>();
	private Dictionary<int, SkillInfo> m_skills = new Dictionary<int, SkillInfo>();
	private Dictionary<int, SkillCategory> m_skillCategories = new Dictionary<int, SkillCategory>();

	private static string filePath { get { return Path.Combine(Application.persistentDataPath, kFileName); } }

	/// <summary>
	/// 保存してあるテーブルとリビジョンを読み込む.
	/// </summary>
	public void Initialize()
	{
		m_requestList.Clear();
		m_serverRevisions.Clear();
		object revisions = null, tables = null;
		// A missing file, or content that does not deserialize to an object, leaves both maps
		// empty, so every table is requested.
		var saved = File.Exists(filePath) ? Json.Deserialize(File.ReadAllText(filePath)) as Dictionary<string, object> : null;
		if (saved != null) {
			saved.TryGetValue("revision", out revisions);
			saved.TryGetValue("table", out tables);
		}
		m_revisions = revisions as Dictionary<string, object> ?? new Dictionary<string, object>();
		m_tables = tables as Dictionary<string, object> ?? new Dictionary<string, object>();
	}

	/// <summary>
	/// ms_revision_list: リビジョンの違うテーブルを取得リストに入れる.
	/// </summary>
	public void ImportMasterRevision(CommandResult param)
	{
		foreach (var v in param.Raw) {
			object local;
			m_serverRevisions[v.Key] = v.Value;
			// Revisions are compared as strings, so a number read back from the file matches the
			// same number from the server. A table with no local revision is always requested.
			if ((!m_revisions.TryGetValue(v.Key, out local) || Convert.ToString(local) != Convert.ToString(v.Value)) && !m_requestList.Contains(v.Key)) {
				m_requestList.Add(v.Key);
			}
		}
	}

	/// <summary>
	/// ms_table_list: 受け取ったテーブルを保存する.
	/// </summary>
	public void ImportMasterData(CommandResult param)
	{
		foreach (var v in param.Raw) {
			object revision;
			m_tables[v.Key] = v.Value;
			// A table received without a recorded server revision is stored, but it keeps its
			// previous local revision, or none.
			if (m_serverRevisions.TryGetValue(v.Key, out revision)) m_revisions[v.Key] = revision;
			m_requestList.Remove(v.Key);
		}
		var saved = new Dictionary<string, object>();
		saved["revision"] = m_revisions;
		saved["table"] = m_tables;
		// The whole file is rewritten after every call, including all tables and not just the new
		// ones.
		File.WriteAllText(filePath, Json.Serialize(saved));
	}

	public bool hasRequest { get { return m_requestList.Count > 0; } }
	public string[] GetRequestList() { return m_requestList.ToArray(); }

	/// <summary>
	/// 保存してあるテーブルから全ての辞書を作り直す.
	/// </summary>
	public void LoadMasterAll()
	{
		// Each dictionary is replaced by a new instance, so references taken earlier keep the old
		// data.
		battle = Load<BossInfoData>("boss_select", BossSelectMaster.kIndexKey, (d, r) => d.Import(r));
		boss = Load<BossMaster>("boss", BossMaster.kIndexKey, (d, r) => d.Import(r));
		area = Load<BossAreaMaster>("boss_area", BossAreaMaster.kIndexKey, (d, r) => d.Import(r));
		equip = Load<EquipMaster>("equip", "equip_id", (d, r) => d.Import(r));
		avatar = Load<AvaterItem>("avatar", "avatar_id", (d, r) => d.Import(r));
		item = Load<MasterItem>("item", MasterItem.kIndexKey, (d, r) => d.Import(r));
		title = Load<TitleMaster>("title", TitleMaster.kIndexKey, (d, r) => d.Import(r));
		achievement = Load<PlatformAchievement>("platform_achievement", PlatformAchievement.kIndexKey, (d, r) => d.Import(r));
		m_skills = Load<SkillInfo>("skill", SkillInfo.kIndexKey, (d, r) => d.Import(r));
		m_skillCategories = Load<SkillCategory>("skill_category", SkillCategory.kIndexKey, (d, r) => d.Import(r));
	}

	private Dictionary<int, T> Load<T>(string table, string indexKey, Action<T, CommandResult> import) where T : new()
	{
		var dic = new Dictionary<int, T>();
		foreach (CommandResult row in new CommandResult(m_tables).GetChildren(table)) {
			T data = new T();
			import(data, row);
			// Rows are keyed by their index column; when two rows share an index, the later row
			// wins.
			dic[row.GetInt(indexKey)] = data;
		}
		return dic;
	}

	public SkillInfo GetSkill(int skillID)
	{
		SkillInfo skill;
		// Returns null for an unknown ID instead of throwing.
		return m_skills.TryGetValue(skillID, out skill) ? skill : null;
	}

	public SkillCategory GetSkillCategory(int categoryID)
	{
		SkillCategory category;
		return m_skillCategories.TryGetValue(categoryID, out category) ? category : null;
	}
}
