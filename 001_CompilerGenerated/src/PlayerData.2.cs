using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーデータ
/// </summary>
[System.Serializable]
public partial class PlayerData
{
	#region api
	/// <summary>
	/// 一覧を取得
	/// </summary>
	public static IEnumerable<Hashtable> ToHashtables(int root_id)
	{
        // Enumeration is deferred, so a missing root_id only surfaces when the caller starts
        // iterating.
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
            // The "as" cast yields null for any item that is not a Hashtable instead of throwing,
            // so callers must expect null entries.
            yield return item as Hashtable;
        }
    }
	#endregion
}
