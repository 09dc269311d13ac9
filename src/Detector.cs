/*
 * Base class for gesture detectors. It tracks whether a gesture is in progress and reports the
 * gesture's start and end through callbacks.
 */
using UnityEngine;
using System;

/// <summary>
/// ジェスチャー検出の基底。検出の始まりと終わりで StartCallback / EndCallback を呼び、
/// 途中の量は派生クラスが自分のオブジェクトへ SendMessage する。
/// 無効にされると検出中のものは終わる。
/// </summary>
public class Detector<T> : MonoBehaviour where T : new()
{
	public Action StartCallback;
	public Action EndCallback;

	protected T m_info = new T();
	protected bool m_detecting;

	protected void Begin()
	{
		m_detecting = true;
		if (StartCallback != null) StartCallback();
	}

	protected void End()
	{
		// EndCallback fires at most once per Begin, so the call from OnDisable does nothing when
		// no gesture is in progress.
		if (!m_detecting) return;
		m_detecting = false;
		if (EndCallback != null) EndCallback();
	}

	protected virtual void OnDisable()
	{
		End();
	}
}
