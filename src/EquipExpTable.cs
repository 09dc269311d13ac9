/*
 * Stores, per rarity, the experience needed for each level, read from a server result; GetNextExp
 * looks up the value for the level after the current one.
 */
using System.Collections.Generic;

public class EquipExpTable
{
	//テーブル
	private Dictionary<int,Dictionary<int,int>> m_table; //ディクショナリ
	
	//コンストラクタ
	public EquipExpTable(){}
	
	//取得した経験値テーブル情報を整理
	public void Import(CommandResult param)
	{
		m_table = new Dictionary<int,Dictionary<int,int>>();
		
		foreach (ComValue cv in param)
		{
			Dictionary<int,int> levelTable = new Dictionary<int,int>();
			CommandResult[] array = cv.GetChildren();
			foreach(CommandResult one in array)
			{
				int lv = 0;
				int exp = 0;
				
				if(one.TryGetInt("level", ref lv) && one.TryGetInt("exp", ref exp))
				{
					levelTable.Add(lv,exp);
				}
			}
			
			// Each top-level key must parse as an integer rarity; a non-numeric or repeated key
			// throws.
			m_table.Add(int.Parse(cv.Key),levelTable);
		}
	}
	
	//次のレベルに必要な経験値量を返す
	public int GetNextExp(int rarity, int nowLv)
	{
		int retExp = 0;
		
		Dictionary<int,int> levelTable;
		// A missing rarity or next level leaves retExp at 0; rarity 3 at level 10 returns the
		// rarity-3 entry for level 11.
		if ((m_table.TryGetValue(rarity, out levelTable)) && (levelTable.TryGetValue(nowLv + 1, out retExp))) { }
		
		return retExp;
	}
}
