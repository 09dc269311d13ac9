// The host's part of the program, which the Unity player and the missing scenes did: starts the engine
// stand-in, gives it the view table (views*.json), makes the objects that stay for the whole run, loads the
// first scene (StartUp), runs frames and gives the user's input (taps, touches, links, GUI clicks) and the
// editor's or a debug button's messages. Tests drive the game through these same calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using UnityEngine;

public static class Host
{
	public const int MaxFrames = 10000;

	static string s_scene = "";

	/// <summary>Raised when a scene has finished loading (its name).</summary>
	public static event Action<string> sceneLoaded;
	/// <summary>Raised when the texts of the OnGUI boxes and buttons shown change (the texts now shown).</summary>
	public static event Action<string[]> guiShown;
	static string[] s_gui = new string[0];
	/// <summary>Raised when a gauge (UIGuage) shows a new ratio and holds it a frame (the gauge, the ratio).</summary>
	public static event Action<UIGuage, float> gaugeShown;
	static readonly Dictionary<UIGuage, float[]> s_gauges = new Dictionary<UIGuage, float[]>();	// the ratio of the last frame, the last told
	/// <summary>Raised when an avatar of a friend room's hall takes a new state (the avatar, the state: idle, move).</summary>
	public static event Action<HallAvatar, string> hallAvatarState;
	static readonly Dictionary<HallAvatar, string> s_hallStates = new Dictionary<HallAvatar, string>();	// the state last told
	/// <summary>Raised when a chat balloon over a HUD shows a new line (the balloon, the user name, the text or "stamp &lt;id&gt;").</summary>
	public static event Action<ChatBalloon, string, string> balloonShown;
	static readonly Dictionary<ChatBalloon, string> s_balloons = new Dictionary<ChatBalloon, string>();	// what each shown balloon showed last
	static ChatLog s_lastLog;	// the newest chat line last seen: a new one is told again even where its balloon shows the same text
	static readonly FieldInfo[] s_balloonFields = new[] { "m_userName", "m_text", "m_stamp" }.Select(n => typeof(ChatBalloon).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance)).ToArray();

	/// <summary>The scene shown now, or "" while a scene is loading.</summary>
	public static string scene { get { return SceneManager.isLoading ? "" : SceneManager.currentSceneName; } }

	/// <summary>The view table: scene name, prefab path or Class.field -> component class names.</summary>
	public static Dictionary<string, string[]> ReadViews()
	{
		var views = new Dictionary<string, string[]>();
		foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "views*.json"))
			foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)))
				views[p.Key] = p.Value;
		return views;
	}

	/// <summary>The serialized values the missing scenes and prefabs set: class name -> its fields (values*.json).</summary>
	public static Dictionary<string, string> ReadValues()
	{
		var values = new Dictionary<string, string>();
		foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "values*.json"))
			foreach (var p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
				values[p.Name] = p.Value.GetRawText();
		return values;
	}

	/// <summary>
	/// Starts the program: a clean engine whose saved data (PlayerPrefs, save file) lives in dataPath,
	/// the persistent objects "Managers" (GameManager, SceneManager, ...) and "Common" (the UI camera,
	/// which SceneRoot looks for by name), then the first scene, StartUp.
	/// </summary>
	public static void Boot(string dataPath = null, IDictionary<string, string[]> views = null, bool newPlayer = false)
	{
		EngineHost.Reset();
		if (dataPath != null) EngineHost.dataPath = dataPath;
		if (s_booted)
			foreach (var name in s_runState) Restart(typeof(GameManager).Assembly.GetType(name));
		s_booted = true;
		EngineHost.SetViews(views ?? ReadViews());
		EngineHost.SetViewValues(ReadValues());
		// The host's choice for runs and tests that start past the opening tutorial: a data folder without save
		// data starts with the tutorial step "over"; newPlayer: a brand-new player, whom the game sends into the
		// tutorial (TutorialManager, step 0).
		if (!newPlayer && Work.token == "" && Work.tutorial.Step == 0) Work.tutorial.SetStep(CSDEF.TUTORIAL.TUTORIAL_STEP_OVER);
		s_scene = "";
		s_gui = new string[0];
		Persistent("Managers");
		Persistent("Common");
		Application.LoadLevel("StartUp");
	}

	// The game keeps the state of a run in statics of these classes (the save data with the token, the data
	// lists, the data version, the scene being loaded, the NG words, the prefabs, the session id, the home's one-time info page). A second Boot in one process
	// (tests) starts them again as a new process would: fields cleared, static constructor run again (through
	// IL, as reflection does not run it twice), so the save data is read again from dataPath.
	static readonly string[] s_runState = { "SaveLoadManager", "Work", "GameManager", "SceneManager", "NgWord", "PrefabCache", "Garvetra.WT.WebApi.WTClientConfig", "HomePortal", "UIShop", "InputEvent", "UIControl", "LWFObjectEx", "UIEquip", "UIMypageSubMenu", "UserBank" };
	static bool s_booted;

	static void Restart(Type type)
	{
		foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		if (type.TypeInitializer == null) return;
		var cctor = new DynamicMethod("Restart" + type.Name, null, System.Type.EmptyTypes, type, true);
		var il = cctor.GetILGenerator();
		il.Emit(OpCodes.Call, type.TypeInitializer);
		il.Emit(OpCodes.Ret);
		((Action)cctor.CreateDelegate(typeof(Action)))();
	}

	static GameObject Persistent(string name)
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(name, typeof(GameObject)));
		go.name = name;
		go.tag = "DontDestroyOnLoad";	// SceneManager destroys the other top-level objects on a scene change
		UnityEngine.Object.DontDestroyOnLoad(go);
		return go;
	}

	public static void Frame()
	{
		EngineHost.Frame();
		if (!EngineHost.gui.SequenceEqual(s_gui)) {
			s_gui = EngineHost.gui.ToArray();
			if (guiShown != null) guiShown(s_gui);
		}
		if (gaugeShown != null)
			foreach (UIGuage g in UnityEngine.Object.FindObjectsOfType(typeof(UIGuage))) {
				if (!s_gauges.TryGetValue(g, out var r)) s_gauges[g] = r = new[] { float.NaN, float.NaN };
				if (g.currentRatio == r[0] && r[0] != r[1]) gaugeShown(g, r[1] = r[0]);
				r[0] = g.currentRatio;
			}
		if (hallAvatarState != null)
			foreach (HallAvatar a in UnityEngine.Object.FindObjectsOfType(typeof(HallAvatar))) {
				string state = a.state == null ? null : a.state.GetName();
				if (state != null && (!s_hallStates.TryGetValue(a, out var told) || told != state)) hallAvatarState(a, s_hallStates[a] = state);
			}
		if (balloonShown != null) {
			if (Work.chat[0] != s_lastLog && (s_lastLog = Work.chat[0]) != null && HUDManager.GetHUD(s_lastLog.userID) is HUD hud)
				foreach (var b in hud.GetComponentsInChildren<ChatBalloon>()) s_balloons.Remove(b);
			var shown = UnityEngine.Object.FindObjectsOfType(typeof(ChatBalloon)).Cast<ChatBalloon>().ToList();
			foreach (var b in s_balloons.Keys.Where(b => !shown.Contains(b)).ToList()) s_balloons.Remove(b);	// hidden: told again when shown again
			foreach (var b in shown) {
				var f = s_balloonFields.Select(i => i.GetValue(b)).ToArray();
				var text = ((TextMesh)f[1]).gameObject.activeSelf ? ((TextMesh)f[1]).text : "stamp " + ((StampObject)f[2]).stampID;
				if (!s_balloons.TryGetValue(b, out var told) || told != text) balloonShown(b, ((TextMesh)f[0]).text, s_balloons[b] = text);
			}
		}
		var now = scene;
		if (now != s_scene && now != "") {
			s_scene = now;
			if (sceneLoaded != null) sceneLoaded(now);
		}
	}

	public static void RunFrames(int n)
	{
		for (int i = 0; i < n; i++) Frame();
	}

	/// <summary>Runs frames until done() holds; false if it still does not after maxFrames.</summary>
	public static bool RunUntil(Func<bool> done, int maxFrames = MaxFrames)
	{
		for (int i = 0; i < maxFrames; i++) {
			if (done()) return true;
			Frame();
		}
		return done();
	}

	/// <summary>Runs until the scene name is loaded and no other load is pending.</summary>
	public static bool RunUntilScene(string name, int maxFrames = MaxFrames)
	{
		return RunUntil(() => scene == name, maxFrames);
	}

	/// <summary>
	/// Runs until an LWF button of that instance name takes touches, then taps it (press, release): the
	/// front-most one, or with n > 0 the n-th of those on screen in the order the screen made them.
	/// </summary>
	public static bool Tap(string button, int maxFrames = MaxFrames, int n = 0)
	{
		if (!RunUntil(() => LWFObject.Touch(button, null, null, n), maxFrames)) return false;
		RunFrames(3);
		return true;
	}

	/// <summary>
	/// A finger on a thing, through EngineHost.Press/Release: on the n-th active object (1: the first made) of
	/// the component class of that name, at its centre as the UI camera sees it; or else on the LWF button of
	/// that name (n as in Tap). The finger stays down holdFrames, then moves by drag (screen points) in 10
	/// frames, and is lifted. Runs until the thing is there.
	/// </summary>
	public static bool Touch(string target, int n = 0, int holdFrames = 2, Vector2 drag = default(Vector2), int maxFrames = MaxFrames)
	{
		var type = ComponentType(target);
		Vector2? at = null;
		if (!RunUntil(() => (at = type == null ? LWFObject.Aim(target, null, n) : At(type, Math.Max(n, 1))) != null, maxFrames)) return false;
		EngineHost.Press(at.Value);
		RunFrames(holdFrames);
		for (int i = 1; i <= 10 && drag != Vector2.zero; i++) {
			EngineHost.Press(at.Value + drag * (i / 10f));
			Frame();
		}
		EngineHost.Release();
		RunFrames(3);
		return true;
	}

	static Vector2? At(Type type, int n)
	{
		var all = UnityEngine.Object.FindObjectsOfType(type);
		if (all.Length < n) return null;
		return UICamera.instance.WorldToScreenPoint(((Component)all[n - 1]).transform.position);
	}

	/// <summary>The component class (the game's or the engine's) of that name, or null.</summary>
	static Type ComponentType(string name)
	{
		foreach (var assembly in new[] { typeof(GameManager).Assembly, typeof(Component).Assembly })
			foreach (var t in assembly.GetTypes())
				if (t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
		return null;
	}

	/// <summary>Runs until a web view shows a page that takes links, then follows the link (a tap on it in the page).</summary>
	public static bool FollowLink(string link, int maxFrames = MaxFrames)
	{
		if (!RunUntil(() => { var view = (WebViewObject)UnityEngine.Object.FindObjectOfType(typeof(WebViewObject)); return view != null && view.FollowLink(link); }, maxFrames)) return false;
		RunFrames(3);
		return true;
	}

	/// <summary>Runs until an OnGUI button of that text is shown, then clicks it.</summary>
	public static bool ClickGUI(string text, int maxFrames = MaxFrames)
	{
		if (!RunUntil(() => EngineHost.gui.Contains(text), maxFrames)) return false;
		EngineHost.ClickGUI(text);
		RunFrames(3);
		return true;
	}

	/// <summary>
	/// Runs until an object holds the component class of that name, then sends it the message (a method name,
	/// with value as its argument if not null), as the editor's menu or a debug button would.
	/// </summary>
	public static bool Send(string className, string method, object value = null, int maxFrames = MaxFrames)
	{
		var type = ComponentType(className);
		Component holder = null;
		if (type == null || !RunUntil(() => (holder = (Component)UnityEngine.Object.FindObjectOfType(type)) != null, maxFrames)) return false;
		holder.SendMessage(method, value);
		RunFrames(3);
		return true;
	}

	/// <summary>Types into the soft keyboard: text, then newline to end the entry ('\b' deletes).</summary>
	public static void Type(string text)
	{
		EngineHost.Type(text + "\n");
		RunFrames(2);
	}

	/// <summary>The Android back key.</summary>
	public static void Back()
	{
		EngineHost.Back();
		RunFrames(2);
	}
}
