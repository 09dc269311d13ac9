// Part of the Unity engine stand-in: the serializer's rules (serialized fields, never-null fields, JSON assets, Instantiate copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Assembly s_engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		/// <summary>
		/// Filling and cloning stop here once the depth counter passes 7, while Unity's own
		/// serializer allows up to 10 levels of nesting.
		/// </summary>
		const int MaxDepth = 7;
		const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static bool IsEngineType(Type t) => t.Assembly == s_engine;

		// Fields Unity serializes: public or [SerializeField], not static, readonly, const or [NonSerialized]; base classes first.
		internal static FieldInfo[] Fields(Type type)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue(type, out var r)) return r;
				var chain = new List<Type>();
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					if (IsEngineType(t) && (typeof(Object).IsAssignableFrom(t) || chain.Count > 0)) break;
					chain.Insert(0, t);
				}
				var list = new List<FieldInfo>();
				foreach (var t in chain)
					foreach (var f in t.GetFields(All))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
						if (IsEngineType(t) ? f.IsPublic : (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
					}
				return s_fields[type] = list.ToArray();
			}
		}

		internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && IsSerializable(t.GetElementType());
			if (IsList(t)) { var a = t.GetGenericArguments()[0]; return !a.IsArray && !IsList(a) && IsSerializable(a); }
			if (IsEngineType(t)) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !IsList(t);

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (Exception ex) { Debug.LogWarning("cannot create " + t + ": " + (ex.InnerException ?? ex).Message); return null; }
		}

		// Unity never leaves a serialized string, [Serializable] class, array or List<T> null.
		internal static void FillNeverNull(object o, int depth)
		{
			if (o == null || depth > MaxDepth) return;
			foreach (var f in Fields(o.GetType()))
			{
				var ft = f.FieldType;
				if (ft == typeof(string)) { if (f.GetValue(o) == null) f.SetValue(o, ""); continue; }
				if (typeof(Object).IsAssignableFrom(ft) || ft.IsPrimitive || ft.IsEnum || !IsSerializable(ft)) continue;
				var v = f.GetValue(o);
				if (v == null)
				{
					v = ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : ft.IsValueType ? null : New(ft);
					if (v == null) continue;
					f.SetValue(o, v);
				}
				if (v is IList list)
				{
					var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
					if (!IsPlainClass(et)) continue;
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i] == null) list[i] = New(et);
						FillNeverNull(list[i], depth + 1);
					}
				}
				else if (IsPlainClass(ft) && !IsEngineType(ft)) FillNeverNull(v, depth + 1);
			}
		}

		// ---- Instantiate ------------------------------------------------------------------------
		internal static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			var type = src.GetType();
			if (IsEngineType(type))
			{
				for (var t = type; t != typeof(Component) && t != null; t = t.BaseType)
					foreach (var f in t.GetFields(All))
						if (!f.IsInitOnly && !f.IsLiteral) { var v = f.GetValue(src); f.SetValue(dst, v is Object o && map.TryGetValue(o, out var m) ? m : v); }
				dst.CopyFrom(src);
				return;
			}
			if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
			CopyFields(src, dst, map, 0);
			FillNeverNull(dst, 0);
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(src.GetType()))
				if (IsSerializable(f.FieldType)) f.SetValue(dst, Clone(f.GetValue(src), map, depth));
		}

		static object Clone(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (v is string || t.IsPrimitive || t.IsEnum || (t.IsValueType && IsEngineType(t))) return v;
			if (depth > MaxDepth) return null;
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (IsList(t))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) n.Add(Clone(e, map, depth + 1));
				return n;
			}
			if (!IsSerializable(t)) return v;
			var copy = New(t);
			if (copy != null) CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// ---- JSON assets ------------------------------------------------------------------------
		static readonly Dictionary<Type, string[]> s_positional = new Dictionary<Type, string[]>
		{
			{ typeof(Vector2), new[] { "x", "y" } }, { typeof(Vector3), new[] { "x", "y", "z" } }, { typeof(Vector4), new[] { "x", "y", "z", "w" } },
			{ typeof(Quaternion), new[] { "x", "y", "z", "w" } }, { typeof(Color), new[] { "r", "g", "b", "a" } },
			{ typeof(Color32), new[] { "r", "g", "b", "a" } }, { typeof(Rect), new[] { "x", "y", "width", "height" } },
		};

		// While a view's values are set: the object whose children the names of object references mean.
		[ThreadStatic] internal static GameObject s_viewObject;

		internal static void FillFromJson(object target, JsonElement obj, int depth)
		{
			if (obj.ValueKind != JsonValueKind.Object || depth > 32) return;
			var type = target.GetType();
			foreach (var p in obj.EnumerateObject()) SetMember(target, type, p.Name, p.Value, depth);
		}

		static void SetMember(object target, Type type, string name, JsonElement value, int depth)
		{
			if (name.StartsWith("$")) return;
			var fields = Fields(type);
			var f = fields.FirstOrDefault(x => x.Name == name) ?? fields.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
			if (f != null) { f.SetValue(target, FromJson(value, f.FieldType, f.GetValue(target), depth + 1)); return; }
			if (IsEngineType(type))
			{
				var pi = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.CanWrite && pi.GetIndexParameters().Length == 0) pi.SetValue(target, FromJson(value, pi.PropertyType, null, depth + 1));
			}
		}

		internal static object FromJson(JsonElement j, Type t, object existing, int depth)
		{
			var u = Nullable.GetUnderlyingType(t);
			if (j.ValueKind == JsonValueKind.Null || j.ValueKind == JsonValueKind.Undefined) return t.IsValueType && u == null ? Activator.CreateInstance(t) : null;
			if (u != null) t = u;
			if (t == typeof(string)) return j.ValueKind == JsonValueKind.String ? j.GetString() : j.GetRawText();
			if (t == typeof(bool)) return j.ValueKind == JsonValueKind.True || (j.ValueKind == JsonValueKind.Number && j.GetDouble() != 0)
				|| (j.ValueKind == JsonValueKind.String && (j.GetString() == "1" || string.Equals(j.GetString(), "true", StringComparison.OrdinalIgnoreCase)));
			if (t.IsEnum)
			{
				if (j.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, j.GetInt64());
				var s = j.GetString();
				return long.TryParse(s, out var n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true);
			}
			if (t.IsPrimitive)
			{
				if (t == typeof(char)) return j.ValueKind == JsonValueKind.String ? (j.GetString() + "\0")[0] : (char)j.GetInt32();
				if (j.ValueKind == JsonValueKind.String) return Convert.ChangeType(j.GetString(), t, CultureInfo.InvariantCulture);
				if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(j.GetDouble(), t, CultureInfo.InvariantCulture);
				return j.TryGetInt64(out var l) ? Convert.ChangeType(l, t, CultureInfo.InvariantCulture) : Convert.ChangeType(Math.Round(j.GetDouble()), t, CultureInfo.InvariantCulture);
			}
			// {"$child": name, field: value..., "$active": false}: that child (as its name alone gives it) with values of its own.
			if (typeof(Object).IsAssignableFrom(t) && j.ValueKind == JsonValueKind.Object && s_viewObject != null && j.TryGetProperty("$child", out var cn))
			{
				var o = Views.Child(s_viewObject, cn.GetString(), t);
				var outer = s_viewObject;
				if (o is Component c) { s_viewObject = c.gameObject; try { FillFromJson(c, j, depth); } finally { s_viewObject = outer; } }
				if (j.TryGetProperty("$active", out var act)) (o is Component ac ? ac.gameObject : (GameObject)o).SetActive(act.ValueKind == JsonValueKind.True);	// saved switched on or off
				return o;
			}
			if (typeof(Object).IsAssignableFrom(t))
				return j.ValueKind != JsonValueKind.String ? null
					: Views.Has(j.GetString()) ? Resources.Load(j.GetString(), t)	// a views key: that prefab asset
					: s_viewObject != null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) ? Views.Child(s_viewObject, j.GetString(), t)
					: Resources.Load(j.GetString(), t);
			if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = j.ValueKind == JsonValueKind.Array ? j.EnumerateArray().Select(e => FromJson(e, et, null, depth + 1)).ToList() : new List<object>();
				if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				var list = (IList)Activator.CreateInstance(t); foreach (var e in items) list.Add(e); return list;
			}
			if (t == typeof(object)) return null;
			var target = existing != null && existing.GetType() == t ? existing : New(t);
			if (target == null) return null;
			if (j.ValueKind == JsonValueKind.Array && s_positional.TryGetValue(t, out var names))
			{
				int i = 0; foreach (var e in j.EnumerateArray()) { if (i < names.Length) SetMember(target, t, names[i++], e, depth); }
			}
			else FillFromJson(target, j, depth + 1);
			if (!t.IsValueType) FillNeverNull(target, 0);
			return target;
		}
	}
}
