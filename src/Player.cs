/*
 * Holds one persistent Unity component that gives access to the player's saved data. Each
 * collection property reads from PlayerData when it is accessed, and the current heroine's id is
 * kept in Config. Helper methods create tickets, costumes and voices, and count or look up owned
 * items. StartPresentProcess is a coroutine that runs an item use from start to end. It sends the
 * request, or takes a tutorial response instead, and applies the returned heroine update. It then
 * plays the gadget animation, a sound and a voice line in order, then calls the handler and
 * releases the hit guard. CheckItemPresent tells in advance whether an item would have any effect
 * on the current heroine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

/** <summary>
	**ユーザがプレイ中のデータそのものとする予定	
	**(CBTの現段階ではまだローカルでとくに保存する必要がない)
	</summary>
	*/

[System.Serializable]
public class Player : AppBehaviour
{
    [NonSerialized]
    public const String COMPONENT_NAME = "Player";
    [NonSerialized]
    public const String OBJ_NAME = "__Player__";
    [NonSerialized]
    public const int FRIENDSHIP_ADD_POINT = 5;
    
    /// <summary>
    /// Cached component; it is filled lazily by GetInstance.
    /// </summary>
    [NonSerialized]
    private static Player _instance = null;

    /// <summary>
    /// Init has an empty body, so construction does no extra work here.
    /// </summary>
    public Player()
    {
        var self_ = this;
        self_.Init();
    }

    public static Player GetInstance()
    {
        // Uses Unity's Object bool conversion, so a destroyed component counts as missing and is
        // looked up again.
        if (!_instance)
        {
            // An existing object with this name is reused. It is only marked DontDestroyOnLoad
            // when it is created below. If the object found has no Player component, _instance
            // stays null and the next call searches again.
            GameObject obj = GameObject.Find(OBJ_NAME);
            if (obj == null)
            {
                obj = new GameObject();
                obj.name = OBJ_NAME;
                obj.transform.localPosition = Vector3.zero;
                // Adds the component by its type name, so COMPONENT_NAME must match this class's
                // name.
                obj.AddComponent(COMPONENT_NAME);
                UnityEngine.Object.DontDestroyOnLoad(obj);
            }
            _instance = obj.GetComponent<Player>();
        }
        return _instance;
    }

    public UserData user
    {
        // Not cached: every access goes back to PlayerData.
        get { return PlayerData.GetData<UserData>(); }
    }

    /** <summary>
		* 攻略中ヒロインデータ
		* </summary>
		*/
    public Dictionary<int, PlayerDataBase> heroins
    {
        get { return PlayerData.GetDatas<HeroinData>(); }
    }

    /** <summary>
		* 行動カードデータ
		* </summary>
		*/
    public Dictionary<int, PlayerDataBase> actioncards
    {
        get { return PlayerData.GetDatas<TicketData>(); }
    }

    public Dictionary<int, PlayerDataBase> costumes
    {
        get { return PlayerData.GetDatas<HeroinCostumeData>(); }
    }

    public Dictionary<int, PlayerDataBase> presents
    {
        get { return PlayerData.GetDatas<ItemData>(); }
    }

    public Dictionary<int, PlayerDataBase> voices
    {
        get { return PlayerData.GetDatas<HeroinVoiceData>(); }
    }

    public HeroinData current_heroin
    {
        // Indexes heroins by the id stored in Config. If no entry has that id, the dictionary
        // indexer throws.
        get { var self_ = this; return (HeroinData) self_.heroins[self_.current_heroin_id]; }
    }

    public int current_heroin_id
    {
        get { return Config.instance.currentHeroinID; }
        // Every assignment saves Config immediately.
        set { Config.instance.currentHeroinID = value; Config.Save(); }
    }

    private void Init()
    {
    }

