using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターデータ
/// </summary>
[System.Serializable]
public partial class MasterData
{
	#region api
	/// <summary>
	/// 一覧を取得
	/// </summary>
	public static IEnumerable<Hashtable> ToHashtables(int root_id)
	{
        // The indexer on the root table is used directly, so a root_id with no entry fails on the
        // first enumeration rather than yielding an empty sequence.
        foreach (KeyValuePair<int, BasicMasterData> pair in MasterData.masterRoot[root_id])
        {
            yield return JsonBaseModule.ToHashtable(pair.Value);
        }
	}
	#endregion
}
