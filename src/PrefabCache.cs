/*
 * Static cache of prefabs loaded from Resources, keyed by path and kept until ClearCache empties
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Resources のプレハブを読み込んでパスごとに持っておく。シーンのキャッシュを捨てるときに ClearCache する。
/// </summary>
public static class PrefabCache
{
	static Dictionary<string, GameObject> s_cache = new Dictionary<string, GameObject>();

	public static GameObject Load(string path)
	{
		GameObject prefab;
		// A cached null entry (missing or destroyed prefab) is reloaded, so a missing path retries
		// Resources.Load and logs again on every call.
		if (!s_cache.TryGetValue(path, out prefab) || prefab == null) {
			prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
			if (prefab == null)
				Debug.LogWarning("Prefab not found[" + path + "]");
			s_cache[path] = prefab;
		}
		return prefab;
	}

	public static T Instantiate<T>(string path) where T : Component
	{
		// Shares Load's cache, so repeated instantiation from one path loads it only once.
		return Load(path).Instantiate<T>();
	}

	public static void ClearCache()
	{
		s_cache.Clear();
	}
}
