using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The conversions of JsonBase objects, callable both as JsonBaseModule.X(obj, ...) and obj.X(...).
/// Members: the instance fields of the class and its bases that are public, or non-public with
/// [JsonName]/[JsonField]; never properties, static fields, [JsonIgnore] or [NonSerialized] fields.
/// Key: the attribute's name, else the field name. A field is required when reading
/// unless it has [JsonOption] or [JsonField(key, true, ...)].
/// </summary>
public static class JsonBaseModule
{
	sealed class Member
	{
		public FieldInfo Field;
		public string Key;
		public bool Optional;
	}

	static readonly Dictionary<Type, Member[]> membersByType = new Dictionary<Type, Member[]>();

	internal const int MaxDepth = 64;

	public static string ToJson(this JsonBase obj)
	{
		return JsonUtil.Serialize(obj);
	}

	/// <summary>
	/// JSON text with every non-ASCII character written as \uXXXX (request bodies and logs).
	/// </summary>
	public static string ToEscapedJson(this JsonBase obj)
	{
		return JsonUtil.Serialize(obj, true);
	}

	/// <summary>
	/// What the object holds as a Hashtable {key → value}: an optional member that is null (absent
	/// from what was read) is left out, nested objects become Hashtables, arrays ArrayLists, DateTime
	/// the text "yyyy-MM-dd HH:mm:ss". Null gives null.
	/// </summary>
	public static Hashtable ToHashtable(this JsonBase obj)
	{
		if (obj == null)
		{
			return null;
		}
		return (Hashtable)ToPlain(obj, 0);
	}

	/// <summary>
	/// Same as ToHashtable.
	/// </summary>
	public static Hashtable ToJsonHash(this JsonBase obj)
	{
		return ToHashtable(obj);
	}

	/// <summary>
	/// Fills the existing object from hash. Keys that are absent leave their fields untouched; a
	/// missing required key is reported as a warning (the object is still filled). Values are
	/// converted leniently (JsonUtil.ConvertValue); a value that cannot be converted is reported and
	/// its field left as it was.
	/// </summary>
	public static JsonBase BuildFromJsonHash(this JsonBase target, IDictionary hash)
	{
		if (target == null || hash == null)
		{
			return target;
		}
		List<string> missing = null;
		foreach (Member m in MembersOf(target.GetType()))
		{
			if (!hash.Contains(m.Key))
			{
				if (!m.Optional)
				{
					if (missing == null) missing = new List<string>();
					missing.Add(m.Key);
				}
				continue;
			}
			object raw = hash[m.Key];
			try
			{
				m.Field.SetValue(target, JsonUtil.ConvertValue(raw, m.Field.FieldType));
			}
			catch (Exception e)
			{
				Debug.LogWarning("[Json] " + target.GetType() + "." + m.Field.Name + ": cannot read \"" + m.Key
					+ "\" = " + Describe(raw) + " as " + m.Field.FieldType + " (" + e.Message + ")");
			}
		}
		if (missing != null)
		{
			Debug.LogWarning("[Json] " + target.GetType() + ": required key(s) missing: "
				+ string.Join(", ", missing));
		}
		return target;
	}

	/// <summary>
	/// The serialised members of type, base class fields first, cached.
	/// </summary>
	static Member[] MembersOf(Type type)
	{
		Member[] found;
		if (membersByType.TryGetValue(type, out found))
		{
			return found;
		}
		var chain = new List<Type>();
		for (Type t = type; t != null && t != typeof(JsonBase) && t != typeof(object); t = t.BaseType)
		{
			chain.Insert(0, t);
		}
		var list = new List<Member>();
		foreach (Type t in chain)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
				| BindingFlags.DeclaredOnly;
			foreach (FieldInfo f in t.GetFields(flags))
			{
				Member m = MemberOf(f);
				if (m == null)
				{
					continue;
				}
				// A field of a subclass with the same key replaces the base class's one.
				list.RemoveAll(x => x.Key == m.Key);
				list.Add(m);
			}
		}
		found = list.ToArray();
		membersByType[type] = found;
		return found;
	}

	static Member MemberOf(FieldInfo f)
	{
		if (f.IsDefined(typeof(NonSerializedAttribute), false)
			|| f.IsDefined(typeof(JsonIgnoreAttribute), true))
		{
			return null;
		}
		var name = (JsonNameAttribute)f.GetCustomAttribute(typeof(JsonNameAttribute), true);
		var field = (JsonFieldAttribute)f.GetCustomAttribute(typeof(JsonFieldAttribute), true);
		if (!f.IsPublic && name == null && field == null)
		{
			return null;
		}
		var m = new Member();
		m.Field = f;
		m.Key = name != null ? name.Name : field != null ? field.Name : f.Name;
		m.Optional = f.IsDefined(typeof(JsonOptionAttribute), true) || (field != null && field.Optional);
		return m;
	}

	/// <summary>
	/// The object's members as (key, value) pairs in declaration order, values as they are.
	/// </summary>
	internal static List<KeyValuePair<string, object>> Pairs(JsonBase obj)
	{
		var pairs = new List<KeyValuePair<string, object>>();
		foreach (Member m in MembersOf(obj.GetType()))
		{
			pairs.Add(new KeyValuePair<string, object>(m.Key, m.Field.GetValue(obj)));
		}
		return pairs;
	}

	/// <summary>
	/// A value made of Hashtables, ArrayLists, strings, numbers, bools and nulls only.
	/// </summary>
	static object ToPlain(object value, int depth)
	{
		if (depth > MaxDepth)
		{
			throw new InvalidOperationException("JSON: nesting deeper than " + MaxDepth + " (a cycle?)");
		}
		if (value == null || value is string || value is bool || value.GetType().IsPrimitive)
		{
			return value;
		}
		if (value is DateTime)
		{
			return ((DateTime)value).ToString(DateUtil.Format);
		}
		var obj = value as JsonBase;
		if (obj != null)
		{
			var h = new Hashtable();
			foreach (Member m in MembersOf(obj.GetType()))
			{
				object v = m.Field.GetValue(obj);
				if (v != null || !m.Optional)
				{
					h[m.Key] = ToPlain(v, depth + 1);
				}
			}
			return h;
		}
		var dict = value as IDictionary;
		if (dict != null)
		{
			var h = new Hashtable();
			foreach (DictionaryEntry e in dict)
			{
				h[e.Key] = ToPlain(e.Value, depth + 1);
			}
			return h;
		}
		var list = value as IEnumerable;
		if (list != null)
		{
			var a = new ArrayList();
			foreach (object item in list)
			{
				a.Add(ToPlain(item, depth + 1));
			}
			return a;
		}
		return value;
	}

	static string Describe(object value)
	{
		if (value == null)
		{
			return "null";
		}
		return value is string ? "\"" + value + "\"" : value + " (" + value.GetType().Name + ")";
	}
}
