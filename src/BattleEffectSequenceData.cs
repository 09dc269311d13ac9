/*
 * Asset holding timed entries for BattleEffectSequencePlayer: spawn time, locator name, prefab,
 * placement, scale, tracking flag and draw level.
 */
using UnityEngine;
using System;

public class BattleEffectSequenceData : ScriptableObject
{
	[HideInInspector]
	public string targetEnemy;

	[HideInInspector]
	public Data[] container = new Data[0];

	[Serializable]
	public class Data
	{
		public float time;
		public string locator  ;
		public GameObject prefab;
		public Vector3 position;
		public Vector3 rotation;
		public float scale;
		public bool tracking;
		public DrawLevel drawlevel;
	}
}
