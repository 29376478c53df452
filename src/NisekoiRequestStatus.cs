using System;
/// <summary>
/// Values are numbered by declaration order starting at zero, so inserting or reordering members
/// changes the meaning of any stored or serialized status; append new outcomes before
/// UnknownGameError only if nothing persists the numbers.
/// </summary>
[System.Serializable]
public enum NisekoiRequestStatus
{
    /// <summary>
    /// 通信成功
    /// </summary>
    Succesed,
    /// <summary>
    /// Httpステータスエラー
    /// </summary>
    HttpError,
    /// <summary>
    /// タイムアウト
    /// </summary>
    TimeoutError,
    /// <summary>
    /// キャンセルしました
    /// </summary>
    CancelError,
    /// <summary>
    /// jsonがおかしい
    /// </summary>
    InvalidJsonError,
    /// <summary>
    /// メンテナンス中
    /// </summary>
    MaintenanceMode,
    /// <summary>
    /// バージョン不一致
    /// </summary>
    WrongDataVersion,
    /// <summary>
    /// cbvが空
    /// </summary>
    EmptyCbvVersion,
    /// <summary>
    /// クライアントの時刻がおかしい
    /// </summary>
    WrongClock,
    /// <summary>
    /// クライアントが故障（配信が止まっている、ゲームサーバにアクセスできなくするなど
    /// </summary>
    DisablePresent,
    /// <summary>
    /// 連絡してくだされば開放するよ
    /// </summary>
    DateLimitOver,
    /// <summary>
    /// デバイスIDが重複しています
    /// </summary>
    DuplicateDeviceId,
    /// <summary>
    /// 不明なエラー
    /// </summary>
    UnknownGameError,
}
