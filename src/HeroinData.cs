/*
 * Holds one heroine's player state and derives values from it and the current server time. Level
 * follows friendship: AddFriendshipValue adds points, then RefreshLevel climbs through
 * HeroinLevelMaster rows. Interaction and action points are stored as a full-recovery timestamp
 * and regenerate one point per 10 and per 30 minutes. Spending a point pushes that timestamp later
 * and recomputes the stored value. Boost flags compare end dates with server time, and mood rises
 * after every ten interactions.
 */
using System;

// 女性キャラクターのマスターID。レベルと親愛度でレベルアップ
[Serializable]
public class HeroinData : PlayerDataBase
{
	public int heroin_master_id;	// 紐づくキャラクターデータのマスターID。
	public int costume_id;			// 紐づく衣装の種類。
	public int lv;
	public int friendship_value;	// 親愛度
	public int fureai_value;		// ふれあいポイント
	public string fureai_full_recovery_date;	// ふれあいポイント
	public int action_value;		// アクションポイント
	public string action_full_recovery_date;	// アクションポイント
	public int move_value;			// 移動力
	public int study_value;			// 学習力
	public int girls_value;			// 魅力
	public int mood_type;			// 気分
	public int fureai_count;		// ふれあい回数
	public string last_fureai_date;	// 最後にふれあいした日
	public string boost_move_enddate;	// 移動力上昇終了日
	public int boost_move_item_id;		// 移動力上昇アイテム種別ID
	public string boost_study_enddate;	// 学習力上昇終了日
	public int boost_study_item_id;		// 学習力上昇アイテム種別ID
	public string boost_girls_enddate;	// 魅力上昇終了日
	public int boost_girls_item_id;		// 魅力上昇アイテム種別ID
	public int combo_count;			// コンボによる加算処理回数
	public string combo_enddate;	// 最終コンボ終了日
	
	public override int Primary() {
		return heroin_master_id;
	}
	
	// 機嫌
	[Serializable]
	public enum MOOD_TYPE
	{
		BAD,
		NORMAL,
		GOOD,
		FEVER,
	}

	// ふれあい最大値
	public int fureai_max {
		// Fixed at 10; with 600 seconds per point, a full refill takes up to 100 minutes.
		get { return 10; }
	}

	// 行動ポイント最大値（レベルマスターから）
	public int action_max {
		// Reads GetLevelMaster, so the value changes whenever lv changes.
		get { return GetLevelMaster().action_max; }
	}

	// 移動力UP期間中
	public bool IsMoveBoost {
		get {
			// A null or empty end date means no boost; otherwise the boost is active only while
			// server time is before the end date.
			if(boost_move_enddate == null || boost_move_enddate.Length == 0)
				return false;
			var now = DateUtil.DateTimeFromServerNow;
			var enddate = DateUtil.Parse(boost_move_enddate);
			return now < enddate;
		}
	}

	// 学習力UP期間中
	public bool IsStudyBoost {
		get {
			if(boost_study_enddate == null || boost_study_enddate.Length == 0)
				return false;
			var now = DateUtil.DateTimeFromServerNow;
			var enddate = DateUtil.Parse(boost_study_enddate);
			return now < enddate;
		}
	}

	// 魅力UP期間中
	public bool IsGirlsBoost {
		get {
			if(boost_girls_enddate == null || boost_girls_enddate.Length == 0)
				return false;
			var now = DateUtil.DateTimeFromServerNow;
			var enddate = DateUtil.Parse(boost_girls_enddate);
			return now < enddate;
		}
	}

	// レベルマスター取得
	public HeroinLevelMaster GetLevelMaster() {
		// Linear scan for the row that matches both this heroine and her current level. It logs an
		// error and returns null when none matches.
		foreach(HeroinLevelMaster hlm in MasterData.GetMasters<HeroinLevelMaster>()) {
			if(hlm.heroin_master_id == heroin_master_id && hlm.heroin_lv == lv)
				return hlm;
		}
		UnityEngine.Debug.LogError("HeroinLevelMaster nof found. heroin_master_id=" + heroin_master_id + ", heroin_lv=" + lv);
		return null;
	}
	
