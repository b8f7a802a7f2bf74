/*
 * Converts between DateTime values and whole minutes counted from 1601-01-01; ExchangeMaxDate
 * serves RedemptionConversion as the end of an unlimited sync window.
 */
using System;

namespace XpClientSyncOutlook.Redemption
{
    public static class ExchangeConversion
    {

        public static readonly DateTime ExchangeEpoch = new DateTime(1601, 1, 1);

        public static readonly DateTime ExchangeMaxDate = new DateTime(4501, 1, 1); // Arbitrary max date



        public static DateTime MinutesSinceEpochToDateTime(uint minutes, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            return DateTime.SpecifyKind(ExchangeEpoch.AddMinutes(minutes), kind);
        }



        public static uint ToMinutesSinceEpoch(DateTime dt)
        {
            // Fractional minutes are truncated, e.g. 90.5 minutes past the epoch gives 90.
            return (uint)(dt - ExchangeEpoch).TotalMinutes;
        }
    }
}
