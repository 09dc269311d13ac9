/*
 * Runs the attack camera. While the player attacks, it keeps the camera aimed at a base point and
 * eases the field of view through three phases: to EndFov over MoveSec, then toward AttackEndFov
 * over AttackMovSec during the hold, then back to the starting field of view over backMoveSec.
 * Phase changes happen in WakeupCheck, called by BattleCamera every LateUpdate, and raise
 * callPutEndAction and callCameraEndAction. LateUpdate only advances the timers, unless paused,
 * and applies the zoom. ExitCamera ends it at once.
 */
using UnityEngine;

[AddComponentMenu("Quest/BattleCamera/BattleCameraCommandController")]
public class BattleCameraCommandController : BattleCameraController
{
	public delegate void CallPutEnd();
	public delegate void CallCameraEnd();
	public event CallPutEnd callPutEndAction;
	public event CallCameraEnd callCameraEndAction;
    #region constants and enums

    private enum State
    {
		PutNone,
        PutIn,
        PutNow,
        PutOut,
        PutEnd,
    }

    #endregion
    #region variables

    /// <summary>
    /// カメラ開始位置.
    /// </summary>
    [SerializeField]
    Transform _basePoint;

    /// <summary>
    /// カメラ終了位置.
    /// </summary>
    Vector3 EndVec;

    /// <summary>
    /// 移動秒数.
    /// </summary>
    [SerializeField]
    float MoveSec = 1.0f;

    /// <summary>
    /// 移動秒数.
    /// </summary>
    [SerializeField]
    float backMoveSec = 1.0f;

    /// <summary>
    /// 移動秒数.
    /// </summary>
    [SerializeField]
    float AttackMovSec = 1.0f;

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
    float EndFov = 60.0f;
    /// <summary>
    /// カメラの視野角,終了時の視野角を取得する.
    /// </summary>
    [SerializeField]
    float AttackEndFov = 60.0f;

    [SerializeField]
    float UpOffset = 5.0f;

	private float m_putTime;
	private float putTime;
	
	private  State m_commandCameraState;
	
	private bool m_enable;
	private bool m_pauseFlag;

    #endregion
    #region properties

    public float endFov
    {
        get { return this.EndFov; }
        set { this.EndFov = value; }
    }
    public float moveSec
    {
        get { return this.MoveSec; }
        set { this.MoveSec = value; }
    }

    #endregion
    #region public methods

    /// <summary>
    /// アクティブフラグ.
    /// </summary>
    public override bool WakeupCheck()
    {
        // While inactive, it wakes whenever the player attacks and a base point is set; OnEnable
        // reads _basePoint, so the base point must be present.
        if (global::Work.myPlayer.state == BATTLE_PLAYER_STATE.ATTACK && !this.enabled && _basePoint != null)
        {
			return true;
        }
		switch(m_commandCameraState)
		{
		case State.PutIn:
			if(MoveTime >= MoveSec)
			{
				m_commandCameraState = State.PutNow;
			}
			break;
		case State.PutNow:
			if(putTime >= m_putTime)
			{
				if(callPutEndAction != null)
				{
					callPutEndAction();
				}
				// Starting PutOut at backMoveSec makes the return run its full length while
				// LateUpdate counts it down to 0.
				MoveTime = backMoveSec;
				m_commandCameraState = State.PutOut;
			}
			break;
		case State.PutOut:
			if(MoveTime <= 0)
			{
				if(callCameraEndAction != null)
				{
					callCameraEndAction();
					m_commandCameraState = State.PutEnd;
				}
			}
			// PutEnd is entered only when a callCameraEndAction subscriber exists; otherwise the
			// phase stays PutOut and this keeps returning false.
			return MoveTime > 0;
		default:
			return false;
		}
		
		return m_enable;
    }

    #endregion
    #region MonoBehaviour methods

    void LateUpdate()
    {
		float moveTime = 0.0f;
		
		switch(m_commandCameraState)
		{
		case State.PutIn:
			if(!m_pauseFlag)
			{
				MoveTime += Time.deltaTime;
			}
			moveTime = MoveSec;
			break;
		case State.PutNow:
			if(!m_pauseFlag)
			{
				putTime += Time.deltaTime;
			}
			moveTime = MoveSec;
			break;
		case State.PutOut:
			if(!m_pauseFlag)
			{
				MoveTime -= Time.deltaTime;
			}
			moveTime = backMoveSec;
			break;
		}
		
		// Clamping to the current phase's own duration keeps mt between 0 and 1; the PutNow branch
		// below uses putTime instead.
		MoveTime = System.Math.Min (moveTime, System.Math.Max (0.0f, MoveTime));
		float mt = MoveTime / moveTime;
		
		_camTrans.LookAt(_basePoint);
        

        switch( m_commandCameraState )
		{
		case State.PutNow:
			// 1 - sin(90 + 90t degrees) equals 1 - cos(90t degrees), an ease-in from 0 to 1. For t
			// = 0.5 that is about 0.29, so a zoom from 40 to 60 reaches about 45.9.
			_camera.fieldOfView = (AttackEndFov - EndFov) * (1.0f - Mathf.Sin((90 + 90 * (System.Math.Min(1.0f, putTime/AttackMovSec)))*Mathf.Deg2Rad)) + EndFov;
			break;
		case State.PutOut:
			// Runs from AttackEndFov at mt 1 down to StartFov at mt 0 as MoveTime falls, returning
			// to the field of view held when the controller was enabled.
			_camera.fieldOfView = (AttackEndFov - StartFov) * (1.0f - Mathf.Sin((90 + 90 * mt)*Mathf.Deg2Rad)) + StartFov;
			break;
		default:
			_camera.fieldOfView = (EndFov - StartFov) * (1.0f - Mathf.Sin((90 + 90 * mt)*Mathf.Deg2Rad)) + StartFov;
			break;
		}
    }

	protected override void OnEnable()
    {
		base.OnEnable();

		EndVec = _basePoint.position - _camTrans.position;
		EndVec.Set(EndVec.x, EndVec.y - UpOffset, EndVec.z);
        this.StartFov = _camera.fieldOfView;
        MoveTime = 0.0f;
        putTime = 0.0f;
		m_enable = true;
		m_commandCameraState =  State.PutIn;
		m_pauseFlag = false;
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		_basePoint = null;
		// Dropping both subscriber lists releases the references this component holds, and no
		// callback can fire afterwards.
		m_commandCameraState = State.PutNone;
		if(callPutEndAction != null)
		{
			callPutEndAction = null;
		}
		if(callCameraEndAction != null)
		{
			callCameraEndAction = null;
		}
	}

    #endregion

	public void SetBasePoint(Transform point)
	{
		_basePoint = point;
	}
	
	public void SetPutTime(float putTime)
	{
		m_putTime = putTime;
	}
	
	public void SetCameraPause(bool pauseFlag)
	{
		m_pauseFlag = pauseFlag;
	}
	
	public void ExitCamera()
	{
		m_commandCameraState = State.PutEnd;
		
		m_enable = false;
		// Once disabled, BattleCamera drops it on its next LateUpdate, and the base OnDisable
		// restores the clip planes and field of view.
		this.enabled = false;
	}
}
