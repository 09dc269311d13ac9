/*
 * Controls a weapon prop whose discharge demo reports events by name. Every event from
 * _demoDischarge is passed on to eventCallback subscribers. An "end" event runs, once, the
 * callback stored by DoWeaponAppear or DoWeaponDischarge. DoWeaponDischarge also cross-fades the
 * child Animation to "move".
 */
using UnityEngine;
public class BattleWeapon : MonoBehaviour {

    [SerializeField]
    private DemoData    _demoDischarge;         // 哨戒レーザー放出演出

    public Transform[] AvatarPoint;

    public event DemoEventHandler.Callback  eventCallback;

    System.Action       m_actionCallback;       // 演出終了コールバック

	void Awake()
	{
        _demoDischarge.eventCallback += OnDemoEvent;
        eventCallback = null;
    }
	
    void OnDestroy()
    {
        _demoDischarge.eventCallback -= OnDemoEvent;
        eventCallback = null;
    }

    /// <summary>
    /// デモデータのイベント通知
    /// </summary>
    void OnDemoEvent(string ev)
    {
        if (eventCallback != null) {
            eventCallback(ev);
        }
        switch (ev) {
            case "end": 
                if (m_actionCallback != null) {
                    // The field is cleared before the call, so a callback that starts a new
                    // discharge keeps its newly stored callback.
                    System.Action endFunc = m_actionCallback;
                    m_actionCallback = null;
                    endFunc();
                }   
              break;
        }
    }

    /// <summary>
    /// 哨戒レーザーの出現
    /// </summary>
    public void DoWeaponAppear( System.Action callback = null )
    {
        m_actionCallback = callback;
    }

    /// <summary>
    /// 哨戒レーザーの放出
    /// </summary>
    public void DoWeaponDischarge(System.Action callback = null)
    {
        GetComponentInChildren<Animation>().CrossFade("move");
        m_actionCallback = callback;
    }

    /// <summary>
    /// Positionの更新
    /// </summary>
    public void SetWeaponPosition( Vector3 positionData )
    {
        this.transform.position = positionData;
    }

    public DemoData demoDischarge { get { return _demoDischarge; } }
}
