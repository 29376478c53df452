// Stand-in for MiniJSON (the static-class JSON helper of the Prime31 flavour): jsonDecode gives Hashtable,
// ArrayList, double, string, bool or null; jsonEncode writes dictionaries, lists, strings, numbers, bools, null.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON
{
	/// The parsed value, or null when json is not valid JSON.
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		int index = 0;
		bool ok = true;
		object value = ParseValue(json, ref index, ref ok);
		SkipSpace(json, ref index);
		return ok && index == json.Length ? value : null;
	}

	public static string jsonEncode(object json)
	{
		var builder = new StringBuilder();
		Encode(json, builder);
		return builder.ToString();
	}

	static void SkipSpace(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
	}

	static object ParseValue(string s, ref int i, ref bool ok)
	{
		SkipSpace(s, ref i);
		if (i >= s.Length) { ok = false; return null; }
		char c = s[i];
		if (c == '{') return ParseObject(s, ref i, ref ok);
		if (c == '[') return ParseArray(s, ref i, ref ok);
		if (c == '"') return ParseString(s, ref i, ref ok);
		if (c == '-' || char.IsDigit(c)) return ParseNumber(s, ref i, ref ok);
		foreach (var word in new[] { "true", "false", "null" })
		{
			if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0)
			{
				i += word.Length;
				return word == "null" ? null : (object)(word == "true");
			}
		}
		ok = false;
		return null;
	}

	static Hashtable ParseObject(string s, ref int i, ref bool ok)
	{
		var table = new Hashtable();
		i++;
		SkipSpace(s, ref i);
		if (i < s.Length && s[i] == '}') { i++; return table; }
		while (ok)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length || s[i] != '"') { ok = false; break; }
			string key = ParseString(s, ref i, ref ok);
			SkipSpace(s, ref i);
			if (!ok || i >= s.Length || s[i] != ':') { ok = false; break; }
			i++;
			table[key] = ParseValue(s, ref i, ref ok);
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == ',') { i++; continue; }
			if (i < s.Length && s[i] == '}') { i++; break; }
			ok = false;
		}
		return table;
	}

	static ArrayList ParseArray(string s, ref int i, ref bool ok)
	{
		var list = new ArrayList();
		i++;
		SkipSpace(s, ref i);
		if (i < s.Length && s[i] == ']') { i++; return list; }
		while (ok)
		{
			list.Add(ParseValue(s, ref i, ref ok));
			SkipSpace(s, ref i);
			if (i < s.Length && s[i] == ',') { i++; continue; }
			if (i < s.Length && s[i] == ']') { i++; break; }
			ok = false;
		}
		return list;
	}

	static string ParseString(string s, ref int i, ref bool ok)
	{
		var builder = new StringBuilder();
		i++;
		while (i < s.Length)
		{
			char c = s[i++];
			if (c == '"') return builder.ToString();
			if (c != '\\') { builder.Append(c); continue; }
			if (i >= s.Length) break;
			char e = s[i++];
			switch (e)
			{
				case 'b': builder.Append('\b'); break;
				case 'f': builder.Append('\f'); break;
				case 'n': builder.Append('\n'); break;
				case 'r': builder.Append('\r'); break;
				case 't': builder.Append('\t'); break;
				case 'u':
					int code;
					if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) { ok = false; return null; }
					builder.Append((char)code);
					i += 4;
					break;
				default: builder.Append(e); break;
			}
		}
		ok = false;
		return null;
	}

	static object ParseNumber(string s, ref int i, ref bool ok)
	{
		int start = i;
		while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
		double number;
		if (double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
		ok = false;
		return null;
	}

	static void Encode(object value, StringBuilder builder)
	{
		if (value == null) builder.Append("null");
		else if (value is string || value is char) EncodeString(value.ToString(), builder);
		else if (value is bool) builder.Append((bool)value ? "true" : "false");
		else if (value is IDictionary)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first) builder.Append(',');
				first = false;
				EncodeString(entry.Key.ToString(), builder);
				builder.Append(':');
				Encode(entry.Value, builder);
			}
			builder.Append('}');
		}
		else if (value is IEnumerable)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in (IEnumerable)value)
			{
				if (!first) builder.Append(',');
				first = false;
				Encode(item, builder);
			}
			builder.Append(']');
		}
		else if (value is float) builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		else if (value is double || value is decimal) builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
		else if (value is Enum) builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
		else if (value is IConvertible && value.GetType().IsPrimitive) builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
		else EncodeString(value.ToString(), builder);
	}

	static void EncodeString(string s, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c < ' ') builder.Append("\\u").Append(((int)c).ToString("x4"));
					else builder.Append(c);
					break;
			}
		}
		builder.Append('"');
	}
}
