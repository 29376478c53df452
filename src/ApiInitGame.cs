/*
 * Calls "game/init/", which takes no request fields of its own, and receives the full starting
 * state. After a clean transfer, SetResponse parses the body into SvResponse and maps its Status
 * code to requestStatus. A transport failure instead sets cancel, timeout or HTTP error, with
 * HttpStatus 999 unless a leading number can be read from the error text. The reply bundles player
 * data, version numbers, a resource path and server name, the player's own data arrays and a set
 * of master tables.
 */
using System;
using System.Text;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ApiInitGame : NisekoiRequestBase
{
	/// <summary>
	/// Holds the parsed game/init reply. It is null until a response is stored and is kept
	/// unchanged by a failed transfer.
	/// </summary>
	protected SvResponse buildedResponseObject;

	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}

	/// <summary>
	/// Only the path is defined here. This request declares no parameter fields.
	/// </summary>
	public override string ApiName
	{
		get
		{
			return @"game/init/";
		}
	}

	public override JsonBase NonTypedResponse
	{
		get
		{
			return Response;
		}
	}

	public sealed override void SetResponse(WWWData www, Exception e)
	{
		Debug.Log("SetResponse " + www.error);
		// UnknownGameError and 200 are the starting values. Every branch below that changes them
		// does so explicitly.
		base.requestStatus = NisekoiRequestStatus.UnknownGameError;
		base.HttpStatus = 200;
		if (string.IsNullOrEmpty(www.error) && null == e)
		{
			// The whole body, including every master table, is parsed in this one call. A null
			// result sets InvalidJsonError.
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>(www.text);

			if (Response == null)
			{
				base.requestStatus = NisekoiRequestStatus.InvalidJsonError;
			}
			else
			{
				if (Response.Status != 0)
				{
					Debug.Log(new StringBuilder().Append(Response.Status).ToString().ToString());
				}

				// Success needs a body Status of exactly 200. A body with Status 503 sets
				// MaintenanceMode even though the transfer itself succeeded and HttpStatus stays
				// 200.
				if (Response.Status == 200)
				{
					base.requestStatus = NisekoiRequestStatus.Succesed;
				}
				else if (Response == null)
				{
					base.requestStatus = NisekoiRequestStatus.UnknownGameError;
				}
				else if (Response.Status == 503)
				{
					base.requestStatus = NisekoiRequestStatus.MaintenanceMode;
				}
				else if (Response.Status == 1001 || Response.Status == 1002)
				{
					base.requestStatus = NisekoiRequestStatus.WrongDataVersion;
				}
				else if (Response.Status == 1003)
				{
					base.requestStatus = NisekoiRequestStatus.EmptyCbvVersion;
				}
				else if (Response.Status == 9000)
				{
					base.requestStatus = NisekoiRequestStatus.WrongClock;
				}
				else if (Response.Status == 2001)
				{
					base.requestStatus = NisekoiRequestStatus.DisablePresent;
				}
				else if (Response.Status == 2002)
				{
					base.requestStatus = NisekoiRequestStatus.DisablePresent;
				}
				else if (Response.Status == 2003)
				{
					base.requestStatus = NisekoiRequestStatus.DisablePresent;
				}
				else if (Response.Status == 5999)
				{
					base.requestStatus = NisekoiRequestStatus.DateLimitOver;
				}
				else if (Response.Status == 9999)
				{
					base.requestStatus = NisekoiRequestStatus.DuplicateDeviceId;
				}
				else
				{
					base.requestStatus = NisekoiRequestStatus.UnknownGameError;
				}

				Debug.Log(new StringBuilder().Append(base.requestStatus).ToString().ToString());
			}
		}
		else
		{
			// From here on the body is not parsed, so Response keeps its previous value.
			base.HttpStatus = 999;
			if (null != e && e is ApiCall.CancelException)
			{
 				base.requestStatus = NisekoiRequestStatus.CancelError;
			}
			else if (null != e && e is ApiCall.TimeoutException)
			{
				base.requestStatus = NisekoiRequestStatus.TimeoutError;
			}
			else
			{
				base.requestStatus = NisekoiRequestStatus.HttpError;
				string error = www.error;
				string[] parts;
				
				try
				{
					parts = error.Split(new char[] {' '});
					base.HttpStatus = Int32.Parse(parts[0]);
				}
				catch (Exception)
				{
				}
				Debug.LogError("API WWW Error, http status " + HttpStatus);
			}
		}
	}

	public void SetDebugResponse(SvResponse response)
	{
		// Stores a ready-made init reply without running the Status mapping.
		Debug.Log("SetDummyResponse");
		buildedResponseObject = response;
	}

	[Serializable]
	public class SvResponse : NisekoiResponseBase
	{
		[JsonName("player_data")]
		public UserData PlayerData;
		/// <summary>
		/// MasterVersion and ResourceVersion arrive as integers, and ResourcePath and ServerName as
		/// strings, read from the keys given in their attributes.
		/// </summary>
		[JsonName("master_version")]
		public int MasterVersion;
		[JsonName("resource_version")]
		public int ResourceVersion;
		[JsonName("resource_path")]
		public string ResourcePath;
		[JsonName("server_name")]
		public string ServerName;
		/// <summary>
		/// The player's own data comes as arrays: heroin, ticket, item, costume and voice entries.
		/// </summary>
		[JsonName("heroin_data")]
		public HeroinData[] HeroinData;
		[JsonName("ticket_data")]
		public TicketData[] TicketData;
		[JsonName("item_data")]
		public ItemData[] ItemData;
		[JsonName("heroin_costume_data")]
		public HeroinCostumeData[] HeroinCostumeData;
		[JsonName("heroin_voice_data")]
		public HeroinVoiceData[] HeroinVoiceData;
		/// <summary>
		/// The master tables follow, one array per table, each read from the JSON key in its
		/// JsonName attribute.
		/// </summary>
		[JsonName("ticket_master")]
		public TicketMaster[] TicketMaster;
		[JsonName("item_master")]
		public ItemMaster[] ItemMaster;
		[JsonName("heroin_master")]
		public HeroinMaster[] HeroinMaster;
		[JsonName("heroin_level_master")]
		public HeroinLevelMaster[] HeroinLevelMaster;
		[JsonName("heroin_costume_master")]
		public HeroinCostumeMaster[] HeroinCostumeMaster;
		[JsonName("heroin_voice_master")]
		public HeroinVoiceMaster[] HeroinVoiceMaster;
		[JsonName("heroin_item_condition_master")]
		public HeroinItemConditionMaster[] HeroinItemConditionMaster;
		[JsonName("heroin_mood_master")]
		public HeroinMoodMaster[] HeroinMoodMaster;
		[JsonName("album_master")]
		public AlbumMaster[] AlbumMaster;
		[JsonName("shop_master")]
		public ShopMaster[] ShopMaster;
		[JsonName("ticket_pack_master")]
		public TicketPackMaster[] TicketPackMaster;
		[JsonName("loginbonus_master")]
		public LoginBonusMaster[] LoginBonusMaster;
	}

}
