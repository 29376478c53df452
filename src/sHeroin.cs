/*
 * Runs the heroine selection scene. StartScene counts the open heroines to pick a circle menu
 * layout. OnHeroinSelect switches the player's current heroine and enables hit guards.
 * HeroinChangeProcess then hides the character, status and parameter gadgets, refreshes them for
 * the new heroine and shows them again. Afterwards it releases the guards and goes to s_main, or
 * reports tutorial action 5. Picking the heroine already current, outside the tutorial, returns to
 * s_main at once.
 */
using System.Collections;
using System;

[Serializable]
public class sHeroin : SceneBase
{
    // ===========================================================
    // Other
    // ===========================================================
    public sHeroin()
    {

    }
    // ===========================================================
    // SceneBase override
    // ===========================================================
    public override void StartScene()
    {
        gStatus.ShowGadget();
        gParameter.ShowGadget();
        gUnderButtons.ShowGadget();
        gCharacter.ShowGadget();

        //---------------------------------------------------
        // 開催中のヒロインの数を数える
        //---------------------------------------------------
        int heroin_count = 0;
        // Counts master ids 1 to 5 in order and stops at the first missing or out-of-date one. If
        // 1 and 2 are open, 3 is closed and 4 is open, the count is 2.
        for (int i = 0; i < 5; i++)
        {
            HeroinMaster master = MasterData.FindMaster<HeroinMaster>(i + 1);
            if (master == null) { break; }
            if (!DateUtil.IsDateInsideNow(master.opendate, master.enddate)) { break; }
            heroin_count++;
        }
        // Counts of 0 or 1 fall to the default branch, which logs a warning and keeps the
        // two-heroine layout.
        gCircleMenu.GROUP_TYPE group_type = gCircleMenu.GROUP_TYPE.HEROIN_SELECT_2;
        switch (heroin_count)
        {
            case 2: group_type = gCircleMenu.GROUP_TYPE.HEROIN_SELECT_2; break;
            case 3: group_type = gCircleMenu.GROUP_TYPE.HEROIN_SELECT_3; break;
            case 4: group_type = gCircleMenu.GROUP_TYPE.HEROIN_SELECT_4; break;
            case 5: group_type = gCircleMenu.GROUP_TYPE.HEROIN_SELECT_5; break;
            default: UnityEngine.Debug.LogWarning("Wrong heroin count: " + heroin_count); break;
        }

        gCircleMenu.OpenCircleMenu(group_type, delegate(int id)
        {   
            // Button id n selects heroine master id n + 1.
            switch(id)
            {
                case 0: OnHeroinSelect(1); break;
                case 1: OnHeroinSelect(2); break;
                case 2: OnHeroinSelect(3); break;
                case 3: OnHeroinSelect(4); break;
                case 4: OnHeroinSelect(5); break;
                default: UnityEngine.Debug.LogWarning("Unknow Buttons id:" + id); break;
            }
        }
                                          , new CallbackCallable(delegate()
        {
            OnCancel();
        }));
        //---------------------------------------------------
        // チュートリアル処理
        //---------------------------------------------------
        gTutorial.SceneEnd();
    }

    // ===========================================================
    override public void Process()
    {

    }

    // ===========================================================
    public override IEnumerator StartEndProcess()
    {
        gCircleMenu.CloseCircleMenu();
        while (gCircleMenu.IsOpenCircleMenu())
        {
            yield return null;
        }

    }
   
    // ===========================================================
    // 差し込んだハートフルの選択
    // ===========================================================
    public void OnHeroinSelect(int heron_master_id)
    {
        UnityEngine.Debug.Log("OnHeroinSelect:" + heron_master_id);

        // ---------------------
        // 現在のヒロイン選択
        // ---------------------
        if (!gTutorial.isTutorial) {
            HeroinData c = Player.GetInstance().current_heroin;
            // 同じヒロインが選択されたら、ここで終わり
            if (c.heroin_master_id == heron_master_id)
            {
                SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
                return;
            }
        }

        // ------------------------------
        // 同じヒロインではないのでHitGuard
        // ------------------------------
        AppBehaviour.SafeProc n_full_hitgaurd = gFullHitGuard.EnableHitGuard(this);
        AppBehaviour.SafeProc n_underbuttons_hitguard = gUnderButtons.EnableHitGuard(this);

        gCharacter n_gCharacter = gCharacter.GetInstance();
        gStatus n_status = gStatus.GetInstance();
        gParameter n_parameter = gParameter.GetInstance();

        // プレイヤーが持つヒロイン情報を切り替える, 次のカットインで表示内容がこれで変わる. 
        HeroinData h = Player.GetInstance().GetHeroinData(heron_master_id);
        Player.GetInstance().current_heroin_id = h.heroin_master_id;
        UnityEngine.Debug.Log("Heroin Change:" + Player.GetInstance().current_heroin_id);

        this.StartCoroutine(HeroinChangeProcess(n_full_hitgaurd, n_underbuttons_hitguard, n_gCharacter, n_status, n_parameter));
    }

    // ===========================================================
    // ヒロイン切り替え演出
    // ===========================================================
    private IEnumerator HeroinChangeProcess(AppBehaviour.SafeProc n_full_hitgaurd, AppBehaviour.SafeProc n_underbuttons_hitguard, gCharacter n_gCharacter, gStatus n_status, gParameter n_parameter)
    {
        //---------------------------------------
        // パメやハートの自動回復を止める
        //---------------------------------------
        gParameter.AutoRecoveryStop();
        // Parameter auto recovery and the counter are stopped before any gadget is hidden or
        // refreshed.
        gParameter.CounterStop();

        //---------------------------------------------
        // 表情を隠す
        //---------------------------------------------
        n_status.Hide();
        n_parameter.Hide();
        // The hide animations run as separate coroutines. The loop waits until both the character
        // change and the status gadget report stable.
        StartCoroutine(n_gCharacter.StartCharacterHide());
        StartCoroutine(n_gCharacter.StartMoodHide());
        while(!n_gCharacter.IsChangeStable || !n_status.IsStable)
        {
            yield return null;
        }
        // 情報を更新する
        n_gCharacter.Initialize();
        // Rebuilds the character and status from the new current heroine; only the character's
        // stability is awaited before showing.
        n_status.RefreshAll();
        while(!n_gCharacter.IsChangeStable)
        {
            yield return null;
        }
        //--------------------------------------------
        // 表情を表示する
        //--------------------------------------------
        StartCoroutine(n_gCharacter.StartCharacterShow());
        StartCoroutine(n_gCharacter.StartMoodShow());
        // Forces a parameter update before the parameter gadget is shown again.
        gParameter.ForceUpdate(false);
        n_parameter.Show();
        n_status.Show();
        while(!n_gCharacter.IsChangeStable || !n_status.IsStable)
        {
            yield return null;
        }
        //--------------------------------------
        // 後片付け
        //--------------------------------------
        gUnderButtons.DisableHitGuard(n_underbuttons_hitguard);
        gFullHitGuard.DisableHitGuard(n_full_hitgaurd);
        if (gTutorial.isTutorial) { gTutorial.ActionEnd(5); } else {
            SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
        }
    }
    // ===========================================================
    private void OnCancel()
    {
        // Cancel leaves for s_main without changing the current heroine.
        SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
    }
}
