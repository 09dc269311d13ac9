/*
 * Eases the battle camera from wherever it is into a fixed pose at a base point over MoveSec
 * seconds, then holds it there. OnEnable records the start pose and computes the end pose from the
 * base point, the parameter object's Offset and Rotate, and the inspector CameraPosition and
 * CameraRotation. LateUpdate interpolates between them by elapsed time. Once the ease is finished,
 * LateUpdate rebuilds the pose from the base point every frame. WakeupCheck is true while the
 * player given to SetPlayer is in the MOVE state.
 */
using UnityEngine;

public class BattleCameraMovingController : BattleCameraController
{

    ////////////////////////////////////////////////////////////////
    // Inspecter
    [SerializeField]
    private Transform _basePoint;
    [SerializeField]
    private DefaultCameraParameter _param;
    /// <summary>
    /// Length of the ease in seconds; it is the divisor that turns MoveTime into the fraction done.
    /// </summary>
    [SerializeField]
    private float MoveSec = 1;

    private DefaultCameraParameter _defaultParam;

    /// <summary>
    /// Extra local offset added on top of the parameter object's Offset for the end position.
    /// </summary>
    [SerializeField]
    Vector3 CameraPosition = Vector3.zero;
    /// <summary>
    /// Extra Euler angles in degrees, added per axis to the parameter object's Rotate for the end
    /// rotation.
    /// </summary>
    [SerializeField]
    Vector3 CameraRotation = Vector3.zero;

    /// <summary>
    /// Seconds since OnEnable; it stops advancing once it reaches or passes MoveSec.
    /// </summary>
    float MoveTime = 0;
    BattlePlayer _Player;

    /// <summary>
    /// Start and end positions captured by OnEnable for the linear blend.
    /// </summary>
    Vector3 StartPosition = Vector3.zero;
    Vector3 EndPosition = Vector3.zero;

    /// <summary>
    /// Rotations are held as Euler angles and turned back into quaternions for the slerp.
    /// </summary>
    Vector3 StartRotation = Vector3.zero;
    Vector3 EndRotation = Vector3.zero;

    ////////////////////////////////////////////////////////////////
    //初期化
    public override bool WakeupCheck()
    {
        if(_Player && _Player.GetBattlePlayerState() == BATTLE_PLAYER_STATE.MOVE)
        {
            return true;
        }
        return false;
    }

    void LateUpdate() 
	{
        if (MoveTime < MoveSec)
        {
            MoveTime += Time.deltaTime;
        }

        // Fraction of the move done: with MoveSec 1 and 0.25 s elapsed it is 0.25, and a last
        // frame that overshoots to 1.02 is clamped to 1.
        float fMovePercent = MoveTime / MoveSec;

        if (fMovePercent < 0.0f)
        {
            fMovePercent = 0.0f;
        }

        else if (fMovePercent > 1.0f)
        {
            fMovePercent = 1.0f;
        }

        if (fMovePercent >= 1.0f)
        {
            ////////////純粋にカメラの位置を戻す
            _camTrans.position = _basePoint.position;
            // After the ease the pose comes from the live base point each frame instead of
            // EndPosition, so the camera follows the base point if it moves.
            _camTrans.localPosition += _param.Offset + CameraPosition;
            _camTrans.localRotation = Quaternion.Euler(_param.Rotate.x + CameraRotation.x,
                                                       _param.Rotate.y + CameraRotation.y,
                                                       _param.Rotate.z + CameraRotation.z);
        }
        else
        {
            _camTrans.position = StartPosition + (EndPosition - StartPosition) *fMovePercent;
            // The rotation is eased along the shortest arc between start and end. A start of 350
            // and an end of 10 turns 20 degrees.
            _camTrans.localRotation = Quaternion.Slerp(Quaternion.Euler(StartRotation),
                                                       Quaternion.Euler(EndRotation),
                                                       fMovePercent);
        }

        // Lens values are written every frame, so edits to the parameter object take effect at
        // once.
        _camera.nearClipPlane = _param.NearClip;
        _camera.farClipPlane = _param.FarClip;
        _camera.fieldOfView = _param.FieldOfView;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

    
        MoveTime = 0;

        StartPosition = _camTrans.position;
        // Taken as local Euler angles to match the localRotation written in LateUpdate.
        StartRotation = _camTrans.localRotation.eulerAngles;


        // Fixed at enable time in world space, so the base point moving during the ease only shows
        // once the ease completes.
        EndPosition = _basePoint.position + _param.Offset + CameraPosition;
        EndRotation = Quaternion.Euler(_param.Rotate.x + CameraRotation.x,
                                                       _param.Rotate.y + CameraRotation.y,
                                                       _param.Rotate.z + CameraRotation.z).eulerAngles;

        _camera.nearClipPlane = _param.NearClip;
        _camera.farClipPlane = _param.FarClip;
        _camera.fieldOfView = _param.FieldOfView;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        // Leaves the lens at the parameter values when this controller stops. The step is skipped
        // if either reference is missing.
        if(_camera != null && _param != null)
        {
            _camera.nearClipPlane = _param.NearClip;
            _camera.farClipPlane = _param.FarClip;
            _camera.fieldOfView = _param.FieldOfView;
        }
    }
    ////////////////////////////////////////////////////////////////
    //外部アクセス

    public void SetPlayer(BattlePlayer player)
    {
        // WakeupCheck tests this player's state; with no player set it never asks to wake.
        _Player = player;
    }

    public void SetBasePoint(Transform point)
    {
        // Used for the end pose at the next OnEnable, and at once for the pose held after the
        // ease.
        _basePoint = point;
    }
}
