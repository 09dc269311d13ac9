/*
 * Serializable list of transforms marking a boss attack's points.
 */
using UnityEngine;
using System;
[Serializable]
public class BattleBossAttack {
	public Transform[] pointData;
}
