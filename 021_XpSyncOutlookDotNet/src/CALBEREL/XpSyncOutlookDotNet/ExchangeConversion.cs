/*
 * Converts between DateTime values and unsigned counts of whole minutes since a fixed epoch, plus
 * a far bound used elsewhere as an open-ended sync limit.
 */
using System;

namespace CALBEREL.XpSyncOutlookDotNet
{
    public static class ExchangeConversion
    {
        public static readonly DateTime ExchangeEpoch = new DateTime(1601, 1, 1);
        public static readonly DateTime ExchangeMaxDate = new DateTime(4501, 1, 1);

        public static DateTime MinutesSinceEpochToDateTime(uint minutes, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            return DateTime.SpecifyKind(ExchangeEpoch.AddMinutes(minutes), kind);
        }

        public static uint ToMinutesSinceEpoch(DateTime dt)
        {
            // The cast drops fractional minutes, so 90 seconds past the epoch gives 1.
            return (uint)((dt - ExchangeEpoch).TotalMinutes);
        }
    }
}
