// Stands in for the Parse SDK's ParseUtils namespace. The Parse stand-in keeps its data in a local
// folder (StandIn.Settings.ParseDataPath); the game imports this namespace but calls nothing in it,
// so it holds only the date helper the stand-in uses for the dates it stores.
using System;
using System.Globalization;

namespace ParseUtils
{
	/// <summary>Dates as the stand-in stores them: UTC ISO-8601 text to the millisecond, e.g. 2024-05-01T12:00:00.000Z.</summary>
	internal static class ParseDates
	{
		internal static string Format(DateTime time)
		{
			return ToUtc(time).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		internal static bool TryParse(string text, out DateTime time)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				time = default(DateTime);
				return false;
			}
			return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time);
		}

		/// <summary>A time without a kind is taken as UTC.</summary>
		internal static DateTime ToUtc(DateTime time)
		{
			switch (time.Kind)
			{
				case DateTimeKind.Local:
					return time.ToUniversalTime();
				case DateTimeKind.Unspecified:
					return DateTime.SpecifyKind(time, DateTimeKind.Utc);
				default:
					return time;
			}
		}

		/// <summary>Now in UTC, cut to the millisecond so a stored time reads back equal.</summary>
		internal static DateTime Now()
		{
			DateTime now = DateTime.UtcNow;
			return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
		}
	}
}
