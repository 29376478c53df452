/*
 * Sends a touch action to "touch/do" for one HeroinMasterId and reports the outcome. SetResponse
 * first resets the status fields. After a clean transfer it parses the body into SvResponse and
 * maps its Status code; otherwise it records cancel, timeout or HTTP error with HttpStatus 999 or
 * the parsed code. The reply has more optional parts than the other requests here: voice data, a
 * new-ticket flag and a ticket update besides the HeroinData and level-up flag.
 */
using System;
using System.Text;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ApiDoTouch : NisekoiRequestBase
{
	protected SvResponse buildedResponseObject;
	/// <summary>
	/// The only request parameter for this endpoint, sent under the JSON key "heroin_master_id".
	/// </summary>
	[JsonName("heroin_master_id")]
	public int HeroinMasterId;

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
			// Returned as written, with no trailing slash.
			return @"touch/do";
		}
	}

	/// <summary>
	/// Null until a response is stored, like Response itself, because it simply returns Response.
	/// </summary>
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
		base.requestStatus = NisekoiRequestStatus.UnknownGameError;
		base.HttpStatus = 200;
		// Both conditions must hold: an empty error text and no exception. Either one alone sends
		// control to the failure branch.
		if (string.IsNullOrEmpty(www.error) && null == e)
		{
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>(www.text);

			// A null parse result sets InvalidJsonError, and buildedResponseObject stays null in
			// that case.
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

				// Only a body Status of exactly 200 sets Succesed. For instance, 1001 and 1002
				// both map to WrongDataVersion, and 2002 maps to DisablePresent.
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
			// Set before the exception checks, so cancel and timeout outcomes also report
			// HttpStatus 999.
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
					// With "503 Service Unavailable" as error text, HttpStatus becomes 503.
					// Unparseable text leaves 999.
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
		// Stores a prepared response without running the Status mapping, so requestStatus stays as
		// it was.
		Debug.Log("SetDummyResponse");
		buildedResponseObject = response;
	}

	[Serializable]
	public class SvResponse : NisekoiResponseBase
	{
		[JsonName("result")]
		public bool Result;
		[JsonName("heroin_data")]
		public HeroinData HeroinData;
		[JsonName("heroin_data_update")]
		public HeroinDataUpdate HeroinDataUpdate;
		[JsonName("levelup_flag")]
		public bool LevelUpFlag;
		[JsonName("playvoice")]
		public SvPlayVoice VoiceData;
		/// <summary>
		/// Typed as a single HeroinVoiceData here, and the ticket update below as a single
		/// TicketDataUpdate, not arrays as in the ApiBuyShop and ApiMixTicket responses.
		/// </summary>
		[JsonField("heroin_voice_data_update", true, false)]
		public HeroinVoiceData HeroinVoiceDataUpdate;
		/// <summary>
		/// Read from "newticket_flag" and declared with JsonField.
		/// </summary>
		[JsonField("newticket_flag", true, false)]
		public bool NewTicketFlag;
		[JsonField("ticket_data_update", true, false)]
		public TicketDataUpdate TicketDataUpdate;
	}

}
