/*
 * Converts between a count of seconds since the Unix epoch, taken as UTC, and a local DateTime.
 * The conversion uses the current time zone's offset.
 */
using System;

namespace Rss.Model
{
	public sealed class UnixTime
	{
		public static DateTime unixOrigin = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		// No accessible constructor, all members are static
		private UnixTime() 
		{
		}

		public static DateTime ToDateTime(int timeT)
		{
			return TimeZone.CurrentTimeZone.ToLocalTime(unixOrigin + new TimeSpan(timeT * TimeSpan.TicksPerSecond));
		}

		public static int FromDateTime(DateTime time)
		{
			// Subtracting the local offset turns local time into UTC; at UTC+2, local 02:00 on the
			// epoch day gives 0.
			DateTime clone = new DateTime(time.Ticks);
			clone = clone - TimeZone.CurrentTimeZone.GetUtcOffset(clone);
			long elapsedTime = (clone.Ticks - unixOrigin.Ticks);
			return (int)(elapsedTime / TimeSpan.TicksPerSecond);
		}
	}
}
