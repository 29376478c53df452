/*
 * Keeps a process-wide set of favorited condition IDs as keys of a static Hashtable, where each
 * stored value is just 1. SetFavo adds or removes an ID and rewrites the whole table to a MsgPack
 * file only when membership actually changes. Load replaces the table from that file when it
 * exists, so it must run before GetFavo can report saved favorites.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class CostumeFavorite
{
	[NonSerialized]
	static CostumeFavorite	_instance;

	public static CostumeFavorite	instance {
		get { return GetInstance(); }
	}

	public static CostumeFavorite	GetInstance()
	{
		if( _instance == null ) _instance = new CostumeFavorite();
		return _instance;
	}

	public static string	GetFileName()
	{
		return Constant.AssetSavePath + "CostumeFavorite.bytes";
	}

	[NonSerialized]
	static Hashtable	favohash = new Hashtable();

	public static bool	GetFavo( int conditionID )
	{
		return favohash.ContainsKey( conditionID );
	}

	public static void	SetFavo( int conditionID, bool favo )
	{
		if (favo) SetFavoOn( conditionID );
		else      SetFavoOff( conditionID );
	}

	static void	SetFavoOn( int conditionID )
	{
		if (!favohash.ContainsKey( conditionID )) {
			favohash.Add( conditionID, 1 );
			Save();
		}
	}

	static void	SetFavoOff( int conditionID )
	{
		if (favohash.ContainsKey( conditionID )) {
			favohash.Remove( conditionID );
			Save();
		}
	}

	public static void	Save()
	{
		byte[] bytes = MsgPackUtil.Pack( favohash );
		System.IO.File.WriteAllBytes( GetFileName(), bytes );
	}

	public static void	Load()
	{
		string path = GetFileName();
		if (System.IO.File.Exists( path )) {
			byte[] bytes = System.IO.File.ReadAllBytes( path );
			Hashtable favo = MsgPackUtil.Unpack( bytes );
			// A failed unpack keeps the current table rather than clearing it.
			if (favo != null) favohash = favo;
		}
	}
}
