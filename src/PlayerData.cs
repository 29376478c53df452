/*
 * Keeps every player record in one static table, grouped by record type and then by the integer
 * each record returns from Primary. Records enter through AddData, the SetData family or
 * UpdateData and are read back through the Get and Find methods; all of them share _data_root, and
 * ChangeRootData swaps the whole table at once. Save packs the listed record types with
 * MsgPackUtil under each type's classname, and Load reads such a file back through SetDatas.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;
using System.IO;

[Serializable()]
public partial class PlayerData
{
	[NonSerialized]
	const object[] PLAYER_DATA_SAVE_CLASSES = null;

	[NonSerialized]
	static Dictionary<Type,Dictionary<int,PlayerDataBase>> _data_root = new Dictionary<Type, Dictionary<int, PlayerDataBase>>();

	public static void AddData<T>( T obj ) where T : PlayerDataBase
	{
		if( !_data_root.ContainsKey(typeof(T)) ) _data_root[typeof(T)] = new Dictionary<int, PlayerDataBase>();

		// Dictionary.Add throws on a key already present, so AddData refuses duplicates where the
		// SetData overloads overwrite.
		_data_root[typeof(T)].Add( obj.Primary(), obj );
	}

	public static void RemoveData<T>( T obj ) where T : PlayerDataBase
	{
		RemoveData<T>( obj.Primary() );
	}

	public static void RemoveData<T>( int id ) where T : PlayerDataBase
	{
		// Removing a missing type or id does nothing.
		if( _data_root.ContainsKey(typeof(T)) && _data_root[typeof(T)].ContainsKey( id ) ) _data_root[typeof(T)].Remove( id );
	}


	public static void SetData<T>( Hashtable hash ) where T : PlayerDataBase
	{
		SetData (typeof(T), hash);
	}

	public static void SetData(Type T, Hashtable hash)
	{
		// T needs a public parameterless constructor; the record is filled from the hash before
		// Primary is read, so the key comes from the parsed data.
		PlayerDataBase data = System.Activator.CreateInstance (T) as PlayerDataBase;
		JsonBaseModule.BuildFromJsonHash(data, hash);

		if (!_data_root.ContainsKey (T)) {
			_data_root [T] = new Dictionary<int, PlayerDataBase> ();
		}

		_data_root [T][data.Primary()] = data;
	}

	public static void SetData<T>(T obj) where T:PlayerDataBase{
		if (!_data_root.ContainsKey (typeof(T)))
			_data_root [typeof(T)] = new Dictionary<int, PlayerDataBase> ();

		_data_root [typeof(T)][obj.Primary()] = obj;
	}

	public static void SetDatas(Type T, Hashtable[] hashs)
	{
		Debug.Log ("[PlayerData:"+T+"]SetDatas num = " + hashs.Length + "\n");
		foreach (Hashtable hash in hashs) {
			SetData (T, hash);
		}
	}

	public static void SetDatas<T>(T[] objects) where T : PlayerDataBase{
		Debug.Log ("[PlayerData:"+typeof(T)+"]SetDatas num = " + objects.Length + "\n");
		foreach (T obj in objects)
			SetData<T> (obj);
	}

	public static void SetDatasDictionary(Type T, Dictionary<int,PlayerDataBase> datas)
	{
		Debug.Log ("[PlayerData:"+T+"]SetDatasDictionary num = " + datas.Count + "\n");
		// Replaces the whole table for this type with the caller's dictionary object, so later
		// changes through either reference show in both.
		_data_root [T] = datas;
	}

    public static T FindData<T>() where T : PlayerDataBase
    {
        return FindData<T>(0);
    }

	public static Dictionary<int, PlayerDataBase> GetDatas<T>() where T : PlayerDataBase
	{
		if (!_data_root.ContainsKey (typeof(T)))
			return new Dictionary<int, PlayerDataBase>();
		// Returns the stored dictionary itself, so edits to it change the table; a missing type
		// gives a new empty one instead.
		return _data_root[typeof(T)] as Dictionary<int, PlayerDataBase>;
	}

	public static T[] GetDatasToArray<T>() where T:PlayerDataBase
	{
		if (!_data_root.ContainsKey (typeof(T)))
			return new T[0];
		Dictionary<int, PlayerDataBase> dictionary = _data_root[typeof(T)];
		T[] array = new T[dictionary.Count];
		int num = 0;
		foreach (KeyValuePair<int, PlayerDataBase> keyValuePair in dictionary)
		{
			// The cast throws InvalidCastException if an entry stored under T is not a T.
			array[num] = (T)keyValuePair.Value;
			num++;
		}
		return array;
	}

	public static Dictionary<int, PlayerDataBase> FindDatas<T>() where T : PlayerDataBase
    {
        // Unlike GetDatas, a type never stored gives null here rather than an empty dictionary.
        if (!_data_root.ContainsKey(typeof(T)))
            return null;
        return _data_root[typeof(T)] as Dictionary<int, PlayerDataBase>;
    }
	
	static Hashtable[] GetDictionaryArray( Type type )
	{
		Debug.Log("[PlayerData] get playerdata for save " + type + "\n");
		if (!_data_root.ContainsKey(type))
		{
			return new Hashtable[0];
		}
		return (Hashtable[])Boo.Lang.Builtins.array(typeof(Hashtable), _data_root[type].Values);
	}
	
	static Hashtable[] GetDictionaryArray(Hashtable dict, string key)
	{
		if (dict.ContainsKey(key))
		{
			Debug.Log(string.Empty + dict[key]);
			object obj2 = dict[key];
			// Expects an object array under the key; a missing key gives an empty array.
			object[] array = obj2 as object[];
			return (Hashtable[])Boo.Lang.Builtins.array(typeof(Hashtable), array);
		}
		return new Hashtable[0];
	}
	
	static string GetClassName( Type cls )
	{
		// The name comes from a freshly constructed instance, so each saved type needs a public
		// parameterless constructor.
		string text = (Activator.CreateInstance(cls, new object[0]) as PlayerDataBase).classname;
		Debug.Log(text.ToString());
		return (Activator.CreateInstance(cls, new object[0]
		                                 ) as PlayerDataBase).classname;
	}

	//Save
	public static void Save(string path)
	{
		if (PlayerData.PLAYER_DATA_SAVE_CLASSES == null)
		{
			return;
		}
		Hashtable value = new Hashtable();
		Type type;
		int i = 0;
		object[] saveClasses = PlayerData.PLAYER_DATA_SAVE_CLASSES;
		int j = saveClasses.Length;
		while (i < j)
		{
			type = (saveClasses[i] as Type);
			string classname = PlayerData.GetClassName( type );
			// Each type's records are stored under its classname; Load must look them up under
			// that same name.
			value[classname] = PlayerData.GetDictionaryArray((Type)PlayerData.PLAYER_DATA_SAVE_CLASSES[i]);
			i++;
		}
		byte[] aPack =  MsgPackUtil.Pack(value);

		System.IO.File.WriteAllBytes(path,aPack);
	}
	
	//Load
	public static bool Load(string path)
	{
		if (PlayerData.PLAYER_DATA_SAVE_CLASSES == null)
		{
			PlayerData._data_root = new Dictionary<Type, Dictionary<int, PlayerDataBase>>();
			return false;
		}

		if (System.IO.File.Exists (path)) {
			byte[] data = System.IO.File.ReadAllBytes(path);
			
			Hashtable hash = MsgPackUtil.Unpack(data);
			if(hash != null)
			{
				Type type;
				int i = 0;
				object[] saveClasses = PlayerData.PLAYER_DATA_SAVE_CLASSES;
				int j = saveClasses.Length;
				while (i < j)
				{
					type = (saveClasses[i] as Type);
					string classname = PlayerData.GetClassName( type );
					// SetDatas overwrites records with matching primary keys but leaves others
					// already in the table.
					PlayerData.SetDatas(type, PlayerData.GetDictionaryArray(hash, (string)classname));
					i++;
				}
				return true;
			}
		}
		// False when the file is missing or MsgPackUtil returns null.
		return false;
	}
	
	public static void UpdateData<T>( PlayerDataBase src ) where T : PlayerDataBase
	{
		int primary = src.Primary();
		// Looks up the target record by the source's primary key; when none exists, a new T is
		// filled and added only after copying.
		T dst = PlayerData.FindData<T>( primary );

		bool isNew = false;

		if( dst == null )
		{
			dst = System.Activator.CreateInstance( typeof(T) ) as T;
			Debug.Log( "PlayerData UpdateData CreateObject: " + dst.GetType().ToString() );
			isNew = true;
		}

		PlayerData.UpdateToData( src.GetType(), typeof(T), src, dst );

		if( isNew ) PlayerData.SetData<T>( dst );
	}
	
	public static void UpdateToData( Type src_type, Type dst_type, object src, object dst )
	{
		FieldInfo[] fields = src_type.GetFields(BindingFlags.Instance | BindingFlags.Public);
		
		foreach (FieldInfo fLocal in fields) {
			string name = fLocal.Name;
			FieldInfo f = dst_type.GetField(name);
			
			object valueSrc = fLocal.GetValue( src );
			
			if( valueSrc != null )
			{
				string msg = "Wrong!";
				// Every public field of the source that holds a value must exist on the target
				// under the same name, or f is null and this line throws.
				if( !( name == f.Name ) ) throw new AssertionFailedException ( msg );
				Debug.Log("UpdateDo " + dst_type.ToString() + "." + name + "=" + valueSrc.ToString());
				// A value type such as DateTime is never null, so it is always copied; an int?
				// holding 2 boxes to int and sets an int field.
				f.SetValue( dst, valueSrc );
			}
		}
	}

	public static Dictionary<Type ,Dictionary<int,PlayerDataBase>> ChangeRootData( Dictionary<Type ,Dictionary<int,PlayerDataBase>> newData ){
		// Returns the previous table so a caller can put it back later with another ChangeRootData
		// call.
		Dictionary<Type ,Dictionary<int,PlayerDataBase>> result = _data_root;
		_data_root = newData;
		return result;

	}
}
