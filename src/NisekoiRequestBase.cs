/*
 * Abstract base for game API requests. Its public fields are serialized under their JsonName keys
 * and are filled from UserData by SetEssentialParameters. The outcome lives in the single field
 * requestStatus. Each Is… property compares that field with one status value, and IsGameError and
 * IsUpdateRequest group several of them. Subclasses set the status, supply HttpStatus and override
 * NonTypedResponse, which is null here; SetResponse and DefaultErrorHandler have empty bodies.
 */
using UnityEngine;

using Boo.Lang.Runtime;

[System.Serializable]
public abstract class NisekoiRequestBase : RequestBase {
	
	// ユーザー認証セッションID
	[JsonName("session_id")]
	public string SessionId = null;
	// ビューワーID
	[JsonName("app_user_id")]
	public uint AppViewerId = 0;
	// デバイスID
	[JsonName("device_id")]
	public string DeviceId = null;
	// プラットフォーム名
	[JsonName("platform_type")]
	public string PlatformType = null;
	// マスターデータバージョン
	[JsonName("master_version")]
	public string MasterVersion = null;
	// リソースバージョン
	[JsonName("resource_version")]
	public string ResourceVersion = null;
	[JsonName("cbv")]
	public string CBV = null;
	// プレイヤーID
	[JsonName("player_id")]
	public int PlayerId = 0;
	// 時刻
	[JsonName("time")]
	public string Time = null;
	[JsonName("raw_time")]
	public string RawTime = null;
	
	/// <summary>
	/// Written only through the protected setter of HttpStatus.
	/// </summary>
	int httpStatus;

	/// <summary>
	/// Changed by subclasses or from outside through SetDebugStatus, which StartReqest uses in
	/// local master mode.
	/// </summary>
	protected NisekoiRequestStatus requestStatus;
	
	public override string BaseUrl {
		get {
			return GameSettings.WebAPIBaseURL;
		}
	}
	
	public bool IsSuccesed {
		get { return requestStatus == NisekoiRequestStatus.Succesed; }
	}
	
	public bool IsHttpError {
		get { return requestStatus == NisekoiRequestStatus.HttpError; }
	}
	
	public bool IsGameError {
		get { 
			// True for every status other than success, HTTP error, timeout, cancel and invalid
			// JSON. Maintenance, wrong data version, wrong clock and the other server-side
			// statuses therefore count as game errors, which Log handles by dumping the response.
			return ((IsSuccesed || IsHttpError || IsTimeout || IsCanceled || IsInvalidJsonError ) ? 0 : 1) != 0; }
	}

	public bool IsInvalidJsonError {
		get { return requestStatus == NisekoiRequestStatus.InvalidJsonError; }
	}
	
	public bool IsTimeout {
		get { return requestStatus == NisekoiRequestStatus.TimeoutError; }
	}
	
	public bool IsCanceled {
		get { return requestStatus == NisekoiRequestStatus.CancelError; }
	}
	
	public bool IsMaintenanceMode {
		get { return requestStatus == NisekoiRequestStatus.MaintenanceMode; }
	}
	
	public bool IsWrongDataVersion {
		get { return requestStatus == NisekoiRequestStatus.WrongDataVersion; }
	}	
	
	public bool IsEmptyCbvVersion {
		get { return requestStatus == NisekoiRequestStatus.EmptyCbvVersion; } 
	}
	
	public bool IsWrongClock {
		get { return requestStatus == NisekoiRequestStatus.WrongClock; }
	}
	
	public bool IsDisablePresent {
		get { return requestStatus == NisekoiRequestStatus.DisablePresent; }
	}
	
	public bool IsDuplicateDeviceId {
		get { return requestStatus == NisekoiRequestStatus.DuplicateDeviceId; }
	}
	
	public bool IsUpdateRequest {
		get {
			// Groups four statuses: wrong data version, empty CBV version, maintenance and wrong
			// clock.
			return IsWrongDataVersion || IsEmptyCbvVersion || IsMaintenanceMode || IsWrongClock;
		} }
	
	public override void SetResponse(WWWData www, System.Exception e) { 
	}
	
	/// <summary>
	/// Sealed so subclasses cannot replace how the common fields are filled. When UserData has no
	/// device ID, a new GUID is written into Config, saved, and used by this request.
	/// </summary>
	public sealed override void SetEssentialParameters() { 
		SessionId = UserData.SessionId;
		AppViewerId = UserData.AppViewerId;
		DeviceId = UserData.DeviceId;
		if(string.IsNullOrEmpty(DeviceId))
		{
			Config.instance.device_id = System.Guid.NewGuid().ToString();
			DeviceId = Config.instance.device_id;
			Config.Save();
		}
		PlatformType = UserData.PlatformType;
		MasterVersion = UserData.MasterVersion;
		ResourceVersion = UserData.ResourceVersion;
		CBV = UserData.CBV;
		PlayerId = UserData.PlayerId;
		// Time uses the server-adjusted clock, while RawTime uses the local clock. Both carry the
		// UTC offset, and StartReqest parses RawTime back to measure skew against the server's
		// time.
		Time = DateUtil.DateTimeFromServerNow.ToString("yyyy-MM-dd HH:mm:ss zzz");
		RawTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zzz");
	}

	public void DefaultErrorHandler() { 
	}

	public void SetDebugStatus(NisekoiRequestStatus status) { 
		
		Debug.Log("SetDebugStatus");
		
		requestStatus = status;
	}
	
	public int HttpStatus {
		get { return httpStatus; }
		protected set { httpStatus = value; }
	}

	/// <summary>
	/// Null here. Log and StartReqest both treat null as "no API-specific response".
	/// </summary>
	public virtual JsonBase NonTypedResponse {
		get { return null; }
	}
	
	public NisekoiRequestStatus RequestStatus {
		get { return requestStatus; }
	}
}
