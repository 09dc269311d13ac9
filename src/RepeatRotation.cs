/*
 * Spins a transform about a fixed axis, setting its local rotation each frame from an angle that
 * grows by m_speed times Deg2Rad times the frame time.
 */
using UnityEngine;

public class RepeatRotation : MonoBehaviour {
    [SerializeField]
    Transform m_transform;
    [SerializeField]
    Vector3 m_axis;
    [SerializeField]
    float m_speed;

    float m_radian;

    [SerializeField]
    int renderQueueOffset = 0;

	void Awake() {
        m_transform = transform;
		// Reading renderer.material gives this object its own material instance, so the queue
		// offset changes only this renderer.
		renderer.material.renderQueue += renderQueueOffset;
    }

    void Start () {
        m_radian = 0f;
	}
	
	void Update () {
        m_radian += m_speed * Mathf.Deg2Rad * Time.deltaTime;
        m_transform.localRotation = Quaternion.AngleAxis(m_radian, m_axis);
    }
}
