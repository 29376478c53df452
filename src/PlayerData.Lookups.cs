/*
 * Static read helpers over _data_root, which maps each player data type to records keyed by
 * integer id. FindData checks both levels and returns null on any miss, and both GetData overloads
 * delegate to it without throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーデータ
/// </summary>
public partial class PlayerData
{
	#region api
	/// <summary>
	/// 一覧を取得
	/// </summary>
	public static IEnumerable<Hashtable> ToHashtables(Type root_id)
	{
        foreach (KeyValuePair<int, PlayerDataBase> pair in _data_root[root_id])
        {
            yield return JsonBaseModule.ToHashtable(pair.Value);
        }
	}

    /// <summary>
    /// 全てのデータを取得
    /// </summary>
    public static IEnumerable<Hashtable> AllHashtables(IEnumerable alldata)
    {
        foreach (object item in alldata)
        {
            // The as cast turns any item that is not a Hashtable into a yielded null rather than
            // skipping it.
            yield return item as Hashtable;
        }
    }

	/// <summary>
	/// 一件を取得。無ければnull
	/// </summary>
	public static T FindData<T>(int id) where T : PlayerDataBase
	{
		Dictionary<int, PlayerDataBase> table;
		PlayerDataBase data;
		if (_data_root.TryGetValue(typeof(T), out table) && table.TryGetValue(id, out data))
		{
			return data as T;
		}
		return null;
	}

	public static T GetData<T>() where T : PlayerDataBase
	{
		// The parameterless overload reads the record stored under id 0.
		return FindData<T>(0);
	}

	public static T GetData<T>(int id) where T : PlayerDataBase
	{
		return FindData<T>(id);
	}

	/// <summary>
	/// 全件を走査
	/// </summary>
	public static void EachDatas<T>(Action<T> f) where T : PlayerDataBase
	{
		// There is no early exit here, so f runs for every element.
		foreach (T data in GetDatasToArray<T>())
		{
			f(data);
		}
	}
	#endregion
}
