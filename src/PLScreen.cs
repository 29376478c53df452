/*
 * Fits the attached camera's viewport to the screen's aspect ratio, measured against a target of
 * USED_WIDTH by HEIGHT. When the screen is relatively wider it adds side margins; otherwise it
 * sets the UI root's manual height. It runs once when the object wakes and then removes itself.
 */
using UnityEngine;
using System;


[Serializable]
public class PLScreen : AppBehaviour {
    public PLScreen() { }

    public const uint WIDTH = 640;
    public const uint HEIGHT = 960;
    public const uint MAX_WIDTH = 768;
    public const uint MAX_HEIGHT = 1136;
    public const bool PORTRAIT = false;

    public static float resolutionScale = -1f;

    public static uint USED_HEIGHT {
        get {
            // Compares the aspect ratio times ten, truncated. A 640x1136 screen gives 5.63, which
            // truncates to 5 and matches (int)5.625, so MAX_HEIGHT is used; any aspect from 0.5 up
            // to just below 0.6 matches.
            float val = 5.625f;
            return ((int)(currentAspectRatio * 100 / 10f) == (int)val) ? MAX_HEIGHT : HEIGHT;
        }
    }

    public static uint USED_WIDTH {
        get {
            float val = 7.5f;
            // Same test with 7: aspects from 0.7 up to just below 0.8, such as 768x1024 at 0.75,
            // select MAX_WIDTH.
            return ((int)(currentAspectRatio * 100 / 10f) == (int)val) ? MAX_WIDTH : WIDTH;
        }
    }

    public static float targetAspect {
        get {
            float tw = _fw;
            float th = _fh;
            return tw / th;
        }
    }

    public static float currentAspectRatio {
        get { return (float)Screen.width / (float)Screen.height; }
    }

    private static float _fw {
        get {
            float fw = 0.0f;
            if (PORTRAIT) fw = HEIGHT;
            else          fw = USED_WIDTH;
            return fw;
        }
    }

    private static float _fh {
        get {
            float fh = 0.0f;
            if (PORTRAIT) fh = USED_WIDTH;
            else          fh = HEIGHT;
            return fh;
        }
    }

    // mono
    public override void AwakeMain() {
        float targetAspect = PLScreen.targetAspect;
        float sourceAspect = PLScreen.currentAspectRatio;
        float ratio2 = sourceAspect / targetAspect;

        // 計算結果
        Rect normalizedViewport = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        // 横に広い場合は左右に余白を作る
        if (ratio2 >= 1.0f) {
            // A square screen against 640/960 gives ratio2 1.5, which becomes 0.667, so the
            // viewport is 0.667 wide and starts at x 0.167.
            ratio2 = 1.0f / ratio2;
            normalizedViewport.x = (1.0f - ratio2) / 2.0f;
            normalizedViewport.width = ratio2;
            normalizedViewport.y = 0.0f;
            normalizedViewport.height = 1.0f;
        }
        else AdjustHeight();

        Camera uicamera = this.gameObject.GetComponent<Camera>();
        uicamera.rect = normalizedViewport;

        // スクリプトは削除
        Destroy(this);
    }

    // UI調整
    private static void AdjustHeight() {
        UIRoot uiroot = (UIRoot)UnityEngine.Object.FindObjectOfType(typeof(UIRoot));
        uiroot.manualHeight = (int)USED_HEIGHT;
    }
}
