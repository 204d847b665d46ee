using System;

namespace EvneDor
{
	/// <summary>
	/// Unix epoch times as the server keeps them. With inMilliseconds the epoch value counts
	/// milliseconds (cloud document timestamps), otherwise seconds. DateTimes are UTC.
	/// </summary>
	public static class FuzzNetTime
	{
		private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		
		public static DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}
		
		/// <summary>
		/// A local DateTime is turned to UTC first; an unspecified one counts as UTC.
		/// </summary>
		public static long ConvertToEpoch(DateTime time, bool inMilliseconds)
		{
			if(time.Kind == DateTimeKind.Local)
			{
				time = time.ToUniversalTime();
			}
			long lTicks = time.Ticks - s_Epoch.Ticks;
			return inMilliseconds ? lTicks / TimeSpan.TicksPerMillisecond : lTicks / TimeSpan.TicksPerSecond;
		}
		
		public static DateTime ConvertToDateTime(long epoch, bool inMilliseconds)
		{
			return inMilliseconds ? s_Epoch.AddMilliseconds(epoch) : s_Epoch.AddSeconds(epoch);
		}
	}
}
