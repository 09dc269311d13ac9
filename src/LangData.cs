/*
 * Serializable asset holding named categories of parallel label and string arrays.
 */
using UnityEngine;
using System;

public class LangData : ScriptableObject{
	public Category[] categories;


	[Serializable]
	public class Category {
		public string name;
		public string[] label;
		public string[] str;
	}
}
