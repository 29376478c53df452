/*
 * Holds the save-file names, server base URLs, web view links and timing values used across the
 * game, and picks the web API base URL from build flags. The policy, news, serial-code, help and
 * social web view URLs are rebuilt on every read by appending a path to WebAPIBaseURL, so they
 * always follow the same build mode as API calls.
 */
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class GameSettings {

	#region = Constants =====================================
	
	[NonSerialized] public const string MASTERDATA_FILENAME = "MasterData.bytes";	// マスターデータ
	[NonSerialized] public const string PLAYERDATA_FILENAME = "PlayerDataTest.bytes";	// プレイヤーデータ
	[NonSerialized] public const string CONFIG_FILENAME		= "Config.bytes";	// コンフィグ情報
	[NonSerialized] public const string COSTUMEFAVORITE_FILENAME		= "CostumeFavorite.bytes";	// 衣装お気に入りデータ

	[NonSerialized] public const string DEBUG_WEBAPI_BASE_PATH		= "http://dev-api.gameservice.example/game/";	// 開発サーバー
	[NonSerialized] public const string STAGING_WEBAPI_BASE_PATH	= "http://stg-api.gameservice.example/game/";	// 検証サーバー
	[NonSerialized] public const string RELEASE_WEBAPI_BASE_PATH	= "https://api.gameservice.example/game/";	// 本番サーバー
	
	[NonSerialized] public const string WEBVIEW_URL_TOKUSHOU	= "http://license.publisher.example/TOKUSHO/license/index.html";	// 特商法
	[NonSerialized] public const string WEBVIEW_URL_OFFICIAL	= "http://www.publisher.example/game/?ref=sp";	// 公式ホームページ

	/// <summary>
	/// 600 seconds is a 10 minute interval.
	/// </summary>
	[NonSerialized] public const int FUREAI_VALUE_RECOVERY_TIME	= 600;	// 回復間隔[秒数]
	/// <summary>
	/// 1800 seconds is a 30 minute interval.
	/// </summary>
	[NonSerialized] public const int ACTION_VALUE_RECOVERY_TIME	= 1800;	// 回復間隔[秒数]
	[NonSerialized] public const int FUREAI_VALUE_MAX			= 10;	// 最大ふれあい回数

	[NonSerialized] public const int NORMAL_PRESENT_OVER_COUNT =  2;	// 通常プレゼントが何％失敗したか

	[NonSerialized] public const float NAVIGATION_SAY_TIME		= 10.0f;	// 小野寺が喋る時間（秒数）
	[NonSerialized] public const float NAVIGATION_HIDE_TIME		= 5.0f;		// 小野寺が消える時間（秒数）

	[NonSerialized] public const int VOICE_FADE_OUT_TIME	= 500;	// フェードアウト時間（ミリ秒）

	/// <summary>
	/// 5 * 60 gives 300 seconds, which is five minutes.
	/// </summary>
	[NonSerialized] public const double NEXT_ROUTINE_CHECK_SEC	= 5 * 60;

	[NonSerialized] public const string TIME_ZONE = " +09:00";


	#endregion	// Constants
	#region = Properties ====================================

	static public string WebAPIBaseURL
	{
		get
		{
			// Staging is tested before debug, so a build with both flags set talks to the staging
			// server; with neither set, the release server is used.
			if (BuildConstant.isStagingMode){
				return STAGING_WEBAPI_BASE_PATH;
			}
			else if (BuildConstant.isDebugMode){
				return DEBUG_WEBAPI_BASE_PATH;
			}
			else{
				return RELEASE_WEBAPI_BASE_PATH;
			}
		}
	}
	static public string WEBVIEW_URL_USE_POLICY	{
		get {
			// Because this is computed on each read, a release build yields the release base path
			// followed by "policy/", and a staging build yields the staging base path followed by
			// the same suffix.
			return WebAPIBaseURL + "policy/";
		}
	}
	static public string WEBVIEW_URL_NEWS	{
		get {
			return WebAPIBaseURL + "news/";
		}
	}
	static public string WEBVIEW_URL_SERIAL	{
		get {
			return WebAPIBaseURL + "serial-code/";
		}
	}
    static public string WEBVIEW_URL_HELP {
        get {
            return WebAPIBaseURL + "help/";
        }
    }
    static public string WEBVIEW_URL_TWITTER {
        get {
            return WebAPIBaseURL + "twitter/";
        }
    }

	#endregion	// Properties
	#region = Public interfaces =============================
	#endregion	// Public interfaces
}
