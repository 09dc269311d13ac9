/*
 * Routes the back key, a close-everything request and taps on empty space to enabled
 * BackEventNotice instances. All enabled instances sit in a shared static list, with the most
 * recently enabled one kept last. OnEnable and OnDisable maintain that list, and Notice, NoticeAll
 * and NoticeOnTouchFreeSpace choose their targets from it. Call then finds a parameterless method
 * by reflection, on the target's own object or on the nearest ancestor that has one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Android のバックキーの通知先。UI のルートに付ける。
/// 有効なもののうち一番新しく有効になったものがバックキーを受け、自分のオブジェクト(か親)の
/// m_method (既定 "Back"、無ければ "Close") を呼ぶ。一つも無ければ defaultCallback が呼ばれる。
/// </summary>
public class BackEventNotice : MonoBehaviour
{
	[SerializeField]
	private string m_method = "Back";		// 通知で呼ぶメソッド
	[SerializeField]
	private bool m_sceneRoot;				// シーンのルート(NoticeAll で閉じない)

	public static event Action defaultCallback;

	private static List<BackEventNotice> s_activeList = new List<BackEventNotice>();

	/// NoticeAll で呼ばれている最中(閉じる画面は隠した他の画面を戻さない)
	public bool IsCallNoticeAll { get; private set; }
	public bool IsSceneRoot { get { return m_sceneRoot || GetComponent<SceneRoot>() != null; } }
	/// 有効ならこの範囲(自分の位置からの相対)の外を UI 以外でタップすると通知する
	public bool IsEnableTouchFreeSpace { get; set; }
	public Rect relativeArea { get; set; }

	private void OnEnable()
	{
		IsCallNoticeAll = false;
		// Removing before adding moves a re-enabled notice to the end, so the list stays ordered
		// oldest to newest with no duplicates.
		s_activeList.Remove(this);
		s_activeList.Add(this);
	}

	private void OnDisable()
	{
		s_activeList.Remove(this);
	}

	private static BackEventNotice top
	{
		get {
			// Destroyed components compare equal to null in Unity, so they are pruned before the
			// last entry is picked.
			s_activeList.RemoveAll(i => i == null);
			return s_activeList.Count > 0 ? s_activeList[s_activeList.Count - 1] : null;
		}
	}

	/// バックキー: 一番新しい通知先へ、無ければ defaultCallback
	public static void Notice()
	{
		var node = top;
		if (node != null)
			node.Call();
		else if (defaultCallback != null)
			defaultCallback();
	}

	/// シーンのルート以外をすべて閉じる(新しい順)
	public static void NoticeAll()
	{
		s_activeList.RemoveAll(i => i == null);
		// The loop runs over a copy because each closed screen's OnDisable removes it from
		// s_activeList during the loop.
		var list = s_activeList.ToArray();
		for (int i = list.Length - 1; i >= 0; --i) {
			if (list[i] == null || list[i].IsSceneRoot)
				continue;
			list[i].IsCallNoticeAll = true;
			list[i].Call();
		}
	}

	/// UI 以外の場所のタップ: 一番新しい通知先が範囲外タップで閉じるものなら通知する
	public static void NoticeOnTouchFreeSpace(Vector2 pos)
	{
		var node = top;
		if (node == null || !node.IsEnableTouchFreeSpace)
			return;
		Vector2 p = node.transform.position;
		var area = node.relativeArea;
		// relativeArea is shifted by the world position. For example, an area (-100,-50,200,100)
		// on an object at (10,20) becomes (-90,-30,200,100), so a tap at (150,0) falls outside and
		// closes it.
		area.x += p.x;
		area.y += p.y;
		if (!area.Contains(pos))
			node.Call();
	}

	public static bool IsInActiveListByName(string name)
	{
		return s_activeList.Exists(i => i != null && i.name == name);
	}

	private void Call()
	{
		// At each level, m_method is tried before "Close" on every MonoBehaviour there. The first
		// match is invoked once and the search stops; if no level has either method, nothing
		// happens.
		for (var t = transform; t != null; t = t.parent) {
			foreach (var name in new[] { m_method, "Close" }) {
				foreach (var mb in t.GetComponents<MonoBehaviour>()) {
					var m = mb.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
					if (m != null) {
						m.Invoke(mb, null);
						return;
					}
				}
			}
		}
	}
}
