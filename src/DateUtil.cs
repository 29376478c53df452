using System;
using System.Globalization;

/// <summary>
/// Dates as the game reads and compares them: the server-adjusted clock, and text in the formats the
/// server, the masters and the game itself write.
/// </summary>
public static class DateUtil
{
	/// <summary>
	/// The format dates are written in (masters, JSON, MessagePack).
	/// </summary>
	public const string Format = "yyyy-MM-dd HH:mm:ss";

	static readonly string[] LocalFormats = {
		"yyyyMMddHHmmss",
		"yyyy-MM-dd HH:mm:ss",
	};

	const string OffsetFormat = "yyyy-MM-dd HH:mm:ss zzz";

	/// <summary>
	/// The local clock moved by the gap to the server: DateTime.Now + (server_time − request_time) of
	/// the stored UserData (NisekoiNetworkUtil keeps the sample with the smallest gap). With no user
	/// or no sample yet, DateTime.Now.
	/// </summary>
	public static DateTime DateTimeFromServerNow
	{
		get
		{
			DateTime now = DateTime.Now;
			UserData user = PlayerData.GetData<UserData>();
			if (user == null || user.server_time == DateTime.MinValue || user.request_time == DateTime.MinValue)
			{
				return now;
			}
			return now + (user.server_time - user.request_time);
		}
	}

	/// <summary>
	/// s as a date (see TryParse), or fallback when it is null, empty or not a date.
	/// </summary>
	public static DateTime Parse(string s, DateTime fallback)
	{
		DateTime result;
		return TryParse(s, out result) ? result : fallback;
	}

	/// <summary>
	/// s as a date, or DateTime.MinValue when it is not one.
	/// </summary>
	public static DateTime Parse(string s)
	{
		return Parse(s, DateTime.MinValue);
	}

	/// <summary>
	/// Reads yyyyMMddHHmmss (server time), "yyyy-MM-dd HH:mm:ss" (masters), "yyyy-MM-dd HH:mm:ss zzz"
	/// (the game's own requests and recovery dates; turned into local time) and DateTime.ToString()
	/// of the current culture.
	/// </summary>
	public static bool TryParse(string s, out DateTime result)
	{
		result = DateTime.MinValue;
		if (string.IsNullOrEmpty(s))
		{
			return false;
		}
		s = s.Trim();
		DateTimeOffset offset;
		if (DateTimeOffset.TryParseExact(s, OffsetFormat, CultureInfo.InvariantCulture, DateTimeStyles.None,
			out offset))
		{
			result = offset.LocalDateTime;
			return true;
		}
		if (DateTime.TryParseExact(s, LocalFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
		{
			return true;
		}
		return DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out result);
	}

	/// <summary>
	/// open ≤ DateTimeFromServerNow &lt; end. A null, empty or unreadable bound does not limit.
	/// </summary>
	public static bool IsDateInsideNow(string open, string end)
	{
		DateTime now = DateTimeFromServerNow;
		return Parse(open, DateTime.MinValue) <= now && now < Parse(end, DateTime.MaxValue);
	}
}