    public HeroinData GetHeroinData(int heroin_master_id)
    {
        var self_ = this;
        HeroinData heroin_data;
        // A missing id throws with the id in the message. The 'as' cast yields null if the entry
        // is not a HeroinData.
        if (self_.heroins.ContainsKey(heroin_master_id)) heroin_data = self_.heroins[heroin_master_id] as HeroinData; else throw new Exception("HeroinData not found, heroin_master_id:" + heroin_master_id);
        return heroin_data;
    }

    public HeroinCostumeData GetEquipCosutumeData(int heroin_master_id)
    {
        var self_ = this;
        // Throws through GetHeroinData if the heroine is unknown. It also throws here if the
        // heroine's costume_id has no costume entry.
        var heroin_data = self_.GetHeroinData(heroin_master_id);
        HeroinCostumeData costume_data;
        if (self_.costumes.ContainsKey(heroin_data.costume_id)) costume_data = self_.costumes[heroin_data.costume_id] as HeroinCostumeData; else throw new Exception("equip HeroinCostumeData not found, heroin_master_id:" + heroin_master_id + ", costume_id:" + heroin_data.costume_id);
        return costume_data;
    }

    public int GetTicketCount()
    {
        var self_ = this;
        int ticket_count = 0;
        foreach (var entry in self_.actioncards)
        {
            var ticket_data = entry.Value as TicketData;
            // Only tickets with a positive status count. Cards created by AddActionCard start at
            // status 1.
            if (ticket_data.status > 0) ticket_count++;
        }
        return ticket_count;
    }

    public void RecoverFureaiMax()
    {
        var self_ = this;
        HeroinData heroin_data = self_.current_heroin;
        heroin_data.FureaiRecoveryFull();
    }

    public void RecoverActionMax()
    {
        var self_ = this;
        HeroinData heroin_data = self_.current_heroin;
        heroin_data.ActionRecoveryFull();
    }

    public void AddActionCard(int ticket_master_id)
    {
        var self_ = this;
        var data = new TicketData();
        // The new id is one above the highest ticket id currently held.
        data.ticket_data_id = self_.GetActionCardNewId();
        data.ticket_master_id = ticket_master_id;
        data.status = 1;
        Debug.Log(("Add Ticket(Create): ") + ticket_master_id);
        PlayerData.AddData<TicketData>(data);
    }

    public int GetActionCardNewId()
    {
        var action_cards = PlayerData.GetDatas<TicketData>();
        var new_id = 0;
        foreach (var entry in action_cards)
        {
            var action_card = entry.Value as TicketData;
            // Keeps the largest ticket_data_id. For example, ids 1, 4, 2 give 4, so the method
            // returns 5; with no tickets it returns 1.
            if (new_id < action_card.ticket_data_id) new_id = action_card.ticket_data_id;
        }
        return (new_id + 1);
    }

    public void AddCostume(int costume_master_id)
    {
        var costume_master = MasterData.FindMaster<HeroinCostumeMaster>(costume_master_id);
        // Does nothing for an id with no master entry. The owned costume is then looked up by the
        // same master id, so a second call for that costume also does nothing.
        if (costume_master == null) return;
        var costume_data = PlayerData.FindData<HeroinCostumeData>((int) costume_master_id);
        if (costume_data != null) return;
        var data = new HeroinCostumeData();
        data.heroin_costume_master_id = costume_master_id;
        data.equipnum = 0;
        Debug.Log(("Add Costume(Create): ") + costume_master_id);
        PlayerData.AddData<HeroinCostumeData>(data);
    }

    public void ChangeCostume(int costume_master_id)
    {
        // Assumes the costume id has a master entry and that the heroine it names is already in
        // PlayerData. There is no null check before the fields are read.
        var costume_master = MasterData.FindMaster<HeroinCostumeMaster>(costume_master_id);
        var heroin_data = PlayerData.FindData<HeroinData>((int) costume_master.heroin_master_id);
        heroin_data.costume_id = costume_master_id;
    }

