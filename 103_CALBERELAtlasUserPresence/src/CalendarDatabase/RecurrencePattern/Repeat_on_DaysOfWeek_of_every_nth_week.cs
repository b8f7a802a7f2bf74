using System;
using System.Globalization;
using System.Linq;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    /// <summary>
    /// Weekly pattern on several weekdays. DaysOfWeek must be ascending, because its first and last
    /// entries are treated as the bounds of the week.
    /// </summary>
    class Repeat_on_DaysOfWeek_of_every_nth_week : RecurrenceCalculator
    {
        /// <summary>
        /// Repeat every n-th week
        /// </summary>
        public int n
        { get; set; } = 1; // repeat every week

        public DayOfWeek[] DaysOfWeek
        { get; set; } = new DayOfWeek[] { DateTime.Now.DayOfWeek }; // repeat on these days of week

        public Repeat_on_DaysOfWeek_of_every_nth_week() : base(RecurrenceType_t.Repeat_on_DaysOfWeek_of_every_nth_week)
        {
        }

        protected Repeat_on_DaysOfWeek_of_every_nth_week(RecurrenceType_t a_type) : base(a_type)
        {
        }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            if (n < 1) n = 1;

            // A null or empty list is replaced by Monday through Friday, and the replacement is
            // stored in the property.
            if ((DaysOfWeek == null) || (DaysOfWeek.Length == 0))
            {
                DaysOfWeek = new DayOfWeek[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
            }

            DayOfWeek dowPrevious = cal.GetDayOfWeek(previousRecurrence);
            // If the previous date is a listed day other than the last one, the next listed day in
            // the same week is used. For example, with Mon, Wed, Fri, a Wednesday gives Friday, 2
            // days later.
            if (DaysOfWeek.Contains(dowPrevious) && (dowPrevious != DaysOfWeek.Last()))
            {
                //Next day of interest in current week
                //Previous hit is in the range of DOWs in mask
                //There is a next day of interest in this week
                DayOfWeek dowNext = DaysOfWeek[Array.IndexOf(DaysOfWeek, dowPrevious) + 1];
                return cal.AddDays(previousRecurrence, ((int)dowNext - (int)dowPrevious + DAYS_PER_WEEK) % DAYS_PER_WEEK).Date;
            }
            else
            {
                //Full n-th weeks are added
                //The recurrence may be in a next Nth week, but the DOW is not modified, because this can be the first DOW after skipping the right amount of full weeks
                return cal.AddDays(previousRecurrence, DAYS_PER_WEEK * n - ((((int)dowPrevious - (int)((DaysOfWeek.First())) + DAYS_PER_WEEK) % DAYS_PER_WEEK))).Date;
            }
        }

        public override string ToString()
        {
            return ((n<=1)?("Every week on "):("Every "+n.th()+" week on "))+string.Join(", ", DaysOfWeek);
        }
    }
}
