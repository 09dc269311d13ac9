// Stand-in for the MiniJSON library (MiniJSON.Json): the two calls the project makes, handed on to System.Text.Json.
// Deserialize gives Dictionary<string,object>, List<object>, long, double, bool, string or null (null on bad JSON);
// Serialize writes IDictionary, IList, strings, bools, numbers, enums (as their number) and null; other values as their text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) { return null; }
			try
			{
				// JSON nested deeper than the default depth limit of JsonDocument (64) raises a
				// JsonException and so gives null here, while MiniJSON's own parser has no such
				// limit.
				using (var doc = JsonDocument.Parse(json)) { return ToObject(doc.RootElement); }
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject()) { dict[p.Name] = ToObject(p.Value); }
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (var v in e.EnumerateArray()) { list.Add(ToObject(v)); }
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) { return l; }
				return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var ms = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(w, obj);
				}
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) { w.WriteNullValue(); }
			else if (v is string) { w.WriteStringValue((string)v); }
			else if (v is bool) { w.WriteBooleanValue((bool)v); }
			else if (v is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry kv in (IDictionary)v) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
				w.WriteEndObject();
			}
			else if (v is IList)
			{
				w.WriteStartArray();
				foreach (var item in (IList)v) { Write(w, item); }
				w.WriteEndArray();
			}
			else if (v is Enum) { w.WriteNumberValue(Convert.ToInt64(v)); }
			else if (v is float) { w.WriteNumberValue((float)v); }
			else if (v is double || v is decimal) { w.WriteNumberValue(Convert.ToDouble(v)); }
			else if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long) { w.WriteNumberValue(Convert.ToInt64(v)); }
			else if (v is ulong) { w.WriteNumberValue((ulong)v); }
			else { w.WriteStringValue(v.ToString()); }
		}
	}
}
