/*
 * Bit-set helpers for ATDaysOfWeek, where each day is one bit from Monday = 1 to Sunday = 64.
 * IsSet, AddTo and RemoveFrom test, add or clear bits. Increment walks one day forward. DayBevore
 * and DayAfter shift every day in a set by one day, wrapping between Sunday and Monday.
 */
namespace CALBEREL.Atlas.ScheduleCollection
{
    public static class ATDaysOfWeekExtensions
    {
        /// <summary>
        /// True only when every bit of a_flags is also in a_days, so Unknown (0) as a_flags is
        /// always reported as set. Example: Monday|Friday (17) with Friday (16) gives 17 &amp; 16 =
        /// 16, which is true.
        /// </summary>
        public static bool IsSet(this ATDaysOfWeek a_days, ATDaysOfWeek a_flags)
        {
            return ((a_days & a_flags) == a_flags);
        }

        /// <summary>
        /// Doubles the value to reach the next day, so Wednesday (4) becomes Thursday (8). Unknown
        /// starts the week at Monday, and Sunday ends it at Unknown instead of wrapping, so a loop
        /// from Unknown back to Unknown visits all seven days.
        /// </summary>
        public static ATDaysOfWeek Increment(this ATDaysOfWeek a_days)
        {
            if (a_days == 0)
            {
                return ATDaysOfWeek.Monday;
            }
            else if (a_days == ATDaysOfWeek.Sunday)
            {
                return ATDaysOfWeek.Unknown;
            }
            else
            {
                uint tmp = (uint)a_days;
                tmp <<= 1;
                return (ATDaysOfWeek)tmp;
            }
        }

        /// <summary>
        /// The receiver is the set of bits to add and the ref argument is the set that changes.
        /// Bits that are already present leave it unchanged.
        /// </summary>
        public static void AddTo(this ATDaysOfWeek a_flags, ref ATDaysOfWeek a_days)
        {
            a_days = a_days | a_flags;
        }

        /// <summary>
        /// Clears only the receiver's bits in a_days. Bits that are not present have no effect.
        /// </summary>
        public static void RemoveFrom(this ATDaysOfWeek a_flags, ref ATDaysOfWeek a_days)
        {
            a_days = a_days & ~a_flags;
        }

        /// <summary>
        /// Each day is mapped on its own, so a set maps to a set and Monday wraps to Sunday.
        /// Example: Monday|Wednesday (5) gives Sunday|Tuesday (66), and Unknown stays Unknown.
        /// </summary>
        public static ATDaysOfWeek DayBevore(this ATDaysOfWeek a_flags)
        {
            ATDaysOfWeek days = ATDaysOfWeek.Unknown;
            if ((a_flags & ATDaysOfWeek.Monday) != 0)
            {
                days |= ATDaysOfWeek.Sunday;
            }
            if ((a_flags & ATDaysOfWeek.Tuesday) != 0)
            {
                days |= ATDaysOfWeek.Monday;
            }
            if ((a_flags & ATDaysOfWeek.Wednesday) != 0)
            {
                days |= ATDaysOfWeek.Tuesday;
            }
            if ((a_flags & ATDaysOfWeek.Thursday) != 0)
            {
                days |= ATDaysOfWeek.Wednesday;
            }
            if ((a_flags & ATDaysOfWeek.Friday) != 0)
            {
                days |= ATDaysOfWeek.Thursday;
            }
            if ((a_flags & ATDaysOfWeek.Saturday) != 0)
            {
                days |= ATDaysOfWeek.Friday;
            }
            if ((a_flags & ATDaysOfWeek.Sunday) != 0)
            {
                days |= ATDaysOfWeek.Saturday;
            }

            return days;
        }

        /// <summary>
        /// Mirror of DayBevore, with Sunday wrapping to Monday. Example: Saturday|Sunday (96) gives
        /// Sunday|Monday (65).
        /// </summary>
        public static ATDaysOfWeek DayAfter(this ATDaysOfWeek a_flags)
        {
            ATDaysOfWeek days = ATDaysOfWeek.Unknown;
            if ((a_flags & ATDaysOfWeek.Sunday) != 0)
            {
                days |= ATDaysOfWeek.Monday;
            }
            if ((a_flags & ATDaysOfWeek.Saturday) != 0)
            {
                days |= ATDaysOfWeek.Sunday;
            }
            if ((a_flags & ATDaysOfWeek.Friday) != 0)
            {
                days |= ATDaysOfWeek.Saturday;
            }
            if ((a_flags & ATDaysOfWeek.Thursday) != 0)
            {
                days |= ATDaysOfWeek.Friday;
            }
            if ((a_flags & ATDaysOfWeek.Wednesday) != 0)
            {
                days |= ATDaysOfWeek.Thursday;
            }
            if ((a_flags & ATDaysOfWeek.Tuesday) != 0)
            {
                days |= ATDaysOfWeek.Wednesday;
            }
            if ((a_flags & ATDaysOfWeek.Monday) != 0)
            {
                days |= ATDaysOfWeek.Tuesday;
            }

            return days;
        }
    }
}
