// Part of the Unity engine stand-in: cameras, renderers, materials, textures, meshes, text, particles, animation, GUI, gizmos, physics, audio.
// No rendering is done: these are plain objects that keep what is set on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps camera, renderer, material, mesh, text, particle, animation, physics and GUI state as
	/// plain values. The only real behaviour is the camera's projection maths, particle and
	/// animation timing against Time.time (with Animation.Tick sending clip events), a plane hit
	/// test in Collider, and a record of GUI texts and a pending click.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
		public Rect pixelRect
		{
			get { float w = ScreenW, h = ScreenH; return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h); }
			set { float w = ScreenW, h = ScreenH; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
		}
		public int pixelWidth => (int)pixelRect.width;
		public int pixelHeight => (int)pixelRect.height;
		float ScreenW => targetTexture != null ? targetTexture.width : Screen.width;
		float ScreenH => targetTexture != null ? targetTexture.height : Screen.height;

		// The first enabled camera tagged MainCamera; a scene always has one, so a default one is made if none is there.
		// That one renders no layer: the screens (layer 0 here) are drawn by the UI camera, which the code finds by mask.
		public static Camera main
		{
			get
			{
				var c = Engine.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(x => x.enabled && x.CompareTag("MainCamera"));
				if (c != null) return c;
				// Unity's Camera.main would return null here rather than make a camera.
				var go = new GameObject("Main Camera") { tag = "MainCamera" };
				go.transform.position = new Vector3(0, 1, -10);
				c = go.AddComponent<Camera>();
				c.cullingMask = 0;
				return c;
			}
		}
		public static Camera[] allCameras => Engine.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();

		// Viewport (0..1, z = distance along the view) <-> world.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float z = v.z, hx, hy;
			if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
			else { hy = z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); hx = hy * aspect; }
			var t = transform;
			return t.position + t.rotation * new Vector3((v.x * 2f - 1f) * hx, (v.y * 2f - 1f) * hy, z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var t = transform;
			Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
			float hx, hy;
			if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
			else { hy = Mathf.Abs(l.z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); hx = hy * aspect; if (hy == 0f) hy = hx = 1e-6f; }
			return new Vector3((l.x / hx + 1f) * 0.5f, (l.y / hy + 1f) * 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { var r = pixelRect; return ViewportToWorldPoint(new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			var r = pixelRect; var v = new Vector2((s.x - r.x) / r.width, (s.y - r.y) / r.height);
			if (orthographic) { var o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)); return new Ray(o, transform.forward); }
			var p = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
			// The ray starts at the camera position here; Unity starts a perspective ray on the
			// near plane.
			return new Ray(transform.position, p - transform.position);
		}
	}

	public class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
		// A renderer of the missing prefabs had its material: a blank one until one is set.
		public Material sharedMaterial { get => m_material ?? (m_material = new Material((Shader)null)); set => m_material = value; }
		/// <summary>
		/// Shares one field with sharedMaterial; Unity gives the renderer its own copy of the
		/// shared material on first access.
		/// </summary>
		public Material material { get => m_material ?? (m_material = new Material((Shader)null)); set => m_material = value; }
		public Bounds bounds
		{
			get
			{
				var tm = gameObject?.GetComponent<TextMesh>();
				// Unity gives the box of the rendered geometry; here only a TextMesh sizes it. For
				// example, 5 characters with characterSize 1 and fontSize 0 give a width of 5 × 1
				// × 13 × 0.1 = 6.5 and a height of 1.3. Any other renderer gets a zero-size box at
				// its position.
				float w = tm == null || tm.text == null ? 0f : tm.text.Length * tm.characterSize * (tm.fontSize > 0 ? tm.fontSize : 13) * 0.1f;
				return new Bounds(transform != null ? transform.position : Vector3.zero, new Vector3(w, w > 0 ? tm.characterSize * 1.3f : 0f, 0f));
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class TrailRenderer : Renderer { public float time { get; set; } = 5f; public float startWidth { get; set; } = 1f; public float endWidth { get; set; } }

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		/// <summary>
		/// Never null here, even for an unknown name; Unity returns null for a shader it can't
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static int PropertyToID(string name) { lock (s_ids) { if (!s_ids.TryGetValue(name, out var id)) s_ids[name] = id = s_ids.Count + 1; return id; } }
		public static void WarmupAllShaders() { }
		public int renderQueue => 2000;
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
		public Material(Material source) { if (source != null) { shader = source.shader; m_props = new Dictionary<string, object>(source.m_props); renderQueue = source.renderQueue; name = source.name; } }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => Get<Texture>("_MainTex", null); set => m_props["_MainTex"] = value; }
		public Vector2 mainTextureOffset { get => Get("_MainTex_ST_offset", Vector2.zero); set => m_props["_MainTex_ST_offset"] = value; }
		public Vector2 mainTextureScale { get => Get("_MainTex_ST_scale", Vector2.one); set => m_props["_MainTex_ST_scale"] = value; }
		T Get<T>(string k, T def) => m_props.TryGetValue(k, out var v) && v is T t ? t : def;
		/// <summary>
		/// Ids get their own key, so a value set by PropertyToID("_X") and one set by the name "_X"
		/// are separate here, whereas in Unity both reach the same property.
		/// </summary>
		static string Key(int id) => "#" + id;
		public void SetColor(string name, Color c) => m_props[name] = c;
		public void SetColor(int id, Color c) => m_props[Key(id)] = c;
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float v) => m_props[name] = v;
		public void SetFloat(int id, float v) => m_props[Key(id)] = v;
		public void SetInt(int id, int v) => m_props[Key(id)] = v;
		internal override Object CloneAsset() => new Material(this);
	}

	public class Texture : Object
	{
		internal int m_width = 2, m_height = 2;
		public virtual int width { get => m_width; set => m_width = value; }
		public virtual int height { get => m_height; set => m_height = value; }
		public int anisoLevel { get; set; } = 1;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
		public void Apply() { }
		/// <summary>
		/// Pixels are not stored: SetPixel, SetPixels and Apply do nothing and reads give white,
		/// whereas Unity keeps the written colours.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { }
		public Color GetPixel(int x, int y) => Color.white;
		public void SetPixels(Color[] colors) { }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) { }
		public Color[] GetPixels() => Enumerable.Repeat(Color.white, width * height).ToArray();
	}
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }
	public class RenderTexture : Texture
	{
		bool m_created;
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public int depth { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool generateMips { get; set; }
		public bool useMipMap { get; set; }
		public bool Create() { m_created = true; return true; }
		public bool IsCreated() => m_created;
		public void Release() { m_created = false; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b;
		}
		/// <summary>
		/// Every normal becomes (0, 0, -1) here; Unity works them out from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = vertices.Select(v => -Vector3.forward).ToArray(); }
		internal override Object CloneAsset()
		{
			var m = (Mesh)base.CloneAsset(); m.vertices = (Vector3[])vertices.Clone(); m.uv = (Vector2[])uv.Clone(); m.colors = (Color[])colors.Clone(); m.triangles = (int[])triangles.Clone(); m.normals = (Vector3[])normals.Clone(); return m;
		}
	}
	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh sharedMesh { get => m_mesh; set => m_mesh = value; }
		/// <summary>
		/// Returns the same mesh as sharedMesh once one is set; Unity's mesh getter gives the
		/// filter its own copy.
		/// </summary>
		public Mesh mesh { get => m_mesh ?? (m_mesh = new Mesh()); set => m_mesh = value; }
	}
	public class Skybox : Behaviour { public Material material { get; set; } }
	public sealed class AudioListener : Behaviour { public static float volume { get; set; } = 1f; public static bool pause { get; set; } }

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
	public sealed class QualitySettings
	{
		static readonly string[] s_names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_level = 3;
		public static string[] names => (string[])s_names.Clone();
		public static void SetQualityLevel(int index) => s_level = index;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_level = index;
	}
	public sealed class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	// ---- text ---------------------------------------------------------------------------------
	public struct CharacterInfo
	{
		public int index;
		public float width;
		public int size;
	}
	public sealed class Font : Object
	{
		public Font() { name = "Arial"; }
		public Font(string name) { this.name = name; }
		internal static readonly Font s_default = new Font();
		public string[] fontNames { get; set; } = { "Arial" };
		public Material material { get; set; } = new Material((Shader)null) { name = "Font Material" };
		// Half a size for ASCII, a full size for other characters.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			int s = size > 0 ? size : 16;
			// Always true here; Unity returns false for a character not yet in the font's texture.
			info = new CharacterInfo { index = ch, size = s, width = ch < 128 ? s * 0.5f : s };
			return true;
		}
	}
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "Hello World";
		public Font font { get; set; } = Font.s_default;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;
		public bool richText { get; set; } = true;
		public Color color { get; set; } = Color.white;
	}

	// ---- particles ----------------------------------------------------------------------------
	// Plays for startDelay + duration seconds of game time from Play (or from creation when playOnAwake).
	public sealed class ParticleSystem : Component
	{
		float m_started = float.NaN;
		bool m_stopped;
		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float time { get => float.IsNaN(Started) ? 0f : Time.time - Started; set => m_started = Time.time - value; }
		float Started => float.IsNaN(m_started) && playOnAwake && !m_stopped ? (m_started = Time.time) : m_started;
		public bool isPlaying => !m_stopped && !float.IsNaN(Started) && (loop || Time.time - Started < startDelay + duration) && gameObject != null && gameObject.activeInHierarchy;
		IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren && gameObject != null ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) { p.m_started = Time.time; p.m_stopped = false; } }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { foreach (var p in Tree(withChildren)) p.m_stopped = true; }
		public void Emit(int count) { }
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => Tree(withChildren).Any(p => p.isPlaying);
	}

	// ---- legacy animation ---------------------------------------------------------------------
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }
	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public string stringParameter { get; set; } = "";
		public float time { get; set; }
		public AnimationState animationState { get; internal set; }
	}
	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_events = new List<AnimationEvent>();
		float m_length = 1f;
		/// <summary>
		/// Settable here and stretched to the last event's time; Unity's length is read-only.
		/// </summary>
		public float length { get => Math.Max(m_length, m_events.Count == 0 ? 0f : m_events.Max(e => e.time)); set => m_length = value; }
		public WrapMode wrapMode { get; set; }
		public void AddEvent(AnimationEvent evt) { if (evt != null) m_events.Add(evt); }
		public AnimationEvent[] events { get => m_events.ToArray(); set { m_events.Clear(); m_events.AddRange(value); } }
	}
	public sealed class AnimationState
	{
		internal Animation m_owner;
		internal float m_start = float.NaN, m_lastTime;
		internal bool m_playing;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length => clip != null ? clip.length : 1f;
		public WrapMode wrapMode { get; set; }
		public float time
		{
			get => !m_playing || float.IsNaN(m_start) ? m_lastTime : Time.time - m_start;
			set { m_start = Time.time - value; m_lastTime = value; }
		}
		WrapMode Wrap => wrapMode != WrapMode.Default ? wrapMode : m_owner != null && m_owner.wrapMode != WrapMode.Default ? m_owner.wrapMode : clip?.wrapMode ?? WrapMode.Default;
		internal bool Running => m_playing && (Wrap == WrapMode.Loop || Wrap == WrapMode.PingPong || Wrap == WrapMode.ClampForever || time < length);
	}

	// Play starts a state that runs for its clip's length (1 s for a missing clip); the clip's events are sent as it passes them.
	public sealed class Animation : Behaviour, IEnumerable
	{
		internal static readonly List<Animation> s_playing = new List<Animation>();
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		AnimationClip m_clip;
		public AnimationClip clip { get => m_clip ?? (m_clip = new AnimationClip { name = "clip" }); set => m_clip = value; }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public AnimationState this[string name] => State(name);
		public IEnumerator GetEnumerator() => m_states.Values.ToList().GetEnumerator();

		AnimationState State(string name)
		{
			name = name ?? clip.name;
			if (!m_states.TryGetValue(name, out var s))
				m_states[name] = s = new AnimationState { m_owner = this, name = name, clip = name == clip.name ? clip : new AnimationClip { name = name } };
			return s;
		}

		public bool isPlaying => enabled && gameObject != null && gameObject.activeInHierarchy && m_states.Values.Any(s => s.Running);
		public bool Play() => Play(clip.name);
		/// <summary>
		/// An unknown name gets a new empty clip, so this always returns true; Unity returns false
		/// when no state has that name.
		/// </summary>
		public bool Play(string animation)
		{
			foreach (var o in m_states.Values) o.m_playing = false;
			var s = State(animation);
			s.m_playing = true; s.time = 0f; s.m_lastTime = -1f;
			if (!s_playing.Contains(this)) s_playing.Add(this);
			return true;
		}
		/// <summary>
		/// Switches at once and stops every other state; Unity fades the named state in over 0.3
		/// seconds.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);
		public void Stop() { foreach (var s in m_states.Values) { s.m_lastTime = 0f; s.m_playing = false; } }
		public void Stop(string name) { if (m_states.TryGetValue(name, out var s)) { s.m_lastTime = 0f; s.m_playing = false; } }

		// Sends the events the playing states passed this frame, after Update as Unity does.
		internal static void Tick()
		{
			foreach (var a in s_playing.ToArray())
			{
				if (a.m_destroyed || a.gameObject == null) { s_playing.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
				bool any = false;
				foreach (var s in a.m_states.Values.ToArray())
				{
					if (!s.m_playing) continue;
					float prev = s.m_lastTime, now = Math.Min(s.time, s.length);
					foreach (var e in s.clip.m_events.ToArray())
						if (e.time > prev && e.time <= now && !string.IsNullOrEmpty(e.functionName))
						{
							e.animationState = s;
							SendEvent(a.gameObject, e);
						}
					s.m_lastTime = s.Running ? now : s.length;
					if (s.Running) any = true; else s.m_playing = false;
				}
				if (!any) s_playing.Remove(a);
			}
		}
		// The event's parameter is chosen by the receiver's parameter type, as Unity does.
		static void SendEvent(GameObject go, AnimationEvent e)
		{
			foreach (var mb in go.m_components.OfType<MonoBehaviour>().ToArray())
			{
				var m = Engine.FindMethod(mb.GetType(), e.functionName, null, false);
				if (m == null || mb.m_destroyed) continue;
				var ps = m.GetParameters();
				object v = null;
				if (ps.Length == 1)
				{
					var t = ps[0].ParameterType;
					v = t == typeof(string) ? e.stringParameter : t == typeof(AnimationEvent) ? (object)e : null;
				}
				Engine.Invoke(mb, m, v);
			}
		}
	}

	// ---- physics ------------------------------------------------------------------------------
	// No physics engine: Physics rays hit nothing; a collider (its mesh is missing art) is the ground plane through its
	// position across its up axis, so a touch on a room's floor lands somewhere.
	public class Collider : Component
	{
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Vector3 n = transform.up;
			float d = Vector3.Dot(ray.direction, n), t = d == 0f ? -1f : Vector3.Dot(transform.position - ray.origin, n) / d;
			if (t < 0f || t > distance) return false;
			hitInfo.point = ray.origin + ray.direction * t;
			hitInfo.normal = n;
			return true;
		}
	}
	public class MeshCollider : Collider { }
	public sealed class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}

	// ---- immediate-mode GUI (never drawn; OnGUI runs after LateUpdate): the texts of the boxes and buttons drawn in the
	// frame (EngineHost.gui) and a click the host gives a button by its text (EngineHost.ClickGUI) ---------------------
	public class GUIContent { public string text; public GUIContent() { } public GUIContent(string text) { this.text = text; } }
	public sealed class GUILayoutOption { internal GUILayoutOption() { } }
	public class GUI
	{
		internal static List<string> s_drawn = new List<string>(), s_shown = new List<string>();
		internal static string s_click;
		internal static void NextFrame() { s_shown = s_drawn; s_drawn = new List<string>(); s_click = null; }
		internal static bool Draw(string text, bool button)
		{
			s_drawn.Add(text);
			if (!button || text != s_click) return false;
			s_click = null;
			return true;
		}
		public static void Box(Rect position, string text) { Draw(text, false); }
		public static bool Button(Rect position, string text) => Draw(text, true);
	}
	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Draw(text, true);
		public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Draw(content.text, true);
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
	}
}
