using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

/// <summary>
/// Hashtables ↔ MessagePack bytes (the game's save files), on the MessagePack package's reader and
/// writer. Read back, maps are Hashtables, arrays object[], integers boxed int (long or ulong when
/// larger), floats float or double, binary byte[].
/// </summary>
public static class MsgPackUtil
{
	/// <summary>
	/// The bytes of hash. Values may be Hashtables and other dictionaries, arrays and lists, JsonBase
	/// objects (as their ToHashtable), numbers, bools, strings, byte[], DateTime (as
	/// "yyyy-MM-dd HH:mm:ss"), enums (as numbers) and null.
	/// </summary>
	public static byte[] Pack(Hashtable hash)
	{
		var buffer = new ArrayBufferWriter<byte>();
		var writer = new MessagePackWriter(buffer);
		Write(ref writer, hash, 0);
		writer.Flush();
		return buffer.WrittenSpan.ToArray();
	}

	/// <summary>
	/// The map held by bytes, or null when bytes are null, empty, broken or hold something else.
	/// </summary>
	public static Hashtable Unpack(byte[] bytes)
	{
		if (bytes == null || bytes.Length == 0)
		{
			return null;
		}
		try
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(bytes));
			var hash = Read(ref reader, 0) as Hashtable;
			if (hash == null)
			{
				Debug.LogWarning("[MsgPackUtil] the data does not hold a map");
			}
			return hash;
		}
		catch (Exception e)
		{
			Debug.LogWarning("[MsgPackUtil] cannot read the data: " + e.Message);
			return null;
		}
	}

	static void Write(ref MessagePackWriter w, object value, int depth)
	{
		if (depth > JsonBaseModule.MaxDepth)
		{
			throw new InvalidOperationException("MessagePack: nesting deeper than " + JsonBaseModule.MaxDepth + " (a cycle?)");
		}
		switch (value)
		{
			case null: w.WriteNil(); return;
			case string s: w.Write(s); return;
			case bool b: w.Write(b); return;
			case int i: w.Write(i); return;
			case long l: w.Write(l); return;
			case short sh: w.Write(sh); return;
			case sbyte sb: w.Write(sb); return;
			case byte by: w.Write(by); return;
			case ushort us: w.Write(us); return;
			case uint ui: w.Write(ui); return;
			case ulong ul: w.Write(ul); return;
			case float f: w.Write(f); return;
			case double d: w.Write(d); return;
			case decimal m: w.Write((double)m); return;
			case char c: w.Write(c.ToString()); return;
			case DateTime date: w.Write(date.ToString(DateUtil.Format)); return;
			case Enum e: w.Write(Convert.ToInt64(e)); return;
			case byte[] bytes: w.Write(new ReadOnlySpan<byte>(bytes)); return;
			case JsonBase obj: Write(ref w, obj.ToHashtable(), depth + 1); return;
		}
		var dict = value as IDictionary;
		if (dict != null)
		{
			w.WriteMapHeader(dict.Count);
			foreach (DictionaryEntry entry in dict)
			{
				Write(ref w, entry.Key, depth + 1);
				Write(ref w, entry.Value, depth + 1);
			}
			return;
		}
		var list = value as IEnumerable;
		if (list != null)
		{
			var items = new List<object>();
			foreach (object item in list)
			{
				items.Add(item);
			}
			w.WriteArrayHeader(items.Count);
			foreach (object item in items)
			{
				Write(ref w, item, depth + 1);
			}
			return;
		}
		w.Write(value.ToString());
	}

	static object Read(ref MessagePackReader r, int depth)
	{
		if (depth > JsonBaseModule.MaxDepth)
		{
			throw new InvalidOperationException("nesting deeper than " + JsonBaseModule.MaxDepth);
		}
		switch (r.NextMessagePackType)
		{
			case MessagePackType.Nil:
				r.ReadNil();
				return null;
			case MessagePackType.Boolean:
				return r.ReadBoolean();
			case MessagePackType.Integer:
				if (r.NextCode == MessagePackCode.UInt64)
				{
					ulong u = r.ReadUInt64();
					return u <= int.MaxValue ? (object)(int)u : u <= long.MaxValue ? (object)(long)u : u;
				}
				long l = r.ReadInt64();
				return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
			case MessagePackType.Float:
				if (r.NextCode == MessagePackCode.Float32)
				{
					return r.ReadSingle();
				}
				return r.ReadDouble();
			case MessagePackType.String:
				return r.ReadString();
			case MessagePackType.Binary:
				ReadOnlySequence<byte>? seq = r.ReadBytes();
				return seq.HasValue ? seq.Value.ToArray() : null;
			case MessagePackType.Array:
			{
				int n = r.ReadArrayHeader();
				var array = new object[n];
				for (int i = 0; i < n; i++)
				{
					array[i] = Read(ref r, depth + 1);
				}
				return array;
			}
			case MessagePackType.Map:
			{
				int n = r.ReadMapHeader();
				var hash = new Hashtable();
				for (int i = 0; i < n; i++)
				{
					object key = Read(ref r, depth + 1);
					object v = Read(ref r, depth + 1);
					if (key != null)
					{
						hash[key] = v;
					}
				}
				return hash;
			}
			default:
				r.Skip();
				return null;
		}
	}
}
