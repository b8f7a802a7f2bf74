/*
 * Parses a string holding a decimal Windows FILETIME count of 100-nanosecond ticks into a
 * DateTime, either in UTC or in the machine's local time zone.
 */
using System;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    class SystimeEncoder
    {
        /// <summary>
        /// Returns false for null, empty or non-numeric text, or for a tick count that
        /// FromFileTimeUtc rejects, such as a negative one. dt changes only on success. For
        /// example, "10000000" is one second after the FILETIME epoch.
        /// </summary>
        public static bool Decode(string sFiletime, ref DateTime dt)
        {
            if (string.IsNullOrEmpty(sFiletime))
                return false;
            long lFileTime;
            if (!long.TryParse(sFiletime, out lFileTime))
                return false;
            try
            {
                dt = DateTime.FromFileTimeUtc(lFileTime);
                return true;
            }catch { return false; }
        }
        /// <summary>
        /// Same checks as Decode, then shifts the UTC result with the local time-zone rules of the
        /// machine running the code.
        /// </summary>
        public static bool DecodeToLocalTime(string sFiletime, ref DateTime dt)
        {
            if (string.IsNullOrEmpty(sFiletime))
                return false;
            long lFileTime;
            if (!long.TryParse(sFiletime, out lFileTime))
                return false;
            try
            {
                var dtUTC = DateTime.FromFileTimeUtc(lFileTime);
                dt = dtUTC.ToLocalTime();
                return true;
            }
            catch { return false; }
        }
    }
}
