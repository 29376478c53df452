/*
 * Shows the current heroine's status panel: her name, her level, a friendship gauge filled between
 * the current and next level thresholds, and a played/total voice count for her equipped costume.
 * Static helpers find the single instance through GadgetManager by scene name and create it on
 * demand. StartShow refreshes the labels before the in animation plays. _view_level and
 * _view_friendship_value hold what the panel currently displays, and StartEffect walks them up to
 * the player's real values, sliding the gauge and opening a level-up dialog for each level gained
 * while a hit guard holds off input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/*
●使用方法

使用しているのは以下。

g_status
(s_action_menu内に配置済み)

gStatus.ShowGadget();
表示。

gStatus.StartInitialize();
表示して、表示内容を更新する。

gStatus gStatus = GadgetManager.GetInstance().GetGadgetObject(gStatus.GADGET_SCENE_NAME) as gStatus;
インスタンスを取得可能

gStatus.IsValidGadget
表示しているかを bool でチェックする.

*/

[Serializable]
public class gStatus : GadgetBase
{

	//----------------------------------------------------------------------
	[NonSerialized]
	public const string GADGET_SCENE_NAME = "g_status";  //ガジェットのシーン名
	[NonSerialized]
	private const string SHOW_ANIMATION_NAME = "main_status_in";  //表示アニメーション名
	[NonSerialized]
	private const string HIDE_ANIMATION_NAME = "main_status_out";  //非表示アニメーション名
	[NonSerialized]
	private const string VOICE_TEXT_FORMAT = "{0:D2}/{1:D2}";
	[NonSerialized]
	private const float FRIENDSHIPVALUE_STEP = 0.05f;   // 好感度ゲージの１フレーム毎の増分
	
	/// <summary>
	/// This object must carry the Animation that plays the in and out clips; GetAnimation looks it
	/// up and caches it in _animation.
	/// </summary>
	public GameObject _animation_object = null;
	private Animation _animation = null;
	public UILabel _heroinNameLabel = null;
	public UILabel _heroinLvLabel = null;
	public UISprite _friendshipValueSprite = null;
	public UILabel _voiceLabel = null;
	public GameObject _cosget_menu_button = null;

	private bool _cosget_button_visible = false;
	/// <summary>
	/// These hold the displayed friendship value and level, which can lag behind the player's data
	/// until StartEffect catches them up; IsEffect compares against them, and GetFriendshipBase and
	/// GetFriendshipMax look up thresholds by _view_level rather than by the real level.
	/// </summary>
	private int _view_friendship_value = 0;
	private int _view_level = 0;

