using System.Collections.Generic;

/// <summary>
/// 新しく得たフォロワーボーナス (follow_incentive [{kind, value}]).
/// 受け取ると bLooked が false になり、ホームで一度だけ表示される.
/// </summary>
public class FollowBonus
{
	public bool bLooked = true;		// 表示済みか
	private List<string> m_msgList = new List<string>();

	public void Import(CommandResult[] param)
	{
		m_msgList.Clear();
		foreach (CommandResult i in param) {
			m_msgList.Add(Work.db.GetFollowerBonusKind(i.GetInt("kind")).name + "+" + i.GetInt("value"));
		}
		bLooked = (m_msgList.Count == 0);
	}

	/// <summary>
	/// ボーナスの内容 ("HP+5" 等、1行に1つ)
	/// </summary>
	public string GetMsg() { return string.Join("\n", m_msgList.ToArray()); }
}
