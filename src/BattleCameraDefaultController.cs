/*
 * Follows a base point with an offset, a per-axis sine sway, and a configured rotation, clip
 * planes and field of view. The player can adjust the angle by swipe and the zoom by pinch.
 * Gesture handlers accumulate offsets in GestureParam within configured limits and set a keep time
 * counted in frames. Once no gesture arrives and that countdown is over, LateUpdate multiplies the
 * offsets by the gain parameters each frame and snaps them to zero when they get small. SetParam
 * swaps in another parameter set, and null restores the one assigned in the inspector.
 */
using UnityEngine;


[AddComponentMenu("Quest/BattleCamera/BattleCameraDefaultController")]
public class BattleCameraDefaultController : BattleCameraController
{
    [SerializeField]
	DefaultCameraParameter _param;

    /// <summary>
    /// デフォルトのパラメータ.
    /// </summary>
    DefaultCameraParameter _defaultParam;


    /// <summary>
    /// 視点.
    /// </summary>
    [SerializeField]
    Transform _basePoint;


    #region ジェスチャーに関するパラメータ

    [System.Serializable]
    class _GestureParam
    {
        public Vector3 rot;
        public Vector3 pos;
        public float fov;

        public _GestureParam()
        {
            Reset();
        }

        public void Reset()
        {
            rot = Vector3.zero;
            pos = Vector3.zero;
            fov = 0.0f;
        }
    }

    [SerializeField]
    _GestureParam GestureParam = new _GestureParam();

    /// <summary>
    /// Counted in frames, not seconds: LateUpdate decrements GestureKeepTime once per frame.
    /// </summary>
    [SerializeField]
    int PinchKeepTime = 25;

    [SerializeField]
    int SwipeKeepTime = 10;

    #endregion

    /// <summary>
    /// Set by gesture updates and cleared at the end of every LateUpdate, so it means a gesture
    /// arrived since the previous camera update.
    /// </summary>
    bool isGesture;

    bool isPinch;

    bool _isSwipe;

    int GestureKeepTime;

    PinchDetector Pinch;

    SwipeDetector Swipe;


    #region public methods

    /// <summary>
    /// デフォルトカメラはいつでも起動できるようにしておく.
    /// </summary>
    public override bool WakeupCheck()
    {
        return _param != null && _basePoint != null;
    }

    #endregion
    #region MonoBehaviour methods

    protected override void Awake()
    {
        isGesture = isPinch = _isSwipe = false;

        _defaultParam = _param;
        // Expects PinchDetector and SwipeDetector on the same object; their callbacks are wired
        // before base.Awake disables the controller.
        Pinch           = base.gameObject.GetComponent<PinchDetector>();
        Pinch.StartCallback = OnPinchStart;
        Pinch.EndCallback   = OnPinchEnd;

        Swipe = base.gameObject.GetComponent<SwipeDetector>();
        Swipe.StartCallback = OnSwipeStart;
        Swipe.EndCallback   = OnSwipeEnd;

        base.Awake();
    }

    void LateUpdate()
    {
        // 位置.
		_camTrans.position = _basePoint.position;
		// The sway is driven by the frame count rather than by time. For example, xShakeSpeed 0.1
		// and xShakeRate 0.2 move the camera up to 0.2 units, repeating about every 63 frames.
		_camTrans.localPosition += (_param.Offset + GestureParam.pos) 
                                   + new Vector3( Mathf.Sin( Time.frameCount * _param.xShakeSpeed ) * _param.xShakeRate,
                                                  Mathf.Sin( Time.frameCount * _param.yShakeSpeed ) * _param.yShakeRate,
                                                  Mathf.Sin( Time.frameCount * _param.zShakeSpeed ) * _param.zShakeRate );

        // クリップ面.
        _camera.nearClipPlane = _param.NearClip;
        _camera.farClipPlane  = _param.FarClip;

        // 画角.
        _camera.fieldOfView   = _param.FieldOfView + GestureParam.fov;

        // 角度.
        _camTrans.localRotation = Quaternion.Euler( _param.Rotate.x + GestureParam.rot.x,
                                                    _param.Rotate.y + GestureParam.rot.y,
                                                    _param.Rotate.z + GestureParam.rot.z );

        
        if( isGesture == false )
        {
            if( GestureKeepTime <= 0 )
            {
                // 回転値をゲインする.
                GestureParam.rot *= _param.RotGain;

                if( GestureParam.rot.magnitude < 0.5f ){
                    GestureParam.rot = Vector3.zero;
                }

                GestureParam.pos *= _param.PosGain;

                if( GestureParam.pos.magnitude < 0.5f ){
                    GestureParam.pos = Vector3.zero;
                }

                GestureParam.fov *= _param.FovGain;

                // The field-of-view offset snaps to zero below 1 degree, a coarser threshold than
                // the 0.5 used for rotation and position.
                if( Mathf.Abs( GestureParam.fov ) < 1.0f ){
                    GestureParam.fov = 0.0f;
                }
            }
        }

        if( GestureKeepTime > 0 ){
            GestureKeepTime--;
        }

        isGesture = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The detectors run only while this camera is active, so gestures do not accumulate under
        // other controllers.
        Pinch.enabled = Swipe.enabled = true;

        isGesture       = false;
        GestureKeepTime = 0;
        // Each activation starts with no gesture offset.
        GestureParam.Reset();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Pinch.enabled = Swipe.enabled = false;
    }
    #endregion

