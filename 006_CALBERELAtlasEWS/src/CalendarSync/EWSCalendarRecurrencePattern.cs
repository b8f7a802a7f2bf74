/*
 * Plain data holders for a recurring calendar series read from Exchange: EWSCalendarExceptionInfo
 * describes one changed instance, and EWSCalendarRecurrencePattern groups the series pattern, its
 * times and its exception details.
 */
using System;
using System.Collections.Generic;
using EWSMicrosoft = Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSCalendarExceptionInfo
    {
        public DateTime StartDateTime;
        public DateTime EndDateTime;
        public DateTime OriginalStartDate;
        public String Subject;
        public String Location;
        public Int32 OverrideFlags;
        public Int32 BusyStatus;
    }

    public class EWSCalendarRecurrencePattern
    {
        /// <summary>
        /// Nullable, so a series whose pattern was not read can be told apart from one with a
        /// default-valued pattern.
        /// </summary>
        public RecurrencePatternBlob_t? RecurrencePattern;
        public DateTime StartTimeOffset;
        public DateTime EndTimeOffset;
        public List<EWSCalendarExceptionInfo> ExceptionInfoList;
        /// <summary>
        /// Hash sets keep each instance date at most once, so adding the same date twice has no
        /// effect.
        /// </summary>
        public HashSet<DateTime> DeletedInstanceDates;
        public HashSet<DateTime> ModifiedInstanceDates;
    }
}
