/*
 * Base class for single-instance components. Instance returns the registered object or falls back
 * to a scene search. Awake registers the first instance and destroys later duplicates, and
 * OnDestroy clears the slot only for the registered one.
 */
using UnityEngine;

/// <summary>
/// シーンに一つだけ置くコンポーネントの基底.
/// Instance は Awake で登録され、未登録ならシーンから探す。二つ目は自分を破棄する。
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static T Instance
	{
		get {
			if (s_instance == null)
				s_instance = (T)FindObjectOfType(typeof(T));
			return s_instance;
		}
	}

	public static bool Exists()
	{
		return Instance != null;
	}

	protected virtual void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this as T;
		}
		else if (s_instance != this)
		{
			Debug.LogWarning(typeof(T).Name + " already exists.");
			// Only this component is destroyed, not its GameObject.
			Destroy(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	protected virtual void OnApplicationQuit()
	{
	}

	protected virtual void OnApplicationPause(bool pause)
	{
	}
}
