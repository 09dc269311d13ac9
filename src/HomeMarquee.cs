/*
 * Scrolls a TextMesh line leftward across the screen when it is wider than half the screen width.
 * Assigning new text zeroes the cached bounds and re-enables the component, which makes Update
 * measure again.
 */
using UnityEngine;

public class HomeMarquee : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_textMesh;
    [SerializeField]
    private float m_speed;
    [SerializeField]
    private float m_delay;
    private Transform m_transform;
    private Bounds m_bounds;
    private float m_delayTime;

    public string text {
        get {
            return m_textMesh.text;
        }
        set {
            if (m_textMesh.text != value)
            {
                m_textMesh.text = value;
                m_bounds.size = Vector3.zero;
                base.enabled = true;
            }
        }
    }
    private void Start()
    {
        m_transform = transform;
    }

    private void Update()
    {
        // A zero width means the text needs measuring. The text is placed at the left edge, and
        // the component disables itself if the text fits within half the screen.
        if (m_bounds.size.x == 0f)
        {
            Utility.SetX(m_transform, -UIScreen.width * 0.5f);
            m_delayTime = m_delay;
            m_bounds = this.m_textMesh.renderer.bounds;
            base.enabled = m_bounds.size.x > (UIScreen.width * 0.5f);
            if (!base.enabled)
            {
                return;
            }
        }
        if (m_delayTime > 0f)
        {
            m_delayTime -= Time.deltaTime;
        }
        else
        {
            m_transform.Translate((Vector3) (Vector3.left * (m_speed * Time.deltaTime)));
            // The text wraps to the right edge once its right end passes the left edge. For
            // example, with an 800-wide screen and 600-wide text it wraps below x = -1000. The
            // delay only runs after measuring, not after a wrap.
            if (m_transform.position.x < ((-UIScreen.width * 0.5f) - m_bounds.size.x))
            {
                Utility.SetX(m_transform, UIScreen.width * 0.5f);
            }
        }
    }
}
