// Part of the Unity engine stand-in: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps Unity's object model as plain C# objects. Each Object gets a unique id from a shared
	/// counter, and a destroyed flag makes == and the bool conversion treat it as null.
	/// Destruction, lookups, instantiation, messages, coroutines and invokes are all handed to
	/// Engine.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int s_nextId;
		internal int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
		internal bool m_destroyed;
		string m_name;
		public virtual string name { get => m_name ?? ""; set => m_name = value; }
		public int GetInstanceID() => m_id;
		internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.m_id = System.Threading.Interlocked.Increment(ref s_nextId); return o; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
		public override int GetHashCode() => m_id;

		internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn) return true;
			if (bn) return a.m_destroyed;
			if (an) return b.m_destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyObject(Object obj) => Engine.Destroy(obj, 0f);
		public static void DestroyObject(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// The second argument is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.m_dontDestroy = true;
		}
		public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, true).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type, false).ToArray();
		public static Object Instantiate(Object original) => Engine.Instantiate(original);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true, m_isAsset, m_dontDestroy;
		int m_layer;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object", false) { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name; m_isAsset = asset;
			m_transform = new Transform { m_gameObject = this };
			m_components.Add(m_transform);
			if (!asset) Engine.RegisterObject(this);
		}

		public GameObject gameObject => this;
		public Transform transform => m_transform;
		/// <summary>
		/// Any string is kept here, and null becomes Untagged; Unity throws for a tag name that is
		/// not defined.
		/// </summary>
		public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
		public bool CompareTag(string tag) => m_tag == tag;
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get => m_layer; set => m_layer = value; }
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy
		{
			get { for (var t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false; return !m_destroyed; }
		}
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy; m_activeSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public Camera camera => GetComponent<Camera>();

		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();
		public T[] GetComponents<T>() where T : Component => GetComponents(typeof(T)).Cast<T>().ToArray();
		public Component GetComponentInChildren(Type type) => Engine.InChildren(this, type, false).FirstOrDefault();
		public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Engine.InChildren(this, type, includeInactive).ToArray();
		public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => Engine.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_transform; t != null; t = t.m_parent) if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() where T : Component => (T)GetComponentInParent(typeof(T));

		public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, SendMessageOptions.RequireReceiver, false);
		public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver, false);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, options, false);
		public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options, false);
		public void BroadcastMessage(string methodName) => Engine.SendMessage(this, methodName, null, SendMessageOptions.RequireReceiver, true);
		public void BroadcastMessage(string methodName, object parameter) => Engine.SendMessage(this, methodName, parameter, SendMessageOptions.RequireReceiver, true);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Engine.SendMessage(this, methodName, parameter, options, true);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, options, true);

		public static GameObject Find(string name) => Engine.FindGameObject(name);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.m_tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.m_transform;
		public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
		public string tag { get => m_gameObject?.tag; set => m_gameObject.tag = value; }
		public bool CompareTag(string tag) => m_gameObject != null && m_gameObject.CompareTag(tag);
		public Renderer renderer => m_gameObject?.renderer;
		public Animation animation => m_gameObject?.animation;
		public ParticleSystem particleSystem => m_gameObject?.particleSystem;
		public Camera camera => m_gameObject?.camera;
		public Component GetComponent(Type type) => m_gameObject?.GetComponent(type);
		public T GetComponent<T>() where T : Component => m_gameObject?.GetComponent<T>();
		public Component[] GetComponents(Type type) => m_gameObject?.GetComponents(type);
		public T[] GetComponents<T>() where T : Component => m_gameObject?.GetComponents<T>();
		public Component GetComponentInChildren(Type type) => m_gameObject?.GetComponentInChildren(type);
		public T GetComponentInChildren<T>() where T : Component => m_gameObject?.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => m_gameObject?.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => m_gameObject?.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_gameObject?.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() where T : Component => m_gameObject?.GetComponentInParent<T>();
		public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_gameObject.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => m_gameObject.SendMessage(methodName, options);
		public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object parameter) => m_gameObject.BroadcastMessage(methodName, parameter);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_gameObject.BroadcastMessage(methodName, parameter, options);
		internal virtual void CopyFrom(Component src) { }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Engine.EnabledChanged(mb); }
		}
		/// <summary>
		/// Internal in this stub, while Unity's Behaviour.isActiveAndEnabled is public, so game
		/// code can't read it here.
		/// </summary>
		internal bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_onEnabled, m_started, m_startQueued;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
		internal Action m_update, m_lateUpdate, m_onGUI;
		internal bool m_messagesBound;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value, true);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = Engine.Invoke(this, m, value) as IEnumerator;
			return e == null ? null : Engine.StartCoroutine(this, e, methodName);
		}
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Engine.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => Engine.CreateScriptableObject(type);
		public static ScriptableObject CreateInstance(string className) => CreateInstance(Engine.FindType(className));
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_name;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_resumeAt;
		internal int m_frame;
		internal bool m_done;
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;
		public bool isDone => m_done;
		/// <summary>
		/// Jumps from 0 to 1 together with isDone here, with no value in between; Unity reports
		/// partial progress while loading.
		/// </summary>
		public float progress => m_done ? 1f : 0f;
	}

	// Attributes of the serializer and the editor.
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}
