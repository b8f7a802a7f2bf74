/*
 * Reads and sets bits of appointment flag values held either as an int or as eAppointmentFlags,
 * and tells whether a name belongs to the CalendarSyncSource enum. Each public IsSet method passes
 * its flag to a protected IsFlagSet overload, which casts both values to int and tests them with a
 * bitwise AND. Each Add method ORs its flag into an int through AddFlag. The list of sync source
 * names is built once and then kept in a static field.
 */
namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
    using System;
    using System.Linq;

    public class AppointmentFlags
    {
        /// <summary>
        /// Null until the first isCalendarSyncSource call, which fills it with every
        /// CalendarSyncSource name except "Unknown" and reuses it from then on.
        /// </summary>
        private static string[] s_calendarSyncSources;

        #region Public  Flags Getter and Setter methods


        public static bool IsSetInvited( int a_sourceFlags)
        {
            return IsFlagSet(eAppointmentFlags.Invited, a_sourceFlags);
        }

        public static bool IsSetInvited(eAppointmentFlags a_sourceFlags)
        {
            return IsFlagSet(eAppointmentFlags.Invited, a_sourceFlags);
        }


        public static bool IsSetExceptionalAttendees(int a_sourceFlags)
        {
            return IsFlagSet(eAppointmentFlags.FExceptionalAttendees, a_sourceFlags);
        }

        public static bool IsSetExceptionalAttendees(eAppointmentFlags a_sourceFlags)
        {
            return IsFlagSet(eAppointmentFlags.FExceptionalAttendees, a_sourceFlags);
        }

        public static bool IsSetExceptionalBody(int a_sourceFlags)
        {
            return IsFlagSet(eAppointmentFlags.FExceptionalBody, a_sourceFlags);
        }

        public static bool IsSetExceptionalBody(eAppointmentFlags a_sourceFlags)
        {
            return IsFlagSet(eAppointmentFlags.FExceptionalBody, a_sourceFlags);
        }


        #endregion Public Getter and Setter methods



        /// <summary>
        /// Sets flag 'Invited' to an existing int. 
        /// </summary>
        public static int AddInvited(int a_flags)
        {
            return AddFlag(eAppointmentFlags.Invited, a_flags);
        }

        public static int AddFExceptionalAttendees(int a_flags)
        {
            return AddFlag(eAppointmentFlags.FExceptionalAttendees, a_flags);
        }

        public static int AddFExceptionalBody(int a_flags)
        {
            return AddFlag(eAppointmentFlags.FExceptionalBody, a_flags);
        }

        /// <summary>
        /// Sets a flag to an existing int value. 
        /// </summary>
        public static int AddFlag(eAppointmentFlags a_flagToAdd, int a_flags)
        {
            int flagToAdd = (int)a_flagToAdd;
            // OR leaves the other bits untouched and can be repeated: adding a flag that is
            // already present returns the input unchanged, e.g. 6 | 2 is still 6.
            return (a_flags | flagToAdd);
        }

        /// <summary>
        /// Check, if the given sync source is a calendar sync source. Unknown is no calendar sync source.
        /// </summary>
        /// <param name="a_syncSourceName">Name of the calendar sync source.</param>
        /// <returns>True, if this is a calendar sync source.</returns>
        public static bool isCalendarSyncSource(string a_syncSourceName)
        {
            if(null == s_calendarSyncSources)
            {
                s_calendarSyncSources = Enum.GetNames(typeof(CalendarSyncSource)).Where(s => { return s != "Unknown"; }).ToArray();
            }
            // The match is by exact, case-sensitive name, so "unknown" or a source name spelled
            // with different casing yields false.
            return s_calendarSyncSources.Contains(a_syncSourceName);
        }

        protected static bool IsFlagSet(int a_flagToCheck, int a_sourceFlags)
        {
            // Zero and every negative value report false before any bit is tested, so a value with
            // the sign bit set never matches.
            if (a_sourceFlags < 1)
            {
                return false;
            }
            // Example: source 6 (binary 110) with flag 2 gives 2, so the result is true; with flag
            // 1 it gives 0, so false. A flag value spanning several bits reports true if any one
            // of them is set.
            int cmp = (a_sourceFlags & a_flagToCheck);
            if (cmp == 0)
            {
                return false;
            }

            return true;
        }

        protected static bool IsFlagSet(eAppointmentFlags a_flagToCheck, eAppointmentFlags a_sourceFlags)
        {
            return IsFlagSet((int)a_flagToCheck, (int)a_sourceFlags);
        }

        protected static bool IsFlagSet(eAppointmentFlags a_flagToCheck, int a_sourceFlags)
        {
            return IsFlagSet((int)a_flagToCheck, a_sourceFlags);
        }
    }
}
