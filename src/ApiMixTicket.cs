/*
 * Sends a ticket mix to "ticket/mix/" with two ticket data ids and takes back an array of updated
 * TicketData. SetResponse resets requestStatus and HttpStatus first. It then either maps the
 * parsed body's Status code or classifies the transport failure. The stored reply is read through
 * Response or NonTypedResponse, which return null until SetResponse or SetDebugResponse has stored
 * one.
 */
using System;
using System.Text;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ApiMixTicket : NisekoiRequestBase
{
	protected SvResponse buildedResponseObject;
	/// <summary>
	/// The two ticket data ids sent, under the keys "ticket_data_id1" and "ticket_data_id2".
	/// </summary>
	[JsonName("ticket_data_id1")]
	public int TicketDataId1;
	[JsonName("ticket_data_id2")]
	public int TicketDataId2;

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
			// The relative path for this request, returned as written with its trailing slash.
			return @"ticket/mix/";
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
		// Written first so that a repeated call on the same instance starts from known values.
		base.requestStatus = NisekoiRequestStatus.UnknownGameError;
		base.HttpStatus = 200;
		if (string.IsNullOrEmpty(www.error) && null == e)
		{
			buildedResponseObject = JsonUtil.BuildFromString<SvResponse>(www.text);

			// A null parse result sets InvalidJsonError and skips the Status mapping.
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

				// Worked cases: Status 200 gives Succesed, 2003 gives DisablePresent, and 7 gives
				// UnknownGameError through the final else.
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

				// Logs the mapped status for every parsed response, including success.
				Debug.Log(new StringBuilder().Append(base.requestStatus).ToString().ToString());
			}
		}
		else
		{
			// A cancel or timeout keeps this 999. Only the HTTP error branch may replace it.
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
					// An error text like "500 Internal Server Error" yields 500. Any failure to
					// split or parse is ignored.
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
		Debug.Log("SetDummyResponse");
		// Stores a prepared response. requestStatus and HttpStatus are left as they were.
		buildedResponseObject = response;
	}

	[Serializable]
	public class SvResponse : NisekoiResponseBase
	{
		/// <summary>
		/// An array of updated TicketData, read from the key "ticket_data_update".
		/// </summary>
		[JsonName("ticket_data_update")]
		public TicketData[] TicketDataUpdate;
	}

}
