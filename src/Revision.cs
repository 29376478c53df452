/*
 * Loads a revision string from revision.txt in streaming assets, through WWW when the path is a
 * URL and by a direct file read otherwise; code returns an empty string until Read has finished or
 * when the file is absent.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Revision {
    [NonSerialized]
    private static string mText;

    public Revision() { }

    static Revision() {
    }

    public static string code {
        get { return string.IsNullOrEmpty(mText) ? string.Empty : mText; }
    }

    public static IEnumerator Read() {
        yield return null;

        string path = Path.Combine(Application.streamingAssetsPath, "revision.txt");
        if (path.Contains("://")) {
            WWW www = new WWW(path);
            yield return www;
            mText = www.text;
        }
        else if (File.Exists(path)) mText = File.ReadAllText(path);
    }
}
