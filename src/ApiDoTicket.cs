/*
 * Sends a ticket use to "ticket/do/" with HeroinMasterId and TicketDataId and records the outcome.
 * SetResponse sets requestStatus and HttpStatus from either the body's Status code or the kind of
 * transport failure. The parsed SvResponse is stored for Response and NonTypedResponse to read.
 * The reply carries the result, level-up and GreateSuccessFlg flags alongside HeroinData and
 * HeroinDataUpdate.
 */
using System;
using System.Text;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ApiDoTicket : NisekoiRequestBase
{
	/// <summary>
	/// Holds the last parsed or injected reply. It is null before the first SetResponse or
	/// SetDebugResponse.
	/// </summary>
	protected SvResponse buildedResponseObject;
	[JsonName("heroin_master_id")]
	public int HeroinMasterId;
	[JsonName("ticket_data_id")]
	public int TicketDataId;

	public SvResponse Response
	{
		get
		{
			return buildedResponseObject;
		}
	}

	public override string ApiName
	{
		get
		{
			// The relative path for this request, returned exactly as written, trailing slash
			// included.
			return @"ticket/do/";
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
		// Resetting first means a caller never sees a status left over from an earlier call on
		// this instance.
		base.requestStatus = NisekoiRequestStatus.UnknownGameError;
		base.HttpStatus = 200;
		if (string.IsNullOrEmpty(www.error) && null == e)
		{
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>(www.text);

			if (Response == null)
			{
				base.requestStatus = NisekoiRequestStatus.InvalidJsonError;
			}
			else
			{
				if (Response.Status != 0)
				{
					// Logs the raw server code before it is mapped, so both the number and the
					// mapped status, logged below, end up in the log.
					Debug.Log(new StringBuilder().Append(Response.Status).ToString().ToString());
				}

				// Traced examples: Status 9000 gives WrongClock, 5999 gives DateLimitOver, 9999
				// gives DuplicateDeviceId and 1003 gives EmptyCbvVersion.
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
					// Errors whose first token is not an integer, or a null error text, throw
					// here. The exception is ignored and HttpStatus keeps 999.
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
		// Stores a prepared response for this request. requestStatus and HttpStatus are not
		// touched.
		Debug.Log("SetDummyResponse");
		buildedResponseObject = response;
	}

	[Serializable]
	public class SvResponse : NisekoiResponseBase
	{
		[JsonName("result")]
		public bool Result;
		[JsonName("levelup_flag")]
		public bool LevelUpFlag;
		[JsonName("greatesuccess_flg")]
		public bool GreateSuccessFlg;
		[JsonName("heroin_data")]
		public HeroinData HeroinData;
		[JsonName("heroin_data_update")]
		public HeroinDataUpdate HeroinDataUpdate;
	}

}
