/*
 * Opens the shop's circle menu when the scene starts and sends its button ids to the item shop,
 * card pack purchase or card mix scenes; cancel returns to s_main. The scene-end process closes
 * the menu and waits until it reports closed. Card mix needs at least two tickets; with fewer, an
 * error dialog appears whose callback returns to s_main. During the tutorial, card mix only ends a
 * tutorial action and does not change scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using GARTEDOR.Game;

[System.Serializable]
public class sShopMenu : SceneBase
{
    //[>---- Methods <]
    
    // * SceneBase *
    public override void StartScene()
    {
        gStatus.ShowGadget();
        gParameter.ShowGadget();
        gUnderButtons.ShowGadget();
        gCharacter.ShowGadget();

        // CircleMenu Open
        Action<int> id_func = delegate(int id){

            // Ids 11, 13 and 12 select the item shop, card pack purchase and card mix; any other
            // id only logs a warning.
            switch(id){
            case 11:
            this.OnItem();
            break;

            case 13:
            this.OnCardPackBuy();
            break;

            case 12:
            this.OnCardMix();
            break;

            default:
            Debug.LogWarning("Unknow Buttons id:" + id);
            break;
            }
        };
        gCircleMenu.OpenCircleMenu(gCircleMenu.GROUP_TYPE.ITEMBUY_SELECT, id_func, new CallbackCallable(delegate(){
            this.OnCancel();
        }));

        gTutorial.SceneEnd();
    }

    /// <summary>
    /// Checks once per frame until IsOpenCircleMenu returns false.
    /// </summary>
    public override IEnumerator StartEndProcess()
    {
        // CycleMenu Close
        gCircleMenu.CloseCircleMenu();
        while(gCircleMenu.IsOpenCircleMenu()) yield return null;
    }

    public void OnItem()
    {
        SceneManager.GetInstance().ChangeScene("s_item_shop", SceneManager.TransitionMode.Instant);
    }
    
    public void OnCancel()
    {
        SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
    }

    public void OnCardPackBuy()
    {
        this.GoToCardPackBuy();
    }

    public void OnCardMix()
    {
        int ticket_count;

        ticket_count = Player.GetInstance().GetTicketCount();
        // Two tickets are the minimum; a count of 1 or 0 opens the error dialog instead.
        if(ticket_count >= 2){
            this.GoToCardMix();
        }else{
            // エラー
            gDialog2btn.Open1btnDialog(DialogTitle.Error, DialogMessage.EmptyMixTicket(),new CallbackCallable(delegate(){BackToMainScene();}));
        }
    }
    
    private void GoToCardPackBuy()
    {
      SceneManager.GetInstance().ChangeScene("s_card_pack_buy", SceneManager.TransitionMode.Instant);
    }
    
    private void GoToCardMix()
    {
        // In the tutorial the scene is not changed here; only the tutorial action is ended.
        if(gTutorial.isTutorial){
            gTutorial.ActionEnd(9);
        }else{
            SceneManager.GetInstance().ChangeScene("s_card_mix", SceneManager.TransitionMode.Instant);
        }
    }
    
    private void BackToMainScene()
    {
        SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
    }
}
