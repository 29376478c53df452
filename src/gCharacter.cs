/*
 * Shows and hides the on-screen heroine character and keeps its costume prefab, mood expression,
 * lip-sync and background music in step with the player's current heroine. The static methods find
 * or create the one instance through GadgetManager and then show or hide it. Show runs Initialize,
 * which computes the mood, and StartCostumeRefresh loads and swaps the character prefab.
 * UpdateMain then polls each frame for voice status, mood decay and BGM. The coroutines coordinate
 * through the _character_stable and _mood_stable flags: each waits until the other transitions
 * finish before it takes its turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class gCharacter : GadgetBase {
    [System.NonSerialized]
    public const string GADGET_SCENE_NAME = "g_character";
    [System.NonSerialized]
    public const string SHOW_ANIMATION_NAME = "character_in";
    [System.NonSerialized]
    public const string HIDE_ANIMATION_NAME = "character_out";

    [System.NonSerialized]
    public const string CHARACTER_NAME = "character";
    [System.NonSerialized]
    public const string ANIMATION_PATH = "anchor/offset/chara";

    [System.NonSerialized]
    public const string EYE_BASE_PATH = "anchor/offset/chara/b_cel";
    [System.NonSerialized]
    public const string MOUTH_BASE_PATH = "anchor/offset/chara/c_cel";
    [System.NonSerialized]
    public static readonly string[] MOOD_TYPE_NAMES = new string[] {string.Empty, "1_oko", "0_normal", "2_gokigen", "3_dere"};
    [System.NonSerialized]
    private const string BG_OBJECT_DIC_PATH = "bg/anchor/offset/";
    [System.NonSerialized]
    public const string FADE_OBJ_PATH = "bg/anchor/offset";

    [System.NonSerialized]
    public const string PREFABS_PATH = "prefabs/character_prefab/";
    /// <summary>
    /// For example, heroin id 3 with costume id 12 formats to "chr03_012", which is used both as
    /// the asset bundle name and as the asset name.
    /// </summary>
    [System.NonSerialized]
    public const string PREFABS_NAME = "chr{0:D2}_{1:D3}";

	private int _heroin_master_id;
    private int _heroin_costume_master_id;

    public int _mood_type;

    private string _current_prefabs_name;

    private GameObject _character_obj = null;
    private GameObject _character_animation_obj = null;

    private GameObject _mouth_obj;

    private GameObject _eye_obj;

    /// <summary>
    /// Starts at -1 so the first CalcMoodType call always builds _mood_down_minutes_list; it is
    /// rebuilt only when the heroine changes.
    /// </summary>
    private int _mood_heroin_master_id = -1;

    /// <summary>
    /// Indexed by mood value; each entry holds the minutes without contact before that mood drops
    /// one step.
    /// </summary>
    private int[] _mood_down_minutes_list;

    /// <summary>
    /// Counts show/hide coroutines that are waiting or running, so IsCharacterStable stays false
    /// while any are queued, even between animations.
    /// </summary>
    private int _character_stable_count = 0;
    private bool _character_stable = true;

    private bool _character_show;

    private int _mood_stable_count = 0;
    private bool _mood_stable = true;

    private bool _play_mouth = false;
    /// <summary>
    /// Label of the voice started through PlayVoiceWithMouth; UpdateMain drives the mouth only
    /// while this voice is the one playing.
    /// </summary>
    private string _play_voice_label;


	/////////////////////////////////////////////////////////
	/// static
	/////////////////////////////////////////////////////////
	public static void ShowGadget()
	{
		gCharacter obj = GetInstance ();
		if (obj == null)
		{
			// The gadget does not exist yet, so it is created asynchronously and shown from the
			// creation callback.
			GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (GadgetBase gadget) =>
			{
				gadget.Show();
			});
		}
		else
		{
			obj.Show();
		}
	}
    public static void ShowGadget(System.Action<gCharacter> initcb)
    {
        gCharacter obj = GetInstance();
        if (obj == null)
        {
            GadgetManager.GetInstance().CreateGadget(GADGET_SCENE_NAME, (GadgetBase gadget) =>
            {
                // The caller's setup runs before Show so that the show sequence sees the prepared
                // state.
                initcb(gadget as gCharacter);
                gadget.Show();
            });
        }
        else
        {
            initcb(obj);
            obj.Show();
        }
    }
    public static void HideGadget(bool destroy)
    {
        gCharacter obj = GetInstance ();
		if(obj != null) obj.Hide(destroy);
    }
	public static void HideGadget()
	{
		HideGadget(false);
	}
	public static gCharacter GetInstance()
	{
        return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gCharacter;
	}
	public static bool IsValidGadget
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}
	public static bool IsShowStableGadget
	{
		get
		{
			gCharacter gadget = GetInstance();
			return (gadget != null && gadget.IsStable && gadget.IsShow);
		}
	}
	public override string GetGadgetName() { return GADGET_SCENE_NAME; }

    public static void StartInitialize()
    {
        ShowGadget((gCharacter gadget) =>
        {
            // StartInit marks the character as already shown, so the show coroutine that follows
            // skips the entrance animation.
            gadget.StartInit();
        });
    }

    public bool IsChangeStable
    {
        get { return (IsCharacterStable && IsMoodStable); }
    }
    public bool IsCharacterStable
    {
        get { return _character_stable && _character_stable_count == 0; }
    }
    public bool IsMoodStable 
    {
        get { return _mood_stable  && _mood_stable_count == 0; } 
    }

    protected override void AwakeGadget()
    {
        Show();
    }

    /// <summary>
    /// Sets _character_show without playing an animation; a later StartCharacterShow then only
    /// yields once and does not animate.
    /// </summary>
    public void StartInit()
    {
        Initialize();
        _character_show = true;
        IsShow = true;
    }

	private GameObject GetCharacterObject(string path)
	{
        Debug.Log("" + path);

		// Returns null until a character prefab has been instantiated by StartCostumeRefresh.
		return _character_obj ? _character_obj.transform.Find( path ).gameObject : null;
	}
	public void Initialize()
	{
        HeroinData heroin = Player.GetInstance().current_heroin;
        // With no current heroine only the normal expression is applied; ids and costume stay
        // unchanged.
        if (heroin == null)
        {
            SetMoodType((int)Mood.Normal);
            return;
        }

		// Same heroine as before: nothing is recomputed, so costume changes for her need
		// StartCostumeRefresh called directly.
		if( _heroin_master_id == heroin.heroin_master_id )
		{
			return;
		}

		_heroin_master_id = heroin.heroin_master_id;
        HeroinCostumeData costume = Player.GetInstance().GetEquipCosutumeData(_heroin_master_id);
        _heroin_costume_master_id = costume.heroin_costume_master_id;

        // The mood is applied to the current parts here, and StartCostumeRefresh reapplies it once
        // the new prefab exists.
        SetMoodType(CalcMoodType(heroin));

        StartCoroutine(StartCostumeRefresh(false));
    }
    public IEnumerator StartCharacterShow()
    {
        // The counter goes up before waiting, so callers polling IsCharacterStable see the pending
        // show at once.
        ++_character_stable_count;
        while (!_character_stable) yield return null;
		if(!_character_show)
		{
            // Clearing the flag acts as a lock: other show/hide, costume and mood coroutines wait
            // in their loops until the animation ends.
            _character_stable = false;
	        _character_show = true;
	        yield return StartCoroutine(UIUtil.StartAnimation(GetCharacterObject(ANIMATION_PATH), SHOW_ANIMATION_NAME));
            _character_stable = true;
        }
        else 
        {
            yield return null;
        }
        --_character_stable_count;
    }
    public IEnumerator StartCharacterHide()
    {
        ++_character_stable_count;
        while (!_character_stable) yield return null;
        // Voice and mouth stop before the exit animation, even if the character is already hidden.
        StopVoiceWithMouth();
        if (_character_show)
        {
            _character_stable = false;
            _character_show = false;
            yield return StartCoroutine(UIUtil.StartAnimation(GetCharacterObject(ANIMATION_PATH), HIDE_ANIMATION_NAME));
            _character_stable = true;
        }
        else
        {
            yield return null;
        }
        --_character_stable_count;
    }
    public IEnumerator StartMoodHide()
    {
        while (!_mood_stable) yield return null;
        _mood_stable = false;
        GameObject obj = UIUtil.GetChildObject(gameObject, FADE_OBJ_PATH);
        yield return StartCoroutine (UIUtil.StartOutAnimation (obj));
        _mood_stable = true;
    }
    public IEnumerator StartMoodShow()
    {
        while (!_mood_stable) yield return null;
        _mood_stable = false;
        GameObject obj = UIUtil.GetChildObject(gameObject, FADE_OBJ_PATH);
        yield return StartCoroutine(UIUtil.StartInAnimation(obj));
        _mood_stable = true;
    }
    public IEnumerator StartMoodChange(int to_mood_type)
    {
        Debug.Log("" + "StartStartMoodChange");
        
        //機嫌表情が不安定な時は待つ
        while (!_mood_stable || !_character_stable) yield return null;

        // The background fades out, the expression parts switch while it is hidden, and then it
        // fades back in.
        yield return StartCoroutine(StartMoodHide());
        SetMoodType(to_mood_type);
        yield return StartCoroutine(StartMoodShow());

        Debug.Log("" + "EndStartMoodChange");

        _mood_stable = true;
    }
    /// <summary>
    /// Decays the stored mood by one step for each full period without contact and writes the
    /// result back. Example: mood two steps above Anger, periods 60 then 120 minutes, 200 minutes
    /// since last contact. 200 &gt; 60 lowers it one step with minutes=60, and 200 &gt; 180 lowers
    /// it again with minutes=180. Now the mood is Anger, the loop ends, and the date moves on 180
    /// minutes.
    /// </summary>
    public int CalcMoodType(HeroinData heroin)
    {
        int mood = (int)heroin.mood_type;

        //通常以上で機嫌チェック
        if (mood > (int)Mood.Anger)
        {
            if (heroin.last_fureai_date != null)
            {
                System.DateTime last_fureai_date = DateUtil.Parse(heroin.last_fureai_date, System.DateTime.MinValue);
                if (last_fureai_date != System.DateTime.MinValue)
                {
                    //(通常は) 指定時間触れ合いがなければ機嫌のマイナスフラグを立てる
                    if (_mood_heroin_master_id != heroin.heroin_master_id)
                    {
                        _mood_heroin_master_id = heroin.heroin_master_id;

                        // Sized so every mood up to Love can be used as an index; moods with no
                        // master row keep a period of 0.
                        _mood_down_minutes_list = new int[(int)Mood.Love + 1];
                        Dictionary<int, BasicMasterData> mood_master_dic = MasterData.GetMastersDictionary<HeroinMoodMaster>();

                        foreach (HeroinMoodMaster mood_data in mood_master_dic.Values)
                        {
                            if (mood_data.heroin_master_id == heroin.heroin_master_id)
                            {
                                _mood_down_minutes_list[(int)mood_data.mood_type] = mood_data.mood_down_minutes;
                            }
                        }
                    }

                    int minutes = 0;
                    while (mood > (int)Mood.Anger)
                    {
                        // Periods add up from the original contact date, so several steps can fall
                        // in one call when a long time has passed.
                        if (DateUtil.DateTimeFromServerNow > last_fureai_date.AddMinutes(minutes + _mood_down_minutes_list[mood]))
                        {
                            minutes += _mood_down_minutes_list[mood];
                            --mood;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // The spent periods move the date on, so the next call counts only from the lowered mood.
                    if (minutes > 0)
                    {
                        heroin.last_fureai_date = last_fureai_date.AddMinutes(minutes).ToString(DateUtil.Format);
                    }
                }
            }
        }

        // The decayed mood is written back to the heroine data.
        heroin.mood_type = mood;
        return mood;
    }
	public void SetMoodType(int mood_type)
	{
		// Exactly one child per root stays active, the one whose index equals mood_type; a value
		// outside 1 to 4 deactivates them all.
		for(int mood_type_index = 1; mood_type_index < MOOD_TYPE_NAMES.Length; ++mood_type_index )
		{
            bool check = (mood_type_index == mood_type);
            UIUtil.SetChildActive(_mouth_obj, MOOD_TYPE_NAMES[mood_type_index], check);
            UIUtil.SetChildActive(_eye_obj, MOOD_TYPE_NAMES[mood_type_index], check);
            UIUtil.SetChildActive(gameObject, BG_OBJECT_DIC_PATH + MOOD_TYPE_NAMES[mood_type_index], check);
		}
		if( _mood_type != mood_type  )
		{
			_mood_type = mood_type;
		}
	}

    public IEnumerator StartCostumeRefresh(bool first_equip)
    {
        HeroinCostumeData costume = Player.GetInstance().GetEquipCosutumeData(_heroin_master_id);
        _heroin_costume_master_id = costume.heroin_costume_master_id;

        // The prefab is identified by heroine and equipped costume, so an unchanged pair leaves
        // the character as it is.
        string prefabs_name = string.Format(PREFABS_NAME, _heroin_master_id, _heroin_costume_master_id);
        if (_current_prefabs_name == prefabs_name)
        {
            yield return null;
            yield break;
        }

        if (!_character_stable)
        {
            // A costume swap must not start while another swap or a show/hide animation holds the
            // character lock.
            throw new Boo.Lang.Runtime.AssertionFailedException("_character_stable == false");
        }
        _character_stable = false;
        StopVoiceWithMouth();

        //差し替え元
        Transform old_obj_t = gameObject.transform.Find(CHARACTER_NAME);

        //新規作製
        bool load_result = false;
        yield return AssetBundleLoader.Instance.LoadBundle(prefabs_name, (bool v) => { load_result = v; Debug.Log("" + "AssetBundleLoad:" + load_result + ", name=" + prefabs_name); });
        if (!load_result)
        {
            Debug.LogError("" + "Failed AssetBundleLoad! " + prefabs_name);
            // On load failure the lock is released and the old character stays in place.
            _character_stable = true;
            yield break;
        }
        GameObject prefab = AssetBundleLoader.Instance.Load<GameObject>(prefabs_name, prefabs_name);
        _character_obj = Instantiate(prefab) as GameObject;

        //Shaderをデバイスの対応に切り替え
        int i = 0;
        UISprite[] 	sprites = _character_obj.GetComponentsInChildren<UISprite>();
        while(i < sprites.Length)
        {
            UnityEngine.Shader shader = sprites[i].material.shader;
            // Each sprite's shader is replaced by the one found under the same name, so the
            // material uses the shader available on this device.
            sprites[i].material.shader = UnityEngine.Shader.Find(shader.name);

            ++i;
        }

        //AssetBundle開放
        AssetBundleLoader.Instance.UnloadBundle(prefabs_name);
        Resources.UnloadUnusedAssets();
        
        _current_prefabs_name = prefabs_name;

        _character_obj.name = CHARACTER_NAME;
        Transform chr_obj_t = _character_obj.transform;
        chr_obj_t.parent = gameObject.transform;
        chr_obj_t.localPosition = Vector3.zero;
        chr_obj_t.localScale = Vector3.one;

        // Cached part references now point into the new prefab; SetMoodType and ChangeMouthMode
        // use them.
        _character_animation_obj = GetCharacterObject(ANIMATION_PATH);
        _eye_obj = GetCharacterObject(EYE_BASE_PATH);
        _mouth_obj = GetCharacterObject(MOUTH_BASE_PATH);

        //古いオブジェクトを破棄
        if (old_obj_t != null)
        {
            GameObject old_obj = old_obj_t.gameObject;
            // Deactivated first because Destroy takes effect only at the end of the frame, and the
            // old character must not show next to the new one.
            old_obj.SetActive(false);
            Destroy(old_obj);
        }

        // Reapplies the current mood so the new prefab's eye, mouth and background match it.
        SetMoodType(_mood_type);
        _character_obj.SetActive(true);

        if (first_equip)
        {
            SayEquipVoice();
        }

        _character_stable = true;
    }
    private void SayEquipVoice()
    {
        Dictionary<int, BasicMasterData> dictionary = MasterData.GetMastersDictionary<HeroinVoiceMaster>();

        HeroinVoiceMaster master = null;

        // The first matching entry in dictionary order is used if several voices fit the costume.
        foreach (KeyValuePair<int, BasicMasterData> p in dictionary)
        {
            HeroinVoiceMaster m = p.Value as HeroinVoiceMaster;
            if (m.heroin_costume_master_id != _heroin_costume_master_id)
            {
                continue;
            }
            if (m.mood_need != (int)Mood.None)
            {
                continue;
            }

            master = m;
            break;
        }

        if (master != null)
        {
            SoundPlayer.PlayVoice(master.label);
        }
        else
        {
            Debug.LogWarning("" + "equip voice not found. costume_master_id=" + _heroin_costume_master_id);
        }
    }

    private void ChangeMouthMode(bool play)
    {
        if (_mouth_obj == null) return;

        // Skips repeated calls from UpdateMain so the animations are not restarted every frame.
        if (_play_mouth == play) return;
        _play_mouth = play;

        //パーティクル含め、口パクしているアニメーションを止める or 動かす
        Transform mouth_t = _mouth_obj.transform.Find(MOOD_TYPE_NAMES[_mood_type]);
        GameObject child_obj = mouth_t.gameObject;

        Animation animation = child_obj.GetComponent<Animation>();
        foreach (AnimationState state in animation)
        {
            if (play)
            {
                // While talking, every clip without "stop" in its name plays; when silent, only
                // the "stop" clips play.
                if (state.name.IndexOf("stop") < 0)
                {
                    animation.Play(state.name);
                }
            }
            else
            {
                if (state.name.IndexOf("stop") >= 0)
                {
                    animation.Play(state.name);
                }
            }
        }
    }
    public void PlayMouth()
    {
        ChangeMouthMode(true);
    }

    public void StopMouth()
    {
        ChangeMouthMode(false);
    }

    protected override IEnumerator StartShow()
    {
        Initialize();

        yield return StartCoroutine(StartCharacterShow());
    }

	protected override IEnumerator StartHide()
	{
        yield return StartCoroutine(StartCharacterHide());
    }
	public override void UpdateMain()
	{
        HeroinData heroin = Player.GetInstance().current_heroin;
        if (heroin == null) return;
        //口パク監視
        if (_play_voice_label != null && SoundPlayer.voiceLabel == _play_voice_label)
        {
            if (NisekoiSoundDriver.Instance.GetVoiceStatus() != NisekoiSoundDriver.SoundState.Stop)
            {
                PlayMouth();
            }
            else
            {
                StopMouth();
                // Clearing the label ends tracking, so a later replay of the same label does not
                // move the mouth.
                _play_voice_label = null;
            }
        }
        else
        {
            StopMouth();
        }

 		// Mood and BGM updates wait until no character or mood transition is in progress.
 		if( !_character_stable || !_mood_stable )
		{
			return;
		}

		//機嫌アニメ変更
        RefreshMoodType();

        //BGM切り替え
        if (SoundPlayer.bgmID != (int)SoundPlayer.SoundID.BGM_DRUMROLL)
        {
            if (gCardWindow.CalcComboLevel(_mood_type, heroin.combo_count, heroin.combo_enddate) == gCardWindow.ComboLevel.UltraCombo)
            {
                SoundPlayer.PlayBGM((int)SoundPlayer.SoundID.BGM_ULTRA_COMBO);
            }
            else if (_mood_type == (int)Mood.Love)
            {
                SoundPlayer.PlayBGM((int)SoundPlayer.SoundID.BGM_LOVE_FEVER);
            }
            else if (gTutorial.isTutorial)
            {
                SoundPlayer.PlayBGM((int)SoundPlayer.SoundID.BGM_TUTORIAL);
            }
            else
            {
                SoundPlayer.StopBGM();
            }
        }
    }

    public void RefreshMoodType() 
    {
        // Uses the heroine recorded by Initialize, not the player's current heroine.
        HeroinData heroin = (Player.GetInstance().heroins[_heroin_master_id] as HeroinData);
        if (heroin == null)
        {
            return;
        }

        int mood = CalcMoodType(heroin);
        if (mood != _mood_type)
        {
            // The coroutine runs at once into StartMoodHide, which clears _mood_stable, so
            // UpdateMain stops calling this method until the change ends.
            StartCoroutine(StartMoodChange(mood));
        }
    }
    public void PlayVoiceWithMouth(string voice_label)
    {
        string play_voice = "PlayVoiceWithMouth: " + voice_label;
        Debug.Log("" + play_voice);
        // Stored before playback so UpdateMain can tell this voice apart from others and close the
        // mouth when it ends.
        _play_voice_label = voice_label;

        SoundPlayer.PlayVoice(voice_label);
        PlayMouth();
    }
    public void StopVoiceWithMouth()
    {
        Debug.Log("" + "StopVoiceWithMouth");
        SoundPlayer.StopVoice();
        StopMouth();
    }
}
