/*
 * Runs a three-phase camera during chance-time attacks: it zooms the field of view in over
 * MoveSec, holds for the put time, then zooms back out. Throughout, the camera stays at a position
 * offset from the player. Phase changes happen inside WakeupCheck, which BattleCamera calls each
 * LateUpdate. They raise callPutEndAction when the hold ends and callCameraEndAction when the
 * zoom-out finishes. SetPlayer, SetCameraPosition and SetPutTime need to be called before the
 * controller is selected, and SetCameraPause freezes the timers.
 */
using UnityEngine;

[AddComponentMenu("Quest/BattleCamera/BattleCameraChanceCommnadController")]
public class BattleCameraChanceCommnadController : BattleCameraController
{
	public delegate void CallPutEnd();
	public delegate void CallCameraEnd();
	public event CallPutEnd callPutEndAction;
	public event CallCameraEnd callCameraEndAction;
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
    /// 移動時間.
    /// </summary>
    [SerializeField]
    private float MoveSec = 1.0f;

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

    private bool m_enable;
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
		// While inactive, the player's chance-time attack state wakes it regardless of the phase
		// left from a previous run; OnEnable then resets the phase to PutIn.
		if( global::Work.myPlayer.state == BATTLE_PLAYER_STATE.CHANCE_TIME_ATTACK && !enabled ){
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
			// Stays active only while MoveTime is above zero. The move to PutEnd needs a
			// callCameraEndAction subscriber; without one the phase stays PutOut and the
			// controller simply stops waking.
			return MoveTime > 0;
		default:
			return false;
		}
		
		// Reached from PutIn and PutNow; m_enable is set to true in OnEnable.
		return m_enable;
    }

    #endregion
    #region MonoBehaviour methods

	private float putTime;
	private float m_putTime;
	
	private  State m_commandCameraState;
	
	private bool m_pauseFlag;
    void LateUpdate()
    {
		switch(m_commandCameraState)
		{
		case State.PutIn:
			if(!m_pauseFlag)
			{
				MoveTime += Time.deltaTime;
			}
			break;
		case State.PutNow:
			if(!m_pauseFlag)
			{
				putTime += Time.deltaTime;
			}
			break;
		case State.PutOut:
			if(!m_pauseFlag)
			{
				MoveTime -= Time.deltaTime;
			}
			break;
		}

        // The clamp keeps mt within 0..1: with MoveSec 1 and 0.25 seconds elapsed in PutIn, mt is
        // 0.25.
        MoveTime = System.Math.Min(MoveSec, System.Math.Max(0.0f, MoveTime));
        float mt = MoveTime / MoveSec;
        _camTrans.position = _Player.transform.position;
        // After placing the camera at the player, the assigned transform's position is added to
        // the camera's local position and its rotation is copied directly.
        _camTrans.localPosition += m_CameraPostion.position;
        _camTrans.rotation = m_CameraPostion.rotation;
        //画角.
        float endFov = ((this.EndFov - this.StartFov) * mt) + StartFov;
        _camera.fieldOfView = endFov;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        this.StartFov = _camera.fieldOfView;
        MoveTime = 0.0f;
        putTime = 0.0f;

		m_enable = true;
		m_pauseFlag = false;
		m_commandCameraState =  State.PutIn;
    }

    #endregion

	private BattlePlayer _Player;
	public void SetCameraPosition(Transform posistionData)
	{
		m_CameraPostion = posistionData;
	}
	private Transform m_CameraPostion;
	public void SetPlayer(BattlePlayer player)
	{
		_Player = player;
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
	}
}
