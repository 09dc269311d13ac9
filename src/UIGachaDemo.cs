/*
 * Plays the gacha opening. Start loads the layout and waits, OnStart plays the start label for the
 * kitai value, and the layout's end event calls the end callback once.
 */
using System;
using UnityEngine;

/// <summary>
/// ガチャの開封演出. OnStart で再生を始め、終わると終了コールバックを呼ぶ.
/// </summary>
public class UIGachaDemo : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	int m_kitai;		// 期待度 (演出の種類)
	Action m_endCallback;
	bool m_started;

	public static UIGachaDemo Create(GameObject prefab, int kitai, Action endCallback)
	{
		var demo = Utility.Instantiate<UIGachaDemo>(prefab);
		demo.m_kitai = kitai;
		demo.m_endCallback = endCallback;
		return demo;
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName, false);
		m_layout.AddEventHandler("end", (m, b) => OnEnd());
		m_layout.GotoAndPlayMovie("_root", "wait");
	}

	/// <summary>
	/// 再生を始める. もう始まっていれば false.
	/// </summary>
	public bool OnStart()
	{
		if (m_started) return false;

		m_started = true;
		// A kitai of 3 plays start03.
		m_layout.GotoAndPlayMovie("_root", string.Format("start{0:D2}", m_kitai));
		return true;
	}

	void OnEnd()
	{
		// An end event before OnStart is ignored. The callback is cleared before it runs, so it
		// fires only once.
		if (m_started && m_endCallback != null)
		{
			var callback = m_endCallback;
			m_endCallback = null;
			callback();
		}
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
