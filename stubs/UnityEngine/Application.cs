// Part of the Unity engine stand-in: Time, Input, Application, Screen, SystemInfo, Debug, Handheld, Social.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_time, s_deltaTime;
		internal static int s_frameCount;
		internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
		public static float time => s_time;
		public static float deltaTime => s_deltaTime;
		public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
		public static int frameCount => s_frameCount;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
	}

	// The pointer (mouse button 0 = the one touch = "Fire1") and keys, as the host delivers them frame by frame.
	public sealed class Input
	{
		internal static bool s_down, s_pressed, s_released, s_escape;
		internal static Vector2 s_pos, s_lastPos;
		internal static string s_inputString = "";
		internal static Vector2? s_second;	// a second finger on the screen (pinch)
		internal static void Clear() { s_down = s_pressed = s_released = s_escape = false; s_pos = s_lastPos = Vector2.zero; s_inputString = ""; s_second = null; }

		/// <summary>
		/// Only "Fire1" counts as a button here, and any other name gives false, where Unity looks
		/// the name up in the Input Manager.
		/// </summary>
		public static bool GetButton(string buttonName) => buttonName == "Fire1" && s_down;
		public static bool GetButtonDown(string buttonName) => buttonName == "Fire1" && s_pressed;
		public static bool GetButtonUp(string buttonName) => buttonName == "Fire1" && s_released;
		public static bool GetMouseButton(int button) => button == 0 && s_down;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_pressed;
		public static bool GetMouseButtonUp(int button) => button == 0 && s_released;
		/// <summary>
		/// Only Escape and Mouse0 can report a press, and every other key gives false, unlike
		/// Unity, which reads the real keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => (key == KeyCode.Escape && s_escape) || (key == KeyCode.Mouse0 && s_pressed);
		public static Vector3 mousePosition => s_pos;
		public static string inputString => s_inputString;
		public static int touchCount => (s_down || s_released ? 1 : 0) + (s_second != null ? 1 : 0);
		public static Touch GetTouch(int index)
		{
			// The second finger always reports phase Moved with a zero deltaPosition, whatever it
			// really did.
			if (index == 1 && touchCount == 2) return new Touch { fingerId = 1, position = s_second.Value, deltaTime = Time.deltaTime, tapCount = 1, phase = TouchPhase.Moved };
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			return new Touch
			{
				fingerId = 0, position = s_pos, deltaPosition = s_pos - s_lastPos, deltaTime = Time.deltaTime, tapCount = 1,
				phase = s_pressed ? TouchPhase.Began : s_released ? TouchPhase.Ended : s_pos != s_lastPos ? TouchPhase.Moved : TouchPhase.Stationary,
			};
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public sealed class Application
	{
		/// <summary>
		/// Always Android, unlike Unity, which reports the platform the player runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static string unityVersion => "4.6.9f1";
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string persistentDataPath => EngineHost.dataPath;
		public static string loadedLevelName => Views.s_loadedLevelName;
		public static bool CanStreamedLevelBeLoaded(string levelName) => Views.Has(levelName);
		public static void LoadLevel(string name) => Views.RequestLoad(name, false);
		public static void LoadLevelAdditive(string name) => Views.RequestLoad(name, true);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => Views.RequestLoad(name, true);
		/// <summary>
		/// Only logs the address, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.Quit();
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	// 640x1136 portrait by default; the host may set width and height. Turning the screen swaps them; reading the
	// orientation gives the one the screen has (never AutoRotation).
	public sealed class Screen
	{
		internal static int s_width = 640, s_height = 1136;
		static ScreenOrientation s_orientation = ScreenOrientation.Portrait;
		internal static void Clear() { s_width = 640; s_height = 1136; s_orientation = ScreenOrientation.Portrait; }
		public static int width { get => s_width; set => s_width = value; }
		public static int height { get => s_height; set => s_height = value; }
		public static ScreenOrientation orientation
		{
			get => s_orientation;
			set
			{
				if (value == ScreenOrientation.AutoRotation || value == ScreenOrientation.Unknown) return; // the device stays as it is held
				s_orientation = value;
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if ((landscape && s_height > s_width) || (portrait && s_width > s_height)) { int t = s_width; s_width = s_height; s_height = t; }
			}
		}
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel => "EngineStandIn";
		public static string operatingSystem => "Android OS 4.4.2 / API-19";
		public static string graphicsDeviceName => "StandIn Renderer";
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public sealed class Debug
	{
		public static void Log(object message) => EngineHost.Write(message, LogType.Log);
		/// <summary>
		/// The context is ignored, while in Unity it picks the object the console entry points to;
		/// the same holds for the other overloads below.
		/// </summary>
		public static void Log(object message, Object context) => EngineHost.Write(message, LogType.Log);
		public static void LogWarning(object message) => EngineHost.Write(message, LogType.Warning);
		public static void LogWarning(object message, Object context) => EngineHost.Write(message, LogType.Warning);
		public static void LogError(object message) => EngineHost.Write(message, LogType.Error);
		public static void LogError(object message, Object context) => EngineHost.Write(message, LogType.Error);
		public static void LogException(Exception exception) => EngineHost.Write(exception, LogType.Exception);
		public static void LogException(Exception exception, Object context) => EngineHost.Write(exception, LogType.Exception);
		/// <summary>
		/// Draws nothing, where Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public sealed class Handheld
	{
		/// <summary>
		/// These four do nothing, where Unity clears the shader cache or shows the device's busy
		/// indicator.
		/// </summary>
		public static void ClearShaderCache() { }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	// The local user signs in at once.
	public static class Social
	{
		sealed class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			/// <summary>
			/// Always succeeds at once, unlike Unity, where the platform's sign-in decides and may
			/// fail.
			/// </summary>
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
		}
		static ILocalUser s_user = new LocalUser();
		internal static void Clear() { s_user = new LocalUser(); }
		public static ILocalUser localUser => s_user;
		/// <summary>
		/// Reports success without sending anything to a social platform.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(true); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}
