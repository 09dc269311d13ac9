// Part of the Unity engine stand-in: the player loop (messages, coroutines, invokes, destroy, instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
		class InvokeEntry { public MonoBehaviour mb; public string name; public float at, rate; public int frame; }
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static bool s_dirty;

		internal static void Clear()
		{
			// objects that OnDisable/OnDestroy handlers make while the others go are destroyed too
			for (int pass = 0; pass < 10 && s_objects.Exists(g => !g.m_destroyed && g.m_transform.m_parent == null); pass++)
				foreach (var go in s_objects.ToArray()) if (go.m_transform.m_parent == null) DestroyNow(go);
			s_objects.Clear(); s_behaviours.Clear(); s_startQueue.Clear(); s_coroutines.Clear();
			s_destroyQueue.Clear(); s_timedDestroy.Clear(); s_invokes.Clear();
		}

		internal static void RegisterObject(GameObject go) => s_objects.Add(go);
		internal static List<GameObject> SceneObjects() => s_objects.Where(g => !g.m_destroyed).ToList();

		// ---- the frame --------------------------------------------------------------------------
		internal static void RunStarts()
		{
			while (s_startQueue.Count > 0)
			{
				var list = s_startQueue.ToArray(); s_startQueue.Clear();
				foreach (var mb in list)
				{
					mb.m_startQueued = false;
					if (mb.m_destroyed || mb.m_started || !mb.isActiveAndEnabled || s_destroyQueue.Contains(mb) || s_destroyQueue.Contains(mb.m_gameObject)) continue;
					mb.m_started = true;
					var m = FindMessage(mb.GetType(), "Start");
					if (m == null) continue;
					if (Invoke(mb, m, null) is IEnumerator e) StartCoroutine(mb, e, null);
				}
			}
		}

		internal static void RunUpdates(bool late)
		{
			foreach (var mb in s_behaviours.ToArray())
			{
				if (!mb.m_started || mb.m_destroyed || !mb.m_enabled || !mb.m_gameObject.activeInHierarchy) continue;
				if (!mb.m_messagesBound) Bind(mb);
				var a = late ? mb.m_lateUpdate : mb.m_update;
				// OnGUI runs once per frame here, after LateUpdate, while Unity calls it once for
				// every GUI event (layout, repaint, input), so several times a frame.
				if (late && mb.m_onGUI != null) a += mb.m_onGUI;	// OnGUI after LateUpdate (GUI: what it draws and the host's clicks)
				if (a == null) continue;
				try { a(); } catch (Exception ex) { Debug.LogException(ex); }
			}
		}

		/// <summary>
		/// Only Update, LateUpdate and OnGUI are bound, so FixedUpdate is never called, unlike
		/// Unity, which runs it on a fixed timestep.
		/// </summary>
		static void Bind(MonoBehaviour mb)
		{
			mb.m_messagesBound = true;
			var u = FindMessage(mb.GetType(), "Update"); if (u != null && u.ReturnType == typeof(void)) mb.m_update = (Action)Delegate.CreateDelegate(typeof(Action), mb, u);
			var l = FindMessage(mb.GetType(), "LateUpdate"); if (l != null && l.ReturnType == typeof(void)) mb.m_lateUpdate = (Action)Delegate.CreateDelegate(typeof(Action), mb, l);
			var g = FindMessage(mb.GetType(), "OnGUI"); if (g != null && g.ReturnType == typeof(void)) mb.m_onGUI = (Action)Delegate.CreateDelegate(typeof(Action), mb, g);
		}

		internal static void RunInvokes()
		{
			foreach (var e in s_invokes.ToArray())
			{
				if (e.frame >= Time.frameCount || e.at > Time.time || !s_invokes.Contains(e)) continue;
				if (e.mb.m_destroyed) { s_invokes.Remove(e); continue; }
				if (e.rate < 0) s_invokes.Remove(e); else e.at += Mathf.Max(e.rate, 0.0001f);
				var m = FindMethod(e.mb.GetType(), e.name, null, false);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called."); continue; }
				Invoke(e.mb, m, null);
			}
		}

		internal static void RunCoroutines()
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_frame >= Time.frameCount) continue;
				object w = co.m_wait;
				// Any other yield, WaitForEndOfFrame and WaitForFixedUpdate included, resumes on
				// the next frame's pass, where Unity resumes WaitForEndOfFrame at the end of the
				// same frame.
				bool ready = w is WaitForSeconds ? Time.time >= co.m_resumeAt
					: w is Coroutine c ? c.m_done
					: w is AsyncOperation op ? op.isDone
					: w is WWW www ? www.isDone
					: true;
				if (ready) Step(co);
			}
			if (s_dirty) { s_coroutines.RemoveAll(c => c.m_done); }
		}

		internal static void RunDestroys()
		{
			for (int i = 0; i < s_timedDestroy.Count; i++)
				if (s_timedDestroy[i].Value <= Time.time) { s_destroyQueue.Add(s_timedDestroy[i].Key); s_timedDestroy.RemoveAt(i--); }
			while (s_destroyQueue.Count > 0)
			{
				var list = s_destroyQueue.ToArray(); s_destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			if (s_dirty)
			{
				s_dirty = false;
				s_behaviours.RemoveAll(m => m.m_destroyed);
				s_objects.RemoveAll(g => g.m_destroyed);
				s_coroutines.RemoveAll(c => c.m_done);
			}
		}

		// ---- activation -------------------------------------------------------------------------
		internal static Component AddComponent(GameObject go, Type type, bool awake)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
			{
				Debug.LogError("AddComponent: '" + type + "' is not a component type"); return null;
			}
			if (type == typeof(Transform)) return go.m_transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t, awake);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
			c.m_gameObject = go;
			go.m_components.Add(c);
			Serialization.FillNeverNull(c, 0);
			if (c is MonoBehaviour mb && !go.m_isAsset)
			{
				s_behaviours.Add(mb);
				if (awake && go.activeInHierarchy) AwakeEnable(mb);
			}
			return c;
		}

		static void AwakeEnable(MonoBehaviour mb)
		{
			if (mb.m_destroyed) return;
			if (!mb.m_awoken) { mb.m_awoken = true; CallMessage(mb, "Awake"); }
			if (!mb.m_destroyed && mb.m_enabled && !mb.m_onEnabled && mb.m_gameObject.activeInHierarchy)
			{
				mb.m_onEnabled = true; CallMessage(mb, "OnEnable"); QueueStart(mb);
			}
		}

		static void QueueStart(MonoBehaviour mb)
		{
			if (!mb.m_started && !mb.m_startQueued) { mb.m_startQueued = true; s_startQueue.Add(mb); }
		}

		internal static void ActivateTree(GameObject go)
		{
			if (go.m_isAsset || !go.activeInHierarchy) return;
			foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour mb) AwakeEnable(mb);
			foreach (var t in go.m_transform.m_children.ToArray()) if (t.m_gameObject.m_activeSelf) ActivateTree(t.m_gameObject);
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (mb.m_onEnabled) { mb.m_onEnabled = false; CallMessage(mb, "OnDisable"); }
					StopCoroutines(mb, null);
				}
			foreach (var t in go.m_transform.m_children.ToArray()) if (t.m_gameObject.m_activeSelf) DeactivateTree(t.m_gameObject);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.m_isAsset || go.m_destroyed) return;
			bool now = go.activeInHierarchy;
			if (was == now) return;
			if (now) ActivateTree(go); else DeactivateTree(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			var go = mb.m_gameObject;
			if (go == null || go.m_isAsset || mb.m_destroyed || !go.activeInHierarchy || !mb.m_awoken) return;
			if (mb.m_enabled && !mb.m_onEnabled) { mb.m_onEnabled = true; CallMessage(mb, "OnEnable"); QueueStart(mb); }
			else if (!mb.m_enabled && mb.m_onEnabled) { mb.m_onEnabled = false; CallMessage(mb, "OnDisable"); }
		}

		// ---- destroy ----------------------------------------------------------------------------
		internal static void Destroy(Object obj, float t)
		{
			if (!Object.Alive(obj)) return;
			if (t > 0f) s_timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			s_dirty = true;
			if (obj is GameObject go)
			{
				if (go.m_isAsset) Assets.Forget(go);
				else if (go.activeInHierarchy) DeactivateTree(go);
				DestroyTree(go);
				go.m_transform.m_parent?.m_children.Remove(go.m_transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) EndBehaviour(mb, true);
				c.m_gameObject?.m_components.Remove(c);
				c.m_destroyed = true;
			}
			else obj.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour mb) EndBehaviour(mb, false);
			foreach (var t in go.m_transform.m_children.ToArray()) DestroyTree(t.m_gameObject);
			foreach (var c in go.m_components) c.m_destroyed = true;
			go.m_destroyed = true;
		}

		static void EndBehaviour(MonoBehaviour mb, bool disable)
		{
			if (disable && mb.m_onEnabled) { mb.m_onEnabled = false; CallMessage(mb, "OnDisable"); }
			mb.m_onEnabled = false;
			StopCoroutines(mb, null); CancelInvoke(mb, null);
			if (mb.m_awoken && !mb.m_gameObject.m_isAsset) { mb.m_awoken = false; CallMessage(mb, "OnDestroy"); }
			mb.m_destroyed = true;
		}

		// ---- messages ---------------------------------------------------------------------------
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly Type s_noArg = typeof(void);

		internal static MethodInfo FindMessage(Type type, string name) { var m = FindMethod(type, name, null, false); return m != null && m.GetParameters().Length == 0 ? m : null; }

		// Finds the most derived method of that name (private ones too) taking no argument or one that accepts the value.
		internal static MethodInfo FindMethod(Type type, string name, object value, bool coroutine)
		{
			var key = (type, name, value?.GetType() ?? s_noArg);
			lock (s_methods)
			{
				if (s_methods.TryGetValue(key, out var found)) return found;
				MethodInfo zero = null, one = null;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						if (coroutine && !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
						var ps = m.GetParameters();
						if (ps.Length == 0) zero = zero ?? m;
						else if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) one = one ?? m;
					}
				}
				found = value != null ? one ?? zero : zero ?? one;
				s_methods[key] = found;
				return found;
			}
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
		{
			try
			{
				var ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1) args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (Exception ex) { Debug.LogException(ex); }
			return null;
		}

		internal static void CallMessage(MonoBehaviour mb, string name, object value = null)
		{
			var m = FindMethod(mb.GetType(), name, value, false);
			if (m != null) Invoke(mb, m, value);
		}

		internal static void Broadcast(string name, object value)
		{
			foreach (var mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy) CallMessage(mb, name, value);
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
		{
			var targets = broadcast ? InChildren(go, typeof(MonoBehaviour), false).Cast<MonoBehaviour>().ToList() : go.m_components.OfType<MonoBehaviour>().ToList();
			bool received = false;
			if (go.activeInHierarchy)
				foreach (MonoBehaviour mb in targets)
				{
					if (mb.m_destroyed) continue;
					var m = FindMethod(mb.GetType(), name, value, false);
					if (m == null) continue;
					received = true; Invoke(mb, m, value);
				}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines and invokes -------------------------------------------------------------
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy || mb.m_gameObject.m_isAsset || mb.m_destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!"); return null;
			}
			var co = new Coroutine { m_owner = mb, m_name = name };
			co.m_stack.Push(routine);
			mb.m_coroutines.Add(co); s_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				var top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (co.m_done) return;
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				// Unity 4 runs no IEnumerator yielded directly (only a Coroutine from StartCoroutine is waited for): it waits a frame, as any other object.
				if (y is Coroutine c && c.m_done) continue;
				if (y is WaitForSeconds w) co.m_resumeAt = Time.time + w.m_seconds;
				co.m_wait = y; co.m_frame = Time.frameCount;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true; co.m_stack.Clear(); co.m_wait = null;
			co.m_owner.m_coroutines.Remove(co); s_dirty = true;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string which)
		{
			foreach (var co in mb.m_coroutines.ToArray())
				if (which == null || co.m_name == which) Finish(co);
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			if (mb.m_destroyed) return;
			s_invokes.Add(new InvokeEntry { mb = mb, name = name, at = Time.time + time, rate = rate, frame = Time.frameCount });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name) => s_invokes.RemoveAll(e => ReferenceEquals(e.mb, mb) && (name == null || e.name == name));

		// ---- lookups ----------------------------------------------------------------------------
		internal static IEnumerable<Object> FindObjects(Type type, bool first)
		{
			foreach (var go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (var c in go.m_components.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			if (go == null || go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) yield break;
			foreach (var c in go.m_components.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			foreach (var t in go.m_transform.m_children.ToArray())
				foreach (var c in InChildren(t.m_gameObject, type, includeInactive)) yield return c;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				var parts = name.TrimStart('/');
				int i = parts.IndexOf('/');
				string rootName = i < 0 ? parts : parts.Substring(0, i), rest = i < 0 ? "" : parts.Substring(i + 1);
				foreach (var go in s_objects.ToArray())
				{
					if (go.m_destroyed || go.m_transform.m_parent != null || go.name != rootName) continue;
					var t = rest.Length == 0 ? go.m_transform : go.m_transform.Find(rest);
					if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
				}
				return null;
			}
			return s_objects.FirstOrDefault(g => !g.m_destroyed && g.name == name && g.activeInHierarchy);
		}

		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			lock (s_types)
			{
				if (s_types.TryGetValue(name, out var t)) return t;
				t = Search(name) ?? Search("UnityEngine." + name);
				if (t == null)
				{
					// The game's assembly may not be loaded yet: load the assemblies beside the program.
					var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
					foreach (var dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
						try { var an = AssemblyName.GetAssemblyName(dll); if (!loaded.Contains(an.Name)) Assembly.Load(an); } catch { }
					t = Search(name) ?? Search("UnityEngine." + name);
				}
				if (t != null) s_types[name] = t;
				return t;
			}
		}
		static Type Search(string fullName)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				var t = a.GetType(fullName, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---- creation ---------------------------------------------------------------------------
		internal static ScriptableObject CreateScriptableObject(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("CreateInstance: '" + type + "' is not a ScriptableObject type"); return null; }
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillNeverNull(so, 0);
			var m = type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) try { m.Invoke(so, null); } catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			return so;
		}

		internal static Object Instantiate(Object original)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The thing you want to instantiate is null.");
			if (original.m_destroyed) throw new MissingReferenceException("The object of type '" + original.GetType().Name + "' has been destroyed but you are still trying to access it.");
			GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
			if (src != null)
			{
				var map = new Dictionary<Object, Object>();
				var pairs = new List<KeyValuePair<Component, Component>>();
				var root = CloneTree(src, null, map, pairs);
				foreach (var p in pairs) Serialization.CopyComponent(p.Key, p.Value, map);
				root.name = src.name + "(Clone)";
				root.m_transform.position = src.m_transform.position;
				root.m_transform.rotation = src.m_transform.rotation;
				root.m_transform.localScale = src.m_transform.localScale;
				ActivateTree(root);
				return original is Component ? map[original] : root;
			}
			Object copy;
			if (original is ScriptableObject so0)
			{
				copy = CreateScriptableObject(original.GetType());
				Serialization.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
			}
			else copy = original.CloneAsset();
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false) { m_activeSelf = src.m_activeSelf, tag = src.tag, layer = src.layer };
			map[src] = go; map[src.m_transform] = go.m_transform;
			go.m_transform.CopyFrom(src.m_transform);
			if (parent != null) { go.m_transform.m_parent = parent.m_transform; parent.m_transform.m_children.Add(go.m_transform); }
			foreach (var c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = go; go.m_components.Add(n); map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
				if (n is MonoBehaviour mb) s_behaviours.Add(mb);
			}
			foreach (var t in src.m_transform.m_children.ToArray()) if (!t.m_destroyed) CloneTree(t.m_gameObject, go, map, pairs);
			return go;
		}
	}

	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }
	public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
