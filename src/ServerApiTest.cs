/*
 * Runs two server calls in order against a test save file. Start loads PlayerDataTest.bytes. CoRun
 * then runs the ApiInitGame call, stores PlayerData and HeroinData from the reply and saves them,
 * then sends ApiDoTouch for the current heroin, and finally deletes the file. A failed check
 * throws AssertionFailedException, which stops the coroutine before the delete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime;
using System.Diagnostics;
using UnityEngine;
using JsonAccessor = System.Collections.Hashtable;

[Serializable]
public class ServerApiTest : MonoBehaviour
{
    public void Start()
    {
        PlayerData.Load(Constant.AssetSavePath + "PlayerDataTest.bytes");
        DataManager.Init(BuildConstant.isLocalMode, BuildConstant.isLocalMode);
        ExtensionsModule.StartCoroutine(this, CoRun);
    }

    IEnumerator CoRun()
    {
        // Each test is awaited in turn, so DoTouchTest runs only after InitGameTest has stored and
        // saved its data.
        yield return StartCoroutine(InitGameTest());
        yield return StartCoroutine(DoTouchTest());
        // Reached only when both tests finished without throwing.
        System.IO.File.Delete(Constant.AssetSavePath + "PlayerDataTest.bytes");
    }

    /// <summary>
    /// Same logging as RequestTest.Callback; true only for a success with a typed response.
    /// </summary>
    public bool Callback(NisekoiRequestBase req)
    {
        Hashtable hash = null;
        if (req.IsSuccesed)
        {
        UnityEngine.Debug.Log(req.GetType() + ":成功したらしい");

            hash = JsonBaseModule.ToHashtable(req.NonTypedResponse);
            if (req.NonTypedResponse != null)
            {
                UnityEngine.Debug.Log(("APIレスポンス" + JsonUtil.HashToString(hash)).ToString());
                return true;
            }
            else
            {
                UnityEngine.Debug.LogError("成功だけど、API固有responseないね");
            }
            return false;
        }
        else
        {
            UnityEngine.Debug.LogError(req.GetType() + ":失敗したらしい");
            if (req.IsGameError)
            {
                hash = JsonBaseModule.ToHashtable(req.NonTypedResponse);
                UnityEngine.Debug.LogError(("responseです。" + JsonUtil.HashToString(hash)).ToString());
            }
            else
            {
                if(req.IsInvalidJsonError)
                {
                    UnityEngine.Debug.LogError("Received broken json !!");
                }
                if (req.IsCanceled)
                {
                    UnityEngine.Debug.LogError("API is Canceled");
                }
                if (req.IsTimeout)
                {
                    UnityEngine.Debug.LogError("Timeout.");
                }
                req.DefaultErrorHandler();
            }
        }
        return false;
    }
	                
	public IEnumerator InitGameTest()
	{
		var req = new ApiInitGame();
		yield return PLServer.Request(req);
		
		// A failed request, or one with no typed response, stops the test here, before any data is
		// stored.
		if (!Callback(req)) throw new Boo.Lang.Runtime.AssertionFailedException("Callback(req)");
		if (req.Response.PlayerData == null) throw new Boo.Lang.Runtime.AssertionFailedException("req.Response.PlayerData != null");
		if (req.Response.HeroinData == null) throw new Boo.Lang.Runtime.AssertionFailedException("req.Response.HeroinData != null");
		
        // Writes the checked response into PlayerData and saves it to the same path Start loaded
        // from.
        PlayerData.SetData(req.Response.PlayerData);
	    PlayerData.SetDatas(req.Response.HeroinData);
	    PlayerData.Save(Constant.AssetSavePath + "PlayerDataTest.bytes");
	}
	public IEnumerator DoTouchTest()
	{
		var req = new ApiDoTouch();
		// The id comes from the player's current heroin, read after InitGameTest has stored the
		// init data.
		req.HeroinMasterId = Player.GetInstance().current_heroin.heroin_master_id;
		yield return PLServer.Request(req);
		if (!Callback(req)) throw new Boo.Lang.Runtime.AssertionFailedException("Callback(req)");
	}
}
