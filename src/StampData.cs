/*
 * Asset holding stamp IDs and an order array, with UnknownID as zero.
 */
using UnityEngine;

public class StampData : ScriptableObject
{
	public const int	UnknownID = 0;
	public int []		stampIDs;
	public int[]		m_order;
}
