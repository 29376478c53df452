/*
 * Static builders for the text shown in dialog bodies. Most methods either return a fixed string
 * or insert their arguments with string.Format, so each caller must format its own values first
 * (dates, names, counts). NetworkError(req) is the one dispatcher: it reads the request's
 * RequestStatus and returns the matching builder's text, pulling optional fields from the raw
 * response where one exists. CanNotPresent maps a numeric item type onto the three refusal
 * messages. The class keeps no state, so calls can happen in any order.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable()]
public class DialogMessage {

	public DialogMessage() {
	}

	/// <summary>
	/// endDateTime is inserted verbatim after a line break. A null or empty value leaves the last
	/// line blank.
	/// </summary>
	public static string Maintenance(string endDateTime) {
		return string.Format("現在メンテナンス中です。\n終了予定時間\n{0}", endDateTime);
	}

	public static string EmergencyMaintenance() {
		return "ご迷惑をおかけしています。\nメンテナンスを行っています。\n終了予定時刻は未定です。\n今しばらくお待ちください。";
	}
	
	/// <summary>
	/// dayCount is formatted as a plain integer, so 5 gives "5日連続中！".
	/// </summary>
	public static string LoginBonusDayCount(int dayCount) {
		return string.Format("{0}日連続中！", dayCount);
	}

	public static string LoginBonusItemGet(string itemName) {
		return string.Format("{0}をゲットしました。", itemName);
	}

	/// <summary>
	/// Overload with no item name, for callers that have nothing to insert.
	/// </summary>
	public static string LoginBonusItemGet() {
		return "ゲットしました。";
	}

	/// <summary>
	/// Unlike LoginBonusDayCount, the day count arrives as a string and is inserted as given.
	/// </summary>
	public static string DistributionLoginBonus(string dayCount) {
		return string.Format("{0}日連続ログインボーナス報酬", dayCount);
	}

	public static string DistributionApology() {
		return "お詫びアイテム";
	}

	public static string DistributionRanking(string startDate, string endDate) {
		return string.Format("{0}〜{1} ランキング報酬", startDate, endDate);
	}

	/// <summary>
	/// level fills {0} and valueMax fills {1}. LevelUp(10, 200) ends with "各パラメータ上限が200になりました。".
	/// </summary>
	public static string LevelUp(int level, int valueMax) {
		return string.Format("レベル{0}になりました。\nふれあい力、行動力が回復しました。\n各パラメータ上限が{1}になりました。", level, valueMax);
	}

	/// <summary>
	/// Same text as LevelUp plus one extra line about the action-point maximum. Callers choose
	/// between the two.
	/// </summary>
	public static string LevelUpAndActionPoint(int level, int valueMax) {
		return string.Format("レベル{0}になりました。\nふれあい力、行動力が回復しました。\n(行動力の最大数が増加しました。）\n各パラメータ上限が{1}になりました。", level, valueMax);
	}

	public static string EmptyFureaiPowerToPresent(string itemName) {
		return string.Format("ふれあい力がありません。\n{0}で\nふれあい力を回復しますか？", itemName);
	}

	public static string EmptyFureaiPowerToShop() {
		return "ふれあい力がありません。\n購買部でアイテムを購入しますか？";
	}

	public static string Present(string itemName, string itemDescription) {
		return string.Format("{0}\n{1}\nプレゼントしますか？", itemName, itemDescription);
	}

	public static string EmptyPresentItem() {
		return "プレゼントがありません。\n購買部で購入しますか？";
	}
	
	public static string CanNotPresentBecauseMax() {
		return "疲れてないのでプレゼント出来ませんでした。";
	}
	
	public static string CanNotPresentBecauseBoost() {
		return "効果が持続しているためプレゼントできませんでした。";
	}
	
	public static string CanNotPresentBecauseSameMood() {
		return "プレゼントしても機嫌は変わりません。";
	}

	public static string TicketUseParameterLimitOver() {
		return "チケットの効果が追加されないパラメータがありますが使用しますか？";
	}

	public static string EmptyActionPowerToPresent(string itemName) {
		return string.Format("行動力がありません。\n{0}で\n行動力を回復しますか？", itemName);
	}

	public static string EmptyActionPowerToShop() {
		return "行動力がありません。\n購買部でアイテムを購入しますか？";
	}

	public static string EmptyActionTicket() {
		return "行動チケットがありません。\nふれあいでも獲得できますが\n購買部で行動チケットを購入しますか？";
	}

	/// <summary>
	/// The three bonuses print as plain integers, one per line, after the type name. ("A", 3, 0, 1)
	/// gives "Aタイプ", "ボーナス", then the lines 運動：3, 勉強：0 and 女子力：1.
	/// </summary>
	public static string CostumeDetails(string costumeTypeName, int moveBonus, int studyBonus, int girlsBonus) {
		return string.Format("{0}タイプ\nボーナス\n運動：{1}\n勉強：{2}\n女子力：{3}", costumeTypeName, moveBonus, studyBonus, girlsBonus);
	}

	/// <summary>
	/// cosDetails goes in unchanged, followed by a blank line and the question. A CostumeDetails
	/// result fits this slot.
	/// </summary>
	public static string CostumeChange(string cosDetails) {
		return string.Format("{0}\n\nチェンジしますか？", cosDetails);
	}
	
	/// <summary>
	/// Arguments pair up as before/after for each of the three parameters. (10, 12, 5, 5, 0, 3)
	/// gives "運動：10 → 12", "勉強：5 → 5" and "女子力：0 → 3" on three lines.
	/// </summary>
	public static string ChangeParameter(int fromMove, int toMove, int fromStudy, int toStudy, int fromGirls, int toGirls) {
		return string.Format("運動：{0} → {1}\n勉強：{2} → {3}\n女子力：{4} → {5}", fromMove, toMove, fromStudy, toStudy, fromGirls, toGirls);
	}

	/// <summary>
	/// changeParam is appended on the line after the question. The one-argument overload below
	/// omits it.
	/// </summary>
	public static string CostumeGet(string costumeName, string changeParam) {
		return string.Format("{0}をゲットしますか？\n{1}", costumeName, changeParam);
	}
	
	public static string CostumeGet(string costumeName) {
		return string.Format("{0}をゲットしますか？", costumeName);
	}

	public static string VoiceGet(string costumeName, string moodName, string nextCostumeName, string changeParam) {
		// A null or empty nextCostumeName drops the "(Nextコス：…)" line and leaves a blank line
		// before changeParam instead.
		if (string.IsNullOrEmpty(nextCostumeName)) {
			return string.Format("{0}の{1}ボイスを\nゲットしますか？\n\n{2}", costumeName, moodName, changeParam);
		}
		return string.Format("{0}の{1}ボイスを\nゲットしますか？\n(Nextコス：{2})\n{3}", costumeName, moodName, nextCostumeName, changeParam);
	}
	
	public static string VoiceGet(string costumeName, string moodName, string nextCostumeName) {
		// Same null-or-empty rule as the four-argument overload, but with nothing appended after
		// the question.
		if (string.IsNullOrEmpty(nextCostumeName)) {
			return string.Format("{0}の{1}ボイスを\nゲットしますか？", costumeName, moodName);
		}
		return string.Format("{0}の{1}ボイスを\nゲットしますか？\n(Nextコス：{2})", costumeName, moodName, nextCostumeName);
	}

	public static string EmptyParameter() {
		return "パラメータが不足しています。\n行動チケットを利用してパラメータを増やしてください。";
	}
	
	public static string PurchaseLimit() {
		return "購入制限を超えているため、購入出来ませんでした。";
	}
	
	public static string Purchase() {
		return "購入しました。";
	}

	public static string TicketPackBuyOnceMore() {
		return "行動パックをもう一度購入しますか？";
	}

	public static string EmptyMixTicket() {
		return "チケットミックス出来ません。\nふれあいか購買部で行動チケットを入手してください。";
	}

	public static string BirthDayError() {
		return "誕生日が不正です。\n再設定してください。";
	}

	public static string BirthDayNotSaved() {
		return "誕生日の再設定が完了していません。\nこのままオプションを閉じてよろしいですか？";
	}

	public static string NetworkError() {
		return "通信エラーが発生しました。\n電波の良いところに移動してください。";
	}

	public static string PurchaseReturnFinished(string itemName) {
		return string.Format("中断されていた購入が完了しました。\n購入した{0}を追加しました。", itemName);
	}

	public static string WrongClock() {
		return "通信エラーが発生しました。\n端末の時計が正しくないため続行できません。";
	}

	/// <summary>
	/// time_gap is inserted as a whole number of seconds. NetworkError(req) supplies it from the
	/// response's "time_gap" field.
	/// </summary>
	public static string WrongClockWithGap(int time_gap) {
		return string.Format("通信エラーが発生しました。\n端末の時計が正しくないため続行できません。約{0}秒のずれがあります。", time_gap);
	}

	public static string PurchaseToNetworkError(string itemName) {
		return "通信エラーが発生しました。\n購入したアイテムの追加はアプリ再起動時に行われます。";
	}

	public static string NetworkError(NisekoiRequestBase req) {
		// Each status maps to exactly one message. Statuses with no case fall to the generic
		// "(Unknow)" text.
		switch (req.RequestStatus) {
			case NisekoiRequestStatus.HttpError:
				// An HttpStatus of 0 is shown as "(WrongNetwork)". Any other code is printed, so
				// 503 gives "(HttpError:503)".
				return (req.HttpStatus == 0) ?
			   		string.Format("通信エラーが発生しました。\n(WrongNetwork)") :
			   		string.Format("通信エラーが発生しました。\n(HttpError:{0})", req.HttpStatus);
			case NisekoiRequestStatus.TimeoutError:
				return DialogMessage.NetworkError();
			case NisekoiRequestStatus.CancelError:
				return string.Format("通信エラーが発生しました。\n(Cancel)");
			case NisekoiRequestStatus.InvalidJsonError:
				return string.Format("通信エラーが発生しました。\n(InvalidFormat)");
			case NisekoiRequestStatus.MaintenanceMode:
				// Without a response, or without an "end_time" key, the maintenance message falls
				// back to the open-ended EmergencyMaintenance text.
				if (req.NonTypedResponse != null) {
					var data = JsonBaseModule.ToHashtable(req.NonTypedResponse);
					if (data.ContainsKey("end_time")) {
						object endTime = data["end_time"];
						// A non-string end_time is converted with Boo's RuntimeServices.Coerce, so
						// the cast to string below succeeds.
						if (!(endTime is string)) {
							endTime = Boo.Lang.Runtime.RuntimeServices.Coerce(endTime, typeof(string));
						}
						return DialogMessage.Maintenance((string)endTime);
					}
				}
				return DialogMessage.EmergencyMaintenance();
			case NisekoiRequestStatus.WrongDataVersion:
				return UpdateToResourceNewVersion();
			case NisekoiRequestStatus.EmptyCbvVersion:
				return DialogMessage.UpdateToNewVerion();
			case NisekoiRequestStatus.WrongClock:
				if (req.NonTypedResponse != null) {
					var data = JsonBaseModule.ToHashtable(req.NonTypedResponse);
					// time_gap is unboxed to an int through Boo's UnboxInt32. When the key is
					// absent, the message without a gap is used.
					if (data.ContainsKey("time_gap")) {
						return DialogMessage.WrongClockWithGap(Boo.Lang.Runtime.RuntimeServices.UnboxInt32(data["time_gap"]));
					}
				}
				return DialogMessage.WrongClock();
			case NisekoiRequestStatus.DateLimitOver:
				return DialogMessage.DateLimitOver();
			case NisekoiRequestStatus.DuplicateDeviceId:
				return "ユーザー登録に失敗しました。";
			case NisekoiRequestStatus.UnknownGameError:
				if (req.NonTypedResponse != null) {
					var data = JsonBaseModule.ToHashtable(req.NonTypedResponse);
					// The "status" field is inserted without a key check, so the displayed code is
					// whatever the indexer returns for that key.
					return string.Format("通信エラーが発生しました。\n(ResultCode:{0})", data["status"]);
				}
				return string.Format("通信エラーが発生しました。\n(ResultCode:Unknow)");
			default:
				return string.Format("通信エラーが発生しました。\n(Unknow)");
		}
	}
	
	public static string UpdateToNewVerion() {
		return "新しいバージョンにアップデートして下さい。";
	}

	public static string UpdateToResourceNewVersion() {
		return "更新されたデータがあるため、タイトルへ戻ります。";
	}

	public static string DateLimitOver() {
		return "公開期限が過ぎているため、実行できませんでした。";
	}
	
	/// <summary>
	/// Codes 1, 2 and 8 give the "not tired" refusal, 3 to 5 the "effect still active" refusal, and
	/// 6 and 7 the "mood unchanged" refusal.
	/// </summary>
	public static string CanNotPresent(int item_type) {
		switch (item_type) {
		case 1:
			return DialogMessage.CanNotPresentBecauseMax();
		case 2:
			return DialogMessage.CanNotPresentBecauseMax();
		case 3:
			return DialogMessage.CanNotPresentBecauseBoost();
		case 4:
			return DialogMessage.CanNotPresentBecauseBoost();
		case 5:
			return DialogMessage.CanNotPresentBecauseBoost();
		case 6:
			return DialogMessage.CanNotPresentBecauseSameMood();
		case 7:
			return DialogMessage.CanNotPresentBecauseSameMood();
		case 8:
			return DialogMessage.CanNotPresentBecauseMax();
		default:
			// An unrecognized code logs a Unity warning with the value and still returns a generic
			// refusal, so callers always get a string.
			UnityEngine.Debug.LogWarning("Unknow item_type. item_type=" + item_type);
			return "プレゼント出来ませんでした。";
		}
	}
	 
}
