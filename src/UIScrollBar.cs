using UnityEngine;

/// <summary>
/// スクロールバー表示
/// </summary>
public class UIScrollBar : MonoBehaviour {

    #region Constants

    /// <summary>
    /// スクロールバーの長さ
    /// 長さが変わることは想定しない。
    /// </summary>
    const float BAR_HEIGHT = 120f;

    /// <summary>
    /// スクロールの最小値
    /// </summary>
    const float SCROLL_MIN = 0f;

    /// <summary>
    /// スクロールの最大値
    /// </summary>
    const float SCROLL_MAX = 1f;

    /// <summary>
    /// 最大の透明度
    /// </summary>
    const float ALPHA_MAX = 1f;

    /// <summary>
    /// デフォルトのフェードアウト速度
    /// </summary>
    const float FADEOUT_DEFAULT_SPEED = 0.05f;

    #endregion
    #region Public Fields

    /// <summary>
    /// LWFレイアウト
    /// </summary>
    [SerializeField]
    LWFObjectEx m_layout;

    #endregion

    /// <summary>
    /// 表示開始位置
    /// </summary>
    float m_startY;

    /// <summary>
    /// 表示幅
    /// </summary>
    float m_range;

    /// <summary>
    /// フェードアウト速度
    /// </summary>
    [SerializeField]
    float m_fadeOutSpeed = FADEOUT_DEFAULT_SPEED;

    /// <summary>
    /// アルファ
    /// </summary>
    float m_Alpha = 0f;

    /// <summary>
    /// 以前のスクロール位置
    /// </summary>
    float m_prevScrollPos;

    /// <summary>
    /// 可視状態
    /// </summary>
    bool m_visible = false;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="center">表示中心</param>
    /// <param name="viewableArea">表示可能領域</param>
    public void Init(Vector2 center, Vector2 viewableArea) {
        if (!m_layout.isLoaded) {
            m_layout.Load(m_layout.lwfName);
        }

        float barPosX = viewableArea.x * 0.5f - m_layout.lwf.width;
        float barPosY = center.y - m_layout.lwf.height * 0.5f;
        // Centres the fixed 120-unit knob inside the bar's own height.
        float barOffsetY = (m_layout.lwf.height - BAR_HEIGHT) * 0.5f;
        // The space the knob can travel; it goes negative if the visible area is shorter than 120.
        m_range = viewableArea.y - BAR_HEIGHT;
        m_startY = barOffsetY - (m_range * 0.5f);

        m_layout.MoveTo(barPosX, barPosY);
        m_layout.MoveToMovie("_root.scroll_bar", 0f, -m_range * 0.5f);
        // Assumes the bar artwork is 100 units tall, so scaling by the area height divided by 100
        // fits it.
        m_layout.ScaleToMovie("_root.scroll_bar", 1f, viewableArea.y * 0.01f);

        SetScrollPos(0f);
    }

    /// <summary>
    /// スクロール位置
    /// </summary>
    /// <param name="scrollPos">割合</param>
    public void SetScrollPos(float scrollPos) {
        // 0 ~ 1 に丸める
        if (scrollPos > SCROLL_MAX) {
            scrollPos = SCROLL_MAX;
        } else if (scrollPos < SCROLL_MIN) {
            scrollPos = SCROLL_MIN;
        }

        // 前回と異なる場所になったら可視状態を再トリガする
        if (m_prevScrollPos != scrollPos) {
            m_prevScrollPos = scrollPos;
            Touch();
        }

        // 座標セット
        m_layout.MoveToMovie("_root.knob", 0f, m_startY + (m_range * scrollPos));
    }

    /// <summary>
    /// 可視化してフェードアウト開始へ
    /// </summary>
    public void Touch() {
        // スクロールバーが表示可能な状態であれば見えるようにする
        if (m_visible) {
            m_Alpha = ALPHA_MAX;
        } else {
            m_Alpha = 0f;
        }
    }

    /// <summary>
    /// 可視化の設定
    /// </summary>
    /// <param name="visible"></param>
    public void SetVisible(bool visible) {
        if(m_visible != visible) {
            m_visible = visible;
            Touch();
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update() {
        if (m_Alpha > 0) {
            // Fades a fixed amount each frame, not each second, e.g. 0.05 takes about 20 frames.
            m_Alpha -= m_fadeOutSpeed;
        } else {
            m_Alpha = 0;
        }

        m_layout.SetAlpha(m_Alpha);
    }
}
