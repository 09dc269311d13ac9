/*
 * Effect table asset. Find matches an entry whose id equals the bomb type's enum name exactly, and
 * returns null when no entry matches.
 */
using UnityEngine;
using System;

public class BattleEffectData : ScriptableObject
{
	[HideInInspector]
	public Data[] container = new Data[0];

	public Data Find(BATTLE_BOMB_EFFECT type)
	{
		var typename = type.ToString();
		return Array.Find(container , (i) => i.id == typename);
	}

	public enum Type
	{
		World = 0 ,
		UI , 
	}

	[Serializable]
	public class Data
	{
		public string 	id;
		public string	name;
		public GameObject prefab;
		public string 	ssaPath;
		public bool		fixTime;
		public int 		layer;
		public Type		type;
		public bool		billboard;
		public int		depth;
	}
}
