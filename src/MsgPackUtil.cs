using System;
using System.Buffers;
using System.Collections;
using MessagePack;
using UnityEngine;

/// <summary>
/// Hashtables ↔ MessagePack bytes (the game's save files), on the MessagePack package's reader and
/// writer. Read back, maps are Hashtables, arrays object[], integers boxed int (long when larger),
/// floats float or double.
/// </summary>
public static class MsgPackUtil
{
	/// <summary>
	/// The bytes of hash, as JsonBaseModule.ToHashtable gives it: values may be Hashtables, arrays
	/// and ArrayLists, int, uint, float, double, bools, strings and null.
	/// </summary>
	public static byte[] Pack(Hashtable hash)
	{
		var buffer = new ArrayBufferWriter<byte>();
		var writer = new MessagePackWriter(buffer);
		Write(ref writer, hash);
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

	static void Write(ref MessagePackWriter w, object value)
	{
		if (value == null)
		{
			w.WriteNil();
		}
		else if (value is string)
		{
			w.Write((string)value);
		}
		else if (value is bool)
		{
			w.Write((bool)value);
		}
		else if (value is int)
		{
			w.Write((int)value);
		}
		else if (value is uint)
		{
			w.Write((uint)value);
		}
		else if (value is float)
		{
			w.Write((float)value);
		}
		else if (value is double)
		{
			w.Write((double)value);
		}
		else if (value is IDictionary)
		{
			var dict = (IDictionary)value;
			w.WriteMapHeader(dict.Count);
			foreach (DictionaryEntry entry in dict)
			{
				Write(ref w, entry.Key);
				Write(ref w, entry.Value);
			}
		}
		else
		{
			var list = (IList)value;
			w.WriteArrayHeader(list.Count);
			foreach (object item in list)
			{
				Write(ref w, item);
			}
		}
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
