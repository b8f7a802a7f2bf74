/*
 * Converts a DateTime to UTC and passes its date as yyyyMMdd and its time as HHmmss, both as
 * strings, to one callback.
 */
using System;

namespace CALBEREL.XpSendDotNet.SendStrategy.DirectRespectivelyMapi.Extensions
{
    internal static class Extensions4DateTime
    {
        public static void GetUTCValues(this DateTime a_time, Action<string, string> out_date_time)
        {
            DateTime sendTimeUTC = a_time.ToUniversalTime();
            out_date_time($"{sendTimeUTC:yyyyMMdd}", $"{sendTimeUTC:HHmmss}");
        }
    }
}
