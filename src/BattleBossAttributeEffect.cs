/*
 * Spawns a one-shot attack effect at this object's position, chosen by the attribute of the first
 * boss's data. Fire, cold and thunder each map to their own bomb effect at unit scale with no
 * rotation. Any other attribute, or missing boss data, spawns nothing.
 */
using UnityEngine;
using System;

public class BattleBossAttributeEffect : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		BtBossData bossData = Work.GetBossData(0);

		if (bossData != null)
		{
			switch (bossData.Attribute)
			{
			case (int)ATTRIBUT_TYPE.ATTRIBUT_TYPE_FIRE:
				BattleEffect.Create(BATTLE_BOMB_EFFECT.BOSS_ATTACK_FIRE,
				                    gameObject.transform.position,
				                    new Vector3(1.0f, 1.0f, 1.0f),
				                    Quaternion.identity);
				break;

			case (int)ATTRIBUT_TYPE.ATTRIBUT_TYPE_COLD:
				BattleEffect.Create(BATTLE_BOMB_EFFECT.BOSS_ATTACK_ICE,
				                    gameObject.transform.position,
				                    new Vector3(1.0f, 1.0f, 1.0f),
				                    Quaternion.identity);
				break;

			case (int)ATTRIBUT_TYPE.ATTRIBUT_TYPE_THUNDER:
				BattleEffect.Create(BATTLE_BOMB_EFFECT.BOSS_ATTACK_THUNDER,
				                    gameObject.transform.position,
				                    new Vector3(1.0f, 1.0f, 1.0f),
				                    Quaternion.identity);
				break;
			default:
				break;
			}
		}
		
		// This runs whether or not an effect was created, so the object only ever acts as a spawn
		// marker.
		UnityEngine.Object.Destroy(this.gameObject);
	}
}
