// Part of the Unity engine stand-in: the host's handle on the engine (frames, views, input, log, main-thread queue).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string s_dataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		static readonly Queue<Action> s_input = new Queue<Action>();
		static readonly object s_logLock = new object();
		static string s_typed;
		static bool s_back;

		public static string dataPath
		{
			get { Directory.CreateDirectory(s_dataPath); return s_dataPath; }
			set { s_dataPath = value; PlayerPrefs.Clear(); }
		}
		public static float frameTime { get; set; } = 1f / 30f;
		public static int realMillisecondsPerFrame { get; set; } = 1;
		public static event Action<string, LogType> log;

		// Destroys every object and forgets views, assets, input, time and the PlayerPrefs cache.
		public static void Reset()
		{
			Engine.Clear();
			Views.Clear(); Assets.Clear(); PlayerPrefs.Clear(); Input.Clear(); Screen.Clear(); Social.Clear();
			Animation.s_playing.Clear();
			while (s_posted.TryDequeue(out _)) { }
			s_input.Clear(); s_typed = null; s_back = false;
			Time.s_time = Time.s_deltaTime = 0f; Time.s_frameCount = 0;
			Random.Reseed(1);
		}

		public static void SetViews(IDictionary<string, string[]> views)
		{
			Views.s_views = new Dictionary<string, string[]>(views ?? new Dictionary<string, string[]>());
		}

		// Serialized values the missing scenes and prefabs set: class name -> JSON object of its fields
		// ("enabled": false adds it switched off), applied to each such component that a view makes.
		public static void SetViewValues(IDictionary<string, string> values)
		{
			Views.s_values = new Dictionary<string, string>(values ?? new Dictionary<string, string>());
		}

		// Queues an action to run on the frame thread at the start of the next frame (safe from any thread).
		public static void Post(Action action) { if (action != null) s_posted.Enqueue(action); }

		public static void Frame()
		{
			while (s_posted.TryDequeue(out var a)) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }
			Input.s_pressed = Input.s_released = false; Input.s_lastPos = Input.s_pos;
			if (s_input.Count > 0) s_input.Dequeue()();
			Input.s_inputString = s_typed ?? ""; s_typed = null;
			Input.s_escape = s_back; s_back = false;
			Time.s_frameCount++;
			Time.s_deltaTime = frameTime;
			Time.s_time += Time.s_deltaTime;
			Views.RunLoads();
			Engine.RunStarts();
			Engine.RunUpdates(false);
			Engine.RunInvokes();
			Engine.RunCoroutines();
			Animation.Tick();
			Engine.RunStarts();	// objects made during Update start before LateUpdate, as Unity's delayed start does
			Engine.RunUpdates(true);
			GUI.NextFrame();
			Engine.RunDestroys();
			if (realMillisecondsPerFrame > 0) Thread.Sleep(realMillisecondsPerFrame);
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (done()) return true; Frame(); }
			return done();
		}

		// Pointer down at screenPos from the next frame (while it is down, another Press moves it); Release lifts it a frame later.
		public static void Press(Vector2 screenPos)
		{
			s_input.Enqueue(() =>
			{
				if (!Input.s_down) { Input.s_pressed = true; Input.s_lastPos = screenPos; }
				Input.s_down = true; Input.s_pos = screenPos;
			});
		}
		public static void Release()
		{
			s_input.Enqueue(() => { if (Input.s_down) { Input.s_down = false; Input.s_released = true; } });
		}
		// The texts of the GUI boxes and buttons drawn in the last frame; a click on the GUI button of that text next frame.
		public static IList<string> gui => GUI.s_shown.AsReadOnly();
		public static void ClickGUI(string text) { s_input.Enqueue(() => GUI.s_click = text); }
		// A second finger at screenPos from the next frame (another call moves it; null lifts it): two fingers pinch.
		public static void SecondFinger(Vector2? screenPos) { s_input.Enqueue(() => Input.s_second = screenPos); }
		public static void Type(string text) { s_typed = (s_typed ?? "") + text; }
		public static void Back() { s_back = true; }

		// Sends OnApplicationPause(paused) to every active MonoBehaviour, as the device does on leaving or returning.
		public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);
		// Sends OnApplicationQuit to every active MonoBehaviour (Application.Quit does the same).
		public static void Quit() => Engine.Broadcast("OnApplicationQuit", null);

		internal static void Write(object message, LogType type)
		{
			string text = message is Exception ex ? ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace + (ex.InnerException != null ? "\n---> " + ex.InnerException : "") : message?.ToString() ?? "Null";
			Action<string, LogType> h;
			lock (s_logLock)
			{
				Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
				h = log;
			}
			h?.Invoke(text, type);
		}
	}
}