    public void AddVoice(int heroin_voice_master_id)
    {
        var voice_master = MasterData.FindMaster<HeroinVoiceMaster>(heroin_voice_master_id);
        // Same rules as AddCostume: it skips an unknown master id or a voice already held, and a
        // new voice starts with zero plays and an empty get date.
        if (voice_master == null) return;
        var voice_data = PlayerData.FindData<HeroinVoiceData>((int) heroin_voice_master_id);
        if (voice_data != null) return;
        var data = new HeroinVoiceData();
        data.heroin_voice_master_id = heroin_voice_master_id;
        data.playnum = 0;
        data.getdate = String.Empty;
        Debug.Log(("Add Voice(Create): ") + heroin_voice_master_id);
        PlayerData.AddData<HeroinVoiceData>(data);
    }

    public int GetItemCount(int item_master_id)
    {
        var cnt = 0;
        PlayerData.EachDatas<ItemData>(
            delegate(ItemData item_data) {
                // Counts item entries, not quantities. Each matching entry with a positive status
                // adds one.
                if (item_data.item_master_id == item_master_id)
                    if (item_data.status > 0) cnt++;
            }
        );
        return cnt;
    }

    public ItemData FindItemData(int item_master_id)
    {
        foreach (var entry in PlayerData.FindDatas<ItemData>())
        {
            var item_data = entry.Value as ItemData;
            // Entries with zero or negative status are skipped. The first remaining match in
            // dictionary order is returned, or null if none matches.
            if (item_data.status <= 0) continue;
            if (item_data.item_master_id == item_master_id) return item_data;
        }
        return null;
    }

    public int GetItemDataNewDataId()
    {
        var new_id = 1;
        PlayerData.EachDatas<ItemData>(
            delegate(ItemData item_data) {
                // Raises new_id past every Primary() value. For example, Primary values 3 and 7
                // give 8; with no items it returns 1.
                if (item_data.Primary() >= new_id)
                    new_id = item_data.Primary() + 1;
            }
        );
        return new_id;
    }


