/*
 * Converts between DateTime values and whole minutes counted from 1601-01-01, and provides
 * 4501-01-01 as the far end date used for an unbounded sync window.
 */
using System;

namespace XpClientSyncOutlook.Redemption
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
            // Fractional minutes are truncated: 1601-01-02 00:00:30 gives 1440.
            return (uint)(dt - ExchangeEpoch).TotalMinutes;
        }
    }
}
