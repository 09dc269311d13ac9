/*
 * Keeps a shadow under an avatar's body, following the body's x position and shrinking as the body
 * rises above it.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class AvatarShadow : MonoBehaviour {
    AvatarBase m_avatar;
    Transform m_transform;

    [SerializeField]
    GameObject m_avatarParent;
    Transform m_parent;
    Renderer m_renderer;

    Vector3 m_baseScale;

    void Awake() {
        m_transform = transform;
        m_renderer = renderer;
        m_baseScale = m_transform.localScale;
    }

    void OnEnable() {
        if (m_avatar == null && m_avatarParent != null) {
            m_avatar = m_avatarParent.GetComponentInChildren<AvatarBase>();
        }
    }

    void Update() {
        // The body transform is fetched here on each frame until it is found, not once at startup.
        if (m_parent == null && m_avatar != null) {
            m_parent = m_avatar.bodyTransform;
        }

        if (m_parent != null) {
            m_transform.SetX(m_parent.transform.position.x);

            // Only height beyond an 80-unit gap counts; for example, the body 880 above gives h =
            // 800, so the scale halves.
            var h = Mathf.Max(0, m_parent.transform.position.y - m_transform.position.y - 80);
            m_transform.localScale = m_baseScale - m_baseScale * h / 1600;

            // At h of 1600 or more the scale is zero or negative, so the renderer is switched off.
            m_renderer.enabled = m_transform.localScale.x > 0;
        }
    }
}
