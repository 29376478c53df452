/*
 * Sends a shop purchase to "shop/buy/" with a receipt string and a shop master id, and turns the
 * reply into a typed SvResponse plus a request status. SetResponse is where all state changes
 * after a call. It first resets requestStatus and HttpStatus. Then it either parses the body and
 * maps the Status code inside it, or sorts the transport failure into cancel, timeout or HTTP
 * error. Response and NonTypedResponse only read back the stored object, so they return null until
 * SetResponse or SetDebugResponse has stored one.
 */
using System;
using System.Text;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ApiBuyShop : NisekoiRequestBase
{
	/// <summary>
	/// Set by SetResponse after a clean transfer and by SetDebugResponse. A transport error leaves
	/// it untouched, so it keeps whatever an earlier call stored.
	/// </summary>
	protected SvResponse buildedResponseObject;
	[JsonName("receipt")]
	public string Receipt;
	[JsonName("shop_master_id")]
	public int ShopMasterId;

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
			return @"shop/buy/";
		}
	}

	/// <summary>
	/// Returns the same object as Response, typed as JsonBase, so code that does not know
	/// SvResponse can still read the parsed reply.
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
		// These defaults are written first so each call overwrites the previous outcome. Any path
		// that assigns nothing else ends with UnknownGameError and HttpStatus 200.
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
				// A Status of 0 is not logged here, but it still falls through to UnknownGameError
				// below.
				if (Response.Status != 0)
				{
					Debug.Log(new StringBuilder().Append(Response.Status).ToString().ToString());
				}

				// Only 200 counts as success. For example, 503 gives MaintenanceMode, 1002 gives
				// WrongDataVersion, and a code not listed, such as 404 in the body, gives
				// UnknownGameError.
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
			// 999 marks a transport-level failure and stays in place when the error text yields no
			// number.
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
					// For an error text such as "404 Not Found", the first space-separated token
					// parses to 404. A null error, or a first token that is not an integer, throws
					// inside the try. The exception is ignored and HttpStatus stays 999.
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

	/// <summary>
	/// Stores a prepared response without touching requestStatus or HttpStatus, so those still hold
	/// the values from the last SetResponse.
	/// </summary>
	public void SetDebugResponse(SvResponse response)
	{
		Debug.Log("SetDummyResponse");
		buildedResponseObject = response;
	}

	[Serializable]
	public class SvResponse : NisekoiResponseBase
	{
		[JsonName("item_data_update")]
		public ItemData[] ItemDataUpdate;
		[JsonField("ticket_data_update", true, false)]
		public TicketData[] TicketDataUpdate;
		[JsonField("heroin_costume_data_update", true, false)]
		public HeroinCostumeData[] HeroinCostumeDataUpdate;
		[JsonField("heroin_voice_data_update", true, false)]
		public HeroinVoiceData[] HeroinVoiceDataUpdate;
	}

}
