/*
 * Sends an item use to "item/do" with HeroinMasterId and ItemDataId and reads the result.
 * SetResponse works the same way as in ApiBuyShop: it resets status, then either maps the Status
 * code of the parsed body or sorts the failure by exception type and error text. The parsed
 * SvResponse is kept in buildedResponseObject and exposed both typed and as a JsonBase. It carries
 * the result flag, the HeroinData, the update objects, the level-up flag and the playvoice data.
 */
using System;
using System.Text;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ApiDoItem : NisekoiRequestBase
{
	protected SvResponse buildedResponseObject;
	[JsonName("heroin_master_id")]
	public int HeroinMasterId;
	[JsonName("item_data_id")]
	public int ItemDataId;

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
			// Returned exactly as written, without a trailing slash, unlike "shop/buy/".
			return @"item/do";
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
		// www is dereferenced here before any check, so it must be non-null even when an exception
		// e is passed in.
		Debug.Log("SetResponse " + www.error);
		base.requestStatus = NisekoiRequestStatus.UnknownGameError;
		base.HttpStatus = 200;
		if (string.IsNullOrEmpty(www.error) && null == e)
		{
			// A null result from JsonUtil is treated as unparseable text and mapped to
			// InvalidJsonError. The Status mapping below runs only on a non-null object.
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
					parts = error.Split(new char[] {' '});
					// HttpStatus changes from 999 only if the first token of the error text is an
					// integer, for example 500 from "500 Internal Server Error".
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
		// Replaces the stored response only. Status fields are left as they were.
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
		/// <summary>
		/// A single HeroinVoiceDataUpdate object here, whereas the ApiBuyShop response carries an
		/// array of HeroinVoiceData.
		/// </summary>
		[JsonField("heroin_voice_data_update", true, false)]
		public HeroinVoiceDataUpdate HeroinVoiceDataUpdate;
		[JsonName("levelup_flag")]
		public bool LevelUpFlag;
		[JsonName("playvoice")]
		public SvPlayVoice VoiceData;
	}

}
