using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// JSON text ↔ values (objects are Hashtables, arrays ArrayLists, numbers int, long or double), and
/// JsonBase objects ↔ Hashtables through JsonBaseModule, with the lenient conversion every reader
/// uses (JSON, MessagePack and CSV alike).
/// </summary>
public static class JsonUtil
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>
	/// A new T filled from hash (see JsonBaseModule.BuildFromJsonHash); null hash gives null.
	/// </summary>
	public static T Build<T>(IDictionary hash) where T : JsonBase
	{
		return (T)Build(typeof(T), hash);
	}

	static JsonBase Build(Type type, IDictionary hash)
	{
		if (hash == null)
		{
			return null;
		}
		var obj = (JsonBase)Activator.CreateInstance(type, true);
		obj.BuildFromJsonHash(hash);
		return obj;
	}

	/// <summary>
	/// A new T from JSON text holding an object. Missing required keys are only warned about; text
	/// that is not JSON, or whose top level is not an object, gives null.
	/// </summary>
	public static T BuildFromString<T>(string json) where T : JsonBase
	{
		object value;
		try
		{
			value = Parse(json);
		}
		catch (FormatException e)
		{
			Debug.LogWarning("[Json] " + typeof(T) + ": " + e.Message);
			return null;
		}
		var hash = value as IDictionary;
		if (hash == null)
		{
			Debug.LogWarning("[Json] " + typeof(T) + ": the text is not a JSON object: " + Shorten(json));
			return null;
		}
		return Build<T>(hash);
	}

	/// <summary>
	/// A readable dump of a hash for the logs; null gives "null".
	/// </summary>
	public static string HashToString(Hashtable hash)
	{
		return Serialize(hash);
	}

	// ---- conversion ---------------------------------------------------------------------------

	/// <summary>
	/// value as type, leniently: numbers of any kind or numeric text into int, uint, float and double
	/// (fractions are cut off for integers), 0/1, "0"/"1" and "true"/"false" into bool, text or
	/// yyyyMMddHHmmss numbers into DateTime (DateUtil formats), objects into JsonBase classes, lists
	/// into arrays. null gives null, or the default of a value type. Throws FormatException /
	/// InvalidCastException / OverflowException when it cannot.
	/// </summary>
	public static object ConvertValue(object value, Type type)
	{
		if (type == typeof(object))
		{
			return value;
		}
		Type under = Nullable.GetUnderlyingType(type);
		if (value == null)
		{
			return type.IsValueType && under == null ? Activator.CreateInstance(type) : null;
		}
		if (under != null)
		{
			type = under;
		}
		if (type.IsInstanceOfType(value))
		{
			return value;
		}
		if (type == typeof(string))
		{
			return Convert.ToString(value, Inv);
		}
		if (type == typeof(bool))
		{
			return ToBool(value);
		}
		if (type == typeof(float) || type == typeof(double))
		{
			return Convert.ChangeType(ToDouble(value), type, Inv);
		}
		if (type == typeof(int) || type == typeof(uint))
		{
			return Convert.ChangeType(ToInteger(value), type, Inv);
		}
		if (type == typeof(DateTime))
		{
			string text = Convert.ToString(value, Inv).Trim();
			DateTime date;
			if (text.Length == 0)
			{
				return DateTime.MinValue;
			}
			if (!DateUtil.TryParse(text, out date))
			{
				throw new FormatException("not a date");
			}
			return date;
		}
		var dict = value as IDictionary;
		if (typeof(JsonBase).IsAssignableFrom(type) && dict != null)
		{
			return Build(type, dict);
		}
		var list = value as IList;
		if (type.IsArray && list != null)
		{
			Type element = type.GetElementType();
			Array array = Array.CreateInstance(element, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				array.SetValue(ConvertValue(list[i], element), i);
			}
			return array;
		}
		throw new InvalidCastException("no conversion from " + value.GetType().Name);
	}

	static bool ToBool(object value)
	{
		var s = value as string;
		if (s == null)
		{
			return ToDouble(value) != 0.0;
		}
		s = s.Trim();
		bool b;
		if (s.Length == 0)
		{
			return false;
		}
		if (bool.TryParse(s, out b))
		{
			return b;
		}
		return ToDouble(s) != 0.0;
	}

	static double ToDouble(object value)
	{
		if (value is bool)
		{
			return (bool)value ? 1.0 : 0.0;
		}
		var s = value as string;
		if (s == null)
		{
			return Convert.ToDouble(value, Inv);
		}
		s = s.Trim();
		bool b;
		if (s.Length == 0)
		{
			return 0.0;
		}
		if (bool.TryParse(s, out b))
		{
			return b ? 1.0 : 0.0;
		}
		return double.Parse(s, NumberStyles.Float | NumberStyles.AllowThousands, Inv);
	}

	static long ToInteger(object value)
	{
		var s = value as string;
		long n;
		if (s != null && long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out n))
		{
			return n;
		}
		if (s != null || value is bool || value is float || value is double)
		{
			double d = Math.Truncate(ToDouble(value));
			if (double.IsNaN(d) || d < long.MinValue || d > long.MaxValue)
			{
				throw new OverflowException("out of range");
			}
			return (long)d;
		}
		return Convert.ToInt64(value, Inv);
	}

	// ---- JSON text → values -------------------------------------------------------------------

	/// <summary>
	/// The value of JSON text: objects as Hashtables, arrays as ArrayLists, integers as int (long
	/// when larger), other numbers as double. Throws FormatException on text that is not JSON.
	/// </summary>
	static object Parse(string json)
	{
		if (json == null)
		{
			throw new FormatException("JSON: no text (null)");
		}
		try
		{
			string text = json.Length > 0 && json[0] == '\uFEFF' ? json.Substring(1) : json;
			using (JsonDocument document = JsonDocument.Parse(text))
			{
				return ToValue(document.RootElement);
			}
		}
		catch (JsonException e)
		{
			throw new FormatException("JSON: " + e.Message + " in " + Shorten(json));
		}
	}

	static object ToValue(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				var h = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					h[property.Name] = ToValue(property.Value);
				}
				return h;
			case JsonValueKind.Array:
				var a = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
				{
					a.Add(ToValue(item));
				}
				return a;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				int i;
				long l;
				if (element.TryGetInt32(out i))
				{
					return i;
				}
				if (element.TryGetInt64(out l))
				{
					return l;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	static string Shorten(string s)
	{
		if (s == null)
		{
			return "null";
		}
		return s.Length <= 80 ? s : s.Substring(0, 80) + "...";
	}

	// ---- values → JSON text -------------------------------------------------------------------

	/// <summary>
	/// JSON text of any value: JsonBase objects by their members in declaration order, dictionaries
	/// as objects, other enumerables as arrays, DateTime as "yyyy-MM-dd HH:mm:ss".
	/// With escapeNonAscii every character above U+007F is written as \uXXXX.
	/// </summary>
	public static string Serialize(object value, bool escapeNonAscii = false)
	{
		var sb = new StringBuilder();
		Write(sb, value, escapeNonAscii, 0);
		return sb.ToString();
	}

	static void Write(StringBuilder sb, object value, bool esc, int depth)
	{
		if (depth > JsonBaseModule.MaxDepth)
		{
			throw new InvalidOperationException("JSON: nesting deeper than " + JsonBaseModule.MaxDepth
				+ " (a cycle?)");
		}
		if (value == null)
		{
			sb.Append("null");
		}
		else if (value is string)
		{
			WriteString(sb, (string)value, esc);
		}
		else if (value is bool)
		{
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is DateTime)
		{
			WriteString(sb, ((DateTime)value).ToString(DateUtil.Format), esc);
		}
		else if (value is float || value is double)
		{
			double d = Convert.ToDouble(value, Inv);
			if (double.IsNaN(d) || double.IsInfinity(d))
			{
				sb.Append("null");
			}
			else
			{
				sb.Append(value is float ? ((float)value).ToString("R", Inv) : d.ToString("R", Inv));
			}
		}
		else if (value.GetType().IsPrimitive)
		{
			sb.Append(Convert.ToString(value, Inv));
		}
		else if (value is JsonBase)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, object> p in JsonBaseModule.Pairs((JsonBase)value))
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, p.Key, esc);
				sb.Append(':');
				Write(sb, p.Value, esc, depth + 1);
			}
			sb.Append('}');
		}
		else if (value is IDictionary)
		{
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in (IDictionary)value)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, Convert.ToString(e.Key, Inv), esc);
				sb.Append(':');
				Write(sb, e.Value, esc, depth + 1);
			}
			sb.Append('}');
		}
		else if (value is IEnumerable)
		{
			sb.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first) sb.Append(',');
				first = false;
				Write(sb, item, esc, depth + 1);
			}
			sb.Append(']');
		}
		else
		{
			WriteString(sb, value.ToString(), esc);
		}
	}

	static void WriteString(StringBuilder sb, string s, bool esc)
	{
		sb.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < ' ' || (esc && c > '\u007f'))
					{
						sb.Append("\\u").Append(((int)c).ToString("x4", Inv));
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		sb.Append('"');
	}
}
