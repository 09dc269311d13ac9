/*
 * Spawns a result screen from one of three prefabs and runs the stored end callback when that
 * object is destroyed. Close destroys it, which triggers the callback through OnDestroy.
 */
using UnityEngine;
using System;

public class BattleResult : MonoBehaviour {
	private Action m_endCallback;

	public static BattleResult Create ( Action endCallback ) {
		GameObject prefab = (GameObject)PrefabCache.Load("Battle/BattleResult");
		BattleResult result = Utility.Instantiate<BattleResult>(prefab);
		result.m_endCallback = endCallback;
		return result;
	}

	public static BattleResult TutorialCreate ( Action endCallback ) {
		GameObject prefab = (GameObject)PrefabCache.Load("Battle/TutorialBattleResult");
		BattleResult result = Utility.Instantiate<BattleResult>(prefab);
		result.m_endCallback = endCallback;
		return result;
	}

	public static BattleResult CreateTurnEnd ( Action endCallback ) {
		GameObject prefab = (GameObject)PrefabCache.Load("Battle/IntervalResult");
		BattleResult result = Utility.Instantiate<BattleResult>(prefab);
		result.m_endCallback = endCallback;
		// Only the turn-end variant is parented under the battle scene root; the other two
		// factories leave the instance where Instantiate puts it.
		result.transform.parent = BattleBase.sceneRoot;
		return result;
	}

	/// <summary>
	/// The callback fires on any destruction, including scene unload, not only after Close.
	/// </summary>
	void OnDestroy () {
		if (m_endCallback != null)
			m_endCallback();
	}

	public void Close () {
		GameObject.Destroy(gameObject);
	}
}
