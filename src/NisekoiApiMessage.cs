/*
 * Defines the JSON data shapes for a game client and its server, plus six request classes that
 * each name an endpoint path and interpret the HTTP result. Every request class follows one
 * pattern. Its public fields carry JsonName keys for the request parameters. SetResponse receives
 * the WWWData and any exception, parses the body into the class's nested SvResponse, and stores it
 * as the typed Response. It then maps either the server's numeric status or the transport failure
 * onto requestStatus and HttpStatus. The Sv* classes are pieces nested inside those replies, and
 * SetDebugResponse sets Response directly without any network call.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

/// <summary>
/// Fields shared by every SvResponse below. Status is the number each SetResponse switches on.
/// Because Status starts at 0, a parsed body that leaves it at 0 is read as UnknownGameError, not
/// as success.
/// </summary>
[Serializable]
public class NisekoiResponseBase : JsonBase
{


	/// <summary>
	/// ゲーム内エラー等によりリクエストが失敗した場合のステータス番号
	/// </summary>
	[JsonName("status")]
	public int Status = 0;

	/// <summary>
	/// ゲーム内エラー等によりリクエストが失敗した場合のエラーメッセージ
	/// </summary>
	[JsonName("message")]
	public string Message;

	/// <summary>
	/// 終了時間
	/// </summary>
	[JsonField("end_time", true, false)]
	public string EndTime;

	/// <summary>
	/// サーバ時間、yyyyMMddHHmmss形式
	/// </summary>
	[JsonField("server_time", true, false)]
	public string ServerTime;

	/// <summary>
	/// サーバ時間が送られてきた時間
	/// クライアント上にセットされる
	/// </summary>
	[JsonField("time_gap", true, false)]
	public int TimeGap = 0;
}


/// <summary>
/// Holds a single action card master ID under the JSON key actioncard_id.
/// </summary>
[Serializable]
public class SvActionCard : JsonBase
{
	/// <summary>
	/// カードマスタID（ colmun:1 ）
	/// </summary>
	[JsonName("actioncard_id")]
	public int Id = 0;
}


/// <summary>
/// Describes one voice line returned to the client: its master ID, whether it was newly acquired,
/// and the text shown with it.
/// </summary>
[Serializable]
public class SvPlayVoice : JsonBase
{
	/// <summary>
	/// ボイスマスタID（ colmun:1 ）
	/// </summary>
	[JsonName("playvoice_id")]
	public int PlayVoiceId = 0;

	/// <summary>
	/// 獲得ボイスマスタの新規獲得フラグ（ colmun:1 ）
	/// </summary>
	[JsonName("new_flag")]
	public bool NewFlag = false;

	/// <summary>
	/// ヒロインさんのボイス付きメッセージ（ colmun:1 ）
	/// 他のメッセージをエラーで受け取った場合、なんらかのメッセージが入る。
	/// </summary>
	[JsonName("playvoice_text")]
	public string PlayVoiceText;
}

/// <summary>
/// Snapshot of a heroine's level, affection, gauges and the separate point pools for each action
/// type, all as plain ints with 0 as the initial value.
/// </summary>
[Serializable]
public class SvHeroinStatus : JsonBase
{
	/// <summary>
	/// Api実行前のふれあいゲージ
	/// </summary>
	[JsonName("fureai_value")]
	public int FureaiValue = 0;

	/// <summary>
	/// Api実行前のレベルアップで溜まるふれあいゲージの最大値
	/// </summary>
	[JsonName("fureai_max")]
	public int FureaiMax = 0;

	/// <summary>
	/// Api実行前の体力行動で使用できるAP
	/// </summary>
	[JsonName("action_value")]
	public int ActionValue = 0;

	/// <summary>
	/// Api実行前の体力行動時に使用できる最大AP
	/// </summary>
	[JsonName("actionnum_max")]
	public int ActionNumMax = 0;

	/// <summary>
	/// Api実行前の自己アピール行動に使用できるMP
	/// </summary>
	[JsonName("move_value")]
	public int MoveValue = 0;

	/// <summary>
	/// Api実行前の自己研鑽行動に使用できるIP
	/// </summary>
	[JsonName("study_value")]
	public int StudyValue = 0;

	/// <summary>
	/// Api実行前のガールズサービス行動に使用できるSP
	/// </summary>
	[JsonName("girls_value")]
	public int GirlsValue = 0;

	/// <summary>
	/// Api実行前のふれあい演出イベント発生回数
	/// </summary>
	[JsonName("fureai_count")]
	public int FureaiCount = 0;

	/// <summary>
	/// Api実行前のプレゼントするとふれあいポイントを獲得できるプレゼント所持数
	/// </summary>
	[JsonName("present_num")]
	public int PresentNum = 0;

	/// <summary>
	/// Api実行前のレベル
	/// </summary>
	[JsonName("lv")]
	public int Lv = 0;

	/// <summary>
	/// Api実行前の好感度
	/// </summary>
	[JsonName("friendship_value")]
	public int FriendshipValue = 0;
}

/// <summary>
/// Per its doc, Status takes one of four values (1 to 4). GetDate is typed DateTime even though the
/// server sends a text timestamp, so turning that text into a date is left to the JSON layer.
/// </summary>
[Serializable]
public class SvTicketData : JsonBase{
	/// <summary>
	/// チケットごとのユニークキー
	/// </summary>
	[JsonName("ticket_data_id")]
	public int TicketDataId = 0;

	/// <summary>
	/// プレイヤーのユニークキー
	/// </summary>
	[JsonName("player_id")]
	public int PlayerId = 0;

	/// <summary>
	/// チケットマスタのユニークキー
	/// </summary>
	[JsonName("ticket_master_id")]
	public int TicketMasterId = 0;

	/// <summary>
	/// チケットの状態（1:未使用/2:使用済み/3:期限切れ/4：バトル時使用中）
	/// </summary>
	[JsonName("status")]
	public int Status = 0;

	/// <summary>
	/// チケット獲得日日付(yyyy-MM-dd HH:mm:ss )
	/// </summary>
	[JsonName("date")]
	public DateTime GetDate;

}

/// <summary>
/// BonusGetStatus is kept as a raw int whose values line up with BONUS_GET_STATUS. For example,
/// getbonus 1 cast to the enum gives SETTLED and 0 gives UNACQUIRED. Any other int still casts, but
/// matches neither member.
/// </summary>
[Serializable]
public class SvLoginBunus : JsonBase{
	/// <summary>
	/// ログイン日数（ colmun:1 ）
	/// </summary>
	[JsonName("login_days")]
	public int LoginDays = 0;

	/// <summary>
	/// ログインボーナスを今日すでにログインしたか
	/// 	未取得: 0 
	///   取得済: 1 
	/// </summary>
	[JsonName("getbonus")]
	public int BonusGetStatus = 0;

	/// <summary>
	/// 獲得ボーナスの状態
	/// </summary>
	[Serializable]
	public enum BONUS_GET_STATUS {


		/// <summary>
		/// 未取得
		/// </summary>
		UNACQUIRED=0,

		/// <summary>
		/// 取得済
		/// </summary>
		SETTLED =1,
	};

}



/// <summary>
/// Num arrives as a string, for example "3", so code that needs a count must parse it and decide
/// what to do with non-numeric text.
/// </summary>
[Serializable]
public class SvDistributionItemItem : JsonBase
{
	/// <summary>
	/// 配布アイテム名
	/// </summary>
	[JsonName("name")]
	public string Name;

	/// <summary>
	/// 配布個数
	/// </summary>
	[JsonName("num")]
	public string Num;
}



/// <summary>
/// One titled distribution entry grouping several name and count pairs; ApiStatusUpdate's reply
/// carries an array of these.
/// </summary>
[Serializable]
public class SvDistributionItem : JsonBase
{
	/// <summary>
	/// 配布アイテムのタイトル
	/// </summary>
	[JsonName("title")]
	public string Title;

	/// <summary>
	/// 配布アイテムの詳細
	/// </summary>
	[JsonName("item")]
	public SvDistributionItemItem[] Item;
}


/// <summary>
/// One heroine's ranking block: the top three scores by index, a combined total, and the player's
/// own score and rank. Nothing here checks that Ranking holds three entries, so readers should
/// confirm its length before indexing [2].
/// </summary>
[Serializable]
public class SvRankingHeroin : JsonBase
{
	/// <summary>
	///  ヒロイン一人一人のランキングのデータ
	/// 	0~2のインデックスの配列 
	/// 	 1位 : インデックス0
	/// 	2位 : インデックス1
	/// 	3位 : インデックス2
	/// 	例：
	/// 	 「heroin1」→[ 0 ] = 50000 [ 1 ] = 28000 [ 2 ] = 10000
	/// 	 ヒロイン1の上位3名の点数が入っている
	/// 		 1位 : 50000
	/// 		 2位 : 28000
	/// 		 3位 : 10000
	/// 	 「heroin2」→[ 0 ] = 32000 [ 1 ] = 24000 [ 2 ] = 10000
	/// 	 ヒロイン2の上位3名の点数が入っている
	/// 		 1位 : 32000
	/// 		 2位 : 24000
	/// 		 3位 : 10000
	/// ......
	/// 	「heroin5」→[ 0 ] = 20000 [ 1 ] = 10000 [ 2 ] = 0
	/// 	ヒロイン5の上位3名の点数が入っている
	/// 		1位 : 20000
	/// 		2位 : 10000
	/// 		3位 : 0
	/// など。　値はあくまで仮のものです。
	/// </summary>
	[JsonName("ranking")]
	public int[] Ranking;

	/// <summary>
	/// ヒロインのセレクト時の合計値（ heroin1～heroin4まで（／メイド子は除く）はplayerHeroinの各値以下の値は入りません。heroin5～はこの値と同じです。）
	/// </summary>
	[JsonName("total_point")]
	public int TotalPoint = 0;

	/// <summary>
	/// ユーザー個人の点数（ heroin1～heroin4まで（／メイド子は除く）はplayerHeroinの各値以下の値は入りません。heroin5～はこの値と同じ、またはプレイヤー自身のヒロインの値よりも大きくなることはありません。）
	/// </summary>
	[JsonName("your_point")]
	public int YourPoint = 0;

	/// <summary>
	/// ユーザ個人の順位
	/// </summary>
	[JsonName("your_rank")]
	public int YourRank = 0;
}



/// <summary>
/// The five heroines are separate fields, not an array, so code that picks a heroine by number has
/// to branch to the matching HeroinN field.
/// </summary>
[Serializable]
public class SvRankingWeek : JsonBase
{
	/// <summary>
	/// Keyed heroin1; the same SvRankingHeroin shape repeats under heroin2 through heroin5.
	/// </summary>
	[JsonName("heroin1")]
	public SvRankingHeroin Heroin1;

	[JsonName("heroin2")]
	public SvRankingHeroin Heroin2;

	[JsonName("heroin3")]
	public SvRankingHeroin Heroin3;

	[JsonName("heroin4")]
	public SvRankingHeroin Heroin4;

	[JsonName("heroin5")]
	public SvRankingHeroin Heroin5;
}

/// <summary>
/// ApiBuyTicket
/// </summary>
[Serializable]
public class ApiBuyTicket : NisekoiRequestBase
{
	/// <summary>
	/// Holds the parsed reply. Only SetResponse's no-error branch and SetDebugResponse assign it.
	/// After a transport failure, Response therefore still returns whatever an earlier call left
	/// there, which is null on a fresh instance.
	/// </summary>
	protected SvResponse buildedResponseObject = null;

	/// <summary>
	/// 購入レシート
	/// </summary>
	[JsonName("receipt")]
	public string Receipt;

	/// <summary>
	/// チケットパックのID
	/// </summary>
	[JsonName("ticket_pack_master_id")]
	public int TicketPackMasterId = 0;


	/// <summary>
	/// Constructor
	/// </summary>
	public ApiBuyTicket() : base()
	{
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}


	/// <summary>
	/// Api名
	/// </summary>
	public override string ApiName
	{
		get
		{
			// Endpoint path for buying a ticket pack; Receipt and TicketPackMasterId above are the
			// parameters tied to it.
			return "ticket/buy/";
		}
	}

	/// <summary>
	/// JsonBaseのプロパティ
	/// </summary>
	public override JsonBase NonTypedResponse
	{
		get
		{
			// Exposes the same object as Response through the JsonBase type, so code that handles
			// any request can read the reply without knowing this SvResponse.
			return Response;
		}
	}


	/// <summary>
	/// WWWの結果をResponseの各プロパティにセットする
	/// </summary>
	public override sealed void SetResponse(WWWData www, System.Exception e)
	{
		// デフォルトエラーメッセージ
		Debug.Log (("SetResponse " + www.error).ToString ());
		// Starts from a failure state: any path that reaches no matching case keeps
		// UnknownGameError. HttpStatus 200 means the transport worked, even when the game status
		// turns out to be an error.
		this.requestStatus = NisekoiRequestStatus.UnknownGameError;

		// エラーコードのデフォルト
		this.HttpStatus = 200;

		// Only a reply with no WWW error text and no exception is parsed. A null error string and
		// an empty one both count as no error.
		if (string.IsNullOrEmpty(www.error) && e == null)
		{
			// The parse result replaces any earlier Response before it is checked, so a bad body
			// clears out the previous reply.
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>( www.text );

			// A body that cannot be built into SvResponse ends here as InvalidJsonError while
			// HttpStatus stays 200, which separates an unreadable reply from a transport failure.
			if (Response == null) {
				// ご不便おかけして申し訳ございませんがゲームを再起動して、お試しください。
				this.requestStatus = NisekoiRequestStatus.InvalidJsonError;

				return;
			}

			// Logs every nonzero status, including the 200 success; only the 0 case is left out.
			if (0 != Response.Status) {
				Debug.Log ("Response.Status: " + Response.Status);
			}

			// Maps the game-level status from the body onto a client state, and only 200 counts as
			// success. For example, status 1002 gives WrongDataVersion, while an unlisted value
			// such as 4000 falls to the default, UnknownGameError.
			switch (Response.Status)
			{
				case 200:
					this.requestStatus = NisekoiRequestStatus.Succesed;
					break;

				case 0:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;

				case 503:
					// ゲームが終了しました。
					// ※出来るだけメンテナンスのお知らせを実装出来る形で
					this.requestStatus = NisekoiRequestStatus.MaintenanceMode;
					break;

				// 1001 and 1002 share one outcome, so requestStatus alone cannot tell them apart;
				// the raw code remains in Response.Status.
				case 1001:
				case 1002:
					this.requestStatus = NisekoiRequestStatus.WrongDataVersion;
					break;

				case 1003:
					this.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
					break;

				case 9000:
					this.requestStatus = NisekoiRequestStatus.WrongClock;
					break;

				// All three codes, 2001 to 2003, become DisablePresent; Response.Status still
				// holds which one arrived.
				case 2001:
				case 2002:
				case 2003:
					// アカウントがBANされています。
					this.requestStatus = NisekoiRequestStatus.DisablePresent;
					break;

				case 5999:
					this.requestStatus = NisekoiRequestStatus.DateLimitOver;
					break;

				case 9999:
					this.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
					break;

				default:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;
			}
			Debug.Log ("statusCode: " + this.requestStatus);
		}
		else {
			// 999 marks a failure below the game layer. It stays unless the error text begins with
			// a number.
			this.HttpStatus = 999;

			// Cancellation is checked before timeout. An exception of any other type falls through
			// to the HttpError branch.
			if (e != null && e is ApiCall.CancelException) {
				this.requestStatus = NisekoiRequestStatus.CancelError;

			} else if (e != null && e is ApiCall.TimeoutException) {
				this.requestStatus = NisekoiRequestStatus.TimeoutError;

			} else {
				// httpStatusのエラーが数字2桁＋半角スペースの場合は文字列からステータスコードを抜き出す。
				this.requestStatus = NisekoiRequestStatus.HttpError;

				// When the failure came from an exception and the WWW error text is null, Split
				// throws. The catch then leaves HttpStatus at 999 while requestStatus is already
				// HttpError.
				string errorMessage = www.error;
				string[] parts = null;
				try {
					parts = errorMessage.Split(' ');
					// A status line such as "404 Not Found" splits on the first space, so parts[0]
					// is "404" and HttpStatus becomes 404. Text whose first word is not a number makes
					// int.Parse throw; the catch keeps HttpStatus at 999 and the status stays HttpError.
					this.HttpStatus = int.Parse(parts[0]);
				}
				catch (System.Exception ex) {
				}

				// Reported at error level, unlike the Debug.Log calls above, with either the
				// parsed code or 999.
				Debug.LogError (("API WWW Error, http status " + this.HttpStatus));

			}


		}
	}

	//-------------------------------------------
	
	/// <summary>
	/// API成功時のレスポンスデータ
	/// </summary>
	[Serializable]
	public new class SvResponse : NisekoiResponseBase
	{
		/// <summary>
		/// チケットを購入後のチケットステータス（ 配列 ）
		/// </summary>
		[JsonName("ticket_data_update")]
		public TicketData[] TicketDataUpdate;
		
		/// <summary>
		/// アイテムデータ更新（ 配列 ）
		/// </summary>
		[JsonField("item_data_update", true, false)]
		public ItemData[] ItemDataUpdate;
		
		/// <summary>
		/// 着せ替えデータ更新（ 配列 ）
		/// </summary>
		[JsonField("heroin_costume_data_update", true, false)]
		public HeroinCostumeData[] HeroinCostumeDataUpdate;
		
		/// <summary>
		/// ボイスデータ更新（ 配列 ）
		/// </summary>
		[JsonField("heroin_voice_data_update", true, false)]
		public HeroinVoiceData[] HeroinVoiceDataUpdate;
		
	}

	//-------------------------------------------
	//
	// 以下デバッグ用
	//
	/// <summary>
	///  通信を行わずにダミーのレスポンスを取得したいとき。
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log ("SetDummyResponse");
		// Replaces Response without touching requestStatus or HttpStatus, so those keep their
		// previous values.
		buildedResponseObject = response;
	}

}


/// <summary>
/// ApiCostumeGet
/// </summary>
[Serializable]
public class ApiCostumeGet : NisekoiRequestBase
{
	/// <summary>
	/// Null until SetResponse parses a body or SetDebugResponse supplies one; a failed transport
	/// leaves it as it was.
	/// </summary>
	protected SvResponse buildedResponseObject = null;

	/// <summary>
	/// 1:衣装　2:背景　3:ネックレス
	/// </summary>
	[JsonName("heroin_item_type")]
	public int HeroinItemType = 0;

	/// <summary>
	/// 着せ替えマスタのユニークキー
	/// </summary>
	[JsonName("heroin_item_master_id")]
	public int HeroinItemMasterId = 0;


	/// <summary>
	/// Constructor
	/// </summary>
	public ApiCostumeGet() : base()
	{
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}


	/// <summary>
	/// Api名
	/// </summary>
	public override string ApiName
	{
		get
		{
			// Endpoint path for obtaining the dress-up item named by HeroinItemType and
			// HeroinItemMasterId.
			return "costume/get/";
		}
	}

	/// <summary>
	/// JsonBaseのプロパティ
	/// </summary>
	public override JsonBase NonTypedResponse
	{
		get
		{
			return Response;
		}
	}


	/// <summary>
	/// WWWの結果をResponseの各プロパティにセットする
	/// </summary>
	public override sealed void SetResponse(WWWData www, System.Exception e)
	{
		// デフォルトエラーメッセージ
		Debug.Log (("SetResponse " + www.error).ToString ());
		// Both status fields are reset on every call, so a reused instance never reports a result
		// left over from an earlier reply.
		this.requestStatus = NisekoiRequestStatus.UnknownGameError;

		// エラーコードのデフォルト
		this.HttpStatus = 200;

		if (string.IsNullOrEmpty(www.error) && e == null)
		{
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>( www.text );

			// Null here means the body could not be built into SvResponse. Returning early skips
			// the switch, leaving InvalidJsonError.
			if (Response == null) {
				// ご不便おかけして申し訳ございませんがゲームを再起動して、お試しください。
				this.requestStatus = NisekoiRequestStatus.InvalidJsonError;

				return;
			}

			if (0 != Response.Status) {
				Debug.Log ("Response.Status: " + Response.Status);
			}

			// For example, status 503 yields MaintenanceMode, 9000 WrongClock, 5999 DateLimitOver
			// and 9999 DuplicateDeviceId. Status 0 has its own case but lands on the same
			// UnknownGameError as the default.
			switch (Response.Status)
			{
				case 200:
					this.requestStatus = NisekoiRequestStatus.Succesed;
					break;

				case 0:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;

				case 503:
					// ゲームが終了しました。
					// ※出来るだけメンテナンスのお知らせを実装出来る形で
					this.requestStatus = NisekoiRequestStatus.MaintenanceMode;
					break;

				case 1001:
				case 1002:
					this.requestStatus = NisekoiRequestStatus.WrongDataVersion;
					break;

				case 1003:
					this.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
					break;

				case 9000:
					this.requestStatus = NisekoiRequestStatus.WrongClock;
					break;

				case 2001:
				case 2002:
				case 2003:
					// アカウントがBANされています。
					this.requestStatus = NisekoiRequestStatus.DisablePresent;
					break;

				case 5999:
					this.requestStatus = NisekoiRequestStatus.DateLimitOver;
					break;

				case 9999:
					this.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
					break;

				default:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;
			}
			Debug.Log ("statusCode: " + this.requestStatus);
		}
		else {
			// Reached when the WWW error text is non-empty or an exception was passed; either one
			// alone is enough to skip parsing.
			this.HttpStatus = 999;

			if (e != null && e is ApiCall.CancelException) {
				this.requestStatus = NisekoiRequestStatus.CancelError;

			} else if (e != null && e is ApiCall.TimeoutException) {
				this.requestStatus = NisekoiRequestStatus.TimeoutError;

			} else {
				// httpStatusのエラーが数字2桁＋半角スペースの場合は文字列からステータスコードを抜き出す。
				this.requestStatus = NisekoiRequestStatus.HttpError;

				string errorMessage = www.error;
				string[] parts = null;
				try {
					// Example trace: an error text of "500 Internal Server Error" gives parts[0]
					// "500", so HttpStatus becomes 500. A text such as "Connection refused" makes
					// int.Parse throw, and HttpStatus stays 999.
					parts = errorMessage.Split(' ');
					this.HttpStatus = int.Parse(parts[0]);
				}
				catch (System.Exception ex) {
				}

				Debug.LogError (("API WWW Error, http status " + this.HttpStatus));

			}


		}
	}

	//-------------------------------------------
	
	/// <summary>
	/// API成功時のレスポンスデータ
	/// </summary>
	[Serializable]
	public new class SvResponse : NisekoiResponseBase
	{
		/// <summary>
		/// The three update fields below are single objects here, whereas ApiBuyTicket's reply
		/// holds arrays under the same keys. heroin_data uses JsonName while the others use
		/// JsonField.
		/// </summary>
		[JsonName("heroin_data")]
		public HeroinData HeroinData;
		
		[JsonField("heroin_data_update", true, false)]
		public HeroinDataUpdate HeroinDataUpdate;
		
		[JsonField("heroin_costume_data_update", true, false)]
		public HeroinCostumeData HeroinCostumeDataUpdate;
		
		[JsonField("heroin_voice_data_update", true, false)]
		public HeroinVoiceData HeroinVoiceDataUpdate;
		
	}

	//-------------------------------------------
	//
	// 以下デバッグ用
	//
	/// <summary>
	///  通信を行わずにダミーのレスポンスを取得したいとき。
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log ("SetDummyResponse");
		// Injects a prepared reply; requestStatus is left as it was, so callers that check it must
		// set up that state by other means.
		buildedResponseObject = response;
	}

}


/// <summary>
/// ApiEquipCostume
/// </summary>
[Serializable]
public class ApiEquipCostume : NisekoiRequestBase
{
	/// <summary>
	/// Assigned only by SetResponse after a clean transport or by SetDebugResponse; Response
	/// returns it directly.
	/// </summary>
	protected SvResponse buildedResponseObject = null;

	/// <summary>
	/// 着せ替え変更を行うヒロインマスタのユニークキー
	/// </summary>
	[JsonName("heroin_master_id")]
	public int HeroinMasterId = 0;

	/// <summary>
	/// 適応する着せ替えマスタのユニークキー
	/// 衣装：HeroinCostumeMaster.costume
	/// 背景：HeroinCostumeMaster.back
	/// ネックレス：HeroinCostumeMaster.necklace
	/// </summary>
	[JsonName("heroin_costume_master_id")]
	public int HeroinCostumeMasterId = 0;


	/// <summary>
	/// Constructor
	/// </summary>
	public ApiEquipCostume() : base()
	{
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}


	/// <summary>
	/// Api名
	/// </summary>
	public override string ApiName
	{
		get
		{
			// Endpoint path for putting the dress-up item HeroinCostumeMasterId on the heroine
			// HeroinMasterId.
			return "costume/equip/";
		}
	}

	/// <summary>
	/// JsonBaseのプロパティ
	/// </summary>
	public override JsonBase NonTypedResponse
	{
		get
		{
			// Returns the typed reply as JsonBase so generic handlers can reach it.
			return Response;
		}
	}


	/// <summary>
	/// WWWの結果をResponseの各プロパティにセットする
	/// </summary>
	public override sealed void SetResponse(WWWData www, System.Exception e)
	{
		// デフォルトエラーメッセージ
		Debug.Log (("SetResponse " + www.error).ToString ());
		// The default state holds if the method leaves before the switch assigns a result.
		this.requestStatus = NisekoiRequestStatus.UnknownGameError;

		// エラーコードのデフォルト
		this.HttpStatus = 200;

		if (string.IsNullOrEmpty(www.error) && e == null)
		{
			// A new parse replaces the previous reply even when the parse fails and yields null.
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>( www.text );

			if (Response == null) {
				// ご不便おかけして申し訳ございませんがゲームを再起動して、お試しください。
				this.requestStatus = NisekoiRequestStatus.InvalidJsonError;

				return;
			}

			if (0 != Response.Status) {
				Debug.Log ("Response.Status: " + Response.Status);
			}

			// Only 200 is success. A 0 and any unlisted value both end as UnknownGameError, so
			// they look the same to a caller reading requestStatus.
			switch (Response.Status)
			{
				case 200:
					this.requestStatus = NisekoiRequestStatus.Succesed;
					break;

				case 0:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;

				case 503:
					// ゲームが終了しました。
					// ※出来るだけメンテナンスのお知らせを実装出来る形で
					this.requestStatus = NisekoiRequestStatus.MaintenanceMode;
					break;

				case 1001:
				case 1002:
					this.requestStatus = NisekoiRequestStatus.WrongDataVersion;
					break;

				case 1003:
					this.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
					break;

				case 9000:
					this.requestStatus = NisekoiRequestStatus.WrongClock;
					break;

				case 2001:
				case 2002:
				case 2003:
					// アカウントがBANされています。
					this.requestStatus = NisekoiRequestStatus.DisablePresent;
					break;

				case 5999:
					this.requestStatus = NisekoiRequestStatus.DateLimitOver;
					break;

				case 9999:
					this.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
					break;

				default:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;
			}
			Debug.Log ("statusCode: " + this.requestStatus);
		}
		else {
			// From here on, HttpStatus describes the transport failure, not a game status.
			this.HttpStatus = 999;

			// An ApiCall.CancelException becomes CancelError and leaves HttpStatus at 999.
			if (e != null && e is ApiCall.CancelException) {
				this.requestStatus = NisekoiRequestStatus.CancelError;

			} else if (e != null && e is ApiCall.TimeoutException) {
				this.requestStatus = NisekoiRequestStatus.TimeoutError;

			} else {
				// httpStatusのエラーが数字2桁＋半角スペースの場合は文字列からステータスコードを抜き出す。
				this.requestStatus = NisekoiRequestStatus.HttpError;

				string errorMessage = www.error;
				string[] parts = null;
				try {
					parts = errorMessage.Split(' ');
					// Only the text before the first space is parsed, so "403 Forbidden" gives
					// 403. Text that starts with a non-number keeps 999.
					this.HttpStatus = int.Parse(parts[0]);
				}
				catch (System.Exception ex) {
				}

				Debug.LogError (("API WWW Error, http status " + this.HttpStatus));

			}


		}
	}

	//-------------------------------------------
	
	/// <summary>
	/// API成功時のレスポンスデータ
	/// </summary>
	[Serializable]
	public new class SvResponse : NisekoiResponseBase
	{
		/// <summary>
		/// リクエスト実行後のヒロインデータのマスタID（衣装データ等）
		/// </summary>
		[JsonName("heroin_data")]
		public HeroinData HeroinData;
		
		/// <summary>
		/// データ更新時のヒロインデータ
		/// </summary>
		[JsonName("heroin_data_update")]
		public HeroinDataUpdate HeroinDataUpdate;
		
		/// <summary>
		/// データ更新時のみ、装着したことの無い着せ替えを装着した事があるか
		/// </summary>
		[JsonName("first_equip")]
		public bool FirstEquip = false;
		
	}

	//-------------------------------------------
	//
	// 以下デバッグ用
	//
	/// <summary>
	///  通信を行わずにダミーのレスポンスを取得したいとき。
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log ("SetDummyResponse");
		// Sets the reply directly; the status fields are not touched.
		buildedResponseObject = response;
	}

}



/// <summary>
/// ApiStatusUpdate
/// </summary>
[Serializable]
public class ApiStatusUpdate : NisekoiRequestBase
{
	/// <summary>
	/// Holds the last parsed reply; a failed transport leaves it unchanged.
	/// </summary>
	protected SvResponse buildedResponseObject = null;


	/// <summary>
	/// Constructor
	/// </summary>
	public ApiStatusUpdate() : base()
	{
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}


	/// <summary>
	/// Api名
	/// </summary>
	public override string ApiName
	{
		get
		{
			// Endpoint path for a status refresh. This class declares no request fields of its
			// own.
			return "status/update/";
		}
	}

	/// <summary>
	/// JsonBaseのプロパティ
	/// </summary>
	public override JsonBase NonTypedResponse
	{
		get
		{
			return Response;
		}
	}


	/// <summary>
	/// WWWの結果をResponseの各プロパティにセットする
	/// </summary>
	public override sealed void SetResponse(WWWData www, System.Exception e)
	{
		// デフォルトエラーメッセージ
		Debug.Log (("SetResponse " + www.error).ToString ());
		this.requestStatus = NisekoiRequestStatus.UnknownGameError;

		// エラーコードのデフォルト
		this.HttpStatus = 200;

		if (string.IsNullOrEmpty(www.error) && e == null)
		{
			// A successful parse replaces the stored reply before its status is read.
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>( www.text );

			if (Response == null) {
				// ご不便おかけして申し訳ございませんがゲームを再起動して、お試しください。
				this.requestStatus = NisekoiRequestStatus.InvalidJsonError;

				// An unparseable body stops here with InvalidJsonError and HttpStatus 200.
				return;
			}

			if (0 != Response.Status) {
				Debug.Log ("Response.Status: " + Response.Status);
			}

			// Same status table as the other requests: 200 is Succesed, and unlisted codes go to
			// UnknownGameError.
			switch (Response.Status)
			{
				case 200:
					this.requestStatus = NisekoiRequestStatus.Succesed;
					break;

				case 0:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;

				case 503:
					// ゲームが終了しました。
					// ※出来るだけメンテナンスのお知らせを実装出来る形で
					this.requestStatus = NisekoiRequestStatus.MaintenanceMode;
					break;

				case 1001:
				case 1002:
					this.requestStatus = NisekoiRequestStatus.WrongDataVersion;
					break;

				case 1003:
					this.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
					break;

				case 9000:
					this.requestStatus = NisekoiRequestStatus.WrongClock;
					break;

				case 2001:
				case 2002:
				case 2003:
					// アカウントがBANされています。
					this.requestStatus = NisekoiRequestStatus.DisablePresent;
					break;

				case 5999:
					this.requestStatus = NisekoiRequestStatus.DateLimitOver;
					break;

				case 9999:
					this.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
					break;

				default:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;
			}
			Debug.Log ("statusCode: " + this.requestStatus);
		}
		else {
			this.HttpStatus = 999;

			// Cancel and timeout exceptions are recognized by type. Anything else, including a
			// non-empty WWW error with no exception, becomes HttpError.
			if (e != null && e is ApiCall.CancelException) {
				this.requestStatus = NisekoiRequestStatus.CancelError;

			} else if (e != null && e is ApiCall.TimeoutException) {
				this.requestStatus = NisekoiRequestStatus.TimeoutError;

			} else {
				// httpStatusのエラーが数字2桁＋半角スペースの場合は文字列からステータスコードを抜き出す。
				this.requestStatus = NisekoiRequestStatus.HttpError;

				string errorMessage = www.error;
				string[] parts = null;
				try {
					parts = errorMessage.Split(' ');
					// Parses the first space-separated word. For example, "404 Not Found" gives
					// 404, while a failure with a null error text throws and leaves 999.
					this.HttpStatus = int.Parse(parts[0]);
				}
				catch (System.Exception ex) {
				}

				Debug.LogError (("API WWW Error, http status " + this.HttpStatus));

			}


		}
	}

	//-------------------------------------------
	
	/// <summary>
	/// API成功時のレスポンスデータ
	/// </summary>
	[Serializable]
	public new class SvResponse : NisekoiResponseBase
	{
		/// <summary>
		/// Every field of this reply uses JsonField, and none has a non-null initializer, so each
		/// should be null-checked before use.
		/// </summary>
		[JsonField("login_bonus", true, false)]
		public SvLoginBunus LoginBonus = null;
		
		[JsonField("distribution_item", true, false)]
		public SvDistributionItem[] DistributionItem;
		
		[JsonField("heroin_data", true, false)]
		public HeroinData[] HeroinData;
		
		[JsonField("heroin_data_update", true, false)]
		public HeroinDataUpdate[] HeroinDataUpdate;
		
		[JsonField("heroin_costume_data_update", true, false)]
		public HeroinCostumeData[] HeroinCostumeDataUpdate;
		
		[JsonField("heroin_voice_data_update", true, false)]
		public HeroinVoiceData[] HeroinVoiceDataUpdate;
		
		[JsonField("ticket_data_update", true, false)]
		public TicketData[] TicketDataUpdate;
		
		[JsonField("item_data_update", true, false)]
		public ItemData[] ItemDataUpdate;
	}

	//-------------------------------------------
	//
	// 以下デバッグ用
	//
	/// <summary>
	///  通信を行わずにダミーのレスポンスを取得したいとき。
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log ("SetDummyResponse");
		// Sets Response directly; requestStatus and HttpStatus stay as they were.
		buildedResponseObject = response;
	}
}

/// <summary>
/// ApiDoTutorial
/// </summary>
[Serializable]
public class ApiDoTutorial : NisekoiRequestBase
{
	/// <summary>
	/// Set only by SetResponse's no-error branch or by SetDebugResponse.
	/// </summary>
	protected SvResponse buildedResponseObject = null;

	/// <summary>
	/// 実行したいチュートリアルのステップ
	/// </summary>
	[JsonName("step")]
	public int Step = 0;


	/// <summary>
	/// Constructor
	/// </summary>
	public ApiDoTutorial ()
	{

	}
	
	/// <summary>
	/// レスポンス
	/// </summary>
	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}


	/// <summary>
	/// Endpoint path for running the tutorial step given in Step.
	/// </summary>
	override public string ApiName
	{
		get
		{
			return "tutorial/do/";
		}
	}

	/// <summary>
	/// Returns Response as JsonBase for code that handles requests generically.
	/// </summary>
	override public JsonBase NonTypedResponse
	{
		get
		{
			return Response;
		}
	}

	/// <summary>
	/// Interprets the result the same way as the other request classes: transport errors set
	/// HttpStatus 999 or a parsed code, and a clean reply is mapped from its body status.
	/// </summary>
	public override sealed void SetResponse(WWWData www, System.Exception e)
	{
		// デフォルトエラーメッセージ
		Debug.Log (("SetResponse " + www.error).ToString ());
		this.requestStatus = NisekoiRequestStatus.UnknownGameError;
		
		// エラーコードのデフォルト
		this.HttpStatus = 200;

		if (string.IsNullOrEmpty(www.error) && e == null)
		{
			// The new parse result replaces the previous reply before the null check.
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>( www.text );
			
			if (Response == null) {
				// ご不便おかけして申し訳ございませんがゲームを再起動して、お試しください。
				this.requestStatus = NisekoiRequestStatus.InvalidJsonError;
				
				return;
			}
			
			if (0 != Response.Status) {
				Debug.Log ("Response.Status: " + Response.Status);
			}
			
			// Example: status 200 gives Succesed; 1003 gives EmptyCbvVersion; 0, or any code not
			// listed, gives UnknownGameError.
			switch (Response.Status)
			{
			case 200:
				this.requestStatus = NisekoiRequestStatus.Succesed;
				break;
				
			case 0:
				this.requestStatus = NisekoiRequestStatus.UnknownGameError;
				break;
				
			case 503:
				// ゲームが終了しました。
				// ※出来るだけメンテナンスのお知らせを実装出来る形で
				this.requestStatus = NisekoiRequestStatus.MaintenanceMode;
				break;
				
			case 1001:
			case 1002:
				this.requestStatus = NisekoiRequestStatus.WrongDataVersion;
				break;
				
			case 1003:
				this.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
				break;
				
			case 9000:
				this.requestStatus = NisekoiRequestStatus.WrongClock;
				break;
				
			case 2001:
			case 2002:
			case 2003:
				// アカウントがBANされています。
				this.requestStatus = NisekoiRequestStatus.DisablePresent;
				break;
				
			case 5999:
				this.requestStatus = NisekoiRequestStatus.DateLimitOver;
				break;
				
			case 9999:
				this.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
				break;
				
			default:
				this.requestStatus = NisekoiRequestStatus.UnknownGameError;
				break;
			}
			Debug.Log ("statusCode: " + this.requestStatus);
		}
		else {
			this.HttpStatus = 999;
			
			// A cancel is checked first and a timeout second; any other exception falls to
			// HttpError.
			if (e != null && e is ApiCall.CancelException) {
				this.requestStatus = NisekoiRequestStatus.CancelError;
				
			}
			else if (e != null && e is ApiCall.TimeoutException) {
				this.requestStatus = NisekoiRequestStatus.TimeoutError;
				
			}
			else {
				// httpStatusのエラーが数字2桁＋半角スペースの場合は文字列からステータスコードを抜き出す。
				this.requestStatus = NisekoiRequestStatus.HttpError;
				
				string errorMessage = www.error;
				string[] parts = null;
				try {
					// If the error text is null or its first word is not a number, the exception
					// is swallowed and HttpStatus remains 999.
					parts = errorMessage.Split(' ');
					this.HttpStatus = int.Parse(parts[0]);
				}
				catch (System.Exception ex) {
				}
				
				Debug.LogError (("API WWW Error, http status " + this.HttpStatus));
				
			}
			
			
		}


		
	}

	/// <summary>
	/// Result and FinishedStep start at false and 0. A reply that parses but leaves them unset
	/// therefore looks like a failed step 0. FinishedStep can differ from the requested Step, so
	/// callers should continue from FinishedStep.
	/// </summary>
	[Serializable]
	public new class SvResponse : NisekoiResponseBase
	{
		/// <summary>
		/// 成功したか
		/// </summary>
		[JsonName("result")]
		public bool Result = false;

		/// <summary>
		/// 実行したステップ（ステップを飛ばす場合もあるため API 側で指定したステップとは異なっている場合がある）
		/// </summary>
		[JsonName("finished_step")]
		public int FinishedStep = 0;

		/// <summary>
		/// チュートリアル用の itemマスタのユニーク
		/// </summary>
		[JsonField("item_data_update", true, false)]
		public ItemData[] ItemDataUpdate;
		
	}

	/// <summary>
	/// 通信を行わずにダミーの Apiレスポンスを作成したいとき。
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log ("SetDummyResponse");
		// Sets the reply without any network call; the status fields keep their earlier values.
		buildedResponseObject = response;
	}
};


/// <summary>
/// ApiGetRanking
/// </summary>
[Serializable]
public class ApiGetRanking : NisekoiRequestBase
{
	/// <summary>
	/// Null until a clean reply is parsed or a debug reply is set; a transport failure keeps the
	/// previous value.
	/// </summary>
	protected SvResponse buildedResponseObject = null;


	/// <summary>
	/// Constructor
	/// </summary>
	public ApiGetRanking() : base()
	{
	}

	/// <summary>
	/// レスポンス
	/// </summary>
	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}


	/// <summary>
	/// Api名
	/// </summary>
	public override string ApiName
	{
		get
		{
			// Endpoint path for fetching the weekly rankings; this class sends no fields of its
			// own.
			return "ranking/get/";
		}
	}

	/// <summary>
	/// JsonBaseのプロパティ
	/// </summary>
	public override JsonBase NonTypedResponse
	{
		get
		{
			return Response;
		}
	}

	/// <summary>
	/// WWWの結果をResponseの各プロパティにセットする
	/// </summary>
	public override sealed void SetResponse(WWWData www, System.Exception e)
	{
		// デフォルトエラーメッセージ
		Debug.Log (("SetResponse " + www.error).ToString ());
		this.requestStatus = NisekoiRequestStatus.UnknownGameError;

		// エラーコードのデフォルト
		this.HttpStatus = 200;

		if (string.IsNullOrEmpty(www.error) && e == null)
		{
			// Each successful transport replaces the stored reply with the new parse result.
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>( www.text );

			if (Response == null) {
				// ご不便おかけして申し訳ございませんがゲームを再起動して、お試しください。
				this.requestStatus = NisekoiRequestStatus.InvalidJsonError;

				return;
			}

			if (0 != Response.Status) {
				Debug.Log ("Response.Status: " + Response.Status);
			}

			// Only status 200 is success. Codes 1001 and 1002 share WrongDataVersion, and 2001 to
			// 2003 share DisablePresent.
			switch (Response.Status)
			{
				case 200:
					this.requestStatus = NisekoiRequestStatus.Succesed;
					break;

				case 0:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;

				case 503:
					// ゲームが終了しました。
					// ※出来るだけメンテナンスのお知らせを実装出来る形で
					this.requestStatus = NisekoiRequestStatus.MaintenanceMode;
					break;

				case 1001:
				case 1002:
					this.requestStatus = NisekoiRequestStatus.WrongDataVersion;
					break;

				case 1003:
					this.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
					break;

				case 9000:
					this.requestStatus = NisekoiRequestStatus.WrongClock;
					break;

				case 2001:
				case 2002:
				case 2003:
					// アカウントがBANされています。
					this.requestStatus = NisekoiRequestStatus.DisablePresent;
					break;

				case 5999:
					this.requestStatus = NisekoiRequestStatus.DateLimitOver;
					break;

				case 9999:
					this.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
					break;

				default:
					this.requestStatus = NisekoiRequestStatus.UnknownGameError;
					break;
			}
			Debug.Log ("statusCode: " + this.requestStatus);
		}
		else {
			// HttpStatus 999 stands for a failure with no known HTTP code.
			this.HttpStatus = 999;

			if (e != null && e is ApiCall.CancelException) {
				this.requestStatus = NisekoiRequestStatus.CancelError;

			} else if (e != null && e is ApiCall.TimeoutException) {
				this.requestStatus = NisekoiRequestStatus.TimeoutError;

			} else {
				// httpStatusのエラーが数字2桁＋半角スペースの場合は文字列からステータスコードを抜き出す。
				this.requestStatus = NisekoiRequestStatus.HttpError;

				string errorMessage = www.error;
				string[] parts = null;
				try {
					// Takes the first word of the error text as the status code; a non-numeric or
					// null text leaves 999.
					parts = errorMessage.Split(' ');
					this.HttpStatus = int.Parse(parts[0]);
				}
				catch (System.Exception ex) {
				}

				Debug.LogError (("API WWW Error, http status " + this.HttpStatus));

			}


		}
	}

	//-------------------------------------------

	/// <summary>
	/// API成功時のレスポンスデータ
	/// </summary>
	[Serializable]
	public new class SvResponse : NisekoiResponseBase
	{


		/// <summary>
		/// ランキングの今週のデータ
		/// 通信成功時は必ず入っている
		/// </summary>
		[JsonName("this_week")]
		public SvRankingWeek ThisWeek = null;

		/// <summary>
		/// ランキングの前週のデータ
		/// 通信成功時、前週が無いなら 以下の情報。
		/// Ranking
		/// 	[ 0 ]～[ 2 ] = 0
		/// 	、TotalPoint = 0
		/// 	、YourPoint = 0
		/// 	、YourRank = -1
		/// 通信失敗時はnull
		/// </summary>
		[JsonName("last_week")]
		public SvRankingWeek LastWeek = null;
	}

	//-------------------------------------------
	//
	// 以下デバッグ用
	//
	/// <summary>
	///  通信を行わずにダミーのレスポンスを取得したいとき。
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log ("SetDummyResponse");
		// Sets the reply without touching the status fields; a ranking reply set this way should
		// fill ThisWeek and LastWeek, because callers may expect both per the SvResponse docs.
		buildedResponseObject = response;
	}
}
