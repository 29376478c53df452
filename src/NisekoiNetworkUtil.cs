/*
 * Runs one game API request as a coroutine and logs how it ended. StartReqest shows the loading
 * gadget and then loops. Each pass either sends the request through PLServer or, in local master
 * mode, just marks it successful. A timeout opens a two-button network error dialog, waits for it
 * to close and sends the same request again; any other outcome leaves the loop. On a successful
 * typed response, the server time and the request's local RawTime are compared, and that pair is
 * stored in UserData when its skew is the smallest seen. The loading gadget is then hidden once it
 * has become visible.
 */
using System;
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic;

using Boo.Lang.Runtime;

[System.Serializable]
public class NisekoiNetworkUtil {
	public NisekoiNetworkUtil(){}
	/// <summary>
	/// Success converts the response to a hashtable first and only then tests it for null. A game
	/// error dumps the response body. Any other failure tests each transport flag on its own, so
	/// every flag that is set gets its own warning line.
	/// </summary>
	public static void Log(NisekoiRequestBase req)
	{
		var h = (Hashtable)null;
		
		if(req.IsSuccesed)
		{
			Debug.Log("" + req.GetType() + ":" + "成功したらしい");
			
			h = JsonBaseModule.ToHashtable(req.NonTypedResponse);
			if(req.NonTypedResponse != null)
			{
				Debug.Log("" + "APIレスポンス" + JsonUtil.HashToString(h));
			}else{
				Debug.LogError("" + "成功だけど、API固有responseないね");
			}
		}
		else
		{
			Debug.LogWarning("" + req.GetType() + ":" + "失敗したらしい");
			
			if(req.IsGameError)
			{
				h = JsonBaseModule.ToHashtable(req.NonTypedResponse);
				Debug.LogWarning("" + "responseです。" + JsonUtil.HashToString(h));
			}
			else
			{
				if(req.IsHttpError)
				{
					Debug.LogWarning("" + "HTTP " + req.HttpStatus);
				}
				if(req.IsInvalidJsonError)
				{
					Debug.LogWarning("" + "Received broken json !!");
				}
				if(req.IsCanceled)
				{
					Debug.LogWarning("" + "API is Canceled");
				}
				if(req.IsTimeout)
				{
					Debug.LogWarning("" + "Timeout.");
				}
				if(req.IsHttpError)
				{
					Debug.LogWarning("" + "Http Error.");
				}
			}
		}	
	}

	/// <summary>
	/// Must be driven as a coroutine. It ends only after the loading gadget has been shown and
	/// hidden again.
	/// </summary>
	public static IEnumerator StartReqest(NisekoiRequestBase request)
	{
		gLoadings.ShowGadget();
		// Waits one frame after showing the gadget before the first send.
		yield return null;
		while(true)
		{
			if(DataManager.IsLocalMaserMode == false)
			{
				yield return PLServer.Request(request);
				NisekoiNetworkUtil.Log(request);
			}
			else		
			{	
				request.SetDebugStatus(NisekoiRequestStatus.Succesed);
			}	
			
			// Timeout is the only outcome that repeats the loop. After the dialog closes, the same
			// request object is sent again.
			if (request.IsTimeout) {
				gDialog2btn.OpenNetworkErrorDialog(request, null);
				yield return null;
				while(GadgetManager.GetInstance().IsValidGadget("g_dialog_2btn")) yield return null;
			}else{
				if(request.IsSuccesed && request.NonTypedResponse != null)
				{
					var response = request.NonTypedResponse as NisekoiResponseBase;
					if(response != null)
					{
						// Stays at its default value unless ServerTime parses to something other
						// than DateTime.MinValue.
						var request_time = new DateTime();
						var dt = DateUtil.Parse(response.ServerTime, DateTime.MinValue);
						if(string.IsNullOrEmpty(response.ServerTime) == false && dt != DateTime.MinValue)
						{
							var user_data = PlayerData.GetData<UserData>();

							request_time = DateTime.Parse(request.RawTime);
							var next_span = request_time - dt;
							var prev_span = user_data.request_time - user_data.server_time;
							Debug.Log("RequestTime=" + request_time.ToString() + ", ResponseTime=" + dt.ToString());

							// Keeps the sample whose skew is smallest in absolute size, and always
							// takes the first one (server_time still MinValue). For example, a
							// stored skew of 3s is replaced by a new skew of 1s but kept over a
							// new skew of 5s.
							if(user_data.server_time == DateTime.MinValue
								|| System.Math.Abs(prev_span.Ticks) > System.Math.Abs(next_span.Ticks))
							{
								user_data.server_time = dt;
								user_data.request_time = request_time;
								Debug.Log("ServerTime refresh: span=" + next_span.ToString());
							}else{
								Debug.Log("ServerTime norefresh: span=" + next_span.ToString());
							}
						}
						
					}else{
						Debug.LogWarning("Unknow Rsponse Type");
					}
				}
				break;
			}
		}

		while(false == gLoadings.IsShowGadget()) yield return null;
        gLoadings.HideGadget();        
		while(gLoadings.IsShowGadget()) yield return null;
	}
	
	public static void OpenAppUpdateURL()
	{
		// Does nothing when ServerName is null or empty.
		if(UserData.ServerName != null && UserData.ServerName.Length > 0)
		{
			Application.OpenURL(UserData.ServerName);
		}
	}	
}
