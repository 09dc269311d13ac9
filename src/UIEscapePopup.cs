/*
 * Keeps at most one escape-confirmation popup. Create closes any open popup before making the
 * next, and the static Close lets callers dismiss it. Both Close and OnDestroy clear s_instance,
 * so it does not keep pointing at a popup destroyed by other means.
 */
using System;
using UnityEngine;

/// <summary>
/// バトルから撤退するかの確認ポップアップ. 表示は同時に1つ.
/// </summary>
public class UIEscapePopup : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	static UIEscapePopup s_instance;

	UnityEngine.Object m_owner;
	Action m_escapeCallback;

	/// <summary>
	/// 撤退を選ぶと、owner が残っていれば escapeCallback を呼ぶ.
	/// </summary>
	public static MonoBehaviour Create(UnityEngine.Object owner, Action escapeCallback)
	{
		Close();
		s_instance = Utility.Instantiate<UIEscapePopup>(PrefabCache.Load("UI/Prefabs/EscapePopup"));
		s_instance.m_owner = owner;
		s_instance.m_escapeCallback = escapeCallback;
		return s_instance;
	}

	/// <summary>
	/// 開いていれば閉じる (勝敗が決まった時など)
	/// </summary>
	public static void Close()
	{
		if (s_instance != null)
		{
			Destroy(s_instance.gameObject);
			s_instance = null;
		}
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		// Shifts the root movie back by half its width and height, centering it on the object.
		m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
		m_layout.AddButtonReleaseHandler("in_hit_btn_yes", OnEscape);
		m_layout.AddButtonReleaseHandler("in_hit_btn_no", Close);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	void OnEscape()
	{
		// The callback is taken before Close destroys the popup, and it is skipped if the owner
		// has been destroyed.
		var callback = m_escapeCallback;
		m_escapeCallback = null;
		Close();
		if (m_owner && callback != null)
		{
			callback();
		}
	}
}
