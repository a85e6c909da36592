using System;

namespace MelteZo.Extension
{
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Converts UTC time to the local time zone
		/// </summary>
		public static DateTime UtcToLocal(this DateTime utcDateTime)
		{
            // Throws ArgumentException when Kind is Local; an Unspecified Kind is treated as UTC.
            var tzi = TimeZoneInfo.Local;
            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, tzi);
		}
	}
}
