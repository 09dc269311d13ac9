/*
 * Base for every battle camera controller. BattleCamera supplies the shared camera through
 * SetCamera, asks WakeupCheck whether a controller is eligible, and compares priority to choose
 * one. Each controller starts disabled. Enabling saves the camera's clip planes and field of view
 * and disabling restores them, so a controller's changes to those values last only while it runs.
 */
using UnityEngine;

public abstract class BattleCameraController : MonoBehaviour
{
    #region editor properties

    [SerializeField]
    protected int _priority = 0;

    #endregion
    #region variables

    protected Camera _camera;
    protected Transform _camTrans;

    private float _nearClipPlane;
    private float _farClipPlane;
    private float _fieldOfView;

    #endregion
    #region abstract methods

    /// <summary>
    /// アクティブフラグ.
    /// </summary>
    public abstract bool WakeupCheck();

    #endregion
    #region MonoBehaviour methods

    protected virtual void Awake()
    {
        // Starting disabled leaves enabling to BattleCamera's selection.
        this.enabled = false;
    }

    protected virtual void OnEnable()
    {
        // If enabled before SetCamera has run, the controller turns itself off again.
        if (_camera == null) {
            Debug.LogWarning("Camera not set.");
            this.enabled = false;
            return;
        }

        _nearClipPlane = _camera.nearClipPlane;
        _farClipPlane  = _camera.farClipPlane;
        _fieldOfView   = _camera.fieldOfView;
    }

    protected virtual void OnDisable()
    {
        if (_camera) {
            _camera.nearClipPlane = _nearClipPlane;
            _camera.farClipPlane  = _farClipPlane;
            _camera.fieldOfView   = _fieldOfView;
        }
    }

    protected virtual void OnDestroy()
    {
    }

    #endregion
    #region public methods

    /// <summary>
    /// セットカメラ.
    /// </summary>
    /// <param name="cam">Cam.</param>
    public void SetCamera( Camera cam, Transform camTrans )
    {
        _camera    = cam;
        _camTrans = camTrans;
    }

    /// <summary>
    /// 優先度.
    /// </summary>
    /// <value>The priority.</value>
    public int priority{
        get { return _priority; }
    }
    #endregion
}
