/*
 * Computes the next occurrence of an every-n-days pattern by adding n days in the given calendar
 * and dropping the time of day. An n below 1 is rewritten to 1 on the property itself.
 */
using System;
using System.Globalization;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    class Repeat_every_nth_day : RecurrenceCalculator
    { 
        /// <summary>
        /// Patterns occurs on every n-th day
        /// </summary>
        public int n
        {
            get; set;
        } = 1;

        public Repeat_every_nth_day() : base(RecurrenceType_t.Repeat_every_nth_day)
        {
        }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            if (n < 1) n = 1;
            return cal.AddDays(previousRecurrence, n).Date;
        }

        public override string ToString()
        {
            return (n <= 1)?("Every day"):("Every "+n.th()+" day");
        }
    }
}
