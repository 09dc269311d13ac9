/*
 * Another player's data for list screens, extending UserBase with rank, login time, help cooldown,
 * yell flag, titles and friend request state. Import reads the base fields first, then picks the
 * known keys from the same result. The help properties compare the stored next-help time against
 * Work.currentTime.
 */
using System;

/// <summary>
/// 他のプレイヤーの情報 (フレンド・フォロー・ランキング等のリスト用).
/// </summary>
public class MemberData : UserBase
{
	protected int m_rank;				// ランク
	protected DateTime m_login;			// 最終ログイン日時
	protected DateTime m_nextHelpTime;	// 次に援軍を頼める日時
	protected bool m_canYell;			// エールを送れるか
	protected int[] m_titleList;		// 称号ID

	/// <summary>
	/// フレンド申請ID (0 なら申請なし)
	/// </summary>
	public int requestID;
	/// <summary>
	/// 相手から申請を受けているか
	/// </summary>
	public bool hasRecvRequest;

	public MemberData()
	{
		// The title list starts empty rather than null, and Clear restores that.
		m_titleList = new int[0];
	}

	public MemberData(int userID) : this()
	{
		m_userID = userID;
	}

	public MemberData(RecommendUser user) : this()
	{
		user.CopyTo(this);
	}

	public override void Clear()
	{
		base.Clear();
		m_rank = 0;
		m_login = m_nextHelpTime = DateTime.MinValue;
		m_canYell = false;
		m_titleList = new int[0];
	}

	public override void Import(CommandResult param)
	{
		base.Import(param);

		// Only keys that are present are applied, and absent ones keep their previous values.
		// hasRecvRequest is never set here.
		foreach (var value in param) {
			switch (value.Key) {
			case "rank":			m_rank = value.GetInt();			break;
			case "login_time":		m_login = value.GetDate();			break;
			case "next_help_time":	m_nextHelpTime = value.GetDate();	break;
			case "can_yell":		m_canYell = value.GetBool();		break;
			case "title_list":		m_titleList = value.GetIntArray();	break;
			case "request_id":		requestID = value.GetInt();			break;
			}
		}
	}

	public int rank { get { return m_rank; } }
	public DateTime login { get { return m_login; } }
	public int[] titleList { get { return m_titleList; } }
	public bool canYell { get { return m_canYell; } }
	/// <summary>
	/// 総合力 (攻撃 + 防御 + ライフ)
	/// </summary>
	public int totalPower { get { return m_offense + m_defense + m_lifeMax; } }
	/// <summary>
	/// 自分から申請中か
	/// </summary>
	public bool hasSendRequest { get { return requestID != 0 && !hasRecvRequest; } }
	/// <summary>
	/// 次に援軍を頼めるまでの残り時間
	/// </summary>
	public TimeSpan nextHelpLast {
		get {
			// Clamped at zero: a next-help time five minutes ahead gives 5 minutes, and one
			// already past gives zero, which makes canHelp true.
			TimeSpan span = m_nextHelpTime - Work.currentTime;
			return (span > TimeSpan.Zero) ? span : TimeSpan.Zero;
		}
	}
	/// <summary>
	/// 援軍を頼めるか
	/// </summary>
	public bool canHelp { get { return nextHelpLast <= TimeSpan.Zero; } }
}
