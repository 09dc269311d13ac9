/*
 * ScriptableObject asset holding a command recast time and a list of chat phrases.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleParam : ScriptableObject
{
    public float commandRecastTime;
    public List<string> chatPhrase;
}
