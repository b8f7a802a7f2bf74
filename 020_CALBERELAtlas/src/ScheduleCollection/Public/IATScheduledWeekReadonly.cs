using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// Read-only view of a weekly schedule, with its days, exclusions and time zone, plus helpers
    /// that render them as display strings.
    /// </summary>
    public interface IATScheduledWeekReadonly
    {
        /// <summary>
        /// All Business days with times
        /// </summary>
        IReadOnlyCollection<IATScheduledDays> Days { get; }

        /// <summary>
        /// All exclusions
        /// </summary>
        IReadOnlyCollection<IATScheduledExclusion> Exclusions { get; }

        /// <summary>
        /// Returns configurated time zone 
        /// </summary>
        /// <returns></returns>
        TimeZoneInfo GetTimeZoneInfo();

        /// <summary>
        /// Serialize friendly converter
        /// </summary>
        /// <param name="timeZoneInfo"></param>
        /// <returns></returns>
        IATScheduledWeekReadonly ConvertToTimeZoneInfo(TimeZoneInfo timeZoneInfo);

        /// <summary>
        /// returns table with regular business hours
        /// </summary>
        /// <returns></returns>
        List<(string DayStr, string TimeStr)> GetRegularBusinessHoursString();

        /// <summary>
        /// Returns the business hours for the current day
        /// </summary>
        /// <returns></returns>
        string GetTodayBusinessHoursString();
        /// <summary>
        /// returns table with exclusions and implicit rules
        /// </summary>
        /// <returns></returns>
        List<(string DayStr, string TimeStr)> GetExclusionsString();
    }
}
