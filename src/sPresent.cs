/*
 * Builds the gift list screen. At pre-start it groups the player's items with a positive status
 * into one cell per item master, sorts the cells by sort_priority, fills a button grid with each
 * cell's name, count and sprite, and shows one shelf row for every three cells. Clicking a cell
 * asks the player whether the item can be given, then opens a dialog whose callback disables every
 * visible cell button and starts the present coroutine. That coroutine hides the window with the
 * hide animation, runs the player's present process, and changes to s_main when that process ends.
 * _window_show is set at the end of pre-start; whichever of the present coroutine or the scene-end
 * process hides the window first clears it, so the hide animation plays only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using GARTEDOR.Game;

[System.Serializable]
public class sPresent : SceneBase
{
    //[>---- Scene Members <]

    // * Members *

    private const string ITEM_GRID_PATH            = "present_window/anchor/offset/scroll_area/scroll_item/grid";
    /// <summary>
    /// Shelf backgrounds sit in their own grid beside the item grid, so they are repositioned
    /// separately from the item buttons.
    /// </summary>
    private const string TANA_GRID_PATH            = "present_window/anchor/offset/scroll_area/scroll_item/grid2";
    private const string ITEM_SLOT_PATH            = "present_window/anchor/offset/scroll_area/scroll_item/grid/";
    private const string TANA_SLOT_PATH            = "present_window/anchor/offset/scroll_area/scroll_item/grid2/";
    private const string SCROLL_BAR_PATH           = "present_window/anchor/offset/scroll_bar"; 
    private const string PRESENT_WINDOW_NAME       = "present_window";
    private const string CLLIDER_OBJ_NAME          = "btn_hit";
    private const string ITEM_NAME_OBJ_NAME        = "label_item_name";
    private const string NUM_OBJ_NAME              = "label_num";
    private const string IMAGE_OBJ_NAME            = "item_pos";
    /// <summary>
    /// Index 2 formats as tana_slotx_0002; PreStartScene looks up, hides and clones shelf slots by
    /// this name.
    /// </summary>
    private const string CLONE_TANA_SLOT_NAME_FORMAT = "tana_slotx_{0:D4}";
    private const string ITEM_IMAGE_SPRITE_NAME_FORMAT = "item_id{0}";
    /// <summary>
    /// Template shelf that is cloned whenever a numbered slot does not exist yet.
    /// </summary>
    private const string TANA_NAME = "pre_back_tana1";
    /// <summary>
    /// Cells per shelf row; it sets the row count in PreStartScene.
    /// </summary>
    private const int ITEM_COL_MAX = 3;

    private const string SHOW_ANIMATION_NAME       = "cos_window_in";
    private const string HIDE_ANIMATION_NAME       = "cos_window_out";
    
    // * Workspace *
    public Animation _animation = null;
    /// <summary>
    /// True while the present window is shown; cleared by whichever of StartEndProcess or
    /// StartPresentProcess hides the window first.
    /// </summary>
    private bool _window_show = false;

    /// <summary>
    /// One grid entry: an item master and how many of the player's qualifying items share it.
    /// </summary>
    [System.Serializable]
    private class ItemCell
    {
        public int itemCount;
        public ItemMaster itemMaster;
    }
    
    //[>---- Methods <]
    
    // * SceneBase *
    public override void StartScene()
    {
        gStatus.ShowGadget();
        gParameter.ShowGadget();
        gUnderButtons.ShowGadget();
        gCharacter.ShowGadget();
        gTutorial.SceneEnd();
    }
    
    /// <summary>
    /// Lets any running animation finish first, then plays the hide clip at once if the window is
    /// still shown, and waits for it to end.
    /// </summary>
    public override IEnumerator StartEndProcess()
    {
        while(_animation.isPlaying) yield return null;

        if(_window_show){
            // Present ウィンドウ表示していたら閉じる
            _window_show = false;
            _animation.PlayQueued(HIDE_ANIMATION_NAME, QueueMode.PlayNow);
            yield return null;
            while(_animation.isPlaying) yield return null;
        }
    }

    /// <summary>
    /// Groups items by master id: the dictionary finds an existing cell, and the list keeps the
    /// cells in order for sorting and returning. Example: three items with master id 5 and status
    /// above zero give one cell with itemCount 3, and items with status 0 or below are skipped.
    /// </summary>
    private sPresent.ItemCell[] GetPresentDatas()
    {
        Dictionary<int, ItemCell> items = new Dictionary<int, ItemCell>();
        System.Collections.Generic.List<ItemCell> cell_list = new System.Collections.Generic.List<ItemCell>();

        PlayerData.EachDatas<ItemData>(delegate(ItemData item_data)
        {
            if(item_data.status > 0){
                ItemCell cell = null;
                if(items.TryGetValue(item_data.item_master_id, out cell) == false){
                    cell = new ItemCell();
                    cell.itemMaster = MasterData.GetMaster<ItemMaster>(item_data.item_master_id);
                    cell.itemCount = 1;
                    items.Add(item_data.item_master_id, cell);
                    cell_list.Add(cell);
                }else{
                    cell.itemCount++;
                }
            }
        });

        cell_list.Sort(delegate(ItemCell lhs, ItemCell rhs)
        {
            // Sorts ascending, so a lower sort_priority is listed first.
            return lhs.itemMaster.sort_priority - rhs.itemMaster.sort_priority;
        });
        return cell_list.ToArray();
    }
    
    public override void PreStartScene()
    {
        // GridItemControl の取得
        GridItemControl grid_control = GridItemControl.GetControl(this.gameObject, ITEM_GRID_PATH);
        grid_control.Initialize();

        // タナの非表示
        int tana_index = 0;
        // Hides tana_slotx_0000, 0001 and so on in order until a name is not found, so slots
        // cloned on an earlier visit are reset before rows are shown; a gap in the numbering ends
        // the loop early.
        while(true){
            string slot_name = string.Format(CLONE_TANA_SLOT_NAME_FORMAT, tana_index++);
            GameObject go = UIUtil.TryGetChildObject(this.gameObject, TANA_SLOT_PATH + slot_name);
            if(go == null) break;
            UIUtil.SetInActive(go);
        }

        // プレゼントデータの取得
        ItemCell[] item_cells = this.GetPresentDatas();

        // アイテム表示
        foreach(ItemCell item_cell in item_cells){
            GameObject cell_obj = grid_control.CreateButtonObject();

            UIUtil.SetLabelText(cell_obj, ITEM_NAME_OBJ_NAME, item_cell.itemMaster.name);
            UIUtil.SetLabelText(cell_obj, NUM_OBJ_NAME, item_cell.itemCount.ToString());
            string image_sprite_name = string.Format(ITEM_IMAGE_SPRITE_NAME_FORMAT, item_cell.itemMaster.item_master_id);
            UIUtil.SetSpriteName(cell_obj, IMAGE_OBJ_NAME, image_sprite_name);

            // タッチ時の動作
            Func<int, System.Action> GetCallable = delegate(int id) {
                return delegate{OnItemClick(id);};
            };

            GameObject collider_obj = UIUtil.GetChildObject(cell_obj, CLLIDER_OBJ_NAME);
            TriggerCallable.SetMessageTrigger(collider_obj, new CallbackCallable(GetCallable(item_cell.itemMaster.item_master_id)));
            UIUtil.SetColliderEnable(collider_obj, true);
            UIUtil.SetComponentEnable<UIButtonMessage>(collider_obj, true);
            UIUtil.SetComponentEnable<KDEUIButtonSound>(collider_obj, true);

            // 表示
            UIUtil.SetActive(cell_obj);
        }

        // タナの表示
        int temoc = item_cells.Length;
        // Ceiling division: 7 cells give (7+2)/3 = 3 rows, 6 give 2, and 0 give none.
        int row = (temoc + ITEM_COL_MAX - 1)/ITEM_COL_MAX;

        foreach(int tana in Builtins.range(0, row)){
            string slot_name = string.Format(CLONE_TANA_SLOT_NAME_FORMAT, tana);
            GameObject tana_obj = UIUtil.TryGetChildObject(this.gameObject, TANA_SLOT_PATH + slot_name);
            // Missing slots are cloned from the template under the numbered name, so the hide loop
            // finds them next time.
            if(tana_obj == null){

                GameObject src = UIUtil.GetChildObject(this.gameObject, TANA_SLOT_PATH + TANA_NAME);
                tana_obj = UIUtil.CloneGameObject(src, slot_name);
            }
            UIUtil.SetActive(tana_obj);
        }

        // Both grids are repositioned only after every child is active; the scroll bar is then
        // reset to 0.
        grid_control.DoReposition();

        UIUtil.DoRepositionGrid(this.gameObject, TANA_GRID_PATH);

        UIUtil.SetScrollBarValue(this.gameObject, SCROLL_BAR_PATH, 0);

        UIUtil.SetChildActive(this.gameObject, PRESENT_WINDOW_NAME, true);
        _window_show = true;
    }

    private void OnItemClick(int id)
    {
        ItemMaster item_master;

        if(this.IsSable == false) return;

        item_master = MasterData.FindMaster<ItemMaster>(id);
        // The tutorial step is reported before the present check, so it is sent even when the item
        // cannot be given.
        gTutorial.ActionEnd(18);

        if(Player.CheckItemPresent(id) == false){
            string msg = DialogMessage.CanNotPresent(item_master.item_type);
            gDialog2btn.Open1btnDialog(DialogTitle.Present, msg, null);
            return;  // プレゼントできないことを示すメッセージ
        }

        Debug.Log("OnItemClick(" + id.ToString() + ")");

        // ダイアログの表示
        System.Action btn = delegate(){                                                                 //アクション作る
            // Turns off the collider, button message and sound on each active cell, so no other
            // item can be clicked once the present starts.
            GameObject grid_obj = UIUtil.GetChildObject(this.gameObject, ITEM_GRID_PATH);               //プレゼントの一覧
            UIUtil.EachChildObject(grid_obj, delegate(GameObject cell){                                 //プレゼントの一覧に対して
                if (cell.activeSelf) {                                                                  //プレゼント一覧が表示されてたら
                        GameObject collider_obj = UIUtil.GetChildObject(cell, CLLIDER_OBJ_NAME);        //プレゼント用の当たり判定をとって
                        UIUtil.SetColliderEnable(collider_obj, false);                                  //当たり判定をなくす
                        UIUtil.SetComponentEnable<UIButtonMessage>(collider_obj, false);                //UIボタンをなくす
                        UIUtil.SetComponentEnable<KDEUIButtonSound>(collider_obj, false);               //ボタンサウンドをなくす
                    }
            });

            this.StartCoroutine(this.StartPresentProcess(id));                                          //Presentしにいく
        };    
        
        gDialogRecover.OpenDialog(DialogTitle.Present, id, new CallbackCallable(btn), null);
    }
    
    /// <summary>
    /// Returns to s_main; the call is ignored while IsSable is false.
    /// </summary>
    public void OnBackButton()
    {
        if(!this.IsSable) return;
        SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
    }


    private IEnumerator StartPresentProcess(int item_master_id)
    {
        // The hit guard is held for the whole coroutine and is released only after the player's
        // present process returns.
        AppBehaviour.SafeProc proc_guard = gUnderButtons.EnableHitGuard(this);

        while(_animation.isPlaying) yield return null;

        if(_window_show){
            // Present ウィンドウ表示していたら閉じる
            _window_show = false;
            _animation.PlayQueued(HIDE_ANIMATION_NAME, QueueMode.PlayNow);
            while(_animation.isPlaying) yield return null;
        }

                    // The window object is deactivated only after the hide animation has finished.
                    UIUtil.SetChildActive(this.gameObject, PRESENT_WINDOW_NAME, false);                 //プレゼント画面消すよ

                    yield return null;                                                                  //１フレームストップ

                    System.Action end_handler = delegate(){         // 演出終了時のコールバック登録    //この後の会話
                        SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);      
                    };                        
                    // Runs the player's present process to completion; end_handler is passed into
                    // it and changes to s_main when it is invoked.
                    yield return StartCoroutine(Player.GetInstance().StartPresentProcess(item_master_id, new CallbackCallable(end_handler)));                    //プレゼントしていく
                                                                                                                                            //その途中にこないだ宣言したイベント
                    gUnderButtons.DisableHitGuard(proc_guard);
    }
}
