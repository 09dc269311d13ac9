/*
 * Owns the main battle camera and chooses between camera controllers so that at most one drives it
 * at a time. Awake hands the camera and its transform to each registered controller. Each
 * LateUpdate first drops the current controller once it is disabled or fails its WakeupCheck. It
 * then enables the highest-priority controller whose WakeupCheck passes and disables the previous
 * one. Typed getters return the first controller of a given type in the list. The singleton comes
 * from the first Awake or from a scene search, and is released on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Quest/BattleCamera")]
public class BattleCamera : MonoBehaviour
{
	// シングルトン.
	private static BattleCamera s_instance;
	
	[SerializeField]
    private Camera _main_cam;
	private Transform _main_cam_trans;
	[SerializeField]
	private GameObject _environment_cam;
	[SerializeField]
    private BattleCameraController[] _register;

    private List<BattleCameraController> _controllerList;
    private BattleCameraController  _current;

    /// <summary>
    /// singleton.
    /// </summary>
    public static BattleCamera Instance
    {
        get
        {
            if( s_instance == null ){
                s_instance = FindObjectOfType(typeof(BattleCamera)) as BattleCamera;
            }
            return s_instance;
        }
    }
    #region MonoBehaviour methods
    void Awake()
    {
        // Must run before AddContoller, which passes this cached transform to every controller.
        _main_cam_trans = _main_cam.transform;

        // コントローラリストを生成.
        _controllerList = new List<BattleCameraController>();

        // コントローラを登録.
        foreach( BattleCameraController i in _register )
        {
            AddContoller( i );
        }


        // A second instance keeps its own controllers but does not replace the singleton.
        if( s_instance == null )
        {
            s_instance = this;
        }
    }
    void OnDestroy(){
        if( s_instance == this ){
            s_instance = null;
        }
    }
    void Start()
    {
        // Running the selection once here enables the chosen controller before the first frame's
        // Update.
        LateUpdate();
    }


    void LateUpdate()
    {
        // 現在のコントローラが無効になったら解除.
        if( _current )
        {
            // Disabling here also makes the base controller's OnDisable restore the camera's clip
            // planes and field of view.
            if( _current.enabled == false ||
                _current.WakeupCheck() == false )
            {
                _current.enabled = false;
                _current = null;
            }
        }

        // NULLになったコントローラをリストから削除.
        _controllerList.RemoveAll( i => i == null );

        // プライオリティの高いコントローラを探す.
        BattleCameraController c = _current;
        // The search is seeded with the current controller, and strict less-than keeps it on a
        // priority tie. For example, a current controller at priority 5 stays against another at
        // 5, but is replaced by one at 6 whose WakeupCheck passes.
        foreach( BattleCameraController i in _controllerList ){
            if( c == null || c.priority < i.priority ){
                if( i.WakeupCheck() ){
                    c = i;
                }
            }
        }

        // このフレームで変更あり.
        if( _current != c ){
            if( _current ){
                _current.enabled = false;
				_current = null;
            }

            // 新たに有効にする.
            _current = c;
            _current.enabled = true;
        }
    }
    #endregion

    #region public methods
    public Camera main_cam{ get { return _main_cam; } }
    public Transform main_cam_trans{ get { return _main_cam_trans; } }

	public void SetVisible(bool state)
	{
		_main_cam.gameObject.SetActive(state);
		if(_environment_cam)
		{
			_environment_cam.SetActive(state);
		}
	}

    /// <summary>
    /// Shakes the camera.
    /// </summary>
    /// <param name="shake_power">Shake power. Use default power = -1 </param>
    public void ShakeCamera(int shake_power = -1)
    {
		iTween.ShakePosition(_main_cam.gameObject, iTween.Hash("y", shake_power));
    }

    /// <summary>
    /// Shakes the camera XY.
    /// </summary>
    /// <param name="shake_power">Shake power. Use default power = -1 </param> 
    public void ShakeCameraXY(int shake_power = -1)
    {
		iTween.ShakePosition(_main_cam.gameObject, iTween.Hash("y", shake_power, "x", shake_power));
    }


    public void ChangeSkyBox(Material skybox)
    {
		// Assumes the main camera object carries a Skybox component.
		_main_cam.GetComponent<Skybox>().material = skybox;
    }


    /// <summary>
    /// コントローラを追加.
    /// </summary>
    public void AddContoller( BattleCameraController controller )
    {
        if( controller == null )
        {
            return;
        }

        // Duplicates are rejected with a warning so that one controller is not evaluated twice in
        // the selection loop.
        if( _controllerList.Contains( controller ) )
        {
            Debug.LogWarning("controller is already register");
            return;
        }

        // 値を設定.
        controller.SetCamera(_main_cam, _main_cam_trans);

        // リストに追加.
        _controllerList.Add(controller);
    }




    /// <summary>
    /// あるタイプのコントローラを取得.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns>The controller.</returns>
    public T GetController<T>() where T : BattleCameraController
    {
        // Returns the first controller assignable to T in registration order, so a subclass also
        // matches a request for its base type.
        foreach( BattleCameraController i in _controllerList )
        {
            T t = i as T;
            if( t != null )
            {
                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// 通常カメラ.
    /// </summary>
    public BattleCameraDefaultController DefaultCamera{
        // These getters repeat the linear search on every call and return null when no controller
        // of that type is registered.
        get{ return GetController<BattleCameraDefaultController>(); }
    }

    /// <summary>
    /// ロックオンカメラ.
    /// </summary>
    public BattleCameraStickyController StickyCamera{
        get{ return GetController<BattleCameraStickyController>(); }
    }

    /// <summary>
    /// ボスバトルカメラ.
    /// </summary>
    public BattleCameraBossController BossCamera{
        get{ return GetController<BattleCameraBossController>(); }
    }

    /// <summary>
    /// デモカメラ.
    /// </summary>
    public BattleCameraDemoController DemoCamera{
        get{ return GetController<BattleCameraDemoController>(); }
    }

    /// <summary>
    /// コマンドアタックカメラ.
    /// </summary>
    public BattleCameraCommandController CommandCamera{
        get{ return GetController<BattleCameraCommandController>(); }
    }

    /// <summary>
    /// 移動カメラ.
    /// </summary>
    public BattleCameraMovingController MovingCamera{
        get{ return GetController<BattleCameraMovingController>(); }
    }

    /// <summary>
    /// チャンスカメラ.
    /// </summary>
    public BattleCameraChanceController ChanceCamera{
        get{ return GetController<BattleCameraChanceController>(); }
    }

    /// <summary>
    /// プレイヤーターンカメラ.
    /// </summary>
    public BattleCameraPlayerController PlayerTurnCamera{
        get{ return GetController<BattleCameraPlayerController>(); }
    }

    /// <summary>
    /// チャンスコマンドカメラ.
    /// </summary>
    public BattleCameraChanceCommnadController ChanceCommandCamera{
        get{ return GetController<BattleCameraChanceCommnadController>(); }
    }

    /// <summary>
    /// スキル使用カメラ.
    /// </summary>
    public BattleCameraUseSkillController UseSkillCamera{
        get{ return GetController<BattleCameraUseSkillController>(); }
    }
	#endregion
}
