/*
 * Drives the battle camera from a playing DemoData. On enable it saves the camera's pose. Each
 * LateUpdate it copies the demo's animated camera transform onto the real camera, mirrored in X
 * and Z. On disable it restores the saved pose and stops the demo. SetDemo takes a new DemoData
 * and stops the previous one, and LateUpdate disables the controller as soon as no demo is
 * playing, which runs the restore path.
 */
using UnityEngine;

public class BattleCameraDemoController : BattleCameraController
{
    ////////////////////////////////////////////////////////////////
    // Inspecter
    [SerializeField]
    private DemoData _demoData;


    ////////////////////////////////////////////////////////////////
    //ローカル変数
    private Vector3 _camPosition;
    /// <summary>
    /// Saved together with _camPosition in OnEnable; the position is world space but the rotation
    /// is local.
    /// </summary>
    private Quaternion _camRotation;


    ////////////////////////////////////////////////////////////////
    //初期化
    public override bool WakeupCheck()
    {
        return _demoData != null && _demoData.isPlaying;
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // The pose is captured here so OnDisable can put the camera back where it was before the
        // demo took over.
        _camPosition = _camTrans.position;
        _camRotation = _camTrans.localRotation;
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        _camTrans.position = _camPosition;
        _camTrans.localRotation = _camRotation;
        if(_demoData)
        {
            // Clearing the reference makes WakeupCheck return false until SetDemo supplies another
            // demo.
            _demoData.Stop(); _demoData = null;
        }
    }


    ////////////////////////////////////////////////////////////////
    //更新処理
    void LateUpdate()
    {
        if(_demoData == null || !_demoData.isPlaying)
        {
            // Disabling runs OnDisable, so the camera pose is restored and the demo reference is
            // dropped.
            enabled = false; return;
        }

        Transform demoCamera = _demoData.camTrans;
        _camTrans.position = demoCamera.localPosition;
        _camTrans.rotation = demoCamera.localRotation;

        // X and Z of the demo position are negated and Y is kept, so a demo local position (3, 2,
        // 5) puts the camera at (-3, 2, -5).
        _camTrans.position = new Vector3(
            -demoCamera.localPosition.x, _camTrans.position.y, -_camTrans.position.z
        );
        // Negating the quaternion's X and Z while keeping Y and W turns its rotation axis a half
        // turn about the vertical axis, with the angle unchanged.
        _camTrans.rotation = new Quaternion(
            -demoCamera.localRotation.x, demoCamera.localRotation.y,
            -demoCamera.localRotation.z, demoCamera.localRotation.w
        );

        if(_demoData.bindCamParam)
        {
            // With bindCamParam set, the demo camera object's scale carries lens values: X is the
            // near clip, Y the far clip and Z the field of view.
            _camera.nearClipPlane = demoCamera.localScale.x;
            _camera.farClipPlane = demoCamera.localScale.y;
            _camera.fieldOfView = demoCamera.localScale.z;
        }
    }


    ////////////////////////////////////////////////////////////////
    //外部アクセス
    public void SetDemo(DemoData demoData)
    {
        if(demoData == null)
        {
            Debug.LogWarning("DemoData is null"); return;
        }

        //前のひと終了
        if(_demoData)
        {
            // DemoData.OnEnable calls this, so the previous demo is stopped before the new one
            // takes the camera.
            _demoData.Stop();
        }

        _demoData = demoData;
    }
}
