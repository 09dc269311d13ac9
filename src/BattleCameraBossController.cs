/*
 * Drives the camera during the boss's turn on the last round: it places the camera at the boss's
 * attack camera point, aims it at a view point and tilts it. SetBoss must be called first. It also
 * seeds the view point from the boss's focus part, which SetViewPoint can override, or restore by
 * passing null.
 */
using UnityEngine;

[AddComponentMenu("Quest/BattleCamera/BattleCameraBossController")]
public class BattleCameraBossController : BattleCameraController
{
    #region fields

    /// <summary>
    /// ボス.
    /// </summary>
    private IBoss _boss;
    private Transform _viewPoint;

    #endregion
    #region public methods

    /// <summary>
    /// アクティブフラグ.
    /// </summary>
    public override bool WakeupCheck()
    {
        switch( Work.battleData.BattleState ){
        case BATTLE_STATE.BOSS_TURN:
        case BATTLE_STATE.BOSS_ATTACK_DEBUG:
            // Only on the final round, when roundNumber equals roundNumberMax; for example, round
            // 2 of 3 returns false.
            return _boss != null && Work.battleData.roundNumber == Work.battleData.roundNumberMax;
        }
        return false;
    }

    #endregion
    #region MonoBehaviour methods

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        _camTrans.position = _boss.aimBase.bossAttackCameraPoint;
        _camTrans.LookAt( _viewPoint.position );
		// Adds a fixed roll of -8 degrees about the camera's own z axis after LookAt has set the
		// aim.
		_camTrans.Rotate(0,0,-8);
    }

    #endregion
    #region event action methods

    /// <summary>
    /// セットボス.
    /// </summary>
    /// <param name="boss">Boss.</param>
    public void SetBoss( IBoss boss )
    {
        _boss      = boss;
        _viewPoint = _boss.focusPart.ViewPoint;
    }

    /// <summary>
    /// 視点を指定する（ターン毎にリセットすること）
    /// </summary>
    /// <param name="viewPoint"></param>
    public void SetViewPoint(Transform viewPoint)
    {
        if(viewPoint == null)
        {
            _viewPoint = _boss.focusPart.ViewPoint;
            return;
        }

        _viewPoint = viewPoint;
    }
    #endregion
}
