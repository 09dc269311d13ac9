/*
 * Places the targets evenly on a horizontal circle of radius m_range around this object and turns
 * that ring each frame. Start sets the first layout, and Update recomputes every position from the
 * accumulated angle m_radian, so the ring follows this object's world position as it moves.
 */
using UnityEngine;

public class SimpleRotation :MonoBehaviour {
    [SerializeField]
    Transform[] m_target;
    [SerializeField]
    float m_range;
    [SerializeField]
    float m_speed;

    float m_radian;

    Transform m_transform;

    // Use this for initialization
    void Start () {
        m_transform = transform;
        // For even spacing with 4 targets, deltaRad is π/2, which puts them at 0, 90, 180 and 270
        // degrees in the XZ plane.
        float deltaRad = 2 * Mathf.PI / m_target.Length;
        float rad = 0;
        foreach (var item in m_target) {
            item.position = m_transform.position + new Vector3(m_range * Mathf.Cos(rad), 0, m_range * Mathf.Sin(rad));
            rad += deltaRad;
        }
    }
	
	// Update is called once per frame
	void Update () {

        m_radian += m_speed * Mathf.Deg2Rad * Time.deltaTime;

        float deltaRad = 2 * Mathf.PI / m_target.Length;
        // Starting from the accumulated angle turns the whole ring while keeping the same spacing
        // between targets.
        float rad = m_radian;
        foreach (var item in m_target) {
            
                item.position = m_transform.position + new Vector3(m_range * Mathf.Cos(rad), 0, m_range * Mathf.Sin(rad));
                rad += deltaRad;
            
        }
	}
}
