/*
 * Serializable record pairing a name with a numeric id.
 */
using UnityEngine;
using System;

[Serializable]
public class IDData
{
    public string name;
    public int id;
}
