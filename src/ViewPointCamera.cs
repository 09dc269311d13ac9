/*
 * Each LateUpdate, after objects have moved in Update, turns this object to face the assigned
 * target.
 */
using UnityEngine;

public class ViewPointCamera : MonoBehaviour
{
    [SerializeField]
    private GameObject m_viewPointBoject;

    private void LateUpdate()
    {
        if(m_viewPointBoject != null)
        {
            gameObject.transform.LookAt(m_viewPointBoject.transform.position);
        }
    }
}
