// Part of the Unity engine stand-in: AndroidJavaObject / AndroidJavaClass. A Java class name is served by the CLR type of the
// same full name in the loaded assemblies (namespace = Java package); calls, fields and properties go to it by reflection.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly Type m_type;
		protected object m_target;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_type = Resolve(className);
			if (m_type == null) return;
			args = Unwrap(args);
			var ctor = Pick(m_type.GetConstructors(), args);
			if (ctor == null) throw new AndroidJavaException("No constructor of " + className + " takes " + args.Length + " argument(s)");
			try { m_target = ctor.Invoke(Fit(ctor, args)); }
			catch (TargetInvocationException ex) { throw new AndroidJavaException(ex.InnerException?.Message ?? ex.Message, ex.InnerException); }
		}
		internal AndroidJavaObject(object target) { m_target = target; m_type = target.GetType(); }
		protected AndroidJavaObject(Type type) { m_type = type; }

		static Type Resolve(string className)
		{
			var t = Engine.FindType(className);
			if (t == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			return t;
		}

		static object[] Unwrap(object[] args) => (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.m_target : a).ToArray();

		static T Pick<T>(T[] methods, object[] args) where T : MethodBase =>
			methods.Where(m => Fits(m, args)).OrderBy(m => m.GetParameters().Length == args.Length && m.GetParameters().Select(p => p.ParameterType).SequenceEqual(args.Select(a => a?.GetType())) ? 0 : 1).FirstOrDefault();

		static bool Fits(MethodBase m, object[] args)
		{
			var ps = m.GetParameters();
			bool variadic = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
			if (!variadic && ps.Length != args.Length) return false;
			if (variadic && args.Length < ps.Length - 1) return false;
			for (int i = 0; i < args.Length && i < ps.Length; i++)
			{
				var pt = ps[i].ParameterType;
				if (variadic && i == ps.Length - 1) break;
				if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i]) && !Convertible(args[i], pt)) return false;
			}
			return true;
		}
		/// <summary>
		/// Any primitive argument may fill any primitive parameter here and is converted by
		/// Convert.ChangeType in Fit, while Unity builds the Java signature from the argument
		/// types, so there a call with an int finds no method that takes a long.
		/// </summary>
		static bool Convertible(object a, Type t) => a is IConvertible && (t.IsPrimitive || t == typeof(decimal)) && a.GetType().IsPrimitive;

		static object[] Fit(MethodBase m, object[] args)
		{
			var ps = m.GetParameters();
			var r = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				var pt = ps[i].ParameterType;
				if (i == ps.Length - 1 && ps[i].IsDefined(typeof(ParamArrayAttribute), false))
				{
					var et = pt.GetElementType(); var rest = Array.CreateInstance(et, Math.Max(0, args.Length - i));
					for (int k = i; k < args.Length; k++) rest.SetValue(args[k], k - i);
					r[i] = rest; break;
				}
				r[i] = args[i] != null && !pt.IsInstanceOfType(args[i]) ? Convert.ChangeType(args[i], pt) : args[i];
			}
			return r;
		}

		object Dispatch(string name, object[] args, bool isStatic)
		{
			if (m_type == null) return null;
			args = Unwrap(args);
			// An instance call also matches static methods here, while Unity looks up instance
			// calls through JNI's GetMethodID, which finds no static method and fails.
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
			var m = Pick(m_type.GetMethods(flags).Where(x => x.Name == name).ToArray(), args);
			if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + name + " with " + args.Length + " argument(s) in " + m_type.FullName);
			try { return m.Invoke(m.IsStatic ? null : m_target, Fit(m, args)); }
			catch (TargetInvocationException ex) { throw new AndroidJavaException(ex.InnerException?.Message ?? ex.Message, ex.InnerException); }
		}

		object Read(string name, bool isStatic)
		{
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
			var f = m_type.GetField(name, flags);
			if (f != null) return f.GetValue(f.IsStatic ? null : m_target);
			// A public property of that name answers when no field has it, which the real class,
			// reading only Java fields through JNI, has no counterpart for.
			var p = m_type.GetProperty(name, flags);
			if (p != null) return p.GetValue(p.GetGetMethod().IsStatic ? null : m_target);
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + name + " in " + m_type.FullName);
		}

		void Write(string name, object value, bool isStatic)
		{
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
			value = value is AndroidJavaObject j ? j.m_target : value;
			var f = m_type.GetField(name, flags);
			if (f != null) { f.SetValue(f.IsStatic ? null : m_target, value); return; }
			var p = m_type.GetProperty(name, flags);
			if (p != null) { p.SetValue(p.GetSetMethod().IsStatic ? null : m_target, value); return; }
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + name + " in " + m_type.FullName);
		}

		static T As<T>(object v)
		{
			if (v == null) return default(T);
			if (typeof(T) == typeof(AndroidJavaObject) && !(v is AndroidJavaObject)) return (T)(object)new AndroidJavaObject(v);
			if (v is T t) return t;
			if (typeof(T) == typeof(string)) return (T)(object)v.ToString();
			return (T)Convert.ChangeType(v, typeof(T));
		}

		public void Call(string methodName, params object[] args) => Dispatch(methodName, args, false);
		public T Call<T>(string methodName, params object[] args) => As<T>(Dispatch(methodName, args, false));
		public void CallStatic(string methodName, params object[] args) => Dispatch(methodName, args, true);
		public T CallStatic<T>(string methodName, params object[] args) => As<T>(Dispatch(methodName, args, true));
		public T Get<T>(string fieldName) => As<T>(Read(fieldName, false));
		public void Set<T>(string fieldName, T val) => Write(fieldName, val, false);
		public T GetStatic<T>(string fieldName) => As<T>(Read(fieldName, true));
		public void SetStatic<T>(string fieldName, T val) => Write(fieldName, val, true);
		public void Dispose() { (m_target as IDisposable)?.Dispose(); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Engine.FindType(className) ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className)) { }
	}

	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
		public AndroidJavaException(string message, Exception inner) : base(message, inner) { }
	}
}

