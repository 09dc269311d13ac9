// Part of the Unity engine stand-in: the views table (what the missing scenes and prefabs hold) and the serialized-field wiring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Views
	{
		internal static Dictionary<string, string[]> s_views = new Dictionary<string, string[]>();
		internal static Dictionary<string, string> s_values = new Dictionary<string, string>();
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		class LevelLoad { public string name; public bool additive; public AsyncOperation op; }
		static readonly List<LevelLoad> s_loads = new List<LevelLoad>();
		internal static string s_loadedLevelName = "";
		const int MaxDepth = 4;

		internal static void Clear() { s_views = new Dictionary<string, string[]>(); s_values = new Dictionary<string, string>(); s_prefabs.Clear(); s_loads.Clear(); s_loadedLevelName = ""; }
		internal static bool Has(string key) => key != null && s_views.ContainsKey(key);
		internal static void Forget(GameObject go) { foreach (var k in s_prefabs.Where(p => p.Value == go).Select(p => p.Key).ToList()) s_prefabs.Remove(k); }

		// ---- levels -----------------------------------------------------------------------------
		internal static AsyncOperation RequestLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			s_loads.Add(new LevelLoad { name = name, additive = additive, op = op });
			return op;
		}

		internal static void RunLoads()
		{
			while (s_loads.Count > 0)
			{
				var l = s_loads[0]; s_loads.RemoveAt(0);
				if (!l.additive)
				{
					foreach (var go in Engine.s_objects.ToArray())
						if (!go.m_destroyed && go.m_transform.m_parent == null && !KeptOnLoad(go)) Engine.DestroyNow(go);
					s_loadedLevelName = l.name;
				}
				var root = new GameObject(l.name);
				Build(root, l.name);
				Engine.ActivateTree(root);
				l.op.m_done = true;
				Engine.Broadcast("OnLevelWasLoaded", s_views.Keys.ToList().IndexOf(l.name) is int i && i >= 0 ? i : 0);
			}
		}

		static bool KeptOnLoad(GameObject go)
		{
			if (go.m_dontDestroy) return true;
			foreach (Transform t in go.m_transform) if (KeptOnLoad(t.m_gameObject)) return true;
			return false;
		}

		// ---- prefab assets ----------------------------------------------------------------------
		// The prefab asset of a views entry (built once), or null if there is no entry.
		internal static GameObject Prefab(string key, string name)
		{
			if (!Has(key)) return null;
			if (s_prefabs.TryGetValue(key, out var go) && go) return go;
			go = new GameObject(name, true);
			s_prefabs[key] = go;
			Build(go, key);
			return go;
		}

		internal static GameObject Blank(string name) => new GameObject(name, true);

		// The view being built: the children its values name take that view's values too.
		[ThreadStatic] static string s_key;

		static void Build(GameObject root, string key)
		{
			var outerKey = s_key;
			s_key = key;
			try { BuildView(root, key); }
			finally { s_key = outerKey; }
		}

		static void BuildView(GameObject root, string key)
		{
			var children = new List<GameObject>();
			if (s_views.TryGetValue(key, out var names))
				foreach (var n in names)
				{
					int slash = n.LastIndexOf('/');	// "path/Type": the component on the child of that path
					var t = Engine.FindType(n.Substring(slash + 1));
					if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("views: '" + key + "' names an unknown component type '" + n + "'"); continue; }
					var owner = slash < 0 ? root : (GameObject)Child(root, n.Substring(0, slash), typeof(GameObject));
					if (owner != root && !children.Contains(owner)) children.Add(owner);
					Values(Engine.AddComponent(owner, t, false), key);
				}
			Wire(root, new List<GameObject> { root }, 0, key);
			foreach (var c in children) Wire(c, new List<GameObject> { c }, 1, key);
		}

		static void Wire(GameObject go, List<GameObject> made, int depth, string key = null)
		{
			foreach (var c in go.m_components.ToArray())
			{
				if (Serialization.IsEngineType(c.GetType())) continue;
				foreach (var f in Serialization.Fields(c.GetType()))
				{
					var ft = f.FieldType;
					if (!typeof(Object).IsAssignableFrom(ft) || Object.Alive(f.GetValue(c) as Object) || LeftEmpty(c, f.Name, key)) continue;
					Object v = null;
					if (ft == typeof(GameObject)) v = FieldPrefab(c.GetType(), f) ?? Blank(Short(f.Name));
					else if (typeof(Component).IsAssignableFrom(ft))
					{
						var p = FieldPrefab(c.GetType(), f);
						v = p != null ? p.GetComponentsInChildren(ft, true).FirstOrDefault() : Find(go, ft, made);
						if (v == null && depth < MaxDepth && !ft.IsAbstract)
						{
							var child = new GameObject(Short(f.Name), go.m_isAsset);
							child.m_transform.SetParent(go.m_transform, false);
							made.Add(child);
							v = Values(Engine.AddComponent(child, ft, false), key);
							Wire(child, made, depth + 1, key);
						}
					}
					else if (Serialization.IsEngineType(ft) && !typeof(ScriptableObject).IsAssignableFrom(ft) && ft != typeof(Object) && ft != typeof(AssetBundle))
						v = Resources.Placeholder(ft, Short(f.Name));
					if (v != null) f.SetValue(c, v);
				}
			}
		}

		// A field that the values set to null stays empty, as a scene leaves a slot it doesn't use.
		static bool LeftEmpty(Component c, string field, string key)
		{
			foreach (var name in new[] { c.GetType().Name, c.GetType().Name + "@" + key })
			{
				if (!s_values.TryGetValue(name, out var json)) continue;
				using var doc = System.Text.Json.JsonDocument.Parse(json);
				if (doc.RootElement.TryGetProperty(field, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.Null) return true;
			}
			return false;
		}

		// The values of the class, then those of "Class@viewKey" (one view's own) over them.
		static Component Values(Component c, string key = null)
		{
			if (c == null) return c;
			var name = c.GetType().Name;
			if (key != null && s_values.ContainsKey(name + "@" + key)) { Values(c); name += "@" + key; }
			if (!s_values.TryGetValue(name, out var json)) return c;
			using var doc = System.Text.Json.JsonDocument.Parse(json);
			var outer = Serialization.s_viewObject;	// values may load a prefab that has values of its own
			Serialization.s_viewObject = c.gameObject;
			try { Serialization.FillFromJson(c, doc.RootElement, 0); }
			finally { Serialization.s_viewObject = outer; }
			if (c is Behaviour b && doc.RootElement.TryGetProperty("enabled", out var e) && e.ValueKind == System.Text.Json.JsonValueKind.False) b.enabled = false;
			// "$active": false: its object is saved switched off (shown later by SetActive); true over a class value
			if (doc.RootElement.TryGetProperty("$active", out var a)) c.gameObject.SetActive(a.ValueKind == System.Text.Json.JsonValueKind.True);
			return c;
		}

		// A reference given by name in the values: the child of that name or path "a/b" (made if missing), with its
		// component of type t; "name:Type1,Type2" also adds those components to the child.
		internal static Object Child(GameObject owner, string spec, Type t)
		{
			var parts = spec.Split(':');
			GameObject go = owner;
			foreach (var n in parts[0].Split('/'))	// "a/b": the child b of the child a; "..": the parent
			{
				if (n == "..") { go = go.m_transform.m_parent != null ? go.m_transform.m_parent.m_gameObject : go; continue; }
				var tr = go.m_transform.Find(n);
				if (tr != null) { go = tr.m_gameObject; continue; }
				var parent = go;
				go = new GameObject(n, owner.m_isAsset);
				go.m_transform.SetParent(parent.m_transform, false);
			}
			// A component made here is set up as a view child: its own values, then its null fields wired.
			bool made = false;
			if (parts.Length > 1)
				foreach (var n in parts[1].Split(','))
					if (Engine.FindType(n) is Type ct && go.GetComponent(ct) == null) { Values(Engine.AddComponent(go, ct, false), s_key); made = true; }
			Object c = t == typeof(GameObject) ? go : go.GetComponent(t);
			if (c == null) { c = Values(Engine.AddComponent(go, t, false), s_key); made = true; }
			if (made) Wire(go, new List<GameObject> { go }, 1, s_key);
			return c;
		}

		static GameObject FieldPrefab(Type type, FieldInfo f)
		{
			string k1 = f.DeclaringType.Name + "." + f.Name, k2 = type.Name + "." + f.Name;
			return Prefab(k1, Short(f.Name)) ?? Prefab(k2, Short(f.Name));
		}

		// The T on the object itself, then on its ancestors, then on the objects already made below it for this view.
		static Component Find(GameObject go, Type t, List<GameObject> made)
		{
			for (var tr = go.m_transform; tr != null && made.Contains(tr.m_gameObject); tr = tr.m_parent)
			{
				var c = tr.m_gameObject.GetComponent(t); if (c != null) return c;
			}
			foreach (var m in made)
				if (m != go && m.m_transform.IsChildOf(go.m_transform)) { var c = m.GetComponent(t); if (c != null) return c; }
			return null;
		}

		static string Short(string field) => field.StartsWith("m_") && field.Length > 2 ? field.Substring(2) : field;
	}
}
