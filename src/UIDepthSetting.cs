using System.Collections.Generic;

/// <summary>
/// UI の層の名前ごとの奥行き(z). 名前で層を指定する呼び出しは今のコードに無いので表は空で、
/// 知らない名前は 0 になる。
/// </summary>
public static class UIDepthSetting
{
	static readonly Dictionary<string, float> s_depth = new Dictionary<string, float>();

	public static float GetZ(string name)
	{
		float z;
		return s_depth.TryGetValue(name, out z) ? z : 0f;
	}
}
