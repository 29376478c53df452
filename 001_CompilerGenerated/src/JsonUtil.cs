using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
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
		int pos = 0;
		if (json.Length > 0 && json[0] == '\uFEFF')
		{
			pos = 1;
		}
		SkipSpace(json, ref pos);
		object value = ParseValue(json, ref pos, 0);
		SkipSpace(json, ref pos);
		if (pos < json.Length)
		{
			throw Error(json, pos, "text after the value");
		}
		return value;
	}

	static object ParseValue(string s, ref int pos, int depth)
	{
		if (depth > JsonBaseModule.MaxDepth)
		{
			throw Error(s, pos, "nesting too deep");
		}
		if (pos >= s.Length)
		{
			throw Error(s, pos, "unexpected end");
		}
		char c = s[pos];
		if (c == '{')
		{
			var h = new Hashtable();
			pos++;
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == '}')
			{
				pos++;
				return h;
			}
			while (true)
			{
				SkipSpace(s, ref pos);
				if (pos >= s.Length || s[pos] != '"')
				{
					throw Error(s, pos, "a key in quotes expected");
				}
				string key = ParseString(s, ref pos);
				SkipSpace(s, ref pos);
				Expect(s, ref pos, ':');
				SkipSpace(s, ref pos);
				h[key] = ParseValue(s, ref pos, depth + 1);
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ',')
				{
					pos++;
					continue;
				}
				Expect(s, ref pos, '}');
				return h;
			}
		}
		if (c == '[')
		{
			var a = new ArrayList();
			pos++;
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == ']')
			{
				pos++;
				return a;
			}
			while (true)
			{
				SkipSpace(s, ref pos);
				a.Add(ParseValue(s, ref pos, depth + 1));
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ',')
				{
					pos++;
					continue;
				}
				Expect(s, ref pos, ']');
				return a;
			}
		}
		if (c == '"')
		{
			return ParseString(s, ref pos);
		}
		if (c == '-' || (c >= '0' && c <= '9'))
		{
			return ParseNumber(s, ref pos);
		}
		if (string.CompareOrdinal(s, pos, "true", 0, 4) == 0)
		{
			pos += 4;
			return true;
		}
		if (string.CompareOrdinal(s, pos, "false", 0, 5) == 0)
		{
			pos += 5;
			return false;
		}
		if (string.CompareOrdinal(s, pos, "null", 0, 4) == 0)
		{
			pos += 4;
			return null;
		}
		throw Error(s, pos, "unexpected '" + c + "'");
	}

	static string ParseString(string s, ref int pos)
	{
		var sb = new StringBuilder();
		pos++;
		while (pos < s.Length)
		{
			char c = s[pos++];
			if (c == '"')
			{
				return sb.ToString();
			}
			if (c != '\\')
			{
				sb.Append(c);
				continue;
			}
			if (pos >= s.Length)
			{
				break;
			}
			char e = s[pos++];
			switch (e)
			{
				case '"': sb.Append('"'); break;
				case '\\': sb.Append('\\'); break;
				case '/': sb.Append('/'); break;
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					int code;
					if (pos + 4 > s.Length
						|| !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, Inv, out code))
					{
						throw Error(s, pos, "bad \\u escape");
					}
					sb.Append((char)code);
					pos += 4;
					break;
				default:
					throw Error(s, pos - 1, "bad escape '\\" + e + "'");
			}
		}
		throw Error(s, pos, "unterminated string");
	}

	static object ParseNumber(string s, ref int pos)
	{
		int start = pos;
		bool integer = true;
		if (s[pos] == '-')
		{
			pos++;
		}
		while (pos < s.Length)
		{
			char c = s[pos];
			if (c >= '0' && c <= '9')
			{
				pos++;
			}
			else if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
			{
				integer = false;
				pos++;
			}
			else
			{
				break;
			}
		}
		string text = s.Substring(start, pos - start);
		if (integer)
		{
			int i;
			long l;
			if (int.TryParse(text, NumberStyles.AllowLeadingSign, Inv, out i))
			{
				return i;
			}
			if (long.TryParse(text, NumberStyles.AllowLeadingSign, Inv, out l))
			{
				return l;
			}
		}
		double d;
		if (!double.TryParse(text, NumberStyles.Float, Inv, out d))
		{
			throw Error(s, start, "bad number '" + text + "'");
		}
		return d;
	}

	static void SkipSpace(string s, ref int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos]))
		{
			pos++;
		}
	}

	static void Expect(string s, ref int pos, char c)
	{
		if (pos >= s.Length || s[pos] != c)
		{
			throw Error(s, pos, "'" + c + "' expected");
		}
		pos++;
	}

	static FormatException Error(string s, int pos, string what)
	{
		return new FormatException("JSON: " + what + " at position " + pos + " in " + Shorten(s));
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
