/*
 * Moves the camera from where it stood when enabled toward an offset position and rotation, and
 * blends its field of view toward EndFov. It wakes whenever either chance-wait battle state
 * component is enabled. OnEnable snapshots the starting transform and field of view. Each Update
 * advances a timer for the current phase and turns it into a 0 to 1 fraction that blends from the
 * start values to the end values.
 */
using UnityEngine;

[AddComponentMenu("Quest/BattleCamera/BattleCameraBossDownController")]
public class BattleCameraBossDownController : BattleCameraController
{
    #region constants and enums

    private enum State
    {
        PutIn,
        PutNow,
        PutOut,
        PutEnd,
    }

    #endregion
    #region variables

    /// <summary>
    /// カメラの位置を一時保存する.
    /// </summary>
    private Vector3 m_baseCameraPostion;

    /// <summary>
    /// Euler angles of the camera when enabled; the rotation blend adds to these angles rather than
    /// interpolating quaternions.
    /// </summary>
    private Vector3 m_baseCameraRotation;

    [SerializeField]
    private Vector3 moveCameraPosition;

    [SerializeField]
    private Vector3 moveCameraRotation;

    /// <summary>
    /// 移動時間.
    /// </summary>
    [SerializeField]
    private float MoveSec = 1.0f;

    [SerializeField]
    private float backMoveSec = 1.0f;

    /// <summary>
    /// 移動時間.
    /// </summary>
    private float MoveTime;

    /// <summary>
    /// カメラの視野角,起動時の視野角を取得する.
    /// </summary>
    private float StartFov = 0.0f;

    /// <summary>
    /// カメラの視野角,終了時の視野角を取得する.
    /// </summary>
    [SerializeField]
    private float EndFov = 60.0f;

    [SerializeField]
    private float m_putTime;
    private float putTime;

    private State m_commandCameraState;
    #endregion
    #region properties

    public float endFov
    {
        get
        {
            return this.EndFov;
        }

        set
        {
            this.EndFov = value;
        }
    }
    public float moveSec
    {
        get
        {
            return this.MoveSec;
        }

        set
        {
            this.MoveSec = value;
        }
    }

    #endregion
    #region public methods

    /// <summary>
    /// アクティブフラグ.
    /// </summary>
    public override bool WakeupCheck()
    {
        // With no battle state instance there is no chance wait, so the controller never wakes.
        var bs = BattleState.Instance;

        if (bs == null) {
            return false;
        }

        return (bs.battleStatePlayerChanceWait != null && bs.battleStatePlayerChanceWait.enabled)
            || (bs.tutorialBattleStateChanceWait != null && bs.tutorialBattleStateChanceWait.enabled);
    }

    #endregion
    #region MonoBehaviour methods

    void Update()
    {
        float curMoveSec = 0.0f;

        switch (m_commandCameraState) {
            case State.PutIn:
                {
                    MoveTime += Time.deltaTime;
                    curMoveSec = MoveSec;
                    break;
                }
            case State.PutNow:
                {
                    putTime += Time.deltaTime;
                    curMoveSec = MoveSec;
                    break;
                }
            case State.PutOut:
                {
                    MoveTime -= Time.deltaTime;
                    curMoveSec = backMoveSec;
                    break;
                }
        }

        // Clamps the timer to 0..MoveSec, so the blend fraction stops at 1. For example, with
        // MoveSec 1 and 1.3 seconds elapsed, MoveTime becomes 1 and mt is 1.
        MoveTime = System.Math.Min(MoveSec, System.Math.Max(0.0f, MoveTime));
        float mt = MoveTime / curMoveSec;
        //位置.
        _camTrans.position = m_baseCameraPostion + (moveCameraPosition * mt);
        //回転.
        _camTrans.rotation = Quaternion.Euler(m_baseCameraRotation + (moveCameraRotation * mt));
        //画角.
        float endFov = ((this.EndFov - this.StartFov) * mt) + StartFov;
        _camera.fieldOfView = endFov;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Read after base.OnEnable, which has already stored this same value so it can be restored
        // on disable.
        this.StartFov = _camera.fieldOfView;
        MoveTime = 0.0f;
        putTime = 0.0f;
        this.m_commandCameraState = State.PutIn;

        // The start pose is captured on every enable, so the offset is relative to wherever the
        // previous controller left the camera.
        this.m_baseCameraPostion = this._camTrans.position;
        this.m_baseCameraRotation = this._camTrans.rotation.eulerAngles;
    }

    #endregion
}
