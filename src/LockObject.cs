/*
 * Tracks Unity objects that hold a lock. isLocked prunes destroyed ones and reports whether any
 * remain, so destroying a holder releases it with no explicit Unlock. The + and - operators call
 * Lock and Unlock on the same instance and return it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 通信やポップアップの間、操作をロックする。
/// += で加えたオブジェクトのどれかが生きている(破棄されていない)間 isLocked が true.
/// コマンドは終了時に自分を破棄し、ポップアップは閉じると破棄されるので、それで解ける。
/// </summary>
public class LockObject
{
	private List<UnityEngine.Object> m_objects = new List<UnityEngine.Object>();

	public bool isLocked
	{
		get {
			// 破棄されたオブジェクトは null と等しくなる
			m_objects.RemoveAll(i => i == null);
			return m_objects.Count > 0;
		}
	}

	public void Lock(UnityEngine.Object obj)
	{
		// Null and already-held objects are ignored, so each object counts once.
		if (obj != null && !m_objects.Contains(obj))
			m_objects.Add(obj);
	}

	public void Unlock(UnityEngine.Object obj)
	{
		m_objects.Remove(obj);
	}

	public void Inspect(Action<UnityEngine.Object> func)
	{
		// Pruned first so func never sees a destroyed object.
		m_objects.RemoveAll(i => i == null);
		m_objects.ForEach(func);
	}

	public static LockObject operator +(LockObject self, UnityEngine.Object obj)
	{
		self.Lock(obj);
		return self;
	}

	public static LockObject operator -(LockObject self, UnityEngine.Object obj)
	{
		self.Unlock(obj);
		return self;
	}
}