    #region public methods

    /// <summary>
    /// 視点を設定.
    /// </summary>
    public void SetBasePoint( Transform point )
    {
        _basePoint = point;
    }

    /// <summary>
    /// パラメータを上書き.
    /// </summary>
    /// <param name="param">Param.</param>
    public void SetParam( DefaultCameraParameter param )
    {
        _param = (param != null) ? param : _defaultParam;
    }

    #endregion
    #region pinch methods

    void OnPinchStart()
    {
        isPinch = true;
    }

    void OnPinchEnd()
    {
        isPinch = false;
    }

    void OnPinchUpdate( float delta )
    {
        // The limits apply to the accumulated offset, not to the final field of view; for example,
        // with FovMax 20 and a base of 60 the view widens at most to 80.
        float fovMax = _param.FovMax;
        float fovMin = _param.FovMin;

        // 画角をゲインするのでここで調整.
        delta *= _param.PinchRate;

        // Subtracted, so a positive scaled delta narrows the view.
        GestureParam.fov -= delta;

        if( GestureParam.fov > fovMax ){
            GestureParam.fov = fovMax;
        }
        else if( GestureParam.fov < fovMin ){
            GestureParam.fov = fovMin;
        }

        isGesture = true;
        isPinch   = true;

        GestureKeepTime = PinchKeepTime;
    }

    #endregion
    #region swipe methods

    /// <summary>
    /// Gets a value indicating whether this instance is swipe.
    /// </summary>
    public bool isSwipe
    {
        get { return _isSwipe; }
    }

    /// <summary>
    ///  Raises the swipe start event.
    /// </summary>
    void OnSwipeStart()
    {
        _isSwipe = true;
    }

    /// <summary>
    /// Raises the swipe end event.
    /// </summary>
    void OnSwipeEnd()
    {
        _isSwipe = false;
    }

    /// <summary>
    /// Raises the swipe event.
    /// </summary>
    /// <param name="delta">Delta.</param>
    void OnSwipeUpdate( Vector2 delta )
    {
        // Swipes are ignored during a pinch so that a two-finger gesture does not also rotate the
        // camera.
        if( isPinch ){
            return;
        }

        // 回転限界を取得.
        float rotxMax = _param.SwipeRotxMax;
        float rotxMin = _param.SwipeRotxMin;
        float rotyMax = _param.SwipeRotyMax;
        float rotyMin = _param.SwipeRotyMin;

        // 回転を値をゲインするのでここで調整.
        delta *= _param.SwipeRate;

        // 上下回転.
        float rotx = delta.y;
        // A vertical swipe lowers rot.x by the scaled delta and a horizontal swipe raises rot.y;
        // each is clamped to its own min and max.
        GestureParam.rot.x -= rotx;
        if( GestureParam.rot.x > rotxMax ){
            GestureParam.rot.x = rotxMax;
        }
        if( GestureParam.rot.x < rotxMin ){
            GestureParam.rot.x = rotxMin;
        }

        // 左右回転.
        float roty = delta.x;
        GestureParam.rot.y += roty;
        if( GestureParam.rot.y > rotyMax ){
            GestureParam.rot.y = rotyMax;
        }
        if( GestureParam.rot.y < rotyMin ){
            GestureParam.rot.y = rotyMin;
        }

        isGesture = true;
        _isSwipe  = true;

        // Each swipe restarts the keep-time countdown, delaying decay for SwipeKeepTime frames
        // after the last swipe.
        GestureKeepTime = SwipeKeepTime;
    }

    #endregion
}
