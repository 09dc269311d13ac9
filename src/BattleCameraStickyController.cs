/*
 * While the player is stuck, keeps the battle camera behind the player, blending between two
 * reference orientations. SetCurrentPoint sets both references to one transform with DeltaTime 1,
 * and SetNextPoint sets a new target with DeltaTime 0. DeltaTime, set from outside, drives the
 * blend. LateUpdate places the camera along the blended forward direction from the player and
 * looks back at them.
 */
using UnityEngine;

public class BattleCameraStickyController : BattleCameraController
{

    ////////////////////////////////////////////////////////////////
    // Inspecter
    [SerializeField]
    private Transform _Target;

    Transform CurrentTransform;
    Transform NextTransform;

    BattlePlayer _Player;

    public float MinY = 5.0f;
    public float Distance = 10.0f;
    public float OverDistance = 30.0f;
    /// <summary>
    /// A blend fraction from 0 to 1, not a frame time; nothing in this class advances it.
    /// </summary>
    public float DeltaTime { get; set; }

    ////////////////////////////////////////////////////////////////
    //初期化
    public override bool WakeupCheck()
    {
        if(CurrentTransform && NextTransform)
        {
            if(_Player && _Player.IsPlayerStick())
            {
                return true;
            }
        }
        return false;
    }

	void LateUpdate() 
	{
        if (_Player == null)
        {
            enabled = false; return;
        }
        Vector3 Position = _Player.transform.position;

        // Blends the two forward vectors by DeltaTime; Vector3.Slerp clamps the fraction to 0..1.
        var tmpForward = Vector3.Slerp(CurrentTransform.forward, NextTransform.forward, DeltaTime); ;
        tmpForward = tmpForward.normalized;

        // The distance swells mid-blend by OverDistance·sin(180°·DeltaTime). With the defaults,
        // DeltaTime 0 or 1 gives 10 and 0.5 gives 10 + 30 = 40, so the camera swings out during a
        // transition.
        Vector3 CameraBackForward = tmpForward * (Distance + OverDistance * Mathf.Sin((180.0f * DeltaTime)*Mathf.Deg2Rad));
        Vector3 PositionTmp = Position + CameraBackForward;

        // Floors the camera height at MinY; PositionTmp is a struct copy, so Set changes it in
        // place.
        if (PositionTmp.y < MinY)
        {
            PositionTmp.Set(PositionTmp.x, MinY, PositionTmp.z);
        }

        _camTrans.position = PositionTmp;
        _camTrans.LookAt(Position);

        // Lens values here are fixed constants rather than read from a parameter object.
        _camera.nearClipPlane = 10.0f;
        _camera.farClipPlane = 1000.0f;
        _camera.fieldOfView = 60.0f;
    }

    ////////////////////////////////////////////////////////////////
    //外部アクセス
    public void SetPlayer(BattlePlayer player)
    {
        _Player = player;
    }

    public void SetCurrentPoint(Transform cur)
    {
        CurrentTransform = cur;
        NextTransform = cur;
        DeltaTime = 1.0f;
    }

    public void SetNextPoint(Transform next)
    {
        NextTransform = next;
        DeltaTime = 0.0f;
    }
}
