/*
 * Runs the camera move for a skill. It eases the camera from its pose at enable by a set position
 * and rotation offset and toward EndFov, holds there, then eases back. A state of PutIn, PutNow,
 * PutOut and PutEnd is advanced inside WakeupCheck, so that method must be polled for the sequence
 * to progress. Update moves the timers and applies the pose. callPutEndAction fires when the hold
 * of SetPutTime seconds ends, and callCameraEndAction fires when the return finishes.
 */
using UnityEngine;

public class BattleCameraUseSkillController : BattleCameraController
{
    public delegate void CallPutEnd();

    /// <summary>
    /// Pose captured at OnEnable; every offset in Update is added to these values, so the sequence
    /// starts and ends here.
    /// </summary>
    private Vector3 m_baseCameraPostion;

    private Vector3 m_baseCameraRotation;

    /// <summary>
    /// Full position offset reached at the end of PutIn.
    /// </summary>
    [SerializeField]
    private Vector3 moveCameraPosition;

    /// <summary>
    /// Full Euler offset in degrees reached at the end of PutIn.
    /// </summary>
    [SerializeField]
    private Vector3 moveCameraRotation;

    [SerializeField]
    private float MoveSec = 1.0f;

    /// <summary>
    /// Length of the return in PutOut, kept apart from MoveSec for the approach.
    /// </summary>
    [SerializeField]
    private float backMoveSec = 1.0f;

    /// <summary>
    /// Counts up during PutIn and down during PutOut, and is reset to backMoveSec when the return
    /// starts.
    /// </summary>
    private float MoveTime = 0;

    private float StartFov;

    [SerializeField]
    private float EndFov = 60.0f;

    /// <summary>
    /// Set on enable; WakeupCheck returns it while the state is PutIn or PutNow.
    /// </summary>
    private bool m_enable;

    /// <summary>
    /// Hold length from SetPutTime.
    /// </summary>
    private float m_putTime;

    /// <summary>
    /// Hold time elapsed, counted only during PutNow and reset on enable.
    /// </summary>
    private float putTime;

    public event CallPutEnd callPutEndAction;

    public delegate void CallCameraEnd();

    public event CallCameraEnd callCameraEndAction;

    private State m_commandCameraState;

    public float endFov
    {
        get { return EndFov; }
        set { EndFov = value; }
    }

    public float moveSec
    {
        get { return MoveSec; }
        set { MoveSec = value; }
    }

    public override bool WakeupCheck()
    {
        // In a skill state a disabled controller asks to wake; once it is running, the switch
        // below decides.
        if (Work.myPlayer.state == BATTLE_PLAYER_STATE.SKILL || Work.myPlayer.state == BATTLE_PLAYER_STATE.CHANCE_TIME_SKILL)
        {
            if (!enabled)
            {
                return true;
            }
        }

        switch (m_commandCameraState)
        {
            case State.PutIn:
                if (MoveTime >= MoveSec)
                {
                    // The approach is complete, and the hold starts counting on the next Update.
                    m_commandCameraState = State.PutNow;
                }
                break;
            case State.PutNow:
                if (putTime >= m_putTime)
                {
                    if (callPutEndAction != null)
                    {
                        callPutEndAction.Invoke();
                    }
                    // The full return length makes the ease back start from the end pose.
                    MoveTime = backMoveSec;
                    m_commandCameraState = State.PutOut;
                }
                break;
            case State.PutOut:
                if (MoveTime <= 0)
                {
                    if(callCameraEndAction != null)
                    {
                        callCameraEndAction.Invoke();
                        m_commandCameraState = State.PutEnd;
                    }
                }

                // Stays awake while the return is under way.
                return MoveTime > 0;
            default:
                // PutEnd reports false; ExitCamera jumps here directly.
                return false;
        }

        return m_enable;
    }

    void Update()
    {
        // The divisor for the current phase; this local shadows the moveSec property and stays 0
        // in PutEnd.
        float moveSec = 0;

        switch (m_commandCameraState)
        {
            case State.PutIn:
                MoveTime += Time.deltaTime;
                moveSec = MoveSec;
                break;
            case State.PutNow:
                putTime += Time.deltaTime;
                moveSec = MoveSec;
                break;
            case State.PutOut:
                MoveTime -= Time.deltaTime;
                moveSec = backMoveSec;
                break;
        }

        // MoveTime is clamped to [0, backMoveSec] on the way back and to [0, MoveSec] otherwise,
        // so MoveValue starts at 1 when the pull back begins.
        MoveTime = System.Math.Min(m_commandCameraState == State.PutOut ? backMoveSec : MoveSec, System.Math.Max(0, MoveTime));

        float MoveValue = 0;

        if(MoveTime == 0)
        {
            MoveValue = 0;
        }
        else
        {
            MoveValue = MoveTime / moveSec;
        }


        // The ease factor 1 − sin(90° + 90°·MoveValue) equals 1 − cos(90°·MoveValue): 0 at 0,
        // about 0.29 at 0.5 and 1 at 1, starting slow and finishing fast. Each component is
        // checked for NaN before the position is written.
        if (!float.IsNaN( (moveCameraPosition * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))).x))
        {
            if (!float.IsNaN((moveCameraPosition * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))).y))
            {
                if (!float.IsNaN((moveCameraPosition * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))).z))
                {
                    _camTrans.position = m_baseCameraPostion + (moveCameraPosition * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad)));
                }
            }
        }

        if (!float.IsNaN((moveCameraRotation * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))).x))
        {
            if (!float.IsNaN((moveCameraRotation * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))).y))
            {
                if (!float.IsNaN((moveCameraRotation * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))).z))
                {
                    _camTrans.rotation = Quaternion.Euler(m_baseCameraRotation + (moveCameraRotation * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad))));
                }
            }
        }

        // Field of view uses the same factor: StartFov 60, EndFov 40 and MoveValue 0.5 give 60 +
        // (40 − 60)·0.293 ≈ 54.1.
        float FovValue = (EndFov - StartFov) * (1.0f - Mathf.Sin((90.0f + (90.0f * MoveValue)) * Mathf.Deg2Rad)) + StartFov;

        _camera.fieldOfView = FovValue;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Read before anything changes it, so the return ends at the field of view in use at
        // enable.
        StartFov = _camera.fieldOfView;
        MoveTime = 0f;
        putTime = 0f;
        m_enable = true;
        // Enabling always restarts the sequence from PutIn at the current pose.
        m_commandCameraState = State.PutIn;
        m_baseCameraPostion = _camTrans.position;
        m_baseCameraRotation = _camTrans.rotation.eulerAngles;
    }


    /// <summary>
    /// Hold length in seconds for PutNow; it persists across sequences, and 0 ends the hold at the
    /// first check after the approach.
    /// </summary>
    public void SetPutTime(float putTime)
    {
        m_putTime = putTime;
    }

    public void ExitCamera()
    {
        // Skips straight to PutEnd, so the next WakeupCheck returns false and no end callback is
        // raised.
        m_commandCameraState = State.PutEnd;
    }

    private enum State
    {
        PutIn,
        PutNow,
        PutOut,
        PutEnd
    }
}
