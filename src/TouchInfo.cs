using UnityEngine;

/// <summary>
/// Detector が追いかけるタッチの情報(スクリーン座標).
/// </summary>
public class TouchInfo
{
	public Vector2 start;		// 押した位置
	public Vector2 position;	// 今の位置
}
