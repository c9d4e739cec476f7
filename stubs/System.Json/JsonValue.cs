// Stand-in for Mono's System.Json (no registry serves it): only the members the app calls.
// Parsing is handed on to the framework's System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace System.Json
{
	public abstract class JsonValue : IEnumerable<JsonValue>
	{
		public static JsonValue Load (TextReader reader)
		{
			return Parse (reader.ReadToEnd ());
		}

		public static JsonValue Parse (string json)
		{
			using (var doc = JsonDocument.Parse (json))
				return From (doc.RootElement);
		}

		static JsonValue From (JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var o = new JsonObject ();
				foreach (var p in e.EnumerateObject ())
					o [p.Name] = From (p.Value);
				return o;
			case JsonValueKind.Array:
				return new JsonArray (e.EnumerateArray ().Select (From));
			case JsonValueKind.Null:
				return null;
			default:
				// Numbers and booleans keep their raw text as both the written form and the string
				// value, unlike Mono's JsonPrimitive, which holds a typed value.
				return e.ValueKind == JsonValueKind.String ? new JsonPrimitive (Quote (e.GetString ()), e.GetString ()) : new JsonPrimitive (e.GetRawText (), e.GetRawText ());
			}
		}

		public virtual JsonValue this [string key] {
			get { throw new InvalidOperationException ("not a JSON object"); }
			set { throw new InvalidOperationException ("not a JSON object"); }
		}

		public virtual bool ContainsKey (string key)
		{
			throw new InvalidOperationException ("not a JSON object");
		}

		public virtual IEnumerator<JsonValue> GetEnumerator ()
		{
			throw new InvalidOperationException ("not a JSON array");
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		public static implicit operator string (JsonValue value)
		{
			var p = value as JsonPrimitive;
			return p != null ? p.Text : value?.ToString ();
		}

		// Quotes a string as Mono's writer does: only quotes, backslashes and control characters
		// are escaped, so Chinese text stays readable.
		internal static string Quote (string s)
		{
			var b = new System.Text.StringBuilder ("\"");
			foreach (char c in s)
				b.Append (c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int) c).ToString ("x4") : c.ToString ());
			return b.Append ('"').ToString ();
		}

		internal static string Write (JsonValue v)
		{
			return v == null ? "null" : v.ToString ();
		}
	}

	public class JsonPrimitive : JsonValue
	{
		readonly string raw;
		internal readonly string Text;

		/// <summary>
		/// Mono's JsonPrimitive has public constructors for each value type, while this one is
		/// internal and takes only text.
		/// </summary>
		internal JsonPrimitive (string raw, string text)
		{
			this.raw = raw;
			Text = text;
		}

		public override string ToString ()
		{
			return raw;
		}
	}

	public class JsonObject : JsonValue
	{
		readonly Dictionary<string, JsonValue> map = new Dictionary<string, JsonValue> ();

		public override JsonValue this [string key] {
			get { return map [key]; }
			set { map [key] = value; }
		}

		public override bool ContainsKey (string key)
		{
			return map.ContainsKey (key);
		}

		public override string ToString ()
		{
			return "{" + string.Join (",", map.Select (p => Quote (p.Key) + ":" + Write (p.Value))) + "}";
		}
	}

	public class JsonArray : JsonValue
	{
		readonly List<JsonValue> items;

		public JsonArray (IEnumerable<JsonValue> values)
		{
			items = values.ToList ();
		}

		public int Count {
			get { return items.Count; }
		}

		public override IEnumerator<JsonValue> GetEnumerator ()
		{
			return items.GetEnumerator ();
		}

		public override string ToString ()
		{
			return "[" + string.Join (",", items.Select (Write)) + "]";
		}
	}
}
