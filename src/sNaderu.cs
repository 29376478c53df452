/*
 * Runs a touch-driven stroking scene. Each frame, Process reads the first touch and raycasts it
 * against _target. Drag distance on the target and each finger lift add heart particle clones
 * through OnCountNaderu, and the hand and the dragged hearts follow the finger. When the fifth
 * heart is counted on a lift, CheckNaderu starts StartTouchDo. That coroutine gets a touch
 * response (from the network, the tutorial or a locally built dummy), applies heroine, voice and
 * ticket updates, then shows the talk balloon, the get window and the effects. NaderuValid gates
 * input and hand visibility: it is cleared during the request, the shortage dialog and the voice
 * album, and restored afterwards.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using System;

[System.Serializable]
public class sNaderu : SceneBase
{
    /// <summary>
    /// Object whose own collider must be the first raycast hit for a touch to count as stroking; a
    /// child collider or anything in front of it does not count.
    /// </summary>
    public GameObject _target;
    /// <summary>
    /// Follows the finger while attached, is shown or hidden through NaderuValid, and returns to
    /// _init_hand_pos in Refresh.
    /// </summary>
    public GameObject _hand;
    /// <summary>
    /// Filled by SetGetWindow after a successful touch and hidden again once the talk balloon stops
    /// playing.
    /// </summary>
    public GameObject _get_window;
    public GameObject _lamp;
    /// <summary>
    /// Set on a Began touch and cleared on release, so the start position and target test run only
    /// once per touch.
    /// </summary>
    private bool _down;
    /// <summary>
    /// True from a Began touch that hit the target and passed Check until that touch ends; gates
    /// distance counting, hand following and the lift heart.
    /// </summary>
    private bool _attach_on;
    /// <summary>
    /// Screen-pixel position of the first touch, refreshed every frame that has a touch, even while
    /// input is disabled.
    /// </summary>
    private Vector2 _position;
    /// <summary>
    /// Last on-target position; paired with _prev_pos to measure each frame's drag step.
    /// </summary>
    private Vector2 _atta_pos;
    private Vector2 _prev_pos;
    /// <summary>
    /// Drag distance in screen pixels summed since the last heart or release.
    /// </summary>
    private double _move_length;
    private bool _naderu_valid;

    /// <summary>
    /// Hearts counted in the current round, from 0 to ORDER_COUNT; a lift with fewer hearts keeps
    /// the count, so a round can span several touches.
    /// </summary>
    private int _atta_count;
    /// <summary>
    /// Vector3.zero marks the position as not yet captured; PreStartScene reads it from the hand on
    /// first use.
    /// </summary>
    private Vector3 _init_hand_pos;
    /// <summary>
    /// One slot per heart index holding the drag-spawned heart that should follow the finger; a
    /// slot is nulled when its particle stops or on Refresh.
    /// </summary>
    private GameObject[] _trace_arr;
    /// <summary>
    /// Spawned heart clones in spawn order; Process destroys them from the front once their
    /// particles stop.
    /// </summary>
    private LinkedList<GameObject> _heart_objects;

    [NonSerialized] private const string HEART_OBJ_NAME = "hearts/offset";
    /// <summary>
    /// Prefix joined with an entry of HEART_OBJ_NAMES to find the heart template under this object.
    /// </summary>
    [NonSerialized] private const string HEART_OBJ_PATH = "hearts/offset/";
    [NonSerialized] private const string HEART_CLONE_OBJ_NAME = "temp_heart_";
    /// <summary>
    /// Indexed by heart number 0 to 4, so it needs at least ORDER_COUNT entries.
    /// </summary>
    [NonSerialized] private static readonly string[] HEART_OBJ_NAMES = new string[] { "1heart_", "2heart_", "3heart_", "4heart_", "5heart_" };
    /// <summary>
    /// Screen pixels of drag on the target per drag heart.
    /// </summary>
    [NonSerialized] private const int ORDER_MOVE = 200;
    /// <summary>
    /// Hearts per round; also sizes _trace_arr and caps _atta_count.
    /// </summary>
    [NonSerialized] private const int ORDER_COUNT = 5;

    /// <summary>
    /// Index 0 is the first row of the get window and index 1 the second; the voice row is filled
    /// before the ticket row.
    /// </summary>
    [NonSerialized] private static readonly string[] GETWINDOW_LABEL_PATHS = new string[] { "offset/label_line1", "offset/label_line2" };
    [NonSerialized] private static readonly string[] GETWINDOW_ICON0_PATHS = new string[] { "offset/icon0_line1", "offset/icon0_line2" };
    [NonSerialized] private static readonly string[] GETWINDOW_ICON1_PATHS = new string[] { "offset/icon1_line1", "offset/icon1_line2" };
    /// <summary>
    /// Indexed directly by HeroinVoiceMaster.mood_need, so mood_need must stay within 0 to 4.
    /// </summary>
    [NonSerialized] private static readonly string[] MOOD_ICON_SPRITE_NAMES = new string[] { "voice_icon_02", "voice_icon_01", "voice_icon_02", "voice_icon_03", "voice_icon_04", }; // Mood と SpriteNames に依存している

    [NonSerialized] private const string VOICE_ICON_SPRITE_NAME = "voice_icon_05";
    [NonSerialized] private const string TICKET_ICON_SPRITE_NAME = "ticket_icon_small";

    [NonSerialized] private const string GETWINDOW_TICKET_NAME = "チケット";
    [NonSerialized] private const string GETWINDOW_VOICE_NAME = "ボイス";

    /// <summary>
    /// Allocates the per-instance buffers; _naderu_valid is set directly because the property
    /// setter would touch _hand.
    /// </summary>
    public sNaderu()
    {
        _position = new Vector2(0, 0);
        _atta_pos = new Vector2(0, 0);
        _prev_pos = new Vector2(0, 0);
        _naderu_valid = true;
        _init_hand_pos = Vector3.zero;
        _trace_arr = new GameObject[ORDER_COUNT];
        _heart_objects = new LinkedList<GameObject>();

    }

    public override void PreStartScene()
    {


        //heart_objectsのMergeに伴ってハートが初期化されないことがあるので、ここで初期化をおこなう。
        foreach (GameObject heart_obj in _heart_objects)
        {
            DestroyObject(heart_obj);
        }
        // A new list replaces the old one because foreach cannot remove the entries it destroys.
        _heart_objects = new LinkedList<GameObject>();

        // On the first call, the hand's authored position is captured; on later calls the hand is
        // put back there.
        if (_init_hand_pos == Vector3.zero)
        {
            _init_hand_pos = _hand.transform.localPosition;
        }
        else
        {
            _hand.transform.localPosition = _init_hand_pos;
        }

        _lamp.SetActive(false);

        // Refresh must run after _init_hand_pos is known because it moves the hand to that
        // position.
        this.Refresh();
        this.NaderuValid = true;
    }

    // ------------------------------------------------

    public override void StartScene()
    {
        gStatus.ShowGadget();
        gParameter.ShowGadget();
        gUnderButtons.ShowGadget();
        gCharacter.ShowGadget();

        // The lamp is shown only once the scene has started, and PreEndScene and PreStartScene
        // hide it.
        _lamp.SetActive(true);

        //チュートリアルの処理 
        gTutorial.SceneEnd();
    }

    // ------------------------------------------------

    public override void PreEndScene()
    {
        _lamp.SetActive(false);
    }

    // ------------------------------------------------

    private void Refresh()
    {
        _down = false;
        _attach_on = false;
        _atta_count = 0;
        _move_length = 0;

        for (int i = 0, max = _trace_arr.Length; i != max; ++i)
        {
            _trace_arr[i] = null;

        }
        _hand.transform.localPosition = _init_hand_pos;
    }

    /// <summary>
    /// Input gate read by Process and OnVoiceList; setting it also shows or hides the hand, so the
    /// two always change together.
    /// </summary>
    private bool NaderuValid
    {
        get
        {
            return _naderu_valid;
        }
        set
        {
            _naderu_valid = value;
            if (_naderu_valid)
            {
                _hand.SetActive(true);
            }
            else
            {
                _hand.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does per-frame heart cleanup first, then touch handling. The touch phases drive attaching,
    /// release counting and drag counting in that order within a single frame.
    /// </summary>
    public override void Process()
    {
        //ハート表示中の処理
        while (_heart_objects.Count > 0)
        {
            // Only the oldest heart is examined, so the loop stops at the first one still playing.
            // For example, if heart 1 plays and heart 2 has stopped, neither is removed until
            // heart 1 ends.
            GameObject v = _heart_objects.First();
            ParticleSystem ps = v.GetComponent<ParticleSystem>();

            if (!ps.isPlaying)
            {
                // The trace slot is cleared first, so the follow loop below never moves a
                // destroyed object.
                for (int i = 0, max = _trace_arr.Length; i != max; ++i)
                {
                    if (_trace_arr[i] == v)
                    {
                        _trace_arr[i] = null;
                    }
                }

                _heart_objects.RemoveFirst();
                DestroyObject(v);
            }
            else
            {
                break;
            }
        }
        // Heart cleanup above still runs when IsSable is false; only the touch handling is
        // skipped.
        if (!this.IsSable)
        {
            return;
        }

        // Multi-touch is ignored: only the first touch drives stroking.
        Touch t = new Touch();

        if (Input.touchCount == 0)
        {
            return;
        }

        t = Input.GetTouch(0);

        _position = t.position;

        Func<bool> is_down = () =>
        {
            return t.phase == TouchPhase.Began;
        };

        Func<bool> is_up = () =>
        {
            return t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
        };

        // Camera.main.ScreenPointToRay takes the raw pixel position, unlike the 640-wide
        // conversion used for placing objects.
        Func<bool> is_hit_target = () =>
        {
            Ray r = Camera.main.ScreenPointToRay(_position);
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(r, out hit)
            && hit.collider.gameObject == _target)
            {
                return true;
            }
            return false;
        };

        // Returning here after _position is updated means a touch released while input is disabled
        // never reaches the release branch.
        if (!this.NaderuValid)
        {
            return;
        }


        // A Began touch records the start position. It attaches only when the target is hit and
        // Check passes, and a failed Check opens the shortage dialog, which disables input.
        if (is_down())
        {
            if (!_down)
            {
                _atta_pos = _position;

                if (is_hit_target())
                {
                     if (this.Check())
                     {
                         _attach_on = true;
                     }
                }
            }

            _down = true;
        }

        // The lift heart is counted before CheckNaderu, so the fifth heart can come from the lift
        // itself. For example, four drag hearts followed by a release bring _atta_count to 5, and
        // the request starts.
        if (is_up())
        {
            _down = false;
            _move_length = 0;
            if (_attach_on)
            {
                this.OnCountNaderu(false);
                this.CheckNaderu();
            }

            _attach_on = false;
        }

        // Distance is added only while the finger is over the target, and _atta_pos keeps the last
        // on-target point. Leaving at x=100 and returning at x=300 adds the 200-pixel jump at once
        // and yields a heart.
        if (_attach_on && is_hit_target())
        {
            _prev_pos = _atta_pos;
            _atta_pos = _position;

            double dist_length = Vector2.Distance(_atta_pos, _prev_pos);
            if (dist_length > 0)
            {
                _move_length += dist_length;
            }

            // For example, steps of 120 and 90 pixels reach 210, which spawns a heart and resets
            // the sum to 0, so the extra 10 pixels are dropped.
            if (_move_length >= ORDER_MOVE)
            {
                this.OnCountNaderu(true);
                _move_length = 0;
            }
        }

        if (_attach_on)
        {
            // Maps screen pixels to a 640-wide UI space: on a 1280-wide screen, touch x=960
            // becomes 480, and subtracting 320 centres it to local x=160. y is scaled to
            // PLScreen.USED_HEIGHT the same way.
            int x = (int)(_position.x * 640 / Screen.width);
            int y = (int)(_position.y * (int)PLScreen.USED_HEIGHT / Screen.height);

            {
                Vector3 v = _hand.transform.localPosition;
                v.x = x - 640 / 2;
                _hand.transform.localPosition = v;
            }

            {
                Vector3 v = _hand.transform.localPosition;
                v.y = y - (int)PLScreen.USED_HEIGHT / 2;
                _hand.transform.localPosition = v;
            }

            // Drag-spawned hearts move with the finger until their particles finish and Process
            // clears their slots.
            for (int i = 0, max = _trace_arr.Length; i != max; ++i)
            {
                GameObject trace_go = _trace_arr[i];
                if (trace_go != null)
                {
                    {
                        Vector3 v = trace_go.transform.localPosition;
                        v.x = x - 640 / 2;
                        trace_go.transform.localPosition = v;
                    }

                    {
                        Vector3 v = trace_go.transform.localPosition;
                        v.y = y - (int)PLScreen.USED_HEIGHT / 2;
                        trace_go.transform.localPosition = v;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Clones the template for heart idx, which must be 0 to 4, from the path under this scene
    /// object; the clone is placed by OnCountNaderu.
    /// </summary>
    private GameObject GetHeartObject(int idx)
    {
        string obj_name = HEART_OBJ_NAMES[idx];
        Transform t = this.gameObject.transform.Find(HEART_OBJ_PATH + obj_name);
        return UIUtil.CloneGameObject(t.gameObject, HEART_CLONE_OBJ_NAME);
    }

    /// <summary>
    /// Adds one heart, with move true for a drag heart and false for a lift heart. Check runs again
    /// for every heart, so running out of fureai value mid-round opens the shortage dialog and adds
    /// nothing.
    /// </summary>
    public void OnCountNaderu(bool move)
    {
        if (!Check())
        {
            return;
        }

        // At most ORDER_COUNT hearts per round, which also keeps heart_no inside HEART_OBJ_NAMES
        // and _trace_arr.
        if (_atta_count >= ORDER_COUNT)
        {
            return;
        }

        if (gTutorial.titleID == 3)
        {
            //move が true 場合、『なでる』1 （指を離してない状態）なので
            //チュートリアルの場合省く
            if (move)
            {
                return;
            }
        }

        if (gTutorial.titleID == 4)
        {
            //move が false 場合、『なでる』2 （指を離した状態）なので
            //チュートリアルの場合省く
            if (move == false)
            {
                return;
            }
        }
        
        // The pre-increment makes count 1 to 5 and heart_no 0 to 4, which selects both the
        // template and the trace slot.
        var count = ++ _atta_count; 
        var heart_no = count - 1;

        Debug.Log("OnCountNaderu: " + _atta_count);

        // Uses the same conversion as the hand in Process, so the heart appears under the finger.
        int x = (int)(_position.x * 640 / Screen.width);
        int y = (int)(_position.y * (int)PLScreen.USED_HEIGHT / Screen.height);
        GameObject heart_go = GetHeartObject(heart_no);
        {
            Vector3 v = heart_go.transform.localPosition;
            v.x = x - 640 / 2;

            heart_go.transform.localPosition = v;
        }

        {
            Vector3 v = heart_go.transform.localPosition;
            v.y = y - (int)PLScreen.USED_HEIGHT / 2;
            heart_go.transform.localPosition = v;
        }

        heart_go.SetActive(true);

        // Only drag hearts are traced; a lift heart stays where it spawned.
        if (move)
        {
            _trace_arr[heart_no] = heart_go;
        }

        _heart_objects.AddLast(heart_go);

        ParticleSystem ps = heart_go.GetComponent<ParticleSystem>();
        if (!ps.isPlaying)
        {
            ps.Play();
        }

        // The flow sound plays only for the first heart of a round.
        if (heart_no == 0)
        {
            SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_FLOW_HEART);
        }
    }

    /// <summary>
    /// Called on each release. Fewer than ORDER_COUNT hearts leaves the count untouched for the
    /// next touch; a full count is reset to 0 before the request coroutine starts, so one release
    /// cannot start it twice.
    /// </summary>
    public void CheckNaderu()
    {
        if (_atta_count >= ORDER_COUNT)
        {
            _atta_count = 0;
            HeroinData data = Player.GetInstance().current_heroin;

            StartCoroutine(this.StartTouchDo(data.heroin_master_id));
        }
    }

    /// <summary>
    /// Throws when there is no current heroine. When the fureai value with recovery is zero or
    /// below, it opens the shortage dialog and returns false.
    /// </summary>
    private bool Check()
    {
        HeroinData data = Player.GetInstance().current_heroin;
        if (data == null)
        {
            throw new AssertionFailedException("current_heroin != null");
        }

        if (data.GetFureaiValueWithRecoveryDate() <= 0)
        {
            this.OpenShortageDialog();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables input and guards the under buttons. enable_hit_guard_proc undoes both and serves as
    /// the No callback and the end step of each Yes path. FureaiRecovery is offered first,
    /// FureaiRecoveryHalf is used when none is held, and the shop is offered when neither is held.
    /// </summary>
    private void OpenShortageDialog()
    {
        this.NaderuValid = false;

        AppBehaviour.SafeProc disable_hit_guard_proc = gUnderButtons.EnableHitGuard(this);
        AppBehaviour.SafeProc enable_hit_guard_proc = new AppBehaviour.SafeProc(() =>
        {
            this.NaderuValid = true;
            gUnderButtons.DisableHitGuard(disable_hit_guard_proc);
        });

        ItemMaster.ItemID item_id = ItemMaster.ItemID.FureaiRecovery;
        int item_id_count = Player.GetInstance().GetItemCount((int)item_id);
        if (item_id_count <= 0)
        {
            item_id = ItemMaster.ItemID.FureaiRecoveryHalf;
            item_id_count = Player.GetInstance().GetItemCount((int)item_id);
        }

        //持っていない場合 
        if (item_id_count <= 0)
        {
            AppBehaviour.SafeProc on_button_yes = new AppBehaviour.SafeProc(() =>
           {
               // The shop scene change is requested before input and the guard are restored.
               SceneManager.GetInstance().ChangeScene("s_item_shop", SceneManager.TransitionMode.Instant);
               enable_hit_guard_proc.call();
           });

            string msg = DialogMessage.EmptyFureaiPowerToShop();

            gDialog2btn.Open2btnDialog(DialogTitle.FureaiPower, msg, on_button_yes, enable_hit_guard_proc);

        }
        else
        {
            //持っている場合
            AppBehaviour.SafeProc on_button_yes = new AppBehaviour.SafeProc(() =>
            {
                // Input is restored only when PresentProcess finishes, not when the button is
                // pressed.
                ExtensionsModule.StartCoroutine(this, new SafeIEnumeratorHandle(
                   () =>
                   {
                       return PresentProcess(item_id, enable_hit_guard_proc);
                   }));

               
            });

            // When no ItemMaster is found, the dialog gets an empty item name.
            string item_name = string.Empty;

            ItemMaster imaster = MasterData.FindMaster<ItemMaster>((int)item_id);

            if (imaster != null)
            {
                item_name = imaster.name;
            }

            string msg = DialogMessage.EmptyFureaiPowerToPresent(item_name);

            gDialog2btn.Open2btnDialog(DialogTitle.FureaiPower, msg, on_button_yes, enable_hit_guard_proc);
        }

    }

    /// <summary>
    /// Waits for the player's present process coroutine to complete before calling on_end_proc.
    /// </summary>
    private IEnumerator PresentProcess(ItemMaster.ItemID item_id, AppBehaviour.SafeProc on_end_proc)
    {
        yield return StartCoroutine(Player.GetInstance().StartPresentProcess((int)item_id, null));
        on_end_proc.call();
    }

    /// <summary>
    /// Fills up to two rows, voice first and then ticket, hides the unused rows, and hides the
    /// whole window when neither applies. For example, no voice with a ticket puts the ticket in
    /// row 0 and hides row 1. The ticket row hides its first icon.
    /// </summary>
    private void SetGetWindow(GameObject wnd, HeroinVoiceMaster voice, bool ticket_flag)
    {
        Func<string, GameObject> search_go = (path) =>
            {
                Transform v = wnd.transform.Find(path);
                return v.gameObject;
            };

        GameObject[] labels = new GameObject[2]{ search_go(GETWINDOW_LABEL_PATHS[0]), search_go(GETWINDOW_LABEL_PATHS[1]) };
        GameObject[] icon0s = new GameObject[2]{ search_go(GETWINDOW_ICON0_PATHS[0]), search_go(GETWINDOW_ICON0_PATHS[1]) };
        GameObject[] icon1s = new GameObject[2]{ search_go(GETWINDOW_ICON1_PATHS[0]), search_go(GETWINDOW_ICON1_PATHS[1]) };

        int line_no = 0;
        if (voice != null)
        {
            // mood_need picks the mood sprite by index, so it must be a valid index into
            // MOOD_ICON_SPRITE_NAMES.
            string mood_icon_name = MOOD_ICON_SPRITE_NAMES[voice.mood_need];
            labels[line_no].GetComponent<UILabel>().text = GETWINDOW_VOICE_NAME;
            icon0s[line_no].GetComponent<UISprite>().spriteName = VOICE_ICON_SPRITE_NAME;
            icon1s[line_no].GetComponent<UISprite>().spriteName = mood_icon_name;

            labels[line_no].SetActive(true);
            icon0s[line_no].SetActive(true);
            icon1s[line_no].SetActive(true);
            ++line_no;
        }

        if (ticket_flag)
        {
            labels[line_no].GetComponent<UILabel>().text = GETWINDOW_TICKET_NAME;
            icon1s[line_no].GetComponent<UISprite>().spriteName = TICKET_ICON_SPRITE_NAME;

            labels[line_no].SetActive(true);
            icon0s[line_no].SetActive(false);
            icon1s[line_no].SetActive(true);
            ++line_no;
        }

        if (line_no == 0)
        {
            wnd.SetActive(false);
        }
        else
        {
            wnd.SetActive(true);
        }

        for (; line_no < 2; ++line_no)
        {
            labels[line_no].SetActive(false);
            icon0s[line_no].SetActive(false);
            icon1s[line_no].SetActive(false);
        }
    }

    /// <summary>
    /// Runs one touch request with input disabled and both hit guards held. On success it applies
    /// updates and plays the balloon, window, sounds and effects in sequence, then refreshes. On
    /// failure it shows the error dialog. Both paths release the guards and re-enable input at the
    /// end.
    /// </summary>
    private IEnumerator StartTouchDo(int heroin_master_id)
    {
        Debug.Log("StartTouchDo");

        this.NaderuValid = false;
        // ------------------------------------------------

        AppBehaviour.SafeProc on_end_proc_handle = gFullHitGuard.EnableHitGuard(this);
        AppBehaviour.SafeProc disable_hit_guard_proc_handle = gUnderButtons.EnableHitGuard(this);

        // ------------------------------------------------  
        HeroinData data = PlayerData.GetData<HeroinData>(heroin_master_id);

        // The mood before any update is kept so the later comparison can choose the mood-up sound
        // and the Love effect.
        int pre_mood_type = data.mood_type;


        ApiDoTouch req = new ApiDoTouch();
        req.HeroinMasterId = heroin_master_id;

        // In the tutorial, no network call is made; the status and response come from gTutorial.
        if (gTutorial.isTutorial)
        {
            req.SetDebugStatus(NisekoiRequestStatus.Succesed);
            req.SetDebugResponse((ApiDoTouch.SvResponse)gTutorial.GetResponse());
        }
        else
        {
            yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(req));

            // In local master mode, the request still runs, but its response is replaced by one
            // built by CreateDummyResponse.
            if (DataManager.IsLocalMaserMode)
            {
                req.SetDebugResponse(CreateDummyResponse(req));
            }
        }

        ApiDoTouch.SvResponse response = req.Response;

        // ------------------------------------------------      

        if (req.IsSuccesed)
        {
            if (response.HeroinDataUpdate != null)
            {
                // A missing heroine id in the update is filled with the requested id so the later
                // UpdateData call targets this heroine.
                if (!(response.HeroinDataUpdate.heroin_master_id.HasValue))
                {
                    Debug.LogWarning("HeroinDataUpdate heroin_master_id not HasValue");
                    response.HeroinDataUpdate.heroin_master_id = heroin_master_id;
                }
            }
            // fureai-- ローカル更新
            data.AddFureaiValue(-1);

            // ------------------------------------------------ 

            HeroinVoiceMaster play_voice_master = null;
            // A missing voice or an id of 0 leaves play_voice_master null, so the balloon later
            // shows "Empty".
            if (response.VoiceData != null && response.VoiceData.PlayVoiceId > 0)
            {
                int play_voice_id = response.VoiceData.PlayVoiceId;

                //ボイス対象取る
                play_voice_master = MasterData.GetMaster<HeroinVoiceMaster>(play_voice_id);
            }
            else
            {
                Debug.LogWarning("VoiceData Empty!");
            }
            // ------------------------------------------------ チケット
            TicketMaster ticket_data = null;
            // The ticket master lookup and the player's ticket data update happen only when the
            // update carries a ticket id.
            if (response.TicketDataUpdate != null)
            {
                TicketDataUpdate svud = response.TicketDataUpdate;

                if (!(svud.ticket_master_id.HasValue))
                {
                    Debug.LogWarning("TicketData Empty!");
                }
                else
                {
                    ticket_data = MasterData.GetMaster<TicketMaster>(svud.ticket_master_id.Value);
                    PlayerData.UpdateData<TicketData>(svud);
                }
            }
            // ------------------------------------------------ 
            if (response.VoiceData != null && response.VoiceData.NewFlag)
            {
                if (play_voice_master != null && play_voice_master.general_voice_flag == 0 ) //カスタムボイスのときだけ「NewVoice」ボイスを再生する
                {
                SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_GET_VOICE);

                Debug.Log("NewVoice!!");
                yield return StartCoroutine(gInlineEffect.StartEffect(gInlineEffect.EffectType.NEW_VOICE));
                }
            }
            // ------------------------------------------------ ボイス



            if (response.HeroinVoiceDataUpdate != null)
            {
                PlayerData.SetData<HeroinVoiceData>(response.HeroinVoiceDataUpdate);

                gStatus.GetInstance().RefreshVoice();
            }


            if (play_voice_master != null)
            {
                gTalkBalloon.OpenTalkBalloon(play_voice_master.voice_text, play_voice_master.label);
            }
            else
            {
                Debug.LogWarning("Voice Empty!");

                gTalkBalloon.OpenTalkBalloon("Empty", null);
            }

            // Waits one frame after opening the balloon before filling the get window.
            yield return null;
            // ------------------------------------------------ なでるウィンドウ
            if (gTutorial.isTutorial)
            {

                // In the tutorial, the ticket row follows response.NewTicketFlag; otherwise it
                // depends on whether a ticket master was resolved.
                SetGetWindow(_get_window, play_voice_master, response.NewTicketFlag);
            }
            else
            {
                SetGetWindow(_get_window, play_voice_master, ticket_data != null);
            }

            // The get window stays visible until the talk balloon stops playing.
            while (gTalkBalloon.IsPlaying())
            {
                yield return null;
            }

            _get_window.SetActive(false);
            // ------------------------------------------------ ムード更新         


            if (response.HeroinDataUpdate != null)
            {
                if (response.HeroinDataUpdate.mood_type.HasValue)
                {
                    data.mood_type = response.HeroinDataUpdate.mood_type.Value;
                }
                if (response.HeroinDataUpdate.last_fureai_date != null)
                {
                    data.last_fureai_date = response.HeroinDataUpdate.last_fureai_date;
                }
            }

            //念のためサーバー側のデータで更新しておく
            if (!(gTutorial.isTutorial))
            {
                if (pre_mood_type != response.HeroinData.mood_type)
                {
                    data.mood_type = response.HeroinData.mood_type;
                }
            }
            // data is read again from PlayerData so the mood comparison uses the stored record.
            data = PlayerData.GetData<HeroinData>(heroin_master_id);

            // A mood rise plays the mood-up sound; no change or a drop plays the experience sound.
            if (data.mood_type > pre_mood_type)
            {
                SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_MOOD_UP);

            }
            else
            {
                SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_EXP_UP);
            }
            // ------------------------------------------------           

            yield return null;

            // Waits for the character change to settle before any mood effect plays.
            while (!(gCharacter.GetInstance().IsChangeStable))
            {
                yield return null;
            }

            // The special effect plays only when the mood rose and is now Love.
            if (data.mood_type > pre_mood_type && data.mood_type == Mood.Love)
            {
                Debug.Log("DereDere!!");
                yield return StartCoroutine(gInlineEffect.StartEffect(gInlineEffect.EffectType.DERE_STATE));
            }

            // ------------------------------------------------ ステータス            
           

            
            if (response.HeroinDataUpdate != null)
            {
               if ( response.HeroinDataUpdate.friendship_value.HasValue ) 
               { data.friendship_value = response.HeroinDataUpdate.friendship_value.Value; }
               if ( response.HeroinDataUpdate.lv.HasValue ) 
               { data.lv = response.HeroinDataUpdate.lv.Value; }
            }

            gStatus gs = gStatus.GetInstance();

            // The full guard is re-acquired after the effect so the final DisableHitGuard call
            // releases a live handle.
            if (gs.IsEffect)
            {
                gFullHitGuard.DisableHitGuard(on_end_proc_handle); // エフェクトのときは先に解除する 

                yield return StartCoroutine(gs.StartEffect());

                on_end_proc_handle = gFullHitGuard.EnableHitGuard(this);
            }

            // The complete heroine update is applied after the status effect has played.
            if (response.HeroinDataUpdate != null)
            {
                    PlayerData.UpdateData<HeroinData>(response.HeroinDataUpdate);
            }

            // In local master mode, a level-up restores both fureai and action to their maximums
            // locally.
            if (DataManager.IsLocalMaserMode && response.LevelUpFlag)
            {
                Player.GetInstance().RecoverFureaiMax();
                Player.GetInstance().RecoverActionMax();
            }
            
           
            // なでるプレイボーイス    
            if (data.fureai_value <= 0)
            {
                // The power-empty voice plays when the stored fureai value has dropped to zero or
                // below.
                SoundPlayer.PlaySystemVoice(SystemVoiceType.POWER_EMPTY);
            }
          
            // ------------------------------------------------ 
            this.Refresh();
        }

        // The error dialog is awaited before a possible title change; Refresh is skipped on this
        // path.
        if (!(req.IsSuccesed))
        {
            gDialog2btn.OpenNetworkErrorDialog(req, null);
            yield return StartCoroutine(gDialog2btn.StartCloseWait());

            if (req.IsUpdateRequest)
            {
                sTitle.ChangeScene(); // 更新の場合
            }
        }

        // ------------------------------------------------     

        gFullHitGuard.DisableHitGuard(on_end_proc_handle);
        // Both guards are released and input is re-enabled on the success and failure paths alike.
        gUnderButtons.DisableHitGuard(disable_hit_guard_proc_handle);

        // なでる.
        this.NaderuValid = true;

        gTutorial.ActionEnd();
    }

    /// <summary>
    /// Builds a local response. It picks a random voice matching the heroine, her equipped costume
    /// (or costume 0) and her current mood, and a random ticket master. It then changes the heroine
    /// record itself and copies the result into the update.
    /// </summary>
    private ApiDoTouch.SvResponse CreateDummyResponse(ApiDoTouch request)
    {
        int heroin_master_id = request.HeroinMasterId;
        HeroinData heroin = Player.GetInstance().heroins[heroin_master_id] as HeroinData;
        HeroinCostumeData costume_data = Player.GetInstance().GetEquipCosutumeData(heroin_master_id);
        int costume_master_id = costume_data.heroin_costume_master_id;

        List<HeroinVoiceMaster> voice_list = new List<HeroinVoiceMaster>();
        foreach (HeroinVoiceMaster voice_master in MasterData.GetMasters<HeroinVoiceMaster>())
        {
            if (voice_master.heroin_master_id != heroin_master_id)
            {
                continue;
            }
            // A voice with costume id 0 matches any costume.
            if (voice_master.heroin_costume_master_id != costume_master_id && voice_master.heroin_costume_master_id != 0)
            {
                continue;
            }
            if (voice_master.mood_need != heroin.mood_type)
            {
                continue;
            }
            voice_list.Add(voice_master);
        }

        HeroinVoiceMaster play_voice = null;
        bool new_flag = false;
        if (voice_list.Count > 0)
        {
            // The integer Range excludes its upper bound, so voice_idx is always a valid index.
            int voice_idx = UnityEngine.Random.Range(0, voice_list.Count);
            play_voice = voice_list[voice_idx];
            new_flag = true;
        }
        else
        {
            Debug.LogWarning("Empty voice.");
        }

        var ticket_masters = MasterData.GetMastersDictionary<TicketMaster>();
        // Walks the dictionary to its ticket_idx-th entry in enumeration order.
        int ticket_idx = UnityEngine.Random.Range(0, ticket_masters.Count);
        TicketMaster ticket_master = null;
        foreach (var pair in ticket_masters)
        {
            if (ticket_idx-- == 0)
            {
                ticket_master = (TicketMaster)pair.Value;
                break;
            }
        }

        heroin.AddFureaiValue(-1);
        // The integer Range(3, 5) yields 3 or 4 friendship points.
        bool level_up = heroin.AddFriendshipValue(UnityEngine.Random.Range(3, 5));
        heroin.IncFureaiCount();

        TicketDataUpdate ticket_update = new TicketDataUpdate();
        ticket_update.ticket_data_id = Player.GetInstance().GetActionCardNewId();
        ticket_update.ticket_master_id = ticket_master.ticket_master_id;
        ticket_update.status = 1;
        ticket_update.getdate = DateTime.Now;

        SvPlayVoice voice_data = new SvPlayVoice();
        voice_data.PlayVoiceId = (play_voice != null) ? play_voice.heroin_voice_master_id : 0;
        voice_data.NewFlag = new_flag;
        voice_data.PlayVoiceText = string.Empty;

        HeroinDataUpdate heroin_update = new HeroinDataUpdate();
        // The update is filled from the heroine after the fureai, friendship and count changes
        // above.
        PlayerData.UpdateToData(typeof(HeroinData), typeof(HeroinDataUpdate), heroin, heroin_update);

        ApiDoTouch.SvResponse response = new ApiDoTouch.SvResponse();
        response.LevelUpFlag = level_up;
        response.VoiceData = voice_data;
        // The dummy response always reports a new ticket.
        response.NewTicketFlag = true;
        response.TicketDataUpdate = ticket_update;
        response.HeroinData = heroin;
        response.HeroinDataUpdate = heroin_update;
        return response;
    }

    /// <summary>
    /// Ignored while input is disabled. It disables input, hides the target and lamp, and guards
    /// the under buttons, and VoiceListProcess restores all of these when the album closes.
    /// </summary>
    public void OnVoiceList()
    {
        if (!this.NaderuValid)
        {
            return;
        }

        AppBehaviour.SafeProc disable_hit_guard_proc = gUnderButtons.EnableHitGuard(this);
        NaderuValid = false;
        _target.SetActive(false);
        _lamp.SetActive(false);

        ExtensionsModule.StartCoroutine(this,
            new SafeIEnumeratorHandle(
                () =>
                {
                    return VoiceListProcess(disable_hit_guard_proc);
                })
            );
    }

    /// <summary>
    /// Opens the album for the heroine's costume album and waits one frame, so the album can report
    /// itself valid before the wait loop polls it.
    /// </summary>
    private IEnumerator VoiceListProcess(AppBehaviour.SafeProc disable_hit_guard_proc)
    {
        HeroinData heroin = Player.GetInstance().current_heroin;
        int costume_id = heroin.costume_id;
        HeroinCostumeMaster costume_master = MasterData.GetMaster<HeroinCostumeMaster>(costume_id);

        gVoiceAlbum.Open(heroin.heroin_master_id, costume_master.album_id);

        yield return null;

        while (gVoiceAlbum.IsValidGadget)
        {
            yield return null;
        }

        NaderuValid = true;
        _target.SetActive(true);
        _lamp.SetActive(true);
        gUnderButtons.DisableHitGuard(disable_hit_guard_proc);
    }
}
