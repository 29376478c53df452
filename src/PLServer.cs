/*
 * Sends API requests through one hidden GameObject that holds either a remote or a local PLServer
 * component, chosen by RemoteMode. Request forwards to the current component's RequestInternal.
 * The remote variant wraps each request in a coroutine that sets and logs the parameters, starts
 * the transport routine, and waits until the response callback marks it handled. With the queue
 * enabled, each wrapped coroutine is enqueued and started only at the queue head, so requests run
 * one at a time in submission order. RetryCall stores that same start logic on the request, and
 * WWWData copies either the text and bytes or the error out of a WWW response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

/// <summary>
/// 汎用呼び出し
/// 
/// public class RequestXxx : RequestBase
/// {
///		public RequestXxx()
///		{
///			Parameter = new RequestParametaXxx();
///		}
/// }
/// 
/// RequestXxx req = new RequestXxx();
/// req.Parameter.xxxx = xxxx;
/// 
/// Result = null;
/// yield return StartCoroutine(
///	PLServer.Request(req, (x) => { Result = (ResultXxx)x; } )
/// );
/// </summary>
public abstract partial class PLServer : MonoBehaviour {
    static PLServer instance = null;
    static GameObject holder;

    // 同時にリクエストし過ぎるとWebGLが返信をミスってエラーになったりする
    static protected bool ENABLE_QUEUE = true;

    protected int currentRequestNum = 0;
    protected int totalReqestNum = 0;

    /// <summary>
    /// リクエストのキュー
    /// </summary>
    protected Queue<IEnumerator> queue = ENABLE_QUEUE ? new Queue<IEnumerator>() : null;

    private static bool remoteMode = true;
    static public bool RemoteMode
    {
        get { return remoteMode; }
        set
        {
            // Assigning the current value does nothing, so the component is swapped only on a real
            // change.
            if (remoteMode != value)
            {
                remoteMode = value;
                RebuildInstance();
            }
        }
    }

    static public int CurrentRequestNum { get { return Instance.currentRequestNum; } }
    static public int TotalReqestNum { get { return Instance.totalReqestNum; } }

    /// <summary>
    /// Creates the holder once, removes any existing server component, then adds the variant
    /// matching remoteMode and renames the holder after it.
    /// </summary>
    static void RebuildInstance()
    {
        if (holder == null)
        {
            Debug.Log("Create PLServer Holder");

            holder = new GameObject();
            holder.name = "" + typeof(PLServer);
        }

        // Unity's bool conversion treats a destroyed component as absent, so only a live instance
        // is destroyed.
        if (instance)
        {
            Debug.LogError("Destroy " + instance.GetType());
            GameObject.Destroy(instance);
        }

        if (remoteMode)
        {
            instance = (PLServer)holder.AddComponent<PLServerRemote>();
            holder.name = "" + instance.GetType();
        }
        else
        {
            instance = (PLServer)holder.AddComponent<PLServerLocal>();
            holder.name = "" + instance.GetType();
        }
    }

    protected static PLServer Instance
    {
        get
        {
            if (instance == null)
                RebuildInstance();

            return instance;
        }
    }

    static public YieldInstruction Request(RequestBase req)
    {
        return Request(req, null);
    }

    static public YieldInstruction Request(RequestBase req, ReqCallback cb)
    {
        return Instance.RequestInternal(req, cb);
    }

    protected abstract YieldInstruction RequestInternal(RequestBase req, ReqCallback cb);

    /// <summary>
    /// The snapshot number is logged with the URL so this response line can be paired with the
    /// earlier parameter line for the same call.
    /// </summary>
    protected void SetResponse(RequestBase req, WWWData www, Exception e, int totalReqestNumSnapshot)
    {
        if (string.IsNullOrEmpty(www.error))
        {
            string str = "Call(" + totalReqestNumSnapshot + ") " + req.Url + "\n" +
                "resp = " + www.text;
            Debug.Log(str);
        }
        else
        {
            string str = "Call(" + totalReqestNumSnapshot + ") " + req.Url + "\n" +
                "resp = " + www.error;

            Debug.LogError(str);
        }

        req.SetResponse(www, e);
    }

    protected YieldInstruction RequestInternalDefault(RequestBase req, ReqCallback cb, DefaultProcessRequestType processRequest)
    {
        string url = req.Url;

        Func<IEnumerator> f = () => ProcessRequestRoutine(req, cb, processRequest, url);
        
        if (ENABLE_QUEUE)
        {
            // Each invocation builds a fresh enumerator from f, enqueues it, and starts a waiter.
            // The returned coroutine finishes only after that request has been handled.
            req.RetryCall = () =>
            {
                IEnumerator re = f();

                queue.Enqueue(re);

                Func<IEnumerator> g = () => WaitForTurnRoutine(re);

                return StartCoroutine(g());
            };

            return req.RetryCall();
        }
        else
        {
            req.RetryCall = () =>
            {
                return StartCoroutine(f());
            };

            return StartCoroutine(f());
        }
    }

    IEnumerator ProcessRequestRoutine(RequestBase req, ReqCallback cb, DefaultProcessRequestType processRequest, string url)
    {
        currentRequestNum++;
        totalReqestNum++;

        // Captured so the logs keep this call's number even when later requests increment the
        // total, e.g. the third request logs Call(3) throughout.
        int totalReqestNumSnapshot = totalReqestNum;

        bool handled = false;

        // Runs when the transport reports back. It stores the response on the request, lowers the
        // in-flight count, invokes the caller's callback, and then releases the wait loop below.
        ResCallback callback = (WWWData www, Exception e) =>
        {
            SetResponse(req, www, e, totalReqestNumSnapshot);

            currentRequestNum--;

            if (cb != null)
                cb(req);

            handled = true;
        };

        // Parameters are filled in and logged one frame after the routine starts.
        yield return null;

        req.SetEssentialParameters();
        string str2 = "Call(" + totalReqestNumSnapshot + ") " + url + "\n" +
            "param= " + JsonBaseModule.ToEscapedJson(req);
        Debug.Log(str2);


        IEnumerator re =
        (IEnumerator)processRequest(req, callback);

        // The transport runs as its own coroutine. This loop keeps the wrapper alive until the
        // callback fires, which is what the queue waiter and the caller's yield wait on.
        StartCoroutine(re);

        while (!handled)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Polls once per frame until this enumerator reaches the head. It dequeues only after the head
    /// finishes, so the next waiter stays blocked until then.
    /// </summary>
    IEnumerator WaitForTurnRoutine(IEnumerator re)
    {
        // 順番が来るまで待つ
        while (queue.Peek() != re)
            yield return null;

        yield return StartCoroutine(queue.Peek());

        queue.Dequeue();
    }

}

public class PLServerRemote : PLServer
{
    protected override YieldInstruction RequestInternal(RequestBase req, ReqCallback cb)
    {
        return RequestInternalDefault(req, cb, Call);
    }

    /// <summary>
    /// Posts the request serialized as escaped JSON to its URL and converts the raw WWW result to
    /// WWWData before passing it to the handler.
    /// </summary>
    IEnumerator Call(RequestBase req, DefaultCallHandlerType handler)
    {
        return new ApiCall().Call(req.Url, JsonBaseModule.ToEscapedJson(req), 
            (WWW www, Exception e) =>
            {
                handler(WWWData.FromMakeWWW(www), e);
            }
            );
    }
}


public abstract class RequestBase : JsonBase
{
    public abstract string BaseUrl { get; }

    /// <summary>
    /// A plain concatenation, so BaseUrl must carry any separator needed before ApiName.
    /// </summary>
    public string Url { get { return BaseUrl + ApiName; } }

    public abstract string ApiName { get; }

    public abstract void SetEssentialParameters();

    private ReqRetryCallback retryCall;

    public void Dump()
    {
        Debug.Log(GetType() + " : " + JsonBaseModule.ToJson(this));
    }

    public ReqRetryCallback RetryCall
    {
        get { return retryCall; }
        set { retryCall = value; }
    }

    public abstract void SetResponse(WWWData www, Exception e);
}

public class WWWData
{
    public string text;
    public string error;
    public byte[] bytes;

    /// <summary>
    /// A null WWW gives null. On error only the error field is set, and text and bytes stay null.
    /// </summary>
    public static WWWData FromMakeWWW(WWW www)
    {
        WWWData ret = null;
        if (null != www)
        {
            ret = new WWWData();
            if (string.IsNullOrEmpty(www.error))
            {
                ret.text = www.text;
                ret.bytes = www.bytes;
            }
            else
            {
                ret.error = www.error;
            }
        }
        return ret;
    }

}