namespace com.unity3d.player
{
	// The Unity player activity, for plug-ins that ask for UnityPlayer.currentActivity.
	public class UnityPlayer
	{
		public static readonly object currentActivity = new android.app.Activity();
		public static void UnitySendMessage(string gameObjectName, string methodName, string message) =>
			UnityEngine.EngineHost.Post(() => UnityEngine.GameObject.Find(gameObjectName)?.SendMessage(methodName, message, UnityEngine.SendMessageOptions.DontRequireReceiver));
	}
}

namespace android.app
{
	// The player's activity: the device's package manager (the apps installed) and its clipboard.
	public class Activity
	{
		readonly android.content.ClipboardManager m_clipboard = new android.content.ClipboardManager();
		public android.content.pm.PackageManager getPackageManager() => new android.content.pm.PackageManager();
		/// <summary>
		/// Only "clipboard" gives a service here, and every other name gives null, while Android
		/// also serves its other system services by name.
		/// </summary>
		public object getSystemService(string name) => name == "clipboard" ? m_clipboard : null;
	}
}

namespace android.content
{
	public class ClipboardManager
	{
		string m_text;
		public void setText(string text) { m_text = text; }
		public string getText() => m_text;
	}
}

namespace android.content.pm
{
	// The stand-in device has the share apps (LINE, Facebook, Twitter) installed; a test may take them off.
	public class PackageManager
	{
		public static readonly System.Collections.Generic.HashSet<string> installed = new System.Collections.Generic.HashSet<string> { "jp.naver.line.android", "com.facebook.katana", "com.twitter.android" };
		/// <summary>
		/// An installed package gives its own name back here instead of an Intent, as Android
		/// returns, so callers can test only for null.
		/// </summary>
		public object getLaunchIntentForPackage(string packageName) => installed.Contains(packageName) ? packageName : null;
	}
}
