using System;
using System.Collections.Generic;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// Schedule of business days, time ranges and exclusions in one time zone; it can be cloned and
    /// compared, and it creates workers that track whether the current moment is inside business
    /// hours.
    /// </summary>
    public interface IATScheduledWeekConfig : ICloneable
    {
        /// <summary>
        /// Get if a current setting or the default setting is added 
        /// </summary>
        bool IsEmpty { get;}

        /// <summary>
        /// Change the time zone
        /// </summary>
        /// <param name="timeZoneInfo"></param>
        void SetTimeZone(TimeZoneInfo timeZoneInfo);

        /// <summary>
        /// Add an business day and time ranges
        /// </summary>
        /// <param name="days"></param>
        /// <param name="times"></param>
        void AddDays(ATScheduledDaysOfWeek days, List<(DateTime Start, DateTime End)> times);

        /// <summary>
        /// Add a Exclusion
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="annual"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        void AddExclusion(Guid id, string name, string description, bool annual, DateTime start, DateTime end);

        /// <summary>
        /// Get current time zone 
        /// </summary>
        /// <returns></returns>
        TimeZoneInfo GetTimeZoneInfo();

        /// <summary>
        /// Get the business days and times
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<IATScheduledDays> GetDays();

        /// <summary>
        /// Get the Exclusions
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<IATScheduledExclusion> GetExclusions();

        /// <summary>
        /// Create worker for completion calculation
        /// </summary>
        /// <param name="optionalSender"></param>
        /// <param name="workerName"></param>
        /// <returns></returns>
        IATScheduledWeekWorker CreateWorker(object optionalSender = default, string workerName = default);

        /// <summary>
        /// Create readonly data object
        /// </summary>
        /// <returns></returns>
        ATScheduledWeekReadonlyDto CreateReadonly();

        /// <summary>
        /// Compare IATScheduledWeekConfig only on the basic of data in days
        /// </summary>
        /// <param name="a_scheduledWeek"></param>
        /// <returns></returns>
        bool DaysAreEqual(IATScheduledWeekConfig a_scheduledWeek);

        /// <summary>
        /// Check if both are equal
        /// </summary>
        /// <param name="scheduledWeek"></param>
        /// <returns></returns>
        bool IsEqual(IATScheduledWeekConfig scheduledWeek);
    }
}
