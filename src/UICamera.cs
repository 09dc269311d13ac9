/*
 * Exposes the UI camera through a lazily found singleton and enables this audio listener only
 * while no other camera carries an AudioListener.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
	[SerializeField]
	private Camera			m_uiCamera;
	[SerializeField]
	private AudioListener	m_listener;
	
	private int				m_cameraCount;

	// static members /////////////////////////////////////////////////////////

	private static UICamera	s_instance;

	public static Camera instance
	{
		get {
			if (s_instance == null)
				s_instance = FindObjectOfType(typeof(UICamera)) as UICamera;
			return s_instance.m_uiCamera;
		}
	}

	private void Start()
	{
		CheckListener();
	}

	private void LateUpdate()
	{
		CheckListener();
	}

	private void CheckListener()
	{
		var cameras			= Camera.allCameras;
		// The scan reruns only when the camera count changes, so replacing one camera with another
		// at the same count is not noticed.
		if (m_cameraCount != cameras.Length) {
			m_cameraCount	= cameras.Length;

			bool found		= false;
			foreach (var c in cameras) {
				if (c != null && m_uiCamera != c && c.GetComponent<AudioListener>() != null) {
					found	= true;
					break;
				}
			}

			m_listener.enabled = !found;
		}
	}
}
