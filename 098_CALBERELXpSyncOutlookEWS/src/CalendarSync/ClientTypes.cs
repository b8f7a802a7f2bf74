using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;

namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    /// <summary>
    /// Only ListCategories changes behaviour in Execute; every other value loads appointments.
    /// </summary>
    public enum EWSClientAppointmentOption
    {
        Default, SyncCategories, ListCategories
    }

    /// <summary>
    /// Used to convert a complex appointment to a simple appointment based on
    /// the behavior required by the recevier
    /// </summary>
    public interface IEWSCalendarRecConverter
    {
        bool Convert(CalendarSourceAppointment calendarAppointment);
    }
    /// <summary>
    /// Conversion helpers for Exchange date/time values.
    /// </summary>
    public static class ExchangeConversion
    {
        /// <summary>
        /// The epoch date used by Exchange for date/time values.
        /// </summary>
        public static readonly DateTime ExchangeEpoch = new DateTime(1601, 1, 1);
        /// <summary>
        /// The maximum date used by Exchange for date/time values.
        /// </summary>
        public static readonly DateTime ExchangeMaxDate = new DateTime(4501, 1, 1);


        /// <summary>
        /// Converts minutes since epoch to a DateTime.
        /// </summary>
        /// <param name="minutes">Minutes since the Exchange epoch.</param>
        /// <param name="kind">Desired DateTimeKind.</param>
        /// <returns>The corresponding DateTime.</returns>
        public static DateTime MinutesSinceEpochToDateTime(uint minutes, DateTimeKind kind = DateTimeKind.Unspecified)
        {
            // Minutes count from 1601-01-01; for example 1440 gives 1601-01-02. The kind is only a
            // label and does not shift the time.
            return DateTime.SpecifyKind(ExchangeEpoch.AddMinutes(minutes), kind);
        }

        /// <summary>
        /// Converts a DateTime to the number of minutes that have passed between the Exchange epoch
        /// and the given DateTime.
        /// </summary>
        /// <param name="dt">The DateTime to convert.</param>
        /// <returns>Minutes since the Exchange epoch.</returns>
        public static uint ToMinutesSinceEpoch(DateTime dt)
        {
            // The cast drops fractional minutes, and a date before ExchangeEpoch gives a negative
            // value that does not fit a uint.
            return (uint)(dt - ExchangeEpoch).TotalMinutes;
        }

    }
}
