/*
 * Runs the friendship menu scene. StartScene shows the shared gadgets and opens a circle menu. Its
 * button ids route to OnNaderu and OnPresent, and its cancel callback returns to s_main. During a
 * tutorial, each choice reports a tutorial action id instead of changing scene. StartEndProcess
 * closes the menu and holds the scene's end until the menu reports closed.
 */
using System.Collections;
using System;

[Serializable]
public class sFriendshipMenu : SceneBase
{
    // ===========================================================
    // Other
    // ===========================================================
    public sFriendshipMenu()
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
        // Only ids 5 and 6 do anything here; any other id is just logged as a warning.
        gCircleMenu.OpenCircleMenu(gCircleMenu.GROUP_TYPE.FRIENDSHIP_SELECT, delegate(int id)
        {
            switch (id)
            {
                case 5: OnNaderu(); break;
                case 6: OnPresent(); break;
                default: UnityEngine.Debug.LogWarning("Unknow Buttons id:" + id); break;
            }
        }, new CallbackCallable(delegate()
        {
            OnCancel();
        }));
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
        // Yields one frame per check, so the coroutine finishes only once the circle menu no
        // longer reports itself open.
        while (gCircleMenu.IsOpenCircleMenu())
        {
            yield return null;
        }
    }

    // ===========================================================
    // サークルボタン押下
    // ===========================================================
    public void OnNaderu()
    {
        // In the tutorial, this reports action 7 and stays in this scene; otherwise it switches to
        // s_naderu.
        if (gTutorial.isTutorial) { gTutorial.ActionEnd(7); } else
        {
            SceneManager.GetInstance().ChangeScene("s_naderu", SceneManager.TransitionMode.Instant);
        }
    }

    public void OnPresent()
    {
        if (gTutorial.isTutorial) { gTutorial.ActionEnd(8); } else
        { 
            // 現在所属しているアイテムの数を見る.
            bool item_empty = true;
            // item_empty stays true unless some ItemData has a status above zero; for example,
            // statuses 0, 0, 2 give false, and having no items at all keeps it true.
            PlayerData.EachDatas<ItemData>(delegate(ItemData item_data)
            {
                if (item_data.status > 0) { item_empty = false; }
            });

            if (item_empty == false)
            {
                SceneManager.GetInstance().ChangeScene("s_present", SceneManager.TransitionMode.Instant);
            } else
            {
                // アイテムの購入画面へ飛ばす
                Action go_shop = delegate()
                {
                    SceneManager.GetInstance().ChangeScene("s_item_shop", SceneManager.TransitionMode.Instant);
                };
                Action go_cancel = delegate()
                {
                    SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
                };
                // The first action goes to the item shop and the second returns to s_main, so
                // either button leaves this scene.
                gDialog2btn.Open2btnDialog(DialogTitle.Present, DialogMessage.EmptyPresentItem(), new CallableAction(go_shop), new CallableAction(go_cancel));
            }
        }
    }
    public void OnCancel() { SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant); }

    // ===========================================================
    // Action を ICallable として渡すためのラッパー
    // ===========================================================
    private class CallableAction : Boo.Lang.ICallable
    {
        private readonly Action action;

        public CallableAction(Action action)
        {
            this.action = action;
        }

        public object Call(object[] args)
        {
            action();
            return null;
        }
    }
}
