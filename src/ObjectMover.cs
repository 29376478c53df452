/*
 * Plays a timed list of actions on a game object: activating or deactivating its direct children,
 * moving it, or destroying it. Actions can be queued with the Set methods only while nothing is
 * playing. Play turns each delay into an absolute start time, and Update runs every due action in
 * list order each frame until all are finished. The list is kept after playback, so calling Play
 * again replays it from the new start time.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class ObjectMoveAction {
    /// <summary>
    /// sec is the delay from Play. time and dead are set by Play and Update, and the move fields
    /// hold the start position captured on the first due frame and the time the move ends.
    /// </summary>
    public ObjectMover.Action action;
    public float sec;
    public DateTime time;
    public bool dead;

    public bool isMoving;
    public Vector3 moveFrom;
    public Vector3 moveTo;
    public float moveSec;
    public DateTime moveEndTime;
}

[Serializable]
public class ObjectMover : MonoBehaviour {

    // アクションの種類
    [Serializable]
    public enum Action {
        Active,
        Deactive,
        Move,
        Destroy
    }

    // mono
    public void Awake() {
        // Children start hidden until an Active action runs.
        ChildActive(false);
    }

    private ArrayList mActionList;
    private DateTime mStartTime;
    private bool mIsPlaying;

    public ObjectMover() {
        mActionList = new ArrayList();
    }

    // mono
    public void Update() {
        if (!mIsPlaying) {
            return;
        }

        // Uses wall-clock DateTime.Now, so timing does not follow Time.timeScale.
        DateTime now = DateTime.Now;

        bool allDead = true;

        foreach (ObjectMoveAction oma in mActionList) {

            // アクションが発現しているかどうか
            if( !oma.dead && now >= oma.time ) {

                // 決められたアクションを決められた順番で実行
                if (oma.action == Action.Active) {
                    ChildActive(true);
                    oma.dead = true; 
                }
                if (oma.action == Action.Deactive) {
                    ChildActive(false);
                    oma.dead = true; 
                }
                if (oma.action == Action.Move) {
                    if (!oma.isMoving) {
                        oma.isMoving = true;
                        // The start position is taken when the move first becomes due, not at
                        // Play, so any earlier moves in the list have already taken effect.
                        oma.moveFrom = gameObject.transform.position;
                    }
                    bool res = MoveUpdate(oma, now);
                    if (!res) {
                        oma.dead = true; 
                    }
                }
                if (oma.action == Action.Destroy) {
                    // Returns at once because the list was cleared inside its own foreach, and
                    // continuing the enumeration would throw.
                    mActionList.Clear();
                    Destroy(gameObject);
                    return;
                }
            }

            // 終了したかどうか
            if (!oma.dead) {
                allDead = false;
            }
        }
        if (allDead) {
            mIsPlaying = false;
        }
    }

    // アクティブ変更
    private void ChildActive(bool active) {
        // Counts up from 0 to childCount, which is read once before the loop.
        for( int i = 0, e = gameObject.transform.childCount, d = (e < i) ? -1 : 1; i != e; i += d ) {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            child.SetActive(active);
        }
    }

    // API::アクションの設定
    private void SetAction(Action action, float sec) { 
        // 再生中は設定しない
        if (!mIsPlaying) {
            ObjectMoveAction oma = new ObjectMoveAction();
            oma.action = action;
            oma.sec = sec;
            mActionList.Add(oma);
        }
    }

    // API::アクティベート
    public void SetActive(float sec) {
        SetAction(Action.Active, sec);
    }
    
    // API::ディアクティベート
    public void SetDeactive(float sec) {
        SetAction(Action.Deactive, sec);
    }

    // API::デストロイ
    public void SetDestroy(float sec) {
        SetAction(Action.Destroy, sec);
    }

    // API::ムービング
    public void SetMove(float sec, Vector3 moveTo, float moveSec){ 
        // 再生中は設定しない
        if (!mIsPlaying) {
            ObjectMoveAction oma = new ObjectMoveAction();
            oma.action = Action.Move;
            oma.sec = sec;
            oma.moveTo = moveTo;
            oma.moveSec = moveSec;
            mActionList.Add(oma);
        }
    }

    // API::アクションの再生
    public void Play() {
        mStartTime = DateTime.Now;

        // リストの要素から開始時刻を計算する
        foreach (ObjectMoveAction oma in mActionList) {
            oma.time = mStartTime.AddSeconds(oma.sec);
            oma.dead = false;

            oma.isMoving = false;
            if (oma.action == Action.Move) {
                oma.moveEndTime = mStartTime.AddSeconds(oma.sec + oma.moveSec);
            }
        }

        mIsPlaying = true;
    }

    // ムービングのアップデート
    public bool MoveUpdate(ObjectMoveAction oma, DateTime nowTime) {
        // Interpolates linearly over the span from time to moveEndTime: with sec 1 and moveSec 2,
        // at 2 s after Play the ratio is 0.5 and the object is halfway. A moveSec of 0 gives NaN
        // or infinity, neither passes the <= 1 test, so the ratio becomes 1 and the object jumps
        // straight to moveTo.
        TimeSpan totalTime = oma.moveEndTime - oma.time;
        TimeSpan nowInterval = nowTime - oma.time;
        float ratio = (float)nowInterval.Ticks / (float)totalTime.Ticks;
        ratio = (ratio <= 1) ? ratio : 1;

        Vector3 moveAmount = (oma.moveTo - oma.moveFrom) * ratio;
        gameObject.transform.position = oma.moveFrom + moveAmount;

        return (ratio >= 1) ? false : true;
    }
}
