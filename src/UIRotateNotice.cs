/*
 * Watches for screen rotation once per frame and calls the registered static callbacks when it
 * sees one. Callbacks live in a static delegate, so they can be added before an instance exists.
 * The single instance runs LateUpdate only while callbacks are registered, comparing against the
 * orientation and size captured in OnEnable.
 */
using UnityEngine;
using System;

/// <summary>
/// 回転されたことを通知するクラス。
/// シングルトンで使用する。
/// </summary>
public class UIRotateNotice : MonoBehaviour
{
	/// <summary>
	/// 唯一のインスタンス
	/// </summary>
	static UIRotateNotice s_instance = null;

	static Action s_callbacks = null;

	/// <summary>
	/// 回転時に呼び出されるコールバックメソッドを登録する
	/// </summary>
	/// <param name="callback"></param>
	public static void	AddCallback(Action callback)
	{
		// Wakes the instance so LateUpdate starts watching.
		s_callbacks += callback;
		if (s_instance)
		{
			s_instance.enabled = true;
		}
	}
	/// <summary>
	/// 回転時に呼び出されるコールバックメソッドを登録から削除する
	/// </summary>
	/// <param name="callback"></param>
	public static void	RemoveCallback(Action callback)
	{
		s_callbacks -= callback;
		// With no callbacks left, the instance stops polling.
		if (s_callbacks == null && s_instance)
		{
			s_instance.enabled = false;
		}
	}

	/// <summary>
	/// 向きを記録しておく
	/// </summary>
	ScreenOrientation m_orientation;
	int               m_width;
	int               m_height;

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("UIRotateNotice already exists.");
		}
		// A second instance stays disabled.
		enabled = s_instance == this && s_callbacks != null;
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// OnEnable
	/// </summary>
	void OnEnable()
	{
		m_orientation = UIScreen.orientation;
		m_width       = Screen.width;
		m_height      = Screen.height;
	}

	/// <summary>
	/// LateUpdate
	/// </summary>
	void LateUpdate()
	{
		if (m_orientation != UIScreen.orientation)
		{
			// The orientation flipped between portrait and landscape, but Screen still reports the
			// old non-square size, so the saved state is kept and the next frame checks again.
			if (IsLandspace(m_orientation) != IsLandspace(Screen.orientation) && 
				m_width != m_height &&
				m_width == Screen.width && 
				m_height == Screen.height)
			{
				return;
			}
			m_orientation = UIScreen.orientation;
			m_width  = Screen.width;
			m_height = Screen.height;
			if (s_callbacks != null)
			{
				s_callbacks();
			}
		}
	}

	/// <summary>
	/// 真横か？
	/// </summary>
	/// <param name="orientaion"></param>
	/// <returns></returns>
	bool IsLandspace(ScreenOrientation orientaion)
	{
		switch (orientaion)
		{
		case ScreenOrientation.LandscapeRight: return true;
		case ScreenOrientation.LandscapeLeft:  return true;
		default:                               return false;
		}
	}
}
