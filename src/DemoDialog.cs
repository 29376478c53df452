/*
 * A single two-button dialog shared by all callers. The first use of Instance loads the prefab
 * from Resources, creates it inactive, and places it under a fixed UI path if that object exists.
 * Open sets the text, routes the buttons to OnPush and returns a coroutine that ends once a button
 * is pressed. OnPush fades the dialog out, records the pressed button in lastResult, sets closed
 * so that coroutine ends, then calls the callback given to Open. Because there is one instance,
 * callback, closed and lastResult belong to whichever Open ran last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DemoDialog : MonoBehaviour
{
    [NonSerialized]
    const string Prefab = "dialog_2btn";
    [NonSerialized]
    const string YesButtonName = "btn_yes";
    [NonSerialized]
    const string NoButtonName = "btn_no";
    [NonSerialized]
    const string OkButtonName = "btn_ok";
    [NonSerialized]
    const string BodyName = "label_contents";
    [NonSerialized]
    const string TitleName = "label_index";
    [NonSerialized]
    const string DefaultParentPath = "UI Root (2D)/Camera/Anchor/Panel";
    /// <summary>
    /// Null until PrepareInstance runs; then reused by every static entry point.
    /// </summary>
    [NonSerialized]
    static DemoDialog instance;
    UIButtonMessage yesButton;
    UIButtonMessage noButton;
    UIButtonMessage okButton;
    /// <summary>
    /// Replaced on each Open, so a second Open before a press replaces the first caller's callback.
    /// </summary>
    DialogCallback callback;
    /// <summary>
    /// Cleared at the start of each open and set by CoPush; the open coroutine polls it every
    /// frame.
    /// </summary>
    bool closed;
    Result lastResult;
    public delegate void DialogCallback(Result result);
    [Serializable]
    public enum Result
    {
        Invalid,
        Yes,
        No,
        Ok,
    }
    /// <summary>
    /// Reads the field directly rather than through Instance, so it never creates the dialog.
    /// </summary>
    public static Result LastResult { get { return instance.lastResult; } }
    public static DemoDialog Instance { get { PrepareInstance(); return instance; } }
    /// <summary>
    /// Creates the dialog only once; while instance is non-null it returns at once.
    /// </summary>
    static void PrepareInstance()
    {
        if (instance == null)
        {
            GameObject prefab = (GameObject)Resources.Load(Prefab, typeof(GameObject));
            GameObject go = (GameObject)Instantiate(prefab);
            instance = go.AddComponent<DemoDialog>();
            // Kept inactive until OpenImpl activates it.
            go.SetActive(false);
            // Concatenating the Type gives its name, so the object is called "DemoDialog".
            go.name = "" + instance.GetType();
            if (!String.IsNullOrEmpty(DefaultParentPath))
            {
                GameObject parent = GameObject.Find(DefaultParentPath);
                // If the path is not found, the dialog stays at the scene root with the prefab's
                // transform.
                if (parent)
                {
                    instance.gameObject.transform.parent = parent.transform;
                    // Reset after reparenting so the dialog sits at the parent's origin at unit
                    // scale.
                    instance.gameObject.transform.localScale = Vector3.one;
                    instance.gameObject.transform.localPosition = Vector3.zero;
                }
            }
        }
    }
    /// <summary>
    /// Moves the dialog under another transform, creating it first if needed.
    /// </summary>
    public static void FixTransform(Transform parent)
    {
        PrepareInstance();
        instance.gameObject.transform.parent = parent;
        instance.gameObject.transform.localScale = Vector3.one;
        instance.gameObject.transform.localPosition = Vector3.zero;
    }

    public static YieldInstruction Open(string title, string body)
    {
        return Instance.OpenImpl(title, body, null);
    }
    public static YieldInstruction Open(string title, string body, DialogCallback cb)
    {
        return Instance.OpenImpl(title, body, cb);
    }
    YieldInstruction OpenImpl(string title, string body, DialogCallback cb)
    {
        gameObject.SetActive(true);
        return ExtensionsModule.StartCoroutine(this, () => CoOpen(title, body, cb));
    }
    IEnumerator CoOpen(string title, string body, DialogCallback cb)
    {
        // Reset first; otherwise closed, still true from the last press, would end this open at
        // once.
        closed = false;
        callback = cb;
        // The UIButtonMessage components are added on the first Open and reused by later opens.
        if (yesButton == null)
        {
            yesButton = ExtensionsModule.FindDescendant(this, YesButtonName).AddComponent<UIButtonMessage>();
            noButton = ExtensionsModule.FindDescendant(this, NoButtonName).AddComponent<UIButtonMessage>();
            okButton = ExtensionsModule.FindDescendant(this, OkButtonName).AddComponent<UIButtonMessage>();
        }
        ExtensionsModule.FindDescendant(this, TitleName).GetComponent<UILabel>().text = title;
        ExtensionsModule.FindDescendant(this, BodyName).GetComponent<UILabel>().text = body;
        // Every button sends its press to OnPush on this object; the wiring is set again on each
        // open.
        yesButton.target = gameObject;
        yesButton.functionName = "OnPush";
        noButton.target = gameObject;
        noButton.functionName = "OnPush";
        okButton.target = gameObject;
        okButton.functionName = "OnPush";
        yesButton.gameObject.SetActive(true);
        noButton.gameObject.SetActive(true);
        // The ok button is hidden on every open. The dialog then snaps to scale 0.3 and full alpha
        // (a zero-length tween), grows to 0.5 over 0.1 seconds, and waits.
        okButton.gameObject.SetActive(false);
        // scale調整
        gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        // アルファ調整
        TweenAlpha.Begin(gameObject, 0.0f, 1.0f);
        // scale調整
        TweenScale.Begin(gameObject, 0.1f, new Vector3(0.5f, 0.5f, 1));

        // ボタンが押されるまで待つ
        while (!closed) yield return null;
    }
    YieldInstruction Close()
    {
        return ExtensionsModule.StartCoroutine(this, CoClose);
    }
    /// <summary>
    /// Fades alpha to 0 over 0.1 seconds and ends only when the tween's onFinished fires.
    /// </summary>
    IEnumerator CoClose()
    {
        // アルファ調整
        TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.1f, 0);
        bool isFinished = false;
        tween.onFinished = delegate(UITweener _) { isFinished = true; };
        while (!isFinished) yield return null;
    }
    /// <summary>
    /// Receives the pressed button's GameObject; it runs the handling as a coroutine so it can wait
    /// for the fade.
    /// </summary>
    public void OnPush(GameObject go)
    {
        ExtensionsModule.StartCoroutine(this, () => CoPush(go));
    }
    IEnumerator CoPush(GameObject go)
    {
        // The fade completes before lastResult and closed change, so code resuming after Open sees
        // the final result.
        yield return Close();
        // An object that matches none of the buttons throws before closed is set, so the open
        // coroutine keeps waiting.
        if (go == yesButton.gameObject) lastResult = Result.Yes;
        else if (go == noButton.gameObject) lastResult = Result.No;
        else if (go == okButton.gameObject) lastResult = Result.Ok;
        else throw new Boo.Lang.Runtime.AssertionFailedException("知らない人からダイアログのボタンコールバック呼ばれた");
        closed = true;
        // Runs last, after the fade and after closed is set.
        if (callback != null) callback(lastResult);
    }
}
