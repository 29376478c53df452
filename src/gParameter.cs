/*
 * Drives a status bar for the player's current heroine with five values. Fureai and action show as
 * value/max with gauges and recovery countdowns; move, study and girls show as single numbers with
 * boost timers. LateUpdate reads the real values every frame and eases float view values toward
 * them. Static flags shared by all instances decide what refreshes: ForceUpdate makes every value
 * redraw until it catches up, and the stop flags freeze the fureai/action refresh or the
 * countdowns. StartMain caches the player and snaps all values into place without easing. The Inc*
 * and *UpNumActive methods pop up a signed change indicator with particles.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class gParameter : GadgetBase
{
	/// <summary>
	/// シーン名
	/// </summary>
	[System.NonSerialized]
	new public const string GADGET_SCENE_NAME = "g_parameter";

	/// <summary>
	/// 表示アニメーション名
	/// </summary>
	[System.NonSerialized]
	const string SHOW_ANIMATION_NAME = "sub_status_in";

	/// <summary>
	/// 非表示アニメーション名
	/// </summary>
	[System.NonSerialized]
	const string HIDE_ANIMATION_NAME = "sub_status_out";

	/// <summary>
	/// プレイヤー
	/// </summary>
	Player player;

	/// <summary>
	/// 触愛ラベル
	/// 現在値
	/// 残り秒数
	/// </summary>
	public UILabel fureaiLabel;
	/// <summary>
	/// Gauge sprite whose fillAmount is set to the view value divided by fureai_max.
	/// </summary>
	public UISprite fureaiSprite;
	/// <summary>
	/// Displayed fureai value. It is a float so it can ease by fractions toward the integer real
	/// value, and LateUpdate compares it with the real value to decide whether to redraw.
	/// </summary>
	private float fureaiViewValue = 0;
	/// <summary>
	/// Popup object: its UILabel shows the signed change, and its Animation decides how long it
	/// stays visible.
	/// </summary>
	public GameObject fureaiUpNum;
	public ParticleSystem fureaiParticle;
	/// <summary>
	/// Recovery countdown label, filled by SetCounterLabelParam.
	/// </summary>
	public UILabel fureaiCounterLabel;
	
	/// <summary>
	/// 行動力ラベル
	/// </summary>
	public UILabel actionLabel;
	public UISprite actionSprite;
	private float actionViewValue = 0;
	public GameObject actionUpNum;
	public ParticleSystem actionParticle;
	/// <summary>
	/// Recovery countdown label for action, updated like the fureai countdown.
	/// </summary>
	public UILabel actionCounterLabel;

	/// <summary>
	/// 移動力ラベル
	/// </summary>
	public UILabel moveLabel;
	public GameObject moveUpIcon;
	private float moveViewValue = 0;
	/// <summary>
	/// Cap for the displayed move value, and for the stored value in local master mode. It starts
	/// at 9999 and is replaced by the overloads that take maxnum.
	/// </summary>
	private float moveMaxValue = 9999;
	public GameObject moveUpNum;
	public ParticleSystem moveParticle;
	/// <summary>
	/// Timer object that is active only while a move boost resolves to a valid item and end date.
	/// </summary>
	public GameObject moveBoost;
	public UILabel moveBoostLabel;
	public UISprite moveBoostSprite;

	/// <summary>
	/// 学力ラベル
	/// </summary>
	public UILabel studyLabel;
	public GameObject studyUpIcon;
	private float studyViewValue = 0;
	/// <summary>
	/// Cap for study, handled the same way as moveMaxValue.
	/// </summary>
	private float studyMaxValue = 9999;
	public GameObject studyUpNum;
	public ParticleSystem studyParticle;
	public GameObject studyBoost;
	public UILabel studyBoostLabel;
	public UISprite studyBoostSprite;
	
	/// <summary>
	/// 少女性ラベル
	/// </summary>
	public UILabel girlsLabel;
	public GameObject girlsUpIcon;
	private float girlsViewValue = 0;
	/// <summary>
	/// Cap for girls, handled the same way as moveMaxValue.
	/// </summary>
	private float girlsMaxValue = 9999;
	public GameObject girlsUpNum;
	public ParticleSystem girlsParticle;
	public GameObject girlsBoost;
	public UILabel girlsBoostLabel;
	public UISprite girlsBoostSprite;

	/// <summary>
	/// 更新用オフセットオブジェクト
	/// </summary>
	public GameObject offsetObject;

	/// <summary>
	/// アニメーションコンポーネント
	/// </summary>
	private Animation _animation;	

	/// <summary>
	/// 値の変化を見た目も再現するか
	/// </summary>
	[System.NonSerialized]
	private static bool mIsUpdateAnimation = true;

	/// <summary>
	/// パラメータの自動回復が停止中か
	/// </summary>
	[System.NonSerialized]
	private static bool mAutoRecoveryStop = false;

	/// <summary>
	/// カウンターが停止中か
	/// </summary>
	[System.NonSerialized]
	private static bool mCounterStop = false;

	/// <summary>
	/// 強制更新中か
	/// </summary>
	[System.NonSerialized]
	private static bool mForceUpdate = false;

	#region Create and Destroy

	/// <summary>
	/// ゲージェット表示
	/// </summary>
	public static void ShowGadget ()
	{
		GadgetBase g = GetInstance ();
		if (g == null) {
			GadgetManager.GetInstance ().CreateGadget (GADGET_SCENE_NAME,
				delegate(GadgetBase gadget) {
					gadget.Show ();
			});
		} else {
			g.Show ();
		}
	}

	/// <summary>
	/// ゲージェット表示（初期化時のコールバックあり）
	/// </summary>
	public static void ShowGadget (System.Action<gParameter> initcb)
	{
		// initcb runs before Show on both paths, so callers can reset state before the show
		// animation.
		GadgetBase g = GetInstance ();
		if (g == null) {			
			GadgetManager.GetInstance ().CreateGadget (GADGET_SCENE_NAME,
				delegate(GadgetBase gadget) {
					gParameter o = gadget as gParameter;
					initcb (o);
					gadget.Show ();
			});
		} else {
			initcb ((gParameter)g);
			g.Show ();
		}
	}
	
	/// <summary>
	/// ゲージェット非表示
	/// </summary>
	public static void HideGadget (bool destroy)
	{
		GadgetBase g = GetInstance ();
		if (g != null) {
			g.Hide (destroy);
		}
	}
	/// <summary>
	/// ゲージェット非表示
	/// </summary>
	public static void HideGadget ()
	{
		HideGadget (false);
	}
	/// <summary>
	/// インスタンスの取得
	/// </summary>
	/// <returns>取得できなかったら null</returns>
	public static gParameter GetInstance ()
	{
		// Null when nothing is registered under the name or when the registered object is not a
		// gParameter.
		return GadgetManager.GetInstance ().GetGadgetObject (GADGET_SCENE_NAME) as gParameter;
	}
	
	/// <summary>
	/// ゲージェットが有効か確認
	/// </summary>
	public static bool IsValidGadget {
		get {
			return GadgetManager.GetInstance ().IsValidGadget (GADGET_SCENE_NAME);
		}
	}
	
	/// <summary>
	/// 表示かつ安定しているか
	/// </summary>
	public static bool IsShowStableGadget {
		get {
			GadgetBase g = GetInstance ();
			return (g != null && g.IsStable && g.IsShow);
		}
	}

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	/// <returns>取得できなかったら null</returns>
	public override string GetGadgetName ()
	{
		return GADGET_SCENE_NAME;
	}

	#endregion

	/// <summary>
	/// パラメータの自動回復を停止する
	/// </summary>
	public static void AutoRecoveryStop() {
		// While set, fureai and action stop refreshing in LateUpdate unless a forced update is
		// active. ForceUpdate and StartMain clear it.
		mAutoRecoveryStop = true;
	}

	/// <summary>
	/// カウンターを停止する
	/// </summary>
	public static void CounterStop() {
		// While set, the countdown labels keep their last text. ForceUpdate and StartMain clear
		// it.
		mCounterStop = true;
	}

	/// <summary>
	/// 強制更新を開始する
	/// </summary>
	public static void ForceUpdate() {
		// Forced update with easing turned on.
		ForceUpdate(true);
	}

	/// <summary>
	/// 強制更新を開始する
	/// </summary>
	public static void ForceUpdate(bool isUpdateAnimation) {
		// Clears both stop flags so every value resumes. mIsUpdateAnimation persists until the
		// next ForceUpdate call, because StartMain does not reset it. With false, the next
		// LateUpdate sets the view values straight to the real values, so the force normally ends
		// that same frame.
		mForceUpdate = true;
		mIsUpdateAnimation = isUpdateAnimation;
		mAutoRecoveryStop = false;
		mCounterStop = false;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public static void StartInitialize() {
		// StartInit runs as the init callback, before Show.
		ShowGadget(delegate (gParameter gadget) {
			gadget.StartInit();
		});
	}

	/// <summary>
	/// 初期化メイン
	/// </summary>
	public override void StartMain()
	{
		base.StartMain ();
		// ParameterInit toggles the object's active state and hides all popups before the values
		// are read.
		this.ParameterInit ();

		mAutoRecoveryStop = false;
		mCounterStop = false;

		mForceUpdate = false;

		// The player is cached only here. LateUpdate and the setters dereference
		// player.current_heroin, so they depend on StartMain having run.
		player = Player.GetInstance();
		
		// Without a current heroine, the view values keep what they held before (0 on a new
		// instance).
		if (player && player.current_heroin != null) {
			// プレイヤーから現在値を取得して変数へ入れる
			// 最大値については、今はサーバーとマスタを参照してないため、
			// ベタ打ちで初期化している
			this.SetFureaiNumDirect(player.current_heroin.GetFureaiValueWithRecoveryDate(), player.current_heroin.fureai_max);
			// The overloads with maxnum also hide any change popup. Move, study and girls get a
			// 9999 cap.
			this.SetActionNumDirect(player.current_heroin.GetActionValueWithRecoveryDate(), player.current_heroin.action_max);
			this.SetMoveNumDirect(player.current_heroin.move_value, 9999);
			this.SetStudyNumDirect(player.current_heroin.study_value, 9999);
			this.SetGirlsNumDirect(player.current_heroin.girls_value, 9999);
		}
	}

	/// <summary>
	/// 初期化開始
	/// </summary>
	private void StartInit() {
		this.ParameterInit();
		// ParameterInit runs again here, and then the base IsShow flag is set directly.
		this.IsShow = true;
	}

	/// <summary>
	/// アニメーションを取得する
	/// </summary>
	private Animation GetAnimation() {
		// Fetches the Animation component once, lazily, and reuses it for both show and hide.
		if (_animation == null)
			_animation = offsetObject.GetComponent<Animation>();
		return _animation;
	}

	/// <summary>
	/// 表示
	/// </summary>
	protected override IEnumerator StartShow ()
	{
		GetAnimation().PlayQueued(SHOW_ANIMATION_NAME, QueueMode.PlayNow);
		while (GetAnimation().isPlaying) {
			yield return null;
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	protected override IEnumerator StartHide ()
	{
		GetAnimation().PlayQueued(HIDE_ANIMATION_NAME, QueueMode.PlayNow);
		while (GetAnimation().isPlaying) {
			yield return null;
		}
	}
	
	/// <summary>
	/// 値の更新があった時の動作
	/// </summary>
	public void LateUpdate ()
	{
		// LateUpdate does nothing while no heroine is selected.
		HeroinData heroin = player.current_heroin;
		
		if (heroin == null)
			return;

		// 600 and 1800 are passed as recovery_time, the cycle length that SetCounterLabelParam
		// uses as its modulo.
		if (!mCounterStop) {
			SetCounterLabelParam (this.fureaiCounterLabel, heroin.fureai_full_recovery_date, 600);
			SetCounterLabelParam (this.actionCounterLabel, heroin.action_full_recovery_date, 1800);
		}

		// Each frame this moves the view a quarter of the remaining gap. Example: real 100, view
		// 60 gives 70, then 77.5, then 83.125. Once the step falls below 0.01 (a gap under 0.04),
		// it snaps to exactly val. Negative results clamp to 0. With easing off, it returns val at
		// once.
		System.Func<int, float, float> set_anim_func = delegate(int val, float viewVal) {
			// アニメーションさせる
			if (mIsUpdateAnimation) {
				float v = (float)val - viewVal;
				if(v != 0){
					//値が余分にあるなら差分平滑化
					v *= 0.25f;	//補正値
					if(Mathf.Abs(v) < 0.01f) viewVal = val;
					else {
						viewVal += v;
						if(viewVal < 0) viewVal = 0;
					}
				}
				return viewVal;
			} else {
				return val;
			}
		};

		// Fureai uses a value that includes time-based recovery, so it can redraw and tick up
		// without ForceUpdate unless auto recovery is stopped.
		if (mForceUpdate || (!mAutoRecoveryStop && heroin.GetFureaiValueWithRecoveryDate () != this.fureaiViewValue)) {
			this.fureaiViewValue = set_anim_func (heroin.GetFureaiValueWithRecoveryDate (), this.fureaiViewValue);
			this.SetLabelParam (this.fureaiLabel, this.fureaiViewValue, heroin.fureai_max);
			this.SetGaugeParam (this.fureaiSprite, this.fureaiViewValue, heroin.fureai_max);
		}

		if (mForceUpdate || (!mAutoRecoveryStop && heroin.GetActionValueWithRecoveryDate () != this.actionViewValue)) {
			// Same rule as fureai: action redraws when forced, or when not stopped and its value
			// differs from the view.
			this.actionViewValue = set_anim_func (heroin.GetActionValueWithRecoveryDate (), this.actionViewValue);
			this.SetLabelParam (this.actionLabel, this.actionViewValue, heroin.action_max);
			this.SetGaugeParam (this.actionSprite, this.actionViewValue, heroin.action_max);
		}

		// Move, study and girls redraw only under a forced update; otherwise their labels keep
		// their last text.
		if (mForceUpdate) {
			this.moveViewValue = set_anim_func (heroin.move_value, this.moveViewValue);
			this.SetLabelParam (this.moveLabel, this.moveViewValue);
		}

		if (mForceUpdate) {
			this.studyViewValue = set_anim_func (heroin.study_value, this.studyViewValue);
			this.SetLabelParam (this.studyLabel, this.studyViewValue);
		}

		if (mForceUpdate) {
			this.girlsViewValue = set_anim_func (heroin.girls_value, this.girlsViewValue);
			this.SetLabelParam (this.girlsLabel, this.girlsViewValue);
		}

		// Boost timers refresh every frame whatever the flags, because their remaining time keeps
		// changing.
		this.SetMoveBoost ();
		this.SetStudyBoost ();
		this.SetGirlsBoost ();

		// アニメーションが必要なくなったら強制更新を解除する
		if (mForceUpdate && heroin.GetFureaiValueWithRecoveryDate() == this.fureaiViewValue
			&& heroin.GetActionValueWithRecoveryDate() == this.actionViewValue
			&& heroin.move_value == this.moveViewValue
			&& heroin.study_value == this.studyViewValue
			&& heroin.girls_value == this.girlsViewValue) {
			// The force ends only when all five view values exactly equal the real values. The
			// final snap in the easing makes this exact equality reachable.
			mForceUpdate = false;
		}
	}

	/// <summary>
	/// ゲームを起動した時のようなパラメータの形に戻す
	/// </summary>
	private void ParameterInit ()
	{
		// Reads the heroine directly from Player rather than the cached field, because this runs
		// before StartMain caches it.
		HeroinData heroin = Player.GetInstance ().current_heroin;

		// The whole bar hides while there is no heroine and shows again once one exists.
		if (heroin == null && gameObject.activeSelf)
			gameObject.SetActive (false);

		if (heroin != null && !gameObject.activeSelf)
			gameObject.SetActive (true);

		// A value of 0 hides each popup and stops its particles.
		this.UpNumActive (fureaiUpNum, fureaiParticle, 0);
		this.UpNumActive (actionUpNum, actionParticle, 0);
		this.UpNumActive (moveUpNum, moveParticle, 0);
		this.UpNumActive (studyUpNum, studyParticle, 0);
		this.UpNumActive (girlsUpNum, girlsParticle, 0);
	}

	/// <summary>
	/// 回復カウンターのラベルを更新する
	/// </summary>
	/// <param name="label"></param>
	/// <param name="recovery_date"></param>
	/// <param name="recovery_time"></param>
	private void SetCounterLabelParam (UILabel label, string recovery_date, int recovery_time)
	{
		if (label) {
			// The tutorial always blanks the countdown.
			if (gTutorial.isTutorial) {
				label.text = string.Empty;
			} else if (recovery_date != null) {
				// An unparseable date falls back to MinValue, which is never later than now, so
				// the label empties.
				System.DateTime t = DateUtil.Parse (recovery_date, System.DateTime.MinValue);
				System.DateTime now = DateUtil.DateTimeFromServerNow;
				if (t > now) {
					System.TimeSpan time = t - now;
					// Shows the time left in the current cycle, from 1 to recovery_time seconds.
					// Example: 1000.4 s remaining with 600 gives 400.4, truncated to 400, plus 1
					// is 401, shown as "あと  6:41", with the minutes right-aligned to width 3.
					int n = (int)(time.TotalSeconds % recovery_time) + 1;
					label.text = string.Format ("あと{0, 3}:{1:d2}", Mathf.FloorToInt (n / 60.0f), n % 60);
				} else {
					label.text = string.Empty;
				}
			} else {
				label.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// ラベルの値を変更する
	/// </summary>
	private void SetLabelParam (UILabel label, double num)
	{
		// maxnum 0 selects the single-number form, which also colours the label against the level
		// cap.
		SetLabelParam (label, num, 0);
	}

	/// <summary>
	/// ラベルの値を変更する
	/// </summary>
	private void SetLabelParam (UILabel label, double num, int maxnum)
	{
		if (label) {
			if (maxnum > 0) {
				// The value/max form rounds the view value and does not change the colour.
				label.text = string.Empty + Mathf.RoundToInt((float)num) + "/" + maxnum;
			} else {
				label.text = string.Empty + Mathf.RoundToInt((float)num);

				//maxはマスタから取ったやつ
				int max = 0;

				if (gTutorial.isTutorial) {
					// In the tutorial the cap is fixed at 12.
					max = 12;
				} else {
					HeroinData heroin = Player.GetInstance().current_heroin;
					// Scans the HeroinLevelMaster entries for one matching the heroine's master id
					// and level; the first match wins. If nothing matches, max stays 0.
					Dictionary<int, BasicMasterData> masters = MasterData.GetMastersDictionary<HeroinLevelMaster>();
					if (masters != null) {
						foreach (var pair in masters.Values) {
							HeroinLevelMaster master = (HeroinLevelMaster)pair;
							if (master.heroin_master_id == heroin.heroin_master_id && master.heroin_lv == heroin.lv) {
								max = master.parameter_value_max;
								break;
							}
						}
					}
				}

				// Red when the value is at or above the cap. With max left at 0, every
				// non-negative value is red.
				if (max <= num) {
					label.color = Color.red;
				} else {
					label.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// ゲージの値を変更する
	/// </summary>
	private void SetGaugeParam (UISprite sprite, double num, int maxnum)
	{
		if (sprite) {
			if (maxnum > 0) {
				// Fill is num/max with no clamping. Example: 30 of 120 gives 0.25.
				sprite.fillAmount = (float)(num / maxnum);
			} else {
				// A max of zero or less shows an empty gauge instead of dividing by it.
				sprite.fillAmount = (float)0;
			}
		}
	}

	/// <summary>
	/// 学力、移動力、少女性のブースト時の表示更新を行う
	/// </summary>
	private void SetBoost (bool isBoost, string enddate, int itemID, GameObject icon, GameObject timer, UILabel label, UISprite sprite)
	{
		// flag starts from isBoost and turns false when the item master is missing or the end date
		// cannot be parsed.
		bool flag = isBoost;
				
		if (isBoost) {
			ItemMaster master = MasterData.FindMaster<ItemMaster> (itemID);
						
			if (master != null) {
				System.DateTime now = DateUtil.DateTimeFromServerNow;
				System.DateTime t = DateUtil.Parse (enddate, System.DateTime.MinValue);
							
				// A MinValue result means the parse failed.
				if (t != System.DateTime.MinValue) {
					System.TimeSpan time = t - now;			
					// Remaining seconds until the end date, capped at the item's timelimit.
					float m = (float)time.TotalSeconds;
								
					if (m > master.timelimit)
						m = (float)master.timelimit;

					// Minutes are rounded up, so 90 s becomes 1.5, which shows as 2. The label
					// uses the single-number form.
					SetLabelParam (label, (double)Mathf.CeilToInt (m / 60));
					// Gauge shows remaining time as a share of timelimit.
					SetGaugeParam (sprite, m, (int)master.timelimit);
				} else {
					flag = false;
				}
			} else {
				flag = false;
			}
		}
				
		// The up icon and the timer object both follow the final flag.
		if (icon)
			icon.SetActive (flag);
		if (timer)
			timer.SetActive (flag);
	}

	/// <summary>
	/// 上昇アイコンを非アクティブにする
	/// </summary>
	private void UpNumDeactive(GameObject obj, ParticleSystem psys)
	{
		// A value of 0 hides the popup and stops its particles.
		this.UpNumActive(obj, psys, 0);
	}

	/// <summary>
	/// 上昇アイコンのアクティブ化をする
	/// </summary>
	private void UpNumActive(GameObject obj, ParticleSystem psys, int value)
	{
		if (obj) {
			var label = obj.GetComponent<UILabel>();
			if (label) {				
				// Positive values get a "+" prefix; ToString already adds the minus sign to
				// negatives.
				if (value > 0)
					label.text = string.Format("+{0}", value);
				else
					label.text = value.ToString();
			}

			// Any non-zero value, negative included, activates the popup.
			obj.SetActive(value != 0);

			// 数値が 0 でない時はアニメーションさせる
			if (obj.activeSelf) {
				// Runs on this component, so the popup animation and its particles are tied to
				// this gadget's lifetime.
				StartCoroutine(PlayUpNumAnimation(obj, psys, value));
			} else {
				// パーティクル停止
				if (psys && psys.isPlaying)
					psys.Stop();
			}
		}
	}

	/// <summary>
	/// 上昇アイコンのアニメーションを再生する
	/// </summary>
	private IEnumerator PlayUpNumAnimation(GameObject obj, ParticleSystem psys, int value)
	{
		// Without an Animation component, the popup stays active and no particles start.
		Animation animation = obj.GetComponent<Animation>();
		if (animation) {
			animation.Play();

			// パーティクル再生
			if (psys && value > 0)
				psys.Play();

			// Particles stop and the popup hides only after its clip finishes.
			while (animation.isPlaying) {
				yield return null;
			}

			// パーティクル停止
			if (psys && psys.isPlaying)
				psys.Stop();

			obj.SetActive(false);
		}
	}

	/// <summary>
	/// 触愛値を変更する
	/// </summary>
	public void SetFureaiNum (int num)
	{
		// Only clamps the displayed value to fureai_max; the stored value is not changed here.
		if (this.fureaiViewValue > this.player.current_heroin.fureai_max)
			this.fureaiViewValue = this.player.current_heroin.fureai_max;
	}

	/// <summary>
	/// 触愛値を変更する
	/// </summary>
	public void SetFureaiNumDirect (int num)
	{		
		// Sets the view value with no easing, clamps it, then redraws the label and gauge at once.
		this.fureaiViewValue = num;
		this.SetFureaiNum(num);
		this.SetLabelParam (this.fureaiLabel, this.fureaiViewValue, this.player.current_heroin.fureai_max);
		this.SetGaugeParam (this.fureaiSprite, this.fureaiViewValue, this.player.current_heroin.fureai_max);
	}

	/// <summary>
	/// 触愛値を変更する
	/// </summary>
	public void SetFureaiNumDirect (int num, int maxnum)
	{
		this.SetFureaiNumDirect(num);
		// Also hides the change popup, for use when values are set directly.
		this.UpNumDeactive(fureaiUpNum, fureaiParticle);
	}

	/// <summary>
	/// 触愛上昇アイコンをアクティブにする
	/// </summary>
	public void FureaiUpNumActive()
	{
		// The popup shows the real value minus the view value, so this must run before easing
		// closes the gap; otherwise the difference is 0 and the popup hides. Example: real 50,
		// view 42.5 gives 7.5, truncated to "+7".
		this.UpNumActive(fureaiUpNum, fureaiParticle, (int)(player.current_heroin.GetFureaiValueWithRecoveryDate() - this.fureaiViewValue));
	}

	/// <summary>
	/// 行動値を変更する
	/// </summary>
	public void SetActionNum (int num)
	{
		// Clamps only the displayed action value to action_max.
		if (this.actionViewValue > this.player.current_heroin.action_max)
			this.actionViewValue = this.player.current_heroin.action_max;
	}

	/// <summary>
	/// 行動値を変更する
	/// </summary>
	public void SetActionNumDirect (int num)
	{
		// Sets the view value with no easing, then redraws the label and gauge at once.
		this.actionViewValue = num;
		this.SetActionNum(num);
		this.SetLabelParam (this.actionLabel, this.actionViewValue, this.player.current_heroin.action_max);
		this.SetGaugeParam (this.actionSprite, this.actionViewValue, this.player.current_heroin.action_max);
	}

	/// <summary>
	/// 行動値を変更する
	/// </summary>
	public void SetActionNumDirect (int num, int maxnum)
	{
		this.SetActionNumDirect (num);
		this.UpNumDeactive (actionUpNum, actionParticle);
	}

	/// <summary>
	/// 行動上昇アイコンをアクティブにする
	/// </summary>
	public void ActionUpNumActive()
	{
		// Same difference rule as FureaiUpNumActive, using action values.
		this.UpNumActive(actionUpNum, actionParticle, (int)(player.current_heroin.GetActionValueWithRecoveryDate() - this.actionViewValue));
	}

	/// <summary>
	/// 移動値に値を加算する
	/// </summary>
	public void IncMoveNum (int incnum)
	{
		// Passes the stored value, not incnum, so at most the stored value is clamped; incnum only
		// drives the popup.
		this.SetMoveNum(player.current_heroin.move_value);
		this.UpNumActive (moveUpNum, moveParticle, incnum);
	}

	/// <summary>
	/// 移動値を変更する
	/// </summary>
	public void SetMoveNum (int num)
	{
		// Only in local master mode is the stored value overwritten and capped at moveMaxValue.
		if (DataManager.IsLocalMaserMode) {
			player.current_heroin.move_value = num;

			if (player.current_heroin.move_value > moveMaxValue)
				player.current_heroin.move_value = (int)moveMaxValue;
		}

		// The view value is clamped to the cap in every mode.
		if (this.moveViewValue > this.moveMaxValue)
			this.moveViewValue = this.moveMaxValue;
	}

	/// <summary>
	/// 移動値を変更する
	/// </summary>
	public void SetMoveNum (int num, int maxnum)
	{
		// The new cap is set before SetMoveNum clamps against it.
		this.moveMaxValue = maxnum;
		this.SetMoveNum (num);
	}

	/// <summary>
	/// 移動値を変更する
	/// </summary>
	public void SetMoveNumDirect (int num)
	{
		// Sets the view value with no easing and redraws the label at once.
		this.moveViewValue = num;
		this.SetMoveNum (num);
		this.SetLabelParam (this.moveLabel, this.moveViewValue);
	}

	/// <summary>
	/// 移動値を変更する
	/// </summary>
	public void SetMoveNumDirect (int num, int maxnum)
	{
		this.moveMaxValue = maxnum;
		this.SetMoveNumDirect (num);
		// Also hides the move popup.
		this.UpNumDeactive (moveUpNum, moveParticle);
	}

	/// <summary>
	/// 移動力ブースト表示を更新する
	/// </summary>
	private void SetMoveBoost ()
	{
		// Feeds the heroine's move boost state into SetBoost for the icon, timer label and gauge.
		this.SetBoost (
			player.current_heroin.IsMoveBoost,
			player.current_heroin.boost_move_enddate,
			player.current_heroin.boost_move_item_id,
			moveUpIcon, moveBoost, moveBoostLabel, moveBoostSprite);
	}

	/// <summary>
	/// 学力値に値を加算する
	/// </summary>
	public void IncStudyNum (int incnum)
	{
		// Mirrors IncMoveNum: the stored study value is only clamped, and incnum drives the popup.
		this.SetStudyNum(player.current_heroin.study_value);
		this.UpNumActive (studyUpNum, studyParticle, incnum);
	}

	/// <summary>
	/// 学力値を変更する
	/// </summary>
	public void SetStudyNum (int num)
	{
		// Only in local master mode is the stored value overwritten and capped at studyMaxValue.
		if (DataManager.IsLocalMaserMode) {
			player.current_heroin.study_value = num;
			if (player.current_heroin.study_value > studyMaxValue)
				player.current_heroin.study_value = (int)studyMaxValue;
		}

		// The view value is clamped to the cap in every mode.
		if (this.studyViewValue > this.studyMaxValue)
			this.studyViewValue = this.studyMaxValue;
	}

	/// <summary>
	/// 学力値を変更する
	/// </summary>
	public void SetStudyNum (int num, int maxnum)
	{
		this.studyMaxValue = maxnum;
		this.SetStudyNum (num);
	}

	/// <summary>
	/// 学力値を変更する
	/// </summary>
	public void SetStudyNumDirect (int num)
	{
		// Sets the view value with no easing and redraws the label at once.
		this.studyViewValue = num;
		this.SetStudyNum (num);
		this.SetLabelParam (this.studyLabel, this.studyViewValue);
	}

	/// <summary>
	/// 学力値を変更する
	/// </summary>
	public void SetStudyNumDirect (int num, int maxnum)
	{
		this.studyMaxValue = maxnum;
		this.SetStudyNumDirect (num);
		this.UpNumDeactive (studyUpNum, studyParticle);
	}

	/// <summary>
	/// 学力ブースト表示を更新する
	/// </summary>
	private void SetStudyBoost ()
	{
		// Feeds the heroine's study boost state into SetBoost.
		this.SetBoost (
			player.current_heroin.IsStudyBoost,
			player.current_heroin.boost_study_enddate,
			player.current_heroin.boost_study_item_id,
			studyUpIcon, studyBoost, studyBoostLabel, studyBoostSprite);
	}

	/// <summary>
	/// 少女性値に値を加算する
	/// </summary>
	public void IncGirlsNum (int incnum)
	{
		// Mirrors IncMoveNum for girls.
		this.SetGirlsNum(player.current_heroin.girls_value);
		this.UpNumActive (girlsUpNum, girlsParticle, incnum);
	}

	/// <summary>
	/// 少女性値を変更する
	/// </summary>
	public void SetGirlsNum (int num)
	{
		// Only in local master mode is the stored value overwritten and capped at girlsMaxValue.
		if (DataManager.IsLocalMaserMode) {
			player.current_heroin.girls_value = num;
			if (player.current_heroin.girls_value > girlsMaxValue)
				player.current_heroin.girls_value = (int)girlsMaxValue;
		}

		// The view value is clamped to the cap in every mode.
		if (this.girlsViewValue > this.girlsMaxValue)
			this.girlsViewValue = this.girlsMaxValue;
	}

	/// <summary>
	/// 少女性値を変更する
	/// </summary>
	public void SetGirlsNum (int num, int maxnum)
	{
		this.girlsMaxValue = maxnum;
		this.SetGirlsNum (num);
	}

	/// <summary>
	/// 少女性値を変更する
	/// </summary>
	public void SetGirlsNumDirect (int num)
	{
		// Sets the view value with no easing and redraws the label at once.
		this.girlsViewValue = num;
		this.SetGirlsNum (num);
		this.SetLabelParam (this.girlsLabel, this.girlsViewValue);
	}

	/// <summary>
	/// 少女性値を変更する
	/// </summary>
	public void SetGirlsNumDirect (int num, int maxnum)
	{
		this.girlsMaxValue = maxnum;
		this.SetGirlsNumDirect (num);
		// Also hides the girls popup.
		this.UpNumDeactive (girlsUpNum, girlsParticle);
	}

	/// <summary>
	/// 少女性ブースト表示を更新する
	/// </summary>
	private void SetGirlsBoost ()
	{
		// Feeds the heroine's girls boost state into SetBoost.
		this.SetBoost (
			player.current_heroin.IsGirlsBoost,
			player.current_heroin.boost_girls_enddate,
			player.current_heroin.boost_girls_item_id,
			girlsUpIcon, girlsBoost, girlsBoostLabel, girlsBoostSprite);
	}
}
