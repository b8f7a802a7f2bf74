/*
 * Holds the process-wide client connection settings and turns them into randomized timer
 * intervals. The static constructor loads the settings once and seeds one shared random generator,
 * and SetConfigurationData can later replace the settings. The interval methods read the current
 * settings on each call, so a replacement takes effect on the next call.
 */
using System;


namespace CALBEREL.Atlas.Connection
{
	public static class ATClientConnectionConfiguration
	{
		private static readonly Random s_randomReconnectTime;
		

		static ATClientConnectionConfiguration()
		{
			s_randomReconnectTime = new Random(DateTime.Now.Millisecond);

			s_configurationData = ATClientConnectionConfigurationData.ReadFromRegistry();
		}

		private static ATClientConnectionConfigurationData s_configurationData;

		public static ATClientConnectionConfigurationData Data
		{
			get { return s_configurationData; }
		}

		public static void SetConfigurationData(ATClientConnectionConfigurationData a_configurationData)
		{
			AtlasCltLog.Connection.TRACE("Neue Konfigurationsdaten setzen.");

			// A null argument is ignored and the previous settings stay in place; accepted
			// settings are clamped by ValidateAndCorrect before they become visible.
			if (a_configurationData == null)
				return;

			a_configurationData.ValidateAndCorrect();

			s_configurationData = a_configurationData;
		}

		public static int GetKeepAliveTimerIntervalMinInSec()
		{
			return s_configurationData.KeepAliveTimerIntervalMinInSec;
		}

		public static TimeSpan GetKeepAliveTimeIntervall()
		{
			// Random.Next excludes its upper bound, hence the +1: with 20 and 40 the result is 20
			// to 40 seconds inclusive.
			var interval =
				s_randomReconnectTime.Next(s_configurationData.KeepAliveTimerIntervalMinInSec,
				                             s_configurationData.KeepAliveTimerIntervalMaxInSec + 1);

			return TimeSpan.FromSeconds(interval);
		} 
		
		public static TimeSpan GetReconnectTimeIntervall()
		{
			// Half the keep-alive range, rounded up: with 20 and 40 the bounds passed are 10 and
			// 21, giving 10 to 20 seconds.
			var interval =
				s_randomReconnectTime.Next((int)Math.Ceiling(s_configurationData.KeepAliveTimerIntervalMinInSec / 2.0),
				                           (int)Math.Ceiling((s_configurationData.KeepAliveTimerIntervalMaxInSec / 2.0) + 1));

			return TimeSpan.FromSeconds(interval);
		}

		//wartezeit unter berücksichtigung des mindestwartezeit wert
		public static int GetKeepAliveTimeIntervallInMs(int a_minTimeInSeconds)
		{
			// The window keeps the configured width but starts at the caller's minimum: with 20
			// and 40 and a minimum of 30, the result lies between 30000 and 50000 ms.
			var distanz = s_configurationData.KeepAliveTimerIntervalMaxInSec - s_configurationData.KeepAliveTimerIntervalMinInSec;
			var timeMin = a_minTimeInSeconds;
			var timeMax = a_minTimeInSeconds + distanz;
			var interval = s_randomReconnectTime.Next(timeMin, timeMax + 1);

			return interval * 1000;
		}  
	}
}
