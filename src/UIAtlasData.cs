/*
 * Stores a texture sheet, its material and per-entry UV rects with sizes; Get returns the first
 * placement whose GUID matches, or null.
 */
using UnityEngine;

using System;

public class UIAtlasData : ScriptableObject
{
	[Serializable]
	public class Placement
	{
		public string			GUID;
		public Rect				uv;
		public float			width;
		public float			height;
	}
	
	public Texture2D			textureSheet;
	public Material				material;
	
	public Placement[]			placements;
	
	public Placement Get(string GUID)
	{
		return Array.Find(placements, i => i.GUID == GUID);
	}
}
