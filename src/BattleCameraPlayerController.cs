/*
 * Each LateUpdate places the battle camera at a base point plus the parameter object's offset and
 * adds a sine shake on each axis. It then turns the camera to look at a view point. SetParam swaps
 * the parameter object at runtime, and passing null falls back to the one assigned in the
 * inspector, captured in Awake. WakeupCheck is true once both a base point and parameters are
 * present.
 */
using UnityEngine;

public class BattleCameraPlayerController : BattleCameraController
{
    ////////////////////////////////////////////////////////////////
    // Inspecter
    [SerializeField]
    private Transform _basePoint;
    [SerializeField]
    private Transform _viewPoint;
    [SerializeField]
    private DefaultCameraParameter _param;

    /// <summary>
    /// The inspector parameters remembered at Awake so that SetParam(null) can restore them.
    /// </summary>
    private DefaultCameraParameter _defaultParam;


    ////////////////////////////////////////////////////////////////
    //初期化
    public override bool WakeupCheck()
    {
        return _basePoint != null && _param != null;
    }
    protected override void Awake()
    {
        base.Awake();
        _defaultParam = _param;
    }

    void LateUpdate()
    {
        // Each shake axis adds sin(frameCount × speed) × rate, so the shake counts rendered
        // frames, not seconds. Speed 0.1 and rate 2 swing between -2 and 2 about every 63 frames,
        // and a zero rate or speed gives no shake.
        _camTrans.position = _basePoint.position;
        //揺らす
        _camTrans.localPosition += _param.Offset + new Vector3(
            Mathf.Sin(Time.frameCount * _param.xShakeSpeed) * _param.xShakeRate,
            Mathf.Sin(Time.frameCount * _param.yShakeSpeed) * _param.yShakeRate,
            Mathf.Sin(Time.frameCount * _param.zShakeSpeed) * _param.zShakeRate
        );

        _camera.nearClipPlane = _param.NearClip;
        _camera.farClipPlane = _param.FarClip;
        _camera.fieldOfView = _param.FieldOfView;

        // Aiming runs after the shake, so the shaken position decides the view direction.
        _camTrans.LookAt(_viewPoint.position);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    ////////////////////////////////////////////////////////////////
    //外部アクセス
    public void SetBasePoint(Transform point)
    {
        _basePoint = point;
    }
    public void SetParam(DefaultCameraParameter param)
    {
        // A null argument restores the Awake default instead of leaving no parameters.
        _param = param ?? _defaultParam;
    }
}
