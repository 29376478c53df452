/*
 * Emulates the game server in-process. RequestInternal passes each request to ProcessRequestRoot,
 * which uses reflection to find a ProcessRequest overload taking the request's runtime type and
 * the handler type. If no overload is found, the handler gets a WWWData error starting with "404";
 * exceptions thrown while invoking or iterating the overload become "500" errors. Each
 * ProcessRequest overload builds its response, calls the handler at once and returns null.
 * LocalEmulateUser supplies a fixed emulated player and heroine, created lazily.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using Boo.Lang.Runtime;

[System.Serializable]
public class PLServerLocal : PLServer {
	public PLServerLocal(){}
	#region ProcessRequest

	/// <summary>
	/// Reached only through reflection. Builds the init-game response from the emulated user and
	/// heroine and four master tables loaded from CSV resources under "dummy/". It passes the JSON
	/// to the handler synchronously and returns null, so the root has nothing to iterate.
	/// </summary>
	protected System.Collections.IEnumerator ProcessRequest(ApiInitGame req, PLServer.DefaultCallHandlerType handler) { 
PLServerLocal self_ = this;{
		var res = new WWWData();
		var response = new ApiInitGame.SvResponse();		
		response.PlayerData = LocalEmulateUser.CurrentUser;
		response.HeroinData = new HeroinData[] {
			LocalEmulateUser.CurrentHeroin
		};
		response.HeroinMaster = self_.LoadMaster<HeroinMaster>("dummy/heroin_master");
		response.HeroinCostumeMaster = self_.LoadMaster<HeroinCostumeMaster>("dummy/heroin_costume_master");
		response.HeroinVoiceMaster = self_.LoadMaster<HeroinVoiceMaster>("dummy/heroin_voice_master");
		response.ItemMaster = self_.LoadMaster<ItemMaster>("dummy/item_master");
		
		var rs = self_.MakeResponse("OK", JsonBaseModule.ToHashtable(response));
		res.text = JsonBaseModule.ToJson(rs);		
		handler(res, null);
		
	}
return null; }


	/// <summary>
	/// Creates one T per CSV row in table order, filled through BuildFromJsonHash; an empty table
	/// gives an empty array. T needs a public parameterless constructor because Activator creates
	/// it.
	/// </summary>
	private T[] LoadMaster<T>(string path) where T : BasicMasterData
	{
		var table = CsvUtil.LoadFromResource(path);
		T[] list = System.Array.CreateInstance(typeof(T), table.Length) as T[];
		for (int d = 0; d < table.Length; d++) {
			var obj = System.Activator.CreateInstance(typeof(T)) as BasicMasterData;
			JsonBaseModule.BuildFromJsonHash(obj, table[d]);
			list[d] = (obj as T);
		}
		return list;
	}


	/// <summary>
	/// Echoes the request's own fields back as the response payload.
	/// </summary>
	protected System.Collections.IEnumerator ProcessRequest(RequestTest.TestRequest req, PLServer.DefaultCallHandlerType handler) { 
PLServerLocal self_ = this;{
		var res = new WWWData();
		var rs = self_.MakeResponse("OK", JsonBaseModule.ToHashtable(req));
		res.text = JsonBaseModule.ToJson(rs);
		
		handler(res, null);
	}
return null; }

	#endregion


	protected override UnityEngine.YieldInstruction RequestInternal(RequestBase req, ReqCallback cb) { 
// Uses the default request path with ProcessRequestRoot as the emulated processing step.
PLServerLocal self_ = this;return self_.RequestInternalDefault(req, cb, ProcessRequestRoot); }

	private NisekoiResponseBase MakeResponse(string status, System.Collections.Hashtable response) { 
		var res = new NisekoiResponseBase();
		throw new Boo.Lang.Runtime.AssertionFailedException("まだメンテ中");

		return res; }



	private System.Collections.IEnumerator ProcessRequestRoot(RequestBase req, PLServer.DefaultCallHandlerType handler)
	{
		// Defers dispatch by one step, so the handler never runs inside the call that starts this
		// coroutine.
		yield return null;

		var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		// Searches instance methods of any visibility, including private overloads in this class.
		var method = GetType().GetMethod("ProcessRequest", flags, null, new System.Type[] { req.GetType(), typeof(PLServer.DefaultCallHandlerType) }, null);

		if (method == null) {
			var res = new WWWData();
			res.error = "404 notimplemented emulate function : " + req.GetType();
			handler(res, null);
			yield break;
		}

		System.Collections.IEnumerator inner = null;
		// Exceptions from a failing overload come out of Invoke and are reported to the handler as
		// a "500" error instead of being rethrown.
		try {
			inner = method.Invoke(this, new object[] { req, handler }) as System.Collections.IEnumerator;
		}
		catch (System.Exception ex) {
			UnityEngine.Debug.LogError(ex.ToString());
			var res = new WWWData();
			res.error = "500 internalserver error: " + ex;
			handler(res, null);
			yield break;
		}

		// C# forbids yield return inside a try block that has a catch clause. The enumerator is
		// therefore stepped by hand, with only MoveNext guarded. A null result, which every
		// overload here returns, ends the loop at once.
		while (inner != null) {
			bool hasNext;
			try {
				hasNext = inner.MoveNext();
			}
			catch (System.Exception ex) {
				UnityEngine.Debug.LogError(ex.ToString());
				var res = new WWWData();
				res.error = "500 internalserver error: " + ex;
				handler(res, null);
				yield break;
			}
			if (!hasNext)
				yield break;
			yield return inner.Current;
		}
	}
}


[System.Serializable]
internal class LocalEmulateUser {
	/// <summary>
	/// Fixed identity used for every emulated request.
	/// </summary>
	[System.NonSerialized]
	public const string DeviceId = "EMULATOR";

	[System.NonSerialized]
	public const int PlayerId = 1;

	[System.NonSerialized]
	public const string PlatformType = "iOS";

	[System.NonSerialized]
	static UserData userData;

	[System.NonSerialized]
	static HeroinData heroinData;

	public LocalEmulateUser(){
	}
	/// <summary>
	/// Created on first access and then shared, so changes made to it persist for later emulated
	/// requests.
	/// </summary>
	public static UserData CurrentUser {
		get {
			if ((userData == null))
			{
				userData = new UserData() ;
				userData.player_id = LocalEmulateUser.PlayerId;
				userData.device_id = LocalEmulateUser.DeviceId;
			}
			return userData;
		}
	}

	/// <summary>
	/// Created once with level 1, heroine master ID 1 and fixed starting values, and shared the
	/// same way as CurrentUser.
	/// </summary>
	public static HeroinData CurrentHeroin {
		get {
			if ((heroinData == null))
			{
				heroinData = new HeroinData() ;
				heroinData.heroin_master_id = 1;
				heroinData.lv = 1;
				heroinData.friendship_value = 0;
				heroinData.fureai_value = 10;
				heroinData.action_value = 10;
				heroinData.move_value = 0;
				heroinData.study_value = 0;
				heroinData.girls_value = 0;
				heroinData.mood_type = 1;
				heroinData.fureai_count = 0;
			}
			return heroinData;
		}
	}
}
