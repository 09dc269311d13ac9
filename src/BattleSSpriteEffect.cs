using UnityEngine;
using System;

/// <summary>
/// Effect made of a SpriteStudio animation, the sibling of BattleParticleEffect: it plays the
/// sprite playCount times (0 loops), scaled by scale, then calls back and destroys itself.
/// </summary>
public class BattleSSpriteEffect : MonoBehaviour
{
	public int playCount = 1;
	public float scale = 1.0f;

	private event Action<GameObject> m_callback;

	public event Action<GameObject> callback
	{
		add { m_callback += value; }
		remove { m_callback -= value; }
	}

	void Start()
	{
		transform.localScale *= scale;
		SsSprite sprite = GetComponentInChildren<SsSprite>();
		if (sprite == null) {
			End();
			return;
		}
		sprite.PlayCount = playCount;
		sprite.AnimationFinished += (SsSprite s) => End();
		sprite.Play();
	}

	void OnDestroy()
	{
		if (m_callback != null) {
			m_callback(gameObject);
			m_callback = null;
		}
	}

	private void End()
	{
		if (m_callback != null) {
			m_callback(gameObject);
			m_callback = null;
		}
		Destroy(gameObject);
	}
}
