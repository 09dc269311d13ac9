/*
 * Makes a mesh flash with lightning by swapping in a rim-lighting material and changing its rim
 * power. Awake builds the material from the mesh's texture with a black rim. While the thunder
 * demo is idle, a countdown starts it again. The demo's strength and length events call
 * CallThunder, and its end event draws a new random wait. _updatefunc then runs three phases:
 * lower the power to the target, hold it for the given time, then raise it back to 3.0 and turn
 * the rim black.
 */
using UnityEngine;

/// <summary>
/// ステージ雷クラス
/// </summary>
public class StageThunder : MonoBehaviour {

  	[SerializeField]
    private MeshRenderer        m_meshRenderer;         // メッシュ
    [SerializeField]
    private BattleDemo          m_ThunderDemo;

    protected delegate void UpdateFunc();               // 更新関数デリゲート
    protected UpdateFunc _updatefunc;

    private bool                m_demoCallFlag = false; // 呼び出しフラグ
    private float               m_DemoIntervalTime = 0.0f;  // 演出再生間隔
    
    private float               m_thunder_power = 0.0f;
    private float               m_thunder_time = 0.0f;
    private float               m_now_thunder_power = 0.0f;

    private Material            m_material;

	void Awake () 
    {
        Shader shader = Shader.Find("Custom/RimLighting");
        m_material = new Material(shader);
        m_material.SetColor("_RimColor", Color.black);
        m_material.SetFloat("_RimPower", 3.0f);
        m_material.mainTexture = m_meshRenderer.material.mainTexture;
        m_meshRenderer.material = m_material;
        if (m_ThunderDemo != null) {
            m_ThunderDemo.eventCallback += OnThunderDemoEvent;
        }
        m_DemoIntervalTime = 0.0f;

	}

    void Start() 
    {
        m_DemoIntervalTime = GetDemoTime();
    }
	
	void Update () 
    {
        if (_updatefunc != null) {
            _updatefunc();
        }

        if (!m_ThunderDemo.IsPlaying()) {
            m_DemoIntervalTime -= Time.deltaTime;
            // The countdown keeps going below zero until the end event resets it, so Play is
            // called on every idle frame while it is at or below zero.
            if (m_DemoIntervalTime <= 0.0f) {
                m_ThunderDemo.Play();
            }
        }

    }

    /// <summary>
    /// 雷のデモイベント
    /// </summary>
    void OnThunderDemoEvent(string ev, string fu_message, Transform ef_trans)
    {
        switch (ev) {
            // 雷・弱・短
            case "weak_short":
                // A lower target power gives a stronger flash: weak settles at 0.5 and strong at
                // 0.0. Short holds for 0.05 seconds and long for 0.15.
                CallThunder(0.5f, 0.05f);
                break;
            // 雷・弱・長
            case "weak_long":
                CallThunder(0.5f, 0.15f);
                break;
            // 雷・強・短
            case "strong_short":
                CallThunder(0.0f, 0.05f);
                break;
            // 雷・強・長
            case "strong_long":
                CallThunder(0.0f, 0.15f);
                break;
            case "end":
                m_DemoIntervalTime = GetDemoTime();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 雷演出の呼び出し
    /// </summary>
    protected void CallThunder(float th_power, float th_time)
    {
        m_material.SetColor("_RimColor", Color.white);
        m_thunder_power = th_power;
        m_thunder_time = th_time;
        m_now_thunder_power = 3.0f;
        _updatefunc = _StartThuder;
    }
    protected void _StartThuder()
    {
        // The steps are per frame, not per second. From 3.0 to a target of 0.5 takes four frames:
        // 2.2, 1.4, 0.6, then -0.2, which is clamped to 0.5.
        m_now_thunder_power -= 0.8f;
        if (m_now_thunder_power <= m_thunder_power) {
            m_now_thunder_power = m_thunder_power;
            _updatefunc = _KeepThuder;
            // The thunder sound plays once, when the flash reaches its peak.
            SoundManager.Instance.Se.PlayWithName("se_eff_bg_thunder_02");
        }
        m_material.SetFloat("_RimPower", m_now_thunder_power);
    }
    protected void _KeepThuder()
    {
        m_thunder_time -= Time.deltaTime;
        if (m_thunder_time <= 0.0f) {
            _updatefunc = _EndThunder;
        }
    }
    protected void _EndThunder()
    {
        // Power rises 0.8 per frame and is clamped at 3.0. From 0.0 that takes four frames: 0.8,
        // 1.6, 2.4, then 3.2, clamped to 3.0.
        m_now_thunder_power += 0.8f;
        m_material.SetFloat("_RimPower", m_now_thunder_power);
        if (m_now_thunder_power >= 3.0f) {
            m_material.SetColor("_RimColor", Color.black);
            m_now_thunder_power = 3.0f;
            _updatefunc = null;
        }
    }

    /// <summary>
    /// デモの再生間隔の取得
    /// </summary>
    float GetDemoTime()
    {
        // The wait before the next demo is a random value from 0 to 10 seconds.
        return Random.Range(0.0f, 10.0f);
    }
}