	// ヒロインのレベル更新
	// 親愛度が上がればレベルも上がる
	public bool RefreshLevel() {
		var refresh = false;
		do {
			// Re-read on every pass, so one call can climb several levels. For example, with lv 2,
			// friendship 450, level 3 needing 200 and level 4 needing 400, lv ends at 4 and the
			// method returns true.
			var next_heroin_lv_master = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_master_id, lv + 1);
			// At the highest level there is no master row for lv + 1, so the loop stops there.
			if(next_heroin_lv_master != null && next_heroin_lv_master.need_friendship_value <= friendship_value) {
				// レベルマスターを見て現在のレベルが上がっていれば更新
				lv ++;
				refresh = true;
			}
			else {
				break;
			}
		} while(true);
		return refresh;
	}

	// ふれあいポイントの回復日時をもとにふれあいポイントを計算
	public int GetFureaiValueWithRecoveryDate() {
		int value;

		
		// チュートリアル中の対策(ジャマなのでここで確実にAPを減らさない)
		if(gTutorial.isTutorial) value = fureai_value;
		else {
			// A null recovery date means fully recovered.
			if(fureai_full_recovery_date == null) {
				value = fureai_max;
			}
			else {
				DateTime now = DateUtil.DateTimeFromServerNow;
				DateTime full = DateUtil.Parse(fureai_full_recovery_date, DateTime.MinValue);
				if(now > full) {
					value = fureai_max;
				}
				else {
					TimeSpan ts = full - now;
					// Integer tick division drops fractional seconds before the ceiling is taken.
					double sec = ts.Ticks / TimeSpan.TicksPerSecond;
					// Each missing point is 600 seconds. For example, 1250 seconds left gives
					// ceil(2.08) = 3 points missing, so the value is 10 − 3 = 7; the floor stops
					// at 0.
					int upnum = (int)Math.Ceiling(sec / 600);
					value = Math.Max((int)(fureai_max - upnum), 0);
				}
			}
		}

		return value;
	}

	// アクションポイントの回復日時をもとにアクションポイントを計算
	public int GetActionValueWithRecoveryDate() {
		int value;
		
		
		// チュートリアル中の対策(ジャマなのでここで確実にAPを減らさない)
		if(gTutorial.isTutorial) value = action_value;
		else {
			if(action_full_recovery_date == null) {
				value = action_max;
			}
			else {
				DateTime now = DateUtil.DateTimeFromServerNow;
				DateTime full = DateUtil.Parse(action_full_recovery_date, DateTime.MinValue);
				if(now > full) {
					value = action_max;
				}
				else {
					TimeSpan ts = full - now;
					double sec = ts.Ticks / TimeSpan.TicksPerSecond;
					// Each missing action point is 1800 seconds. For example, with action_max 5
					// and 3700 seconds left, ceil(2.06) = 3, so the value is 2.
					int upnum = (int)Math.Ceiling(sec / 1800);
					value = Math.Max((int)(action_max - upnum), 0);
				}
			}
		}
		
		return value;
	}

	// 親愛度バー算出用　必要親愛度（基準）
	public int GetFriendshipBase() {
		var lvd = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_master_id, lv);
		// The need_friendship_value of the current level's row, used as the bar's lower bound.
		return lvd.need_friendship_value;
	}
	
	// 親愛度バー算出用　必要親愛度（最大値）
	public int GetFriendshipMax() {
		var lvd = HeroinLevelMaster.GetFromHeroinIdAndLv(heroin_master_id, lv + 1);
		// With no row for lv + 1, the max falls back to the base, so the bar's bounds are equal.
		return lvd != null ? (int)lvd.need_friendship_value : GetFriendshipBase();
	}
	
	// ふれあいポイントの加算処理
	public void AddFureaiValue(int val) {
		// Pushes the recovery time 10 minutes past whichever is later, now or the stored time,
		// which lowers the computed value by one point. For example, 5 minutes left becomes 15,
		// and ceil(900/600) = 2 gives 8. The val argument does not affect the result.
		var now = DateUtil.DateTimeFromServerNow;
		var reco = now;
		if(fureai_full_recovery_date != null)
			reco = DateUtil.Parse(fureai_full_recovery_date);
		// 前の時間より後の場合では、回復時間を今の時間に設定。前の時間に10分追加
		if(now >= reco)
			fureai_full_recovery_date = now.AddSeconds((double)(10 * 60)).ToString("yyyy-MM-dd HH:mm:ss zzz");
		else
			fureai_full_recovery_date = reco.AddSeconds((double)(10 * 60)).ToString("yyyy-MM-dd HH:mm:ss zzz");
		// The stored value is recomputed from the new date instead of being adjusted directly.
		fureai_value = GetFureaiValueWithRecoveryDate();
	}

	// アクションポイントの加算処理
	public void AddActionValue(int val) {
		// Same as AddFureaiValue with a 30-minute step: for example 10 minutes left becomes 40,
		// which is 2 points below action_max.
		var now = DateUtil.DateTimeFromServerNow;
		var reco = now;
		if(action_full_recovery_date != null)
			reco = DateUtil.Parse(action_full_recovery_date);
		// 前の時間より後の場合では、回復時間を今の時間に設定。前の時間に30分追加
		if(now >= reco)
			action_full_recovery_date = now.AddSeconds((double)(30 * 60)).ToString("yyyy-MM-dd HH:mm:ss zzz");
		else
			action_full_recovery_date = reco.AddSeconds((double)(30 * 60)).ToString("yyyy-MM-dd HH:mm:ss zzz");
		action_value = GetActionValueWithRecoveryDate();
	}

	// 機嫌変更処理
	public void ChangeMoodType(int ty) {
		mood_type = ty;
		// Changing the mood restarts the ten-step count toward the next mood.
		fureai_count = 0;
	}

	// ふれあい回数加算処理
	// ヒロインごとに日をまたぐとリセットされる機能があるらしいがそれの実装はしていない	// 2013.01.22(火)
	public void IncFureaiCount() {
		// mood_type holds a Mood value (Anger 1 to Love 4), so stopping only above FEVER (3) lets
		// the count raise the mood up to Love and no further.
		if(mood_type > (int)MOOD_TYPE.FEVER) return;
		// Every tenth call resets the count and raises mood_type by one. The guard passes at FEVER
		// (3), so a tenth call there moves mood_type to 4, after which calls return early.
		fureai_count ++;
		if(fureai_count >= 10) {
			fureai_count = 0;
			mood_type ++;
		}
	}

	// 親愛度加算処理　戻り値はレベルアップしたかどうか
	public bool AddFriendshipValue(int val) {
		friendship_value += val;
		// Returns whether the added friendship raised the level by at least one.
		return RefreshLevel();
	}

	// ふれあいポイント回復 ## 未使用
	public void FureaiRecoveryFull() {
		// Clearing the date makes GetFureaiValueWithRecoveryDate report the maximum outside the
		// tutorial.
		fureai_full_recovery_date = null;
		fureai_value = fureai_max;
	}
	
	// アクションポイント回復 ## 未使用
	public void ActionRecoveryFull() {
		action_full_recovery_date = null;
		action_value = action_max;
	}
}
