/*
 * Animates a trail effect that hovers at a start point and then flies along a Bezier curve to a
 * target, firing a completion callback. Create instantiates the prefab, places it at the start,
 * stores the target, durations and callback, and tints its material by attribute. Update then
 * drives a state machine: Init builds the curve from the current position, and Wait circles around
 * the curve's start until the wait time passes. Move follows the curve until the move time passes
 * and then enters End, which Update no longer processes. Whichever comes first, move completion or
 * destruction, invokes the callback and then clears it.
 */
using System;
using UnityEngine;

/// <summary>
/// 強化値上昇の演出
/// </summary>
[RequireComponent(typeof(TrailRenderer))]
public class ReinforceEffect : MonoBehaviour
{
    /// <summary>
    /// ステート
    /// </summary>
    private enum State
    {
        Init,	//!< 初期化
        Wait,	//!< 待ち状態
        Move,	//!< 移動中
        End,	//!< 終了
    }

    /// <summary>
    /// 待機時間
    /// </summary>
    [SerializeField] private float m_waitDuration = 0.0f;

    /// <summary>
    /// 移動時間
    /// </summary>
    [SerializeField] private float m_moveDuration = 0.0f;

    /// <summary>
    /// 開始時の接線ベクトル
    /// </summary>
    [SerializeField] private Vector3 m_startTangent = Vector3.zero;

    /// <summary>
    /// 終了時の接線ベクトル
    /// </summary>
    [SerializeField] private Vector3 m_endTangent = Vector3.zero;

    /// <summary>
    /// ベジェ移動時のカーブ値
    /// </summary>
    [SerializeField] private AnimationCurve m_bezierTime = null;

    /// <summary>
    /// 色
    /// </summary>
    [SerializeField] private Color[] m_colors = null;

    /// <summary>
    /// 軌跡用のレンダラー
    /// </summary>
    [SerializeField] private TrailRenderer m_trailRenderer = null;

    /// <summary>
    /// ベジェ
    /// </summary>
    private Bezier m_bezier = null;

    /// <summary>
    /// 時間
    /// </summary>
    private float m_time = 0.0f;

    /// <summary>
    /// ステート
    /// </summary>
    private State m_state = State.Init;

    /// <summary>
    /// Transform
    /// </summary>
    private Transform m_transform = null;

    /// <summary>
    /// アニメーション終了時のコールバック
    /// </summary>
    private Action m_callback = null;

    /// <summary>
    /// 終着点の位置
    /// </summary>
    private Vector3 m_endPosition = Vector3.zero;

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="startPos">The start position.</param>
    /// <param name="endPos">The end position.</param>
    /// <param name="attributeID">The attribute ID.</param>
    /// <param name="waitTime">The wait time.</param>
    /// <param name="moveTime">The move time.</param>
    /// <param name="callback">The callback.</param>
    public static ReinforceEffect Create(Vector3 startPos, Vector3 endPos, int attributeID = 0, float waitTime = 0.0f, float moveTime = 0.5f, Action callback = null)
    {
        // attributeID must be a valid index into the prefab's m_colors array; the chosen colour is
        // set on the _Color property of the instance's material.
        GameObject pref = PrefabCache.Load("UI/Prefabs/EffReinforce");
        GameObject go = Instantiate(pref) as GameObject;
        ReinforceEffect effect = go.GetComponent<ReinforceEffect>();

        // Start has not run yet, so this position becomes the curve's start when ProcStateInit
        // runs on the first Update.
        effect.transform.position = startPos;
        effect.m_endPosition = endPos;
        effect.m_callback = callback;
        effect.m_waitDuration = waitTime;
        effect.m_moveDuration = moveTime;

        go.renderer.material.SetColor("_Color", effect.m_colors[attributeID]);
        return effect;
    }

    /// <summary>
    /// 中心座標を返す
    /// </summary>
    public Vector3 GetCenterPos()
    {
        // While waiting, the transform circles around the curve's start, so that start point is
        // returned as the centre. Before the curve exists, and in Move or End, the transform
        // position is used instead.
        switch (m_state)
        {
            case State.Init:
            case State.Wait: 
                if (m_bezier != null)
                {
                    return m_bezier.GetPointAtTime(0.0f);
                }
                break;
        }

        return transform.position;
    }

    #region Event
    private void OnDrawGizmos()
    {
        if(m_bezier == null)
        {
            return;
        }

        Gizmos.color = Color.red;
        Vector3 p0 = m_bezier.GetPointAtTime(0);
        // Draws nine red segments through the curve points at t = 0, 0.1, up to 0.9.
        for(int i=1; i<10; ++i)
        {
            Vector3 p1 = m_bezier.GetPointAtTime(0.1f * i);
            Gizmos.DrawLine(p0, p1);
            p0 = p1;
        }
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// 開始
    /// </summary>
    private void Start()
    {
        m_transform = transform;
        m_state = State.Init;
        m_time = 0.0f;
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // m_time accumulates from the first Update and is reset when Wait ends. The wait therefore
        // includes the Init frame, while the move is timed from zero.
        m_time += Time.deltaTime;
        switch (m_state)
        {
            case State.Init:    ProcStateInit();    break;
            case State.Wait:    ProcStateWait();    break;
            case State.Move:    ProcStateMove();    break;
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    private void OnDestroy()
    {
        // Fires the callback if the move did not finish first, so the owner is still notified once
        // when the effect is destroyed early.
        if (m_callback != null)
        {
            m_callback();
            m_callback = null;
        }
    }
    #endregion

    #region
    /// <summary>
    /// 初期化中
    /// </summary>
    private void ProcStateInit()
    {
        // The curve starts from the position the transform has when the first Update runs, which
        // is the start position set by Create.
        m_state = State.Wait;
        m_bezier = new Bezier(
            m_transform.position,
            m_startTangent,
            m_endTangent,
            m_endPosition
        );
        // Rotate takes degrees, so this turns the effect around z by only the frame's delta time
        // in degrees.
        m_transform.Rotate(0.0f, 0.0f, Time.deltaTime);
    }

    /// <summary>
    /// 待機中
    /// </summary>
    private void ProcStateWait()
    {
        // The curve's start is converted to a Vector2, dropping z, and offset by a circle of
        // radius 20 whose angle is m_time * 1000 radians. At m_time = 0.001 the offset is (cos 1,
        // sin 1) * 20.
        Vector2 p = m_bezier.GetPointAtTime(0);
        Utility.SetXY(m_transform, p + new Vector2(Mathf.Cos(m_time * 1000.0f) * 20.0f, Mathf.Sin(m_time * 1000.0f) * 20.0f));

        if (m_time >= m_waitDuration)
        {
            m_time = 0.0f;
            m_state = State.Move;
        }
    }

    /// <summary>
    /// 移動中
    /// </summary>
    private void ProcStateMove()
    {
        // Normalised time goes through m_bezierTime to shape the speed. With m_moveDuration 0.5
        // and m_time 0.25, the curve is evaluated at 0.5 and its value becomes the Bezier
        // parameter.
        float t = m_bezierTime.Evaluate(m_time / m_moveDuration);
        Utility.SetXY(m_transform, m_bezier.GetPointAtTime(t));

        // On the first frame past the duration the state becomes End, which Update ignores. The
        // callback fires and is cleared so that OnDestroy does not fire it again.
        if (m_time >= m_moveDuration)
        {
            m_state = State.End;
            m_time = 0.0f;

            if (m_callback != null)
            {
                m_callback();
                m_callback = null;
            }
        }
    }
    #endregion
}
