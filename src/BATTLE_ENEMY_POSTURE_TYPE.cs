/// <summary>
/// Boss posture (BtBossData.postureStatus), as CSDEF POSTURE_STATUS_*: while the boss is down or its
/// parts are broken, a player on it gets chance time.
/// </summary>
public enum BATTLE_ENEMY_POSTURE_TYPE
{
	CLIMB_NORMAL = 0,	// 通常
	CLIMB_DOWN = 1,		// ダウン
	CLIMB_LOOSED = 2,	// 部位破壊
}
