/*
 * Opens DemoDialog twice on start. The first open uses a callback, which logs the result and
 * starts a coroutine. That coroutine yields on a second open and logs LastResult once a button is
 * pressed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using System.Runtime;
using System.Collections;
using UnityEngine;

[Serializable]
public class DemoDialogTest : MonoBehaviour
{
    public void Start()
    {
        UnityEngine.Debug.Log("start");
        TestA();
    }
    public void TestA()
    {
        DemoDialog.Open("Title", "body, body, body", delegate(DemoDialog.Result r)
	    {
            UnityEngine.Debug.Log("r = " + r);
            StartCoroutine(TestB());
        });
    }
    public IEnumerator TestB()
    {
        yield return DemoDialog.Open("title-title", "body\nbody\body");
        UnityEngine.Debug.Log("Dialog.LastResult = " + DemoDialog.LastResult);
    }
}
