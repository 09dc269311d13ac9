/*
 * Shows the follower count, each follower bonus in order with its threshold and enabled state, and
 * a line naming the next bonus.
 */
using UnityEngine;

/// <summary>
/// フォロワーボーナスの一覧ポップアップ (獲得済みと次のボーナス).
/// </summary>
public class UIFollowerBonusPopup : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	public static UIFollowerBonusPopup Create(GameObject prefab)
	{
		return Utility.Instantiate<UIFollowerBonusPopup>(prefab);
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);

		int followers = Work.userData.followerCount;
		m_layout.SetText("txt_subhead", Lang.Get(Lang.Follow.FollowerBonusTitle));
		m_layout.SetNumberMovie("_root.follower_counter", followers);

		int index = 0;
		foreach (var bonus in Work.followerBonusList)
		{
			// Slots are numbered from 1 with two digits, so the third bonus fills txt_bonus03 and
			// bonus03.
			++index;
			m_layout.SetText(string.Format("txt_bonus{0:D2}", index), bonus.effectName);
			m_layout.SetNumberMovie(string.Format("_root.bonus{0:D2}.follower_num_counter", index), bonus.followerNum);
			m_layout.GotoAndPlayMovie(string.Format("bonus{0:D2}", index), bonus.isEnable ? "enable" : "disable");
		}

		var next = Work.followerBonusList.Next(followers);
		// The line is left empty when Next returns null.
		m_layout.SetText("txt_next_bonus", next != null
			? Lang.Get(Lang.Follow.NextFollowerBonus) + " " + next.effectName + " (" + Lang.Get(Lang.Follow.FollowerNum) + " " + next.followerNum + ")"
			: string.Empty);
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
