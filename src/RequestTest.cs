/*
 * Sends the echo/ API request twice on start: with a callback in PatternA, and as a coroutine with
 * a retry in PatternB. TestRequest carries its object-typed test field. SetResponse parses the
 * reply into TestRequestResponse and maps the outcome to a NisekoiRequestStatus. Callback then
 * logs the result: the parsed response on success, the response on a game error, and otherwise the
 * error kind before DefaultErrorHandler. DataManager.Init runs in Start before either pattern
 * sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class RequestTest : MonoBehaviour
{
    public void Start()
    {
        DataManager.Init(BuildConstant.isLocalMode, BuildConstant.isLocalMode);
        // PatternA returns right after issuing its request, so PatternB starts while A may still
        // be pending.
        PatternA();
        StartCoroutine(PatternB());
    }
    /// <summary>
    /// Returns true only for a success that carries a typed response; every failure path logs and
    /// returns false.
    /// </summary>
    public bool Callback(NisekoiRequestBase req)
    {
        Hashtable decoded = null;
        if (req.IsSuccesed)
        {
        UnityEngine.Debug.Log(req.GetType() + ":成功したらしい");

            decoded = JsonBaseModule.ToHashtable(req.NonTypedResponse);
            if (req.NonTypedResponse != null)
            {
                UnityEngine.Debug.Log(("APIレスポンス" + JsonUtil.HashToString(decoded)).ToString());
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
            // Game errors log the response; other failures check each flag on its own, so more
            // than one message may print before DefaultErrorHandler.
            if (req.IsGameError)
            {
                decoded = JsonBaseModule.ToHashtable(req.NonTypedResponse);
                UnityEngine.Debug.LogError(("responseです。" + JsonUtil.HashToString(decoded)).ToString());
            }
            else
            {
                if (req.IsInvalidJsonError)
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
    
    /// <summary>
    /// Innermost level of the payload; PatternA fills it and PatternB leaves it null.
    /// </summary>
    [Serializable]
    public class TestRequestField2 : JsonBase
    {
	    public string layer;
		public string testNull;
		public float testSingle;
    }
	/// <summary>
	/// Payload placed in TestRequest.test; hogehoge3 nests a TestRequestField2.
	/// </summary>
	[Serializable]
	public class TestRequestField : JsonBase
    {
		public int test;
		public string hogehoge;
		public string hogehoge2;
		public TestRequestField2 hogehoge3;
    }
	// レスポンス
	[Serializable]
	public class TestRequestResponse : NisekoiResponseBase
	{
		public TestRequestField test;
	}
	[Serializable]
	public class TestRequest : NisekoiRequestBase
	{
	    /// <summary>
	    /// Set only by SetResponse or SetDebugResponse; null before either runs, or when
	    /// SetResponse could not build it.
	    /// </summary>
	    protected TestRequestResponse buildedResponseObject;
		/// <summary>
		/// Typed as object, so any payload, here a TestRequestField, can be assigned.
		/// </summary>
		public object test;
		public TestRequestResponse Response
		{
			get { return this.buildedResponseObject; }
		}
		public override string ApiName
		{
			get { return "echo/"; }
		}
		/// <summary>
		/// Exposes the typed response through the base type, so Callback can read it without
		/// knowing TestRequest.
		/// </summary>
		public override JsonBase NonTypedResponse
		{
			get
			{
				return this.Response;
			}
		}

        public sealed override void SetResponse(WWWData www, Exception e)
        {
            UnityEngine.Debug.Log("SetResponse " + www.error);
            // Starting value; every branch below overwrites it.
            this.requestStatus = NisekoiRequestStatus.UnknownGameError;
            int status = 200;
            if (String.IsNullOrEmpty(www.error) && e == null)
            {
                this.buildedResponseObject = JsonUtil.BuildFromString<TestRequestResponse>(www.text);
                if (Response == null)
                {
                    requestStatus = NisekoiRequestStatus.InvalidJsonError;
                }
                else
                {
                    // Any non-zero status is logged before mapping, including 200.
                    if (Response.Status != 0)
                    {
                        UnityEngine.Debug.Log("" + Response.Status);
                    }
                    if (Response.Status == 200)
                    {
                        requestStatus = NisekoiRequestStatus.Succesed;
                    }
                    else if (Response == null)
                    {
                        requestStatus = NisekoiRequestStatus.UnknownGameError;
                    }
                    else if (Response.Status == 503)
                    {
                        requestStatus = NisekoiRequestStatus.MaintenanceMode;
                    }
                    else if (Response.Status == 1001 || Response.Status == 1002)
                    {
                        requestStatus = NisekoiRequestStatus.WrongDataVersion;
                    }
                    else if (Response.Status == 1003)
                    {
                        requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
                    }
                    else if (Response.Status == 9000)
                    {
                        requestStatus = NisekoiRequestStatus.WrongClock;
                    }
                    else if (Response.Status == 2001)
                    {
                        // Statuses 2001, 2002 and 2003 all map to DisablePresent.
                        requestStatus = NisekoiRequestStatus.DisablePresent;
                    }
                    else if (Response.Status == 2002)
                    {
                        requestStatus = NisekoiRequestStatus.DisablePresent;
                    }
                    else if (Response.Status == 2003)
                    {
                        requestStatus = NisekoiRequestStatus.DisablePresent;
                    }
                    else if (Response.Status == 5999)
                    {
                        requestStatus = NisekoiRequestStatus.DateLimitOver;
                    }
                    else if (Response.Status == 9999)
                    {
                        requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
                    }
                    else
                    {
                        // Any status not listed, such as 0 or 404, becomes UnknownGameError.
                        requestStatus = NisekoiRequestStatus.UnknownGameError;
                    }
                    UnityEngine.Debug.Log(requestStatus + "");
                }
            }
            else
            {
                // 999 stands for a failure with no HTTP code; the parse below may replace it.
                status = 999;
                // Cancel and timeout are recognised by exception type before the HTTP error path.
                if (e != null && e is ApiCall.CancelException)
                {
                    requestStatus = NisekoiRequestStatus.CancelError;
                }
                else if (e != null && e is ApiCall.TimeoutException)
                {
                    requestStatus = NisekoiRequestStatus.TimeoutError;
                }
                else
                {
                    requestStatus = NisekoiRequestStatus.HttpError;
                    string errorMessage = www.error;
                    //e.g. Cannot resolve destination host
                    //or: 404 Not Found
                    try
                    {
                        var splited = errorMessage.Split(' ');
                        status = int.Parse(splited[0]);
                    }
                    catch (Exception)
                    {
                        //ゲームエラーがないくせに
                        //httpエラーじゃないとき
                        //webviewなどの特殊状況？
                    }
                    UnityEngine.Debug.LogError("API WWW Error, http status " + HttpStatus);
                }
            }
        }

        /// <summary>
        /// Installs a response without a network call; requestStatus is left as it was.
        /// </summary>
        public void SetDebugResponse(TestRequestResponse response)
        {
            UnityEngine.Debug.Log("SetDummyResponse");
            buildedResponseObject = response;
        }
	}

    /// <summary>
    /// Waits for the request, logs it, then calls RetryCall on the same object and logs again; the
    /// second Callback sees the state left by the retry.
    /// </summary>
    public IEnumerator PatternB()
    {
        // echoでリクエストするので、渡すんは文字列じゃなくてフィールドやで
        var field = new TestRequestField();
        field.test = -888800;
        field.hogehoge = "bbbbb";
        field.hogehoge2 = "-----";
        field.hogehoge3 = null;
        var req = new TestRequest();
        req.test = field;
        req.Dump();
        UnityEngine.Debug.Log("B:Start=======================");
        yield return PLServer.Request(req);
        UnityEngine.Debug.Log("B:Finish======================");
        Callback(req);
        UnityEngine.Debug.Log("B:RetryTest===================");
        // 何かの拍子にエラーになったaPIを再度たたくことができる
        yield return req.RetryCall();
        UnityEngine.Debug.Log("B:RetryFinish=================");
        Callback(req);
    }
    
    /// <summary>
    /// The lambda runs when the request completes and casts the base-type argument back to
    /// TestRequest.
    /// </summary>
    public void PatternA()
    {
        // echoでリクエストするので、渡すんは文字列じゃなくてフィールドやで
        var layer = new TestRequestField2();
        layer.layer = "3階層目";
        layer.testNull = null;
        layer.testSingle = 0.5f;
        var field = new TestRequestField();
        field.test = 100;
        field.hogehoge = "aaaa";
        field.hogehoge2 = "ZZZZ";
        field.hogehoge3 = layer;
        var req = new TestRequest();
        req.test = field;
        req.Dump();
        UnityEngine.Debug.Log("A:Start=======================");
        PLServer.Request(req, request => {
            UnityEngine.Debug.Log("A:Finish======================");
            Callback((TestRequest)request);
        });
    }
}