    /// <summary>
    /// Coroutine that handles giving an item to the current heroine. The handler is called at the
    /// end of the success path, the failure path and the path where the item is not owned.
    /// </summary>
    public IEnumerator StartPresentProcess(int item_master_id, ICallable handler)
    {
        var animationEnd = false;
        var boostMoodType = 0;
        var heroin_data = GetInstance().current_heroin;
        var heroin_master_id = heroin_data.heroin_master_id;
        // The mood before the request is kept so that the sound choice and the final effect can
        // compare against it.
        boostMoodType = heroin_data.mood_type;
        var item_data = this.FindItemData(item_master_id);
        var item_master = MasterData.GetMaster<ItemMaster>(item_master_id);
        // The item is not owned. The dialog's callback ends the wait, then the handler runs. The
        // hit guard has not been enabled yet on this path, so there is nothing to release.
        if (item_data == null) // 所持していない
        {
            animationEnd = false;
            gDialog2btn.Open1btnDialog(DialogTitle.Present, item_master.name + "を所持していません", (ICallable) new CallbackCallable(() => { animationEnd = true; }));
            while (!animationEnd)
            {
                yield return null;
            }
            if (handler != null) handler.Call(new object[0]);
            yield break;
        }
        // Blocks input until DisableHitGuard at the end. Every path past this point that does not
        // throw reaches that call.
        var gameLayerEffect = gFullHitGuard.EnableHitGuard(this);
        var googleApi = new ApiDoItem();
        googleApi.HeroinMasterId = heroin_master_id;
        googleApi.ItemDataId = item_data.item_data_id;
        if (gTutorial.isTutorial)
        {
            // During the tutorial no request is sent. Status and response come from the tutorial
            // data instead.
            googleApi.SetDebugStatus(NisekoiRequestStatus.Succesed);
            googleApi.SetDebugResponse((ApiDoItem.SvResponse) gTutorial.GetResponse());
        }
        else
        {
            yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(googleApi));
            // In local master mode the request is still awaited, but its response is replaced. The
            // replacement applies the item's effect directly to local data.
            if (DataManager.IsLocalMaserMode) googleApi.SetDebugResponse(this.CreateDummyResponse(heroin_master_id, item_data.item_data_id));
        }
        ApiDoItem.SvResponse response = googleApi.Response;
        if (googleApi.IsSuccesed && response.Result)
        {
            PlayerData.RemoveData<ItemData>((int) item_data.item_data_id);
            //自動体力回復を停止
            gParameter.AutoRecoveryStop();
            // dataをアップデート
            if (response.HeroinDataUpdate.heroin_master_id.HasValue == false)
            {
                Debug.LogWarning("HeroinDataUpdate heroin_master_id not HasValue");
                response.HeroinDataUpdate.heroin_master_id = heroin_master_id;
            }
            PlayerData.UpdateData<HeroinData>(response.HeroinDataUpdate);
            
            // The new mood and last_fureai_date are copied onto the HeroinData captured at the
            // start, but only when the mood actually changed.
            if (boostMoodType != response.HeroinData.mood_type)
            {
                heroin_data.mood_type = response.HeroinData.mood_type;
                heroin_data.last_fureai_date = response.HeroinData.last_fureai_date;
            }
                
            // animation
            gPresentsUse.PlayGadget(item_data.item_master_id);
            // animation終了待ち
            yield return StartCoroutine(WaitGadgetAnimation());

            Action<int> playMoodSE = delegate(int moodType) {
                // Compares the mood that an item targets with the mood before use. Lower plays the
                // down sound; equal or higher plays the up sound. For example, mood 3 before use
                // and item 11 (target 1) plays the down sound.
                if (moodType < boostMoodType)
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_MOOD_DOWN);
                else SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_MOOD_UP);
            };

            //サウンド再生
            switch (item_master_id)
            {
                // Item ids 1 to 4 play the gauge-up sound. Ids 5 to 7 and 12 to 14 play the boost
                // sound. Ids 8 to 11 use playMoodSE with targets 4 down to 1. Other ids play
                // nothing.
                case 3:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_GAUGE_UP);
                    break;           
                case 4:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_GAUGE_UP);
                    break;           
                case 1:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_GAUGE_UP);
                    break;           
                case 2:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_GAUGE_UP);
                    break;           
                case 5:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_BOOST);
                    break;           
                case 12:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_BOOST);
                    break;           
                case 6:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_BOOST);
                    break;           
                case 13:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_BOOST);
                    break;           
                case 7:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_BOOST);
                    break;           
                case 14:
                    SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_BOOST);
                    break;           
                case 8:
                    playMoodSE(4);
                    break;
                case 9:
                    playMoodSE(3);
                    break;          
                case 10:
                    playMoodSE(2);
                    break;          
                case 11:
                    playMoodSE(1);
                    break;          
            }

            // 音声再生
            HeroinMetadata metadata = HeroinMetadata.Heroins[heroin_master_id];
            // Read again after the update, so the voice and the effect check use the new
            // mood_type. The voice id comes from metadata row 6, indexed by that mood.
            heroin_data = Player.GetInstance().current_heroin;
            int voice_id = metadata.SystemVoiceIDs[6][heroin_data.mood_type];
            var heroinVoiceMaster = MasterData.GetMaster<HeroinVoiceMaster>(voice_id);
            yield return null;
            
            //うつしている間はしゃべらない
            while (gCharacter.GetInstance().IsChangeStable == false)
            {
                yield return null;
            }
            
            String label = heroinVoiceMaster.label;
            gTalkBalloon.OpenTalkBalloon(heroinVoiceMaster.voice_text, label);
            yield return null;
            
            // The success path continues only after the balloon stops playing.
            while (gTalkBalloon.IsPlaying())
            {
                yield return null;
            }

            // The effect runs only when the mood rose during this use and ended at 4.
            if ( heroin_data.mood_type > boostMoodType && heroin_data.mood_type == 4 )
            {
                Debug.Log("DereDere!!");
                yield return StartCoroutine(gInlineEffect.StartEffect(gInlineEffect.EffectType.DERE_STATE));
            }
            gTutorial.ActionEnd(19);
        }
        // A request that succeeded but returned Result false enters neither branch and goes
        // straight to the handler.
        if ( googleApi.IsSuccesed == false )
        {
            // The disabled-present dialog is opened without waiting. The network error dialog is
            // waited on until it closes. Both cases then change scene: to the title if an update
            // is requested, otherwise to s_main.
            if ( googleApi.IsDisablePresent )
            {
                String message = DialogMessage.CanNotPresent(item_master.item_type);
                gDialog2btn.Open1btnDialog(DialogTitle.Present, message, null);
            }
            else
            {
                gDialog2btn.OpenNetworkErrorDialog(googleApi, null);
                yield return StartCoroutine(gDialog2btn.StartCloseWait());
            }
            if ( googleApi.IsUpdateRequest ) sTitle.ChangeScene();
            else SceneManager.GetInstance().ChangeScene("s_main", SceneManager.TransitionMode.Instant);
        }
        // The handler runs before the hit guard is released.
        if (handler != null) handler.Call(new object[0]);
        gFullHitGuard.DisableHitGuard(gameLayerEffect);
        yield break;
    }

    /// <summary>
    /// Builds a success response locally by applying the item's effect directly to the heroine's
    /// data.
    /// </summary>
    private ApiDoItem.SvResponse CreateDummyResponse(int heroin_master_id, int item_data_id)
    {
        var heroin_data = GetInstance().heroins[heroin_master_id] as HeroinData;
        var item_data = PlayerData.GetData<ItemData>(item_data_id);
        var item_master_id = item_data.item_master_id;
        switch (item_master_id)
        {
            case 3:
                // Moves the full-recovery date earlier by (action_max / 2) * 1800 seconds, using
                // integer division. For example, action_max 10 gives 5 * 1800 = 9000 seconds, and
                // action_max 5 gives 2 * 1800 = 3600 seconds.
                heroin_data.action_full_recovery_date = DateUtil.Parse(heroin_data.action_full_recovery_date)
                    .AddSeconds(-(heroin_data.action_max / 2) * 1800).ToString("yyyy-MM-dd HH:mm:ss zzz");
                break;
            case 4:
                GetInstance().RecoverActionMax();
                break;
            case 1:
                // Same idea at 600 seconds per step. For example, fureai_max 6 moves the date 3 *
                // 600 = 1800 seconds earlier.
                heroin_data.fureai_full_recovery_date = DateUtil.Parse(heroin_data.fureai_full_recovery_date)
                    .AddSeconds(-(heroin_data.fureai_max / 2) * 600).ToString("yyyy-MM-dd HH:mm:ss zzz");
                break;
            case 2:
                GetInstance().RecoverFureaiMax();
                break;
            case 5:
                // Ids 5, 6 and 7 set a boost that ends 600 seconds after server time. Ids 12, 13
                // and 14 set the same three boosts for 900 seconds. Each also records which item
                // set it.
                heroin_data.boost_move_enddate = DateUtil.DateTimeFromServerNow.AddSeconds((600)).ToString();
                heroin_data.boost_move_item_id = item_master_id;
                break;
            case 12:
                heroin_data.boost_move_enddate = DateUtil.DateTimeFromServerNow.AddSeconds((900)).ToString();
                heroin_data.boost_move_item_id = item_master_id;
                break;
            case 6:
                heroin_data.boost_study_enddate = DateUtil.DateTimeFromServerNow.AddSeconds((600)).ToString();
                heroin_data.boost_study_item_id = item_master_id;
                break;
            case 13:
                heroin_data.boost_study_enddate = DateUtil.DateTimeFromServerNow.AddSeconds((900)).ToString();
                heroin_data.boost_study_item_id = item_master_id;
                break;
            case 7:
                heroin_data.boost_girls_enddate = DateUtil.DateTimeFromServerNow.AddSeconds((600)).ToString();
                heroin_data.boost_girls_item_id = item_master_id;
                break;
            case 14:
                heroin_data.boost_girls_enddate = DateUtil.DateTimeFromServerNow.AddSeconds((900)).ToString();
                heroin_data.boost_girls_item_id = item_master_id;
                break;
            case 8:
                // Ids 8 to 11 set the mood directly to 4, 3, 2 and 1.
                heroin_data.ChangeMoodType(4);
                break;
            case 9:
                heroin_data.ChangeMoodType(3);
                break;
            case 10:
                heroin_data.ChangeMoodType(2);
                break;
            case 11:
                heroin_data.ChangeMoodType(1);
                break;
        }
        PlayerData.RemoveData<ItemData>((int) item_data_id);
        var response_data = new HeroinDataUpdate();
        // Fills a HeroinDataUpdate from the changed heroin_data. The response then holds both the
        // update and the same heroin_data object.
        PlayerData.UpdateToData(typeof(HeroinData), typeof(HeroinDataUpdate), heroin_data, response_data);
        var response = new ApiDoItem.SvResponse();
        response.Result = true;
        response.HeroinData = heroin_data;
        response.HeroinDataUpdate = response_data;
        return response;
    }

    /// <summary>
    /// Returns false for id 0, an unknown item, or an item whose type would change nothing for the
    /// current heroine. Item types not handled below return true.
    /// </summary>
    public static bool CheckItemPresent(int itemID)
    {
        if (itemID == 0) return false;
        var item_master = MasterData.FindMaster<ItemMaster>(itemID);
        if (item_master == null) return false;
        HeroinData data = GetInstance().current_heroin;
        //ふれあいゲージ回復
        if (item_master.item_type == 1)
        {
            // Recovery items are refused when the gauge, counted with time-based recovery, is
            // already at its maximum.
            if (data.GetFureaiValueWithRecoveryDate() >= data.fureai_max) return false;
            //行動ゲージ回復
        }
        else if (item_master.item_type == 2)
        {
            if (data.GetActionValueWithRecoveryDate() >= data.action_max) return false;
        }
        else if (item_master.item_type == 3)
        {
            // Boost items of types 3 to 5 are refused while the matching boost is active.
            if (data.IsMoveBoost) return false;
        }
        else if (item_master.item_type == 4)
        {
            if (data.IsStudyBoost) return false;
        }
        else if (item_master.item_type == 5)
        {
            if (data.IsGirlsBoost) return false;
        }
        else if (item_master.item_type == 6)
        {
            // Type 6 is refused when the mood already equals the item's parameter_values.
            if (data.mood_type == item_master.parameter_values) return false;
            //機嫌変化(マイナス(ダメダメ))
        }
        else if (item_master.item_type == 7)
        {
            // Type 7 is refused when it would lower the mood below 1 or raise it above 4.
            if ((item_master.parameter_values < 0) && (data.mood_type == 1)) return false;
            //機嫌変化(プラス(でれでれ))
            if ((item_master.parameter_values > 0) && (data.mood_type == 4)) return false;
        }
        else if (item_master.item_type == 8)
        {
            // Type 8 is refused only when both gauges are full.
            if (data.GetFureaiValueWithRecoveryDate() >= data.fureai_max && 
                data.GetActionValueWithRecoveryDate() >= data.action_max) return false;
        }
            
        return true;
    }

    internal IEnumerator WaitGadgetAnimation()
    {
        bool animationOpened = false;
        // Waits first for isPlaying to turn true, then for it to turn false. This stops a check
        // made before the animation starts from ending the wait. PlayGadget must already have been
        // called, or the loop keeps waiting.
        while (!animationOpened || gPresentsUse.isPlaying)
        {
            if (!animationOpened) animationOpened = gPresentsUse.isPlaying;
            yield return null;
        }
        gPresentsUse.DestroyGadget();
    }
}
