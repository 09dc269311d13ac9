// Part of the Unity engine stand-in: Resources, TextAsset, AssetBundle, WWW, Caching, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
	internal static class Assets
	{
		internal static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
		static HashSet<string> s_names;
		internal static void Clear() { s_cache.Clear(); s_names = null; }
		// Whether Resources/ has a file (or the views a prefab) of that name, in any folder.
		internal static bool Known(string name)
		{
			if (s_names == null)
			{
				s_names = new HashSet<string>();
				if (Directory.Exists(Root)) foreach (var f in Directory.EnumerateFiles(Root, "*", SearchOption.AllDirectories)) s_names.Add(Path.GetFileNameWithoutExtension(f));
			}
			return s_names.Contains(name) || Views.s_views.Keys.Any(k => LastSegment(k) == name);
		}
		internal static void Forget(Object o)
		{
			foreach (var k in s_cache.Where(p => p.Value == (object)o).Select(p => p.Key).ToList()) s_cache.Remove(k);
			if (o is GameObject go) Views.Forget(go);
		}
		internal static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }
		internal static string File(string path, params string[] exts)
		{
			foreach (var e in exts) { var f = Path.Combine(Root, path + e); if (System.IO.File.Exists(f)) return f; }
			return null;
		}
		// Untyped loads of missing art: prefabs and models become GameObjects, anything else a texture.
		internal static Type Guess(string path)
		{
			var p = path.ToLowerInvariant();
			return p.Contains("prefab") || p.Contains("model") ? typeof(GameObject) : typeof(Texture2D);
		}
	}

	public sealed class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/');
			if (path.EndsWith("/")) return null;	// a folder, as a path built from an empty name: nothing
			path = path.Trim('/');
			var type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + "|" + path;
			if (Assets.s_cache.TryGetValue(key, out var cached) && cached) return cached;
			var o = LoadNew(path, type);
			if (o != null) Assets.s_cache[key] = o;
			return o;
		}

		static Object LoadNew(string path, Type type)
		{
			string name = Assets.LastSegment(path);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject)) return LoadScriptable(path, type);
			if (type == typeof(TextAsset)) return LoadText(path);
			if (type == typeof(GameObject)) return Views.Prefab(path, name) ?? Views.Blank(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				var go = Views.Prefab(path, name);
				return go != null ? go.GetComponentsInChildren(type, true).FirstOrDefault() : Engine.AddComponent(Views.Blank(name), type, false);
			}
			if (type == typeof(Object) || type == typeof(ScriptableObject))
			{
				if (Views.Has(path)) return Views.Prefab(path, name);
				var json = Assets.File(path, ".json");
				if (json != null)
				{
					using (var doc = JsonDocument.Parse(System.IO.File.ReadAllText(json)))
						if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$type", out var tn) && Engine.FindType(tn.GetString()) is Type st)
							return LoadScriptable(path, st);
				}
				if (Assets.File(path, ".txt", ".json", ".bytes") != null) return LoadText(path);
				if (type == typeof(ScriptableObject)) return null;
				type = Assets.Guess(path);
				// Where Unity's Resources.Load gives null for a path with no asset, this falls
				// back to a blank GameObject or a placeholder of the guessed type (GameObject or
				// Texture2D).
				return type == typeof(GameObject) ? Views.Blank(name) : Placeholder(type, name);
			}
			// A typed load of a missing asset likewise gives a blank object of that type here,
			// null only for abstract types, where Unity gives null.
			return Placeholder(type, name);
		}

		static Object LoadScriptable(string path, Type type)
		{
			var file = Assets.File(path, ".json");
			if (file == null) return null;
			var so = ScriptableObject.CreateInstance(type);
			try
			{
				using (var doc = JsonDocument.Parse(System.IO.File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
					Serialization.FillFromJson(so, doc.RootElement, 0);
			}
			catch (Exception ex) { Debug.LogError("Resources.Load(" + path + "): " + ex.Message); }
			Serialization.FillNeverNull(so, 0);
			so.name = Assets.LastSegment(path);
			return so;
		}

		static Object LoadText(string path)
		{
			var file = Assets.File(path, ".txt", ".json", ".bytes");
			return file == null ? null : new TextAsset(System.IO.File.ReadAllBytes(file)) { name = Assets.LastSegment(path) };
		}

		// A blank object of an art type (texture, material, sound, font...), named after the asset.
		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Texture) || type == typeof(Object)) type = typeof(Texture2D);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
			if (type == typeof(GameObject)) return Views.Blank(name);
			if (typeof(Component).IsAssignableFrom(type)) return Engine.AddComponent(Views.Blank(name), type, false);
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		/// <summary>
		/// Gives at most the one asset at this exact path, where Unity loads every asset in that
		/// folder.
		/// </summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var o = Load(path, systemTypeInstance); return o == null ? new Object[0] : new[] { o };
		}
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static void UnloadAsset(Object assetToUnload) { if (!ReferenceEquals(assetToUnload, null)) Assets.Forget(assetToUnload); }
		/// <summary>
		/// Finished at once and frees nothing, unlike Unity, which unloads the assets no longer
		/// referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_done = true };
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() { m_bytes = new byte[0]; }
		internal TextAsset(byte[] bytes) { m_bytes = bytes ?? new byte[0]; }
		public byte[] bytes => m_bytes;
		public string text
		{
			get
			{
				int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
			}
		}
		public override string ToString() => text;
	}

	// A downloaded bundle is a placeholder for the missing art: it holds every name that Resources/ and the views do not
	// (so data and view prefabs are read from there), and Load gives a blank object of the asked type.
	public sealed class AssetBundle : Object
	{
		internal string m_url;
		public bool Contains(string name) => !Assets.Known(name);
		public Object Load(string name) => Load(name, typeof(Object));
		public Object Load(string name, Type type)
		{
			if (type == null || type == typeof(Object)) type = Assets.Guess(name);
			if (type == typeof(GameObject)) return Views.Prefab(name, name) ?? Views.Blank(name);
			// a data asset of the bundle (ScriptableObject) is read from Resources/<name>.json when there is one
			if (typeof(ScriptableObject).IsAssignableFrom(type) && Assets.File(name, ".json") != null) return Resources.Load(name, type);
			return Resources.Placeholder(type, name);
		}
		public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest { m_done = true, m_asset = Load(name, type) };
		/// <summary>
		/// Both overloads always give an empty array, unlike Unity, which returns the assets the
		/// bundle holds.
		/// </summary>
		public Object[] LoadAll() => new Object[0];
		public Object[] LoadAll(Type type) => new Object[0];
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset => m_asset;
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		/// <summary>
		/// Always null, where Unity gives the bundle the request created.
		/// </summary>
		public AssetBundle assetBundle => null;
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string m_url;
		volatile bool m_done;
		volatile float m_progress;
		byte[] m_bytes;
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		AssetBundle m_bundle;
		string m_cacheFile;
		CancellationTokenSource m_cancel = new CancellationTokenSource();
		Thread m_thread;
		int m_startFrame;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			Start(postData, headers);
		}
		WWW(string url, string cacheFile)
		{
			m_url = url; m_cacheFile = cacheFile;
			if (System.IO.File.Exists(cacheFile)) { m_bytes = System.IO.File.ReadAllBytes(cacheFile); m_progress = 1f; m_done = true; }
			else Start(null, null);
		}

		void Start(byte[] postData, Dictionary<string, string> headers)
		{
			var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (postData != null && (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))))
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			if (headers != null)
				foreach (var h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
					{ req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
			var token = m_cancel.Token;
			m_startFrame = Time.frameCount;
			m_thread = new Thread(() =>
			{
				try
				{
					using (var resp = s_http.SendAsync(req, token).GetAwaiter().GetResult())
					{
						var hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						hs["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						m_headers = hs;
						if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
						else if (m_cacheFile != null) { Directory.CreateDirectory(Path.GetDirectoryName(m_cacheFile)); System.IO.File.WriteAllBytes(m_cacheFile, m_bytes); }
					}
				}
				catch (Exception ex) { m_error = ex is OperationCanceledException ? "aborted" : (ex.InnerException ?? ex).Message; m_bytes = m_bytes ?? new byte[0]; }
				m_progress = 1f; m_done = true;
			}) { IsBackground = true, Name = "WWW" };
			m_thread.Start();
		}

		public string url => m_url;
		// A reply is there three frames (0.1 s) after the request (waited for then), so that a run goes the same way each time.
		public bool isDone
		{
			get
			{
				if (m_thread == null) return m_done;
				if (Time.frameCount - m_startFrame < 3) return false;
				m_thread.Join();
				return true;
			}
		}
		public float progress => m_progress;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done ? m_bytes ?? new byte[0] : new byte[0];
		public string text => m_done && m_bytes != null ? Encoding.UTF8.GetString(m_bytes) : "";
		public Dictionary<string, string> responseHeaders => m_done ? m_headers : new Dictionary<string, string>();
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				return m_bundle ?? (m_bundle = new AssetBundle { m_url = m_url, name = Assets.LastSegment(m_url) });
			}
		}
		public void Dispose() { if (!m_done) m_cancel.Cancel(); }

		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, Caching.FileOf(url, version));
	}

	// Asset bundles downloaded through LoadFromCacheOrDownload are kept in <dataPath>/UnityCache.
	public sealed class Caching
	{
		internal static string Folder => Path.Combine(EngineHost.dataPath, "UnityCache");
		internal static string FileOf(string url, int version)
		{
			var h = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(StripQuery(url)));
			return Path.Combine(Folder, Convert.ToHexString(h).ToLowerInvariant() + "_" + version);
		}
		static string StripQuery(string url) { int i = url.IndexOf('?'); return i < 0 ? url : url.Substring(0, i); }
		/// <summary>
		/// Always true, so callers never wait for the cache to get ready.
		/// </summary>
		public static bool ready => true;
		public static bool IsVersionCached(string url, int version) => System.IO.File.Exists(FileOf(url, version));
		public static bool MarkAsUsed(string url, int version)
		{
			var f = FileOf(url, version);
			if (!System.IO.File.Exists(f)) return false;
			System.IO.File.SetLastWriteTimeUtc(f, DateTime.UtcNow); return true;
		}
		public static bool CleanCache()
		{
			try { if (Directory.Exists(Folder)) Directory.Delete(Folder, true); return true; } catch { return false; }
		}
	}

	// Kept in <dataPath>/PlayerPrefs.json, written at every change.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs;
		static readonly object s_lock = new object();
		static string FilePath => Path.Combine(EngineHost.dataPath, "PlayerPrefs.json");
		internal static void Clear() { lock (s_lock) s_prefs = null; }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_prefs != null) return s_prefs;
				s_prefs = new Dictionary<string, object>();
				if (System.IO.File.Exists(FilePath))
					try
					{
						using (var doc = JsonDocument.Parse(System.IO.File.ReadAllText(FilePath)))
							foreach (var p in doc.RootElement.EnumerateObject())
							{
								var v = p.Value;
								string t = v[0].GetString();
								s_prefs[p.Name] = t == "i" ? (object)v[1].GetInt32() : t == "f" ? (object)v[1].GetSingle() : v[1].GetString();
							}
					}
					catch (Exception ex) { Debug.LogWarning("PlayerPrefs: " + ex.Message); }
				return s_prefs;
			}
		}

		static void Write()
		{
			var data = Prefs.ToDictionary(p => p.Key, p => new object[] { p.Value is int ? "i" : p.Value is float ? "f" : "s", p.Value });
			Directory.CreateDirectory(EngineHost.dataPath);
			System.IO.File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
		}

		static void Set(string key, object v) { lock (s_lock) { Prefs[key] = v; Write(); } }
		static T Get<T>(string key, T def) { lock (s_lock) return Prefs.TryGetValue(key, out var v) && v is T t ? t : def; }

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static bool HasKey(string key) { lock (s_lock) return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_lock) { if (Prefs.Remove(key)) Write(); } }
		public static void DeleteAll() { lock (s_lock) { Prefs.Clear(); Write(); } }
		public static void Save() { lock (s_lock) Write(); }
	}
}
