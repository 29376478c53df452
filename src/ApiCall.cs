/*
 * Sends HTTP POST requests through Unity's WWW class and polls them from coroutines until they
 * succeed, fail, stall or are cancelled. Each of the three Call methods builds headers and a body,
 * starts the request, then checks it once per yielded frame. On every outcome the caller's Done
 * delegate gets the request object plus either null or one of the nested exceptions. The cancel
 * flag is shared by every call running on one instance, and each call clears it when it starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Boo.Lang;

/// <summary>
/// The exception is null on success; otherwise it is a CancelException, TimeoutException or
/// WWWException, and the WWW object is disposed as soon as the delegate returns.
/// </summary>
public delegate void Done(WWW www, Exception e);

[Serializable]
public class ApiCall
{
    /// <summary>
    /// This limit is measured from the last change in progress, not from the start of the request.
    /// </summary>
    private readonly TimeSpan TimeOutSpan;

    public ApiCall()
    {
        // Days, hours, minutes, seconds: 2 minutes 30 seconds, or 150 s.
        TimeOutSpan = new TimeSpan(0, 0, 2, 30);
    }

    // 残念ながら通信が開始してしまうとキャンセルを入れる手段がない
    private bool cancel = false;

    /// <summary>
    /// Apiのリクエストキャンセル
    /// </summary>
    /// <remarks>
    /// 残念ながら通信が開始してしまうとキャンセルを入れる手段がない
    /// リクエスト後一定時間以内に処理を返さない場合にキャンセルされる。
    /// </remarks>
    public void Cancel()
    {
        // The flag is only read while a request is unfinished, and the next Call method resets it.
        // A Cancel made before a call starts therefore has no effect.
        this.cancel = true;
    }

    /// <summary>
    /// apiのコール途中処理
    /// 違法処理の際にオブジェクト処理している
    /// </summary>
    /// <param name="www">WWW.</param>
    /// <param name="e">例外</param>
    /// <param name="callback">終了時の戻りコールバック.</param>
    private void Interrept(WWW www, Exception e, Done callback)
    {
        // Throwing e here fills in its stack trace before the callback receives it.
        try
        {
            throw e;
        }
        catch (Exception ex)
        {
            Debug.LogWarning("interrept " + www.GetHashCode());
            callback(www, ex);
            www.Dispose();
        }
    }

    /// <summary>
    /// ApiのJsonによる通信
    /// </summary>
    /// <returns></returns>
    /// <param name="url">URL.</param>
    /// <param name="json">送信文字列.</param>
    /// <param name="callback">終了時のコールバック.</param>
    public IEnumerator CallJson(string url, string json, Done callback)
    {
        var headers = new Hashtable();
        // The JSON string is sent as UTF-8 bytes under a JSON content type.
        headers["Content-Type"] = "application/json";
        var bin = Encoding.UTF8.GetBytes(json);

        // The flag is cleared here so that a Cancel from an earlier request does not stop this
        // one.
        cancel = false;
        var startTime = DateTime.Now;
        var www = new WWW(url, bin, headers);
        // Progress is sampled once per frame. Any change restarts the stall clock, so a slow but
        // moving upload never times out.
        var lastprogress = www.progress;
        var lastprogressTime = startTime;
        while (true)
        {
            // isDone is read once so that every check in this pass sees the same state.
            var isDone = www.isDone;
            // 失敗時はすぐに抜ける
            if (isDone && www.error != null)
            {
                Interrept(www, new WWWException(www.error, url), callback);
                yield break; 
            }
            // 終了判定
            if (!isDone)
            {
                // 前回から更新があれば時間をリセットする
                if (lastprogress != www.progress)
                {
                    lastprogressTime = DateTime.Now;
                    lastprogress = www.progress;
                }
                // キャンセル判定
                if (TimeOutSpan < DateTime.Now - lastprogressTime)
                {
                    // For example, if progress sits at 0.4 for more than 150 s, this fires. The
                    // exception records both the first start time and the current time.
                    Interrept(www, new TimeoutException("タイムアウトが発生しました", url, startTime, DateTime.Now), callback);
                    yield break;
                }
                // Cancel is checked after the timeout, so a stalled request reports a timeout even
                // if Cancel was also called.
                if (cancel == true)
                {
                    Interrept(www, new CancelException("キャンセルされました", url), callback);
                    yield break;
                }
            }
            // 未完了であるか
            if (isDone) break;
            // This waits one frame before polling again. The enumerator must be run as a Unity
            // coroutine.
            yield return null;
        }
        // This is reached only when the request finished with no error. Cancel and timeout are not
        // checked on that pass, so completion wins over both.
        callback(www, null);
        // Once the callback returns, www is disposed, so the callback must read its text or bytes
        // before then.
        www.Dispose();
    }

    /// <summary>
    /// MsgPack通信
    /// </summary>
    /// <returns></returns>
    /// <param name="url">URL.</param>
    /// <param name="mpbin">送信バイナリ</param>
    /// <param name="callback">終了時のコールバック.</param>
    public IEnumerator CallMsgPack(string url, byte[] mpbin, Done callback)
    {
        var headers = new Hashtable();
        headers["Content-Type"] = "application/x-msgpack";
        // The byte array is used as the body without being copied or checked.
        var bin = mpbin;

        cancel = false;
        var startTime = DateTime.Now;
        var www = new WWW(url, bin, headers);
        var lastprogress = www.progress;
        var lastprogressTime = startTime;
        while (true)
        {
            var isDone = www.isDone;
            // 失敗時はすぐに抜ける
            if (isDone && www.error != null)
            {
                Interrept(www, new WWWException(www.error, url), callback);
                yield break;
            }
            // 終了判定
            if (!isDone)
            {
                // 前回から更新があれば時間をリセットする
                if (lastprogress != www.progress)
                {
                    lastprogressTime = DateTime.Now;
                    lastprogress = www.progress;
                }
                // キャンセル判定
                if (TimeOutSpan < DateTime.Now - lastprogressTime)
                {
                    Interrept(www, new TimeoutException("タイムアウトが発生しました", url, startTime, DateTime.Now), callback);
                    yield break;
                }
                if (cancel == true)
                {
                    Interrept(www, new CancelException("キャンセルされました", url), callback);
                    yield break;
                }
            }
            // 未完了であるか
            if (isDone) break;
            yield return null;
        }
        callback(www, null);
        www.Dispose();
    }

    /// <summary>
    /// ApiのJsonによる通信
    /// </summary>
    /// <returns></returns>
    /// <param name="url">URL.</param>
    /// <param name="json">送信文字列.</param>
    /// <param name="callback">終了時のコールバック.</param>
    public IEnumerator Call(string url, string json, Done callback)
    {
        // This method matches CallJson step for step, so a change to one should be made to both.
        var headers = new Hashtable();
        headers["Content-Type"] = "application/json";
        var bin = Encoding.UTF8.GetBytes(json);

        cancel = false;
        var startTime = DateTime.Now;
        var www = new WWW(url, bin, headers);
        var lastprogress = www.progress;
        var lastprogressTime = startTime;
        while (true)
        {
            var isDone = www.isDone;
            // 失敗時はすぐに抜ける
            if (isDone && www.error != null)
            {
                Interrept(www, new WWWException(www.error, url), callback);
                yield break; 
            }
            // 終了判定
            if (!isDone)
            {
                // 前回から更新があれば時間をリセットする
                if (lastprogress != www.progress)
                {
                    lastprogressTime = DateTime.Now;
                    lastprogress = www.progress;
                }
                // キャンセル判定
                if (TimeOutSpan < DateTime.Now - lastprogressTime)
                {
                    Interrept(www, new TimeoutException("タイムアウトが発生しました", url, startTime, DateTime.Now), callback);
                    yield break;
                }
                if (cancel == true)
                {
                    Interrept(www, new CancelException("キャンセルされました", url), callback);
                    yield break;
                }
            }
            // 未完了であるか
            if (isDone) break;
            yield return null;
        }
        callback(www, null);
        www.Dispose();
    }


    /// <summary>
    /// Building this exception logs its message as a Unity warning, and apiName holds the request
    /// URL.
    /// </summary>
    [Serializable]
    public class CancelException : Exception
    {
        public string apiName; 

        public CancelException(string msg, string name) : base(msg)
        {
            var str = msg.ToString();
            Debug.LogWarning(str);
            this.apiName = name;
        }
    }
    /// <summary>
    /// This nested type hides System.TimeoutException inside ApiCall. startTime and endTime give
    /// the whole time the request ran, not only the stall.
    /// </summary>
    [Serializable]
    public class TimeoutException : Exception
    {
        public string apiName;
        public DateTime startTime;
        public DateTime endTime;

        public TimeoutException(string msg, string name, DateTime start, DateTime end) : base(msg)
        {
            Debug.LogWarning(msg.ToString());
            this.startTime = start;
            this.endTime = end;
            this.apiName = name;
        }
    }

    [Serializable]
    public class WWWException : Exception
    {
        public string apiName;

        public WWWException(string msg, string name) : base(msg)      
        {
            Debug.LogWarning(msg.ToString());
            apiName = name;
        }
    }

}
