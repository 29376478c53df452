/*
 * Static lookups over masterRoot, which maps each record type to a table of records keyed by
 * integer id. Single-record reads check both levels and return null on any miss, while GetMaster
 * turns that null into an exception. List reads copy into a typed list, and EachMasters walks that
 * list with an early exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ
/// </summary>
public partial class MasterData
{
	#region api
	/// <summary>
	/// 一覧を取得
	/// </summary>
	public static IEnumerable<Hashtable> ToHashtables(Type root_id)
	{
        // This is a lazy iterator that indexes the root directly, so a type that is not registered
        // fails once enumeration starts rather than yielding nothing.
        foreach (KeyValuePair<int, BasicMasterData> pair in MasterData.masterRoot[root_id])
        {
            yield return JsonBaseModule.ToHashtable(pair.Value);
        }
	}

	/// <summary>
	/// 一件を取得。無ければnull
	/// </summary>
	public static T FindMaster<T>(int id) where T : BasicMasterData
	{
		Dictionary<int, BasicMasterData> table;
		BasicMasterData master;
		// Both lookups must succeed, and the as cast also gives null when the stored record is not
		// a T.
		if (masterRoot.TryGetValue(typeof(T), out table) && table.TryGetValue(id, out master))
		{
			return master as T;
		}
		return null;
	}

	/// <summary>
	/// 一件を取得。無ければMasterNotFoundException
	/// </summary>
	public static T GetMaster<T>(int id) where T : BasicMasterData
	{
		T master = FindMaster<T>(id);
		if (master == null)
		{
			throw new MasterNotFoundException("master not found", id, typeof(T));
		}
		return master;
	}

	/// <summary>
	/// 一覧を取得
	/// </summary>
	public static IEnumerable<T> GetMasters<T>() where T : BasicMasterData
	{
		var l = new List<T>();
		foreach (BasicMasterData master in GetMasters(typeof(T)))
		{
			l.Add((T)master);
		}
		return l;
	}

	/// <summary>
	/// 全件を走査。fがfalseを返したら終了
	/// </summary>
	public static void EachMasters<T>(Func<T, bool> f) where T : BasicMasterData
	{
		foreach (T master in GetMasters<T>())
		{
			// Returning false stops the walk, so the remaining records are never passed to f.
			if (!f(master))
			{
				break;
			}
		}
	}
	#endregion
}
