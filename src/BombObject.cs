using UnityEngine;
using System;

/// <summary>
/// Sprite of a SpriteStudio battle effect (BattleEffect.SetBomb). It notes when its animation has
/// finished, and when BattleEffect.Recall places it again with a wait, it starts playing after
/// that wait.
/// </summary>
public class BombObject : Sprite
{
	private bool m_effectFinish;
	private float m_recallWaitTime;

	protected override void Init()
	{
		Spr.AnimationFinished += (SsSprite s) => m_effectFinish = true;
		_updateFunc = new Sprite.UpdateFunc(updateFunc);
	}

	private void updateFunc()
	{
		if (m_recallWaitTime > 0.0f) {
			m_recallWaitTime -= Time.deltaTime;
			if (m_recallWaitTime <= 0.0f) {
				Spr.Play();
			}
		}
	}

	public bool IsAnimeFinished()
	{
		return m_effectFinish;
	}

	public void SetEffectFinishFlag(bool flag)
	{
		m_effectFinish = flag;
	}

	public void SetEffectRecallWaitTime(float time)
	{
		m_recallWaitTime = time;
	}
}
