/*
 * Player profile record plus static accessors for values shared across the app. Identity values
 * come from the current Player's user record and fall back to Config when it is missing; version
 * and server settings persist in PlayerPrefs.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class UserData : PlayerDataBase
{
	public int player_id;
	public string device_id;
	[JsonOption]
	public int loginbonusflag;
	[JsonOption]
	public int tutorial_flag;
	[JsonOption]
	public int finished_step;
	[JsonField("session_id", false, false)]
	private string session_id;
	public double resource_version;
	[JsonIgnore]
	public DateTime server_time = DateTime.MinValue;
	[JsonIgnore]
	public DateTime request_time = DateTime.MinValue;
	/// <summary>
	/// Throws if Player.GetInstance().user is null, since the field is read without a check.
	/// </summary>
	public static string SessionId
	{
		get
		{
			return Player.GetInstance().user.session_id;
		}
	}
	public static string PlatformType
	{
		get
		{
			return "Android";
		}
	}
	public static string DeviceId
	{
		get
		{
			// Falls back to Config when no user record exists or its device_id is null.
			return (Player.GetInstance().user != null && Player.GetInstance().user.device_id != null) ? Player.GetInstance().user.device_id : Config.instance.device_id;
		}
	}

	public static string MasterVersion
	{
		// Defaults to "0" until a value has been saved.
		get { return PlayerPrefs.GetString("UserData#MasterVersion", "0"); }
		set { PlayerPrefs.SetString("UserData#MasterVersion", value); }
	}

	public static string ResourceVersion
	{
		get { return PlayerPrefs.GetString("UserData#ResourceVersion", "0"); }
		set { PlayerPrefs.SetString("UserData#ResourceVersion", value); }
	}

	public static string ServerName
	{
		get { return PlayerPrefs.GetString("UserData#ServerName", string.Empty); }
		set { PlayerPrefs.SetString("UserData#ServerName", value); }
	}

	public static string CBV
	{
		get
		{
			return "0.0.1";
		}
	}

	public static uint AppViewerId
	{
		get
		{
			// The checked cast throws OverflowException for a negative player id.
			return checked((uint)PlayerId);
		}
	}

	public static int PlayerId
	{
		get
		{
			// A player_id of 0 counts as unset and falls back to Config.
			return (Player.GetInstance().user != null && Player.GetInstance().user.player_id != 0) ? Player.GetInstance().user.player_id : Config.instance.player_id;
		}
	}

	public static bool SentFoxTitleLtv
	{
		get { return !string.IsNullOrEmpty(PlayerPrefs.GetString("UserData#SentFoxTitleLtv", null));  }
		set { PlayerPrefs.SetString("UserData#SentFoxTitleLtv", string.Empty + value); }
	}

	public static bool SentFoxTutorialLtv
	{
		get { return !string.IsNullOrEmpty(PlayerPrefs.GetString("UserData#SentFoxTutorialLtv", null)); }
		set { PlayerPrefs.SetString("UserData#SentFoxTutorialLtv", string.Empty + value); }
	}

}
