/*
 * Round-trips JSON on start. A Hashtable with array, nested-object, null and "Piyo" entries is
 * encoded with MiniJSON, decoded, built into TestDataRoot with JsonUtil.Build, and logged. It then
 * sets nullable to 1 and repeats the trip from the typed object through ToHashtable, so the int?
 * field is logged both null and set.
 */
using System;
using System.Collections;
using System.Runtime;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class JsonUtilTest : MonoBehaviour
{
	[Serializable]
	public class TestData : JsonBase
	{
		public int val;
	}
	[Serializable]
	public class TestDataRoot : JsonBase
	{
		public TestData[] objects;
		public int[] arr;
		public int? nullable;
		[JsonOption]
		public bool hogehoge;
		public bool hogehoge2;
		[JsonName("Piyo")]
		public bool hogehoge3;
		[JsonIgnore]
		public bool ZZZZZZZZZZZZZZZZZZZZZZ;
	}
	public void Start()
	{
		var hash = new Hashtable();
		hash["arr"] = new [] { 0, 1, 2, 3 };
		// The first val is 1000.1f though the field is an int; "Piyo" matches the JsonName on
		// hogehoge3, and hogehoge and hogehoge2 have no key.
		hash["objects"] = new [] {
			new Boo.Lang.Hash { { "val", 1000.1f } },
			new Boo.Lang.Hash { { "val", -100 } },
			new Boo.Lang.Hash { { "val", 200 } },
			new Boo.Lang.Hash { { "val", 100 } },
		};
		hash["nullable"] = null;
		hash["Piyo"] = true;
		string json = MiniJSON.jsonEncode(hash);

		// 読み込み
		var decoded = MiniJSON.jsonDecode(json) as Hashtable;
		UnityEngine.Debug.Log(string.Empty + decoded["nullable"]);
		var testData = JsonUtil.Build<TestDataRoot>(decoded);
		UnityEngine.Debug.Log(JsonBaseModule.ToJson(testData));

		// nullにnull以外の値を入れたとき

		testData.nullable = 1;
		json = MiniJSON.jsonEncode(JsonBaseModule.ToHashtable(testData));
		
		decoded = (Hashtable)MiniJSON.jsonDecode(json);
		UnityEngine.Debug.Log(string.Empty + decoded["nullable"]);
		testData = JsonUtil.Build<TestDataRoot>(decoded);
		UnityEngine.Debug.Log(JsonBaseModule.ToJson(testData));
	}
}
