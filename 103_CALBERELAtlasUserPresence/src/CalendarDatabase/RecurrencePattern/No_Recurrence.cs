/*
 * A recurrence calculator for items that do not repeat: it reports no next date and prints a fixed
 * label.
 */
using System;
using System.Globalization;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    internal class No_Recurrence : RecurrenceCalculator
    {
        public No_Recurrence() :
            base(RecurrenceType_t.No_Recurrence)
        { }

        public override DateTime NextRecurrenceDate(DateTime previousRecurrence, Calendar cal)
        {
            // MaxValue marks that no later occurrence exists, since it lies beyond any real date.
            return DateTime.MaxValue;
        }

        public override string ToString()
        {
            return ("No Recurrence");
        }
    }
}
