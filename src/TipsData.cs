/*
 * Holds the tips asset's entries, each with a numeric id, title and text.
 */
using UnityEngine;
using System;

public class TipsData : ScriptableObject
{
    [Serializable]public class Tips
    {
        public int id;
        public string title;
        public string text;
    }

    public Tips[] tipsArr;
}