	/// <summary>
	/// Creates the gadget when no instance exists and shows it from the creation callback,
	/// otherwise shows the existing one.
	/// </summary>
	public static void ShowGadget()
	{
		gStatus gadget = GetInstance();
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				(GadgetBase gadget_) => {
					gadget_.Show();
				}
			);
		} else {
			gadget.Show();
		}
	}
	
	/// <summary>
	/// The init callback runs before Show on both paths, so a caller's setup is in place before
	/// StartShow plays the in animation.
	/// </summary>
	public static void ShowGadget(Action<gStatus> initcb)
	{
		gStatus gadget = GetInstance();
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(
				GADGET_SCENE_NAME,
				(GadgetBase gadget_) => {
					initcb(gadget_ as gStatus);
					gadget_.Show();
				}
			);
		} else {
			initcb(gadget as gStatus);
			gadget.Show();
		}
	}

	/// <summary>
	/// Does nothing when the gadget was never created.
	/// </summary>
	public static void HideGadget(bool destroy)
	{
		gStatus gadget = GetInstance();
		if(gadget != null) {
			gadget.Hide(destroy);
		}
	}

	public static void HideGadget()
	{
		HideGadget(false);
	}
	
	public static gStatus GetInstance()
	{
		gStatus gadget = GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gStatus;
		return gadget;
	}

	public static bool IsValidGadget     // 表示状態ならtrue
	{
		get
		{
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}

	/// <summary>
	/// False when no instance exists, so this can be polled before the gadget is created.
	/// </summary>
	public static bool IsShowStableGadget // Show状態で安定しているならtrue
	{
		get
		{
			gStatus instance = GetInstance();
			return (instance != null && instance.IsStable && instance.IsShow);
		}
	}

	public override string GetGadgetName()
	{
		return GADGET_SCENE_NAME;
	}

	//----------------------------------------------------------------------

	public static void StartInitialize()
	{
		ShowGadget(
			(gStatus gadget) => {
				// StartInit hides the costume button, refreshes the labels and sets IsShow
				// directly.
				gadget.StartInit();
			}
		);
	}

	private Animation GetAnimation()
	{
		// The component is looked up once and then reused for every show and hide.
		if(_animation == null) {
			_animation = _animation_object.GetComponent<Animation>();
		}
		return _animation;
	}
	
	/// <summary>
	/// Labels are refreshed before the clip starts, so the panel enters already showing current
	/// data; the coroutine ends only once the in animation has stopped playing.
	/// </summary>
	protected override IEnumerator StartShow()
	{
		//------------
		RefreshAll();
		//------------
		GetAnimation().PlayQueued(SHOW_ANIMATION_NAME, QueueMode.PlayNow);
		while(GetAnimation().isPlaying == true){
			yield return null;
		}
	}
	
	protected override IEnumerator StartHide()
	{
		GetAnimation().PlayQueued(HIDE_ANIMATION_NAME, QueueMode.PlayNow);
		while(GetAnimation().isPlaying == true){
			yield return null;
		}
	}

	public void StartInit()
	{
		this.CosgetButtonVisible = false;
		this.RefreshAll();
		this.IsShow = true;
	}

	public bool CosgetButtonVisible
	{
		get
		{
			return _cosget_button_visible;
		}

		set
		{
			_cosget_button_visible = value;
			// Keeps the button's active state in step with the stored flag.
			_cosget_menu_button.SetActive(_cosget_button_visible);
		}
	}

	public void RefreshAll()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		if (heroin_data == null) {
			// With no heroine selected, the whole panel object is deactivated instead of showing
			// old text; it is switched back on once a heroine is selected.
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
		}
		else {
			if (!gameObject.activeSelf) {
				gameObject.SetActive(true);
			}
			// RefreshLevel also copies the real level and friendship into the displayed fields, so
			// after a refresh IsEffect is false until the player's data changes again.
			RefreshLevel();
			RefreshNames();
			RefreshVoice();
		}
	}

	// ヒロインの名前
	private void RefreshNames()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		if (heroin_data == null) return;
		HeroinMaster heroin_master = MasterData.GetMaster<HeroinMaster>(heroin_data.heroin_master_id);
		_heroinNameLabel.text = heroin_master.fullname;
	}

	// Level
	private void RefreshLevel()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		if (heroin_data == null) return;
		// _view_level must be set before GetFriendshipBase and GetFriendshipMax are called,
		// because both read it.
		_view_friendship_value = heroin_data.friendship_value;
		_view_level = heroin_data.lv;
		_heroinLvLabel.text = _view_level.ToString();

		int need_base = GetFriendshipBase();
		int need_amount1 = _view_friendship_value - need_base;
		int need_amount2 = GetFriendshipMax() - need_base;
		// The gauge shows progress within the current level: with thresholds 100 and 200 and a
		// friendship value of 150, the fill is (150-100)/(200-100) = 0.5.
		_friendshipValueSprite.fillAmount = (float)((double)need_amount1/(double)need_amount2);
	}

	// ヒロインの音声再生数
	public void RefreshVoice()
	{
		// 前提データを取得
		HeroinData heroin_data = Player.GetInstance().current_heroin; // プレイヤーの現在選択しているヒロイン
		if (heroin_data == null) return;
		HeroinCostumeData costume_data = Player.GetInstance().GetEquipCosutumeData(heroin_data.heroin_master_id); // ヒロインの装備しているコスチューム
		// Counts every voice master entry that belongs to the equipped costume, and counts as
		// played those whose voice master id is a key in the player's voice dictionary.
		int total_num = 0; // その時点でのコスチューム（＝その時点で期間内）に含まれる音声総数
		int play_num = 0; // プレイヤーがそのコスチュームで再生済みの音声数
		Dictionary<int, PlayerDataBase> play_voice_data = Player.GetInstance().voices; // プレイヤーの再生済み音声

		// MasterDataのHeroinVoiceMasterクラスの要素数、つまり音声総数へアクセス＆走査
		foreach(HeroinVoiceMaster heroin_master in MasterData.GetMasters<HeroinVoiceMaster>()) {
			// コスチュームが指定のものでなければ対象外
			if (costume_data.heroin_costume_master_id != heroin_master.heroin_costume_master_id) continue;
			
			// PlayerDataのHeroinVoiceDataの要素を走査 → キー（＝音声マスタID）を比較
			total_num++;						// マスターの中に含まれる音声総数を加算
			PlayerDataBase player = null;		// 空データを作る
			if(play_voice_data.TryGetValue(heroin_master.heroin_voice_master_id, out player)) {
				// 再生済みの音声であるので、「{0}/{1}」表記の前者に加算
				play_num++;	// 再生済み音声数を加算
			}
		}

		// 現在の音声再生数/総数、をUILabelで更新
		_voiceLabel.text = string.Format(VOICE_TEXT_FORMAT, play_num, total_num); //FORMAT定数は{0:D2}/{1:D2}
		return;
	}
	//----------------------------------------------------------------------

	public override void InitGadgetDummyScene()
	{
		this.RefreshAll();
	}
		
	/// <summary>
	/// True while the displayed level or friendship differs from the player's data; this keeps
	/// StartEffect looping.
	/// </summary>
	public bool IsEffect
	{
		get
		{
			HeroinData heroin_data = Player.GetInstance().current_heroin;
			return (_view_friendship_value != heroin_data.friendship_value ||
			        _view_level != heroin_data.lv
			        );
		}
    }

	/// <summary>
	/// Advances the fill by 1/targetFrameRate each frame, and Math.Min makes the last step land
	/// exactly on the target; at 30 fps a slide from 0.5 to 1.0 takes 15 frames.
	/// </summary>
	private IEnumerator StartSliderAnimation(double fm_amount, double to_amount)
	{
		while(fm_amount<to_amount) {
			fm_amount+=1f/Application.targetFrameRate;
			_friendshipValueSprite.fillAmount = (float)Math.Min(to_amount, fm_amount);
			yield return null;
		}
	}

	/// <summary>
	/// Friendship needed to reach the displayed level, or 0 when no level master matches.
	/// </summary>
	int GetFriendshipBase()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		HeroinLevelMaster master = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_data.heroin_master_id, _view_level);
		return master != null ? master.need_friendship_value : 0;
	}
	
	/// <summary>
	/// Friendship needed for the level after the displayed one; when no such level master exists it
	/// falls back to the current base.
	/// </summary>
	int GetFriendshipMax()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		HeroinLevelMaster master = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_data.heroin_master_id, _view_level + 1);
		return master != null ? master.need_friendship_value : GetFriendshipBase();
	}

	/// <summary>
	/// Each pass slides the gauge toward the real value within the displayed level and, if the real
	/// level is higher, plays the level-up sequence and advances by one level. Example: the panel
	/// shows level 3 at 150 with thresholds 100 and 200, and the data says level 4 at 260. The
	/// first pass slides from 0.5 to 1.0 and moves the display to level 4. The next pass slides
	/// from the level 4 base toward 260 and then breaks.
	/// </summary>
	public IEnumerator StartEffect()
	{
		// Input on the under buttons stays guarded for the whole effect and is released only after
		// the final frame.
		AppBehaviour.SafeProc hg = gUnderButtons.EnableHitGuard(this);
		HeroinData heroin_data_next = Player.GetInstance().current_heroin;

		while (IsEffect) {
			int fbase = GetFriendshipBase();
			int famount = _view_friendship_value - fbase;
			
			int famount_next = heroin_data_next.friendship_value - fbase;
			int famount_max = GetFriendshipMax() - fbase;
			// The clamp means a gain that spans several levels fills the gauge only to the end of
			// the current level in one pass.
			if (famount_next >= famount_max) famount_next = famount_max;
			if (famount < famount_next) {
				double maxd = (double)famount_max;
				yield return StartCoroutine(this.StartSliderAnimation((double)famount/maxd, (double)famount_next/maxd));
				_view_friendship_value = famount_next + fbase;
			}

			if (_view_level < heroin_data_next.lv) {
				SoundPlayer.PlayJingle((int)SoundPlayer.SoundID.JINGLE_LEVEL_UP);
				// The level-up ends the tutorial's petting step, so its level-up dialog step is waiting
				// when the dialog opens; sNaderu's ActionEnd() after the dialog ends that one.
				gTutorial.ActionEnd((int)gTutorial.TutorialAction.FUREAI_NADERU);
				yield return StartCoroutine(gInlineEffect.StartEffect(gInlineEffect.EffectType.LEVELUP, 0.5f));

				IEnumerator Action()
				{
					bool dlgend = false;

					// The dialog mentions action points only when the new level's action_max is
					// greater than the previous level's.
					HeroinLevelMaster level_master = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_data_next.heroin_master_id, heroin_data_next.lv);
					HeroinLevelMaster prev_level_master = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_data_next.heroin_master_id, heroin_data_next.lv - 1);

					dlgend = false;
					Action dlgok = () => {
						dlgend = true;
					};
					string dltext = string.Empty;
					if (prev_level_master.action_max < level_master.action_max) {
						dltext = DialogMessage.LevelUpAndActionPoint(heroin_data_next.lv, level_master.parameter_value_max);
					} else {
						dltext = DialogMessage.LevelUp(heroin_data_next.lv, level_master.parameter_value_max);
					}
					gDialog2btn.Open1btnDialog(
						DialogTitle.LevelUp,
						dltext,
						new CallbackCallable(dlgok)
					);
					// Waits until the dialog's OK callback sets dlgend.
					while (!dlgend) {
						yield return null;
					}
				}

				yield return StartCoroutine(Action());
				_view_level = _view_level + 1;
				// The displayed value becomes the new level's threshold and the gauge restarts
				// empty, so the next pass fills from zero.
				_view_friendship_value = famount_max + fbase;
				_friendshipValueSprite.fillAmount = 0f;

				_heroinLvLabel.text = _view_level.ToString();
				
				gParameter.ForceUpdate();
			} else {
				// Stops once the displayed level has caught up with the real one.
				break;
			}

			yield return null;
		}
		
		yield return null;
		gUnderButtons.DisableHitGuard(hg);
	}
	
	public void OnCosGetClick()
	{
		// Clicks are ignored while any full hit guard is enabled; closeNextScene is set to the
		// action menu scene before the instant change to the costume window.
		if (gFullHitGuard.GetEnabledCount() > 0) return;
		sCostumeGetWindow.closeNextScene = "s_action_menu";
		SceneManager.GetInstance().ChangeScene("s_costume_get_window", SceneManager.TransitionMode.Instant);
	}
}
