using UnityEngine;
using System;

/// <summary>
/// One LWF animation played once on the screen (e.g. "Effect/EffBattleFailure"). When its movie
/// raises "end" the end events run, each only while its owner still exists; then the effect
/// removes itself, unless an end event has asked for a later Destroy (to keep the last frame
/// shown for a while).
/// </summary>
public class LWFEffect : MonoBehaviour
{
	private LWFObjectEx m_layout;
	private Action m_endEvent;
	private bool m_destroyRequested;

	public static LWFEffect Create(string path, MonoBehaviour owner, Action callback = null)
	{
		GameObject go = new GameObject(path);
		LWFEffect effect = go.AddComponent<LWFEffect>();
		effect.m_layout = go.AddComponent<LWFObjectEx>();
		effect.m_layout.Load(path, false);
		effect.m_layout.AddEventHandler("end", (movie, button) =>
		{
			effect.OnEnd();
		}, null);
		if (callback != null) {
			effect.AddEndEvent(owner, callback);
		}
		return effect;
	}

	public void AddEndEvent(MonoBehaviour owner, Action callback)
	{
		bool hasOwner = owner != null;
		m_endEvent += () =>
		{
			if (!hasOwner || owner != null) {
				callback();
			}
		};
	}

	/// <summary>
	/// Removes the effect after delay seconds.
	/// </summary>
	public void Destroy(float delay)
	{
		m_destroyRequested = true;
		UnityEngine.Object.Destroy(gameObject, delay);
	}

	private void OnEnd()
	{
		Action endEvent = m_endEvent;
		m_endEvent = null;
		if (endEvent != null) {
			endEvent();
		}
		if (!m_destroyRequested) {
			Destroy(0.0f);
		}
	}
}
