/*
 * Translates in both directions between a server index schedule, made of seven weekday flags plus
 * a minute interval, and the client's coarse update intervals. GetClientInterval first rejects day
 * counts other than zero, one or seven, then tests the patterns in a fixed order and throws when
 * none fits. SetServerInterval writes the matching pattern into a schedule and creates one when
 * the reference is null. Zero minutes marks daily, weekly and manual schedules, while hourly
 * schedules use all seven days with 60, 120 or 240 minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir.DirectorySearchClient
{
    public class VDIndexScheduleClientProcessInterpreter
    {
        private const int MinutesInterval0Seconds = 0;

        public static VDClientUpdateInterval GetClientInterval(VDIndexSchedule serverSchedule)
        {
            // A schedule with, say, three days set is rejected here before any pattern test.
            if (IsInvalidCombination(serverSchedule))
                throw new ArgumentOutOfRangeException("Check valid combinations");
            // Daily must be tested before Weekly, because seven days with zero minutes also
            // satisfies the any-day test of IsWeekly.
            if (IsDaily(serverSchedule))
                return VDClientUpdateInterval.Daily;
            if (IsWeekly(serverSchedule))
                return VDClientUpdateInterval.Weekly;
            if (IsManually(serverSchedule))
                return VDClientUpdateInterval.Manually;
            if (IsHour1(serverSchedule))
                return VDClientUpdateInterval.H1;
            if (IsHour2(serverSchedule))
                return VDClientUpdateInterval.H2;
            // A valid day count can still end here, for example one day with 60 minutes, since the
            // hourly checks need all seven days and the others need zero minutes.
            if (IsHour4(serverSchedule))
                return VDClientUpdateInterval.H4;
            else
                throw new ArgumentOutOfRangeException("Check valid combinations");
        }

        private static bool IsInvalidCombination(VDIndexSchedule serverSchedule)
        {
            // Counts how many weekday flags are set; only 0 (manual), 1 (weekly) and 7 (daily or
            // hourly) pass.
            int trueCount = new List<bool>()
            {
                serverSchedule.Monday,
                serverSchedule.Tuesday,
                serverSchedule.Wednesday,
                serverSchedule.Thursday,
                serverSchedule.Friday,
                serverSchedule.Saturday,
                serverSchedule.Sunday
            }.Count(d => d);

            switch (trueCount)
            {
                case 0:
                    return false;
                case 1:
                    return false;
                case 7:
                    return false;
            }
            return true;
        }

        private static bool IsDaily(VDIndexSchedule serverSchedule)
        {
            return
                serverSchedule.Monday && serverSchedule.Tuesday && serverSchedule.Wednesday && serverSchedule.Thursday &&
                serverSchedule.Friday && serverSchedule.Saturday && serverSchedule.Sunday &&
                serverSchedule.MinutesInterval == MinutesInterval0Seconds;
        }

        private static bool IsWeekly(VDIndexSchedule serverSchedule)
        {
            // Matches any schedule with at least one day and zero minutes; by the time it is
            // reached, the invalid-count check and IsDaily leave only the single-day case.
            return (serverSchedule.Monday || serverSchedule.Tuesday || serverSchedule.Wednesday || serverSchedule.Thursday ||
                    serverSchedule.Friday || serverSchedule.Saturday || serverSchedule.Sunday) &&
                   serverSchedule.MinutesInterval == MinutesInterval0Seconds;
        }

        private static bool IsManually(VDIndexSchedule serverSchedule)
        {
            return !serverSchedule.Monday && !serverSchedule.Tuesday && !serverSchedule.Wednesday && !serverSchedule.Thursday &&
                   !serverSchedule.Friday && !serverSchedule.Saturday && !serverSchedule.Sunday &&
                   serverSchedule.MinutesInterval == MinutesInterval0Seconds;
        }

        private static bool IsHour1(VDIndexSchedule serverSchedule)
        {
            return IsHour(serverSchedule, 60);
        }

        private static bool IsHour2(VDIndexSchedule serverSchedule)
        {
            return IsHour(serverSchedule, 120);
        }

        private static bool IsHour4(VDIndexSchedule serverSchedule)
        {
            return IsHour(serverSchedule, 240);
        }

        /// <summary>
        /// Shared by the three hourly checks: all days must be set and the interval must equal the
        /// given minutes, e.g. 120 selects H2.
        /// </summary>
        private static bool IsHour(VDIndexSchedule serverSchedule, int expectedMinutesInterval)
        {
            return serverSchedule.Monday && serverSchedule.Tuesday && serverSchedule.Wednesday && serverSchedule.Thursday &&
                   serverSchedule.Friday && serverSchedule.Saturday && serverSchedule.Sunday &&
                   serverSchedule.MinutesInterval == expectedMinutesInterval;
        }

        public static void SetServerInterval(VDClientUpdateInterval clientInterval, ref VDIndexSchedule scheduleToModify)
        {
            // Because the schedule is passed by ref, a null argument is replaced with a new
            // instance that the caller receives.
            if (scheduleToModify == null)
                scheduleToModify = new VDIndexSchedule();

            if (clientInterval == VDClientUpdateInterval.H1)
            {
                SetServerSchedule1h(scheduleToModify);
                return;
            }
            if (clientInterval == VDClientUpdateInterval.H2)
            {
                SetServerSchedule2h(scheduleToModify);
                return;
            }
            if (clientInterval == VDClientUpdateInterval.H4)
            {
                SetServerSchedule4h(scheduleToModify);
                return;
            }
            if (clientInterval == VDClientUpdateInterval.Daily)
            {
                SetServerScheduleDaily(scheduleToModify);
                return;
            }
            if (clientInterval == VDClientUpdateInterval.Weekly)
            {
                SetServerScheduleWeekly(scheduleToModify);
                return;
            }
            // Manually and any interval value not matched above end up as the all-days-off manual
            // schedule.
            SetServerScheduleManually(scheduleToModify);
        }

        private static void SetServerSchedule1h(VDIndexSchedule scheduleToModify)
        {
            SetServerSchedule(60, scheduleToModify);
        }

        private static void SetServerSchedule2h(VDIndexSchedule scheduleToModify)
        {
            SetServerSchedule(120, scheduleToModify);
        }

        private static void SetServerSchedule4h(VDIndexSchedule scheduleToModify)
        {
            SetServerSchedule(240, scheduleToModify);
        }

        /// <summary>
        /// Sets every day and the interval; the weekly and manual setters start from this and then
        /// clear days as needed.
        /// </summary>
        private static void SetServerSchedule(int minutesInterval, VDIndexSchedule scheduleToModify)
        {
            scheduleToModify.Monday = true;
            scheduleToModify.Tuesday = true;
            scheduleToModify.Wednesday = true;
            scheduleToModify.Thursday = true;
            scheduleToModify.Friday = true;
            scheduleToModify.Saturday = true;
            scheduleToModify.Sunday = true;
            scheduleToModify.MinutesInterval = minutesInterval;
        }

        private static void SetServerScheduleDaily(VDIndexSchedule scheduleToModify)
        {
            SetServerSchedule(MinutesInterval0Seconds, scheduleToModify);
        }

        private static void SetServerScheduleWeekly(VDIndexSchedule scheduleToModify)
        {
            // Starts from all days at zero minutes, then keeps only the current local weekday; run
            // on a Wednesday, only Wednesday stays true, which GetClientInterval reads back as one
            // day with zero minutes, i.e. Weekly.
            SetServerSchedule(MinutesInterval0Seconds, scheduleToModify);
            scheduleToModify.Monday = DateTime.Now.DayOfWeek == DayOfWeek.Monday;
            scheduleToModify.Tuesday = DateTime.Now.DayOfWeek == DayOfWeek.Tuesday;
            scheduleToModify.Wednesday = DateTime.Now.DayOfWeek == DayOfWeek.Wednesday;
            scheduleToModify.Thursday = DateTime.Now.DayOfWeek == DayOfWeek.Thursday;
            scheduleToModify.Friday = DateTime.Now.DayOfWeek == DayOfWeek.Friday;
            scheduleToModify.Saturday = DateTime.Now.DayOfWeek == DayOfWeek.Saturday;
            scheduleToModify.Sunday = DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
        }

        private static void SetServerScheduleManually(VDIndexSchedule scheduleToModify)
        {
            // Zero minutes with no days is the only form IsManually accepts, so both the interval
            // and all flags are reset.
            SetServerSchedule(MinutesInterval0Seconds, scheduleToModify);
            scheduleToModify.Monday = false;
            scheduleToModify.Tuesday = false;
            scheduleToModify.Wednesday = false;
            scheduleToModify.Thursday = false;
            scheduleToModify.Friday = false;
            scheduleToModify.Saturday = false;
            scheduleToModify.Sunday = false;
        }
    }
}
