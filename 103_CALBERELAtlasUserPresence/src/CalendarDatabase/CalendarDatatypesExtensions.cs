using System;
using System.Collections.Generic;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System.Globalization; 

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
    public static class CalendarDatatypesExtensions
    {
        /// <summary>
        /// Default and GREGORIAN both map to the plain Gregorian calendar. Any value not listed
        /// throws NotSupportedException.
        /// </summary>
        public static Calendar CreateCalendar(this CalendarType_t a_calType)
        {
            switch (a_calType)
            {
                case CalendarType_t.Default        :  return new GregorianCalendar();
                case CalendarType_t.GREGORIAN      :  return new GregorianCalendar();
                case CalendarType_t.GREGORIAN_US   :  return new GregorianCalendar(GregorianCalendarTypes.USEnglish);
                case CalendarType_t.JAPAN          :  return new JapaneseCalendar();
                case CalendarType_t.TAIWAN         :  return new TaiwanCalendar();
                case CalendarType_t.KOREA          :  return new KoreanCalendar();
                case CalendarType_t.HIJRI          :  return new HijriCalendar();
                case CalendarType_t.THAI           :  return new ThaiBuddhistCalendar();
                case CalendarType_t.HEBREW         :  return new HebrewCalendar();
                case CalendarType_t.GREGORIAN_ME_FRENCH: return new GregorianCalendar(GregorianCalendarTypes.MiddleEastFrench);
                case CalendarType_t.GREGORIAN_ARABIC:  return new GregorianCalendar(GregorianCalendarTypes.Arabic);
                case CalendarType_t.GREGORIAN_XLIT_ENGLISH: return new GregorianCalendar(GregorianCalendarTypes.TransliteratedEnglish);
                case CalendarType_t.GREGORIAN_XLIT_FRENCH: return new GregorianCalendar(GregorianCalendarTypes.TransliteratedFrench);
                case CalendarType_t.JULIAN         :  return new JulianCalendar();
                case CalendarType_t.JAPANESELUNISOLAR: return new JapaneseLunisolarCalendar();
                case CalendarType_t.CHINESELUNISOLAR: return new ChineseLunisolarCalendar();
                case CalendarType_t.KOREANLUNISOLAR:   return new KoreanLunisolarCalendar();
                case CalendarType_t.PERSIAN          : return new PersianCalendar();
                case CalendarType_t.UMALQURA         : return new UmAlQuraCalendar();
                default:
                    throw new NotSupportedException($"{nameof(CalendarDatatypesExtensions)}.{nameof(CreateCalendar)}: Calendar type {a_calType}");
            }
        }

        /// <summary>
        /// A null cache is allowed; a new calendar is then created on every call. The cached
        /// Calendar instance is shared between callers.
        /// </summary>
        public static Calendar GetCalendarByType(this IDictionary<CalendarType_t, Calendar> a_cache, CalendarType_t a_calType)
        {
            if (a_cache != null && a_cache.TryGetValue(a_calType, out var cal))
                return cal;
            
            cal = a_calType.CreateCalendar();
            if (a_cache != null) a_cache[a_calType] = cal;
            
            return cal;
        }

        public static TimeZoneInfo GetTimezoneByName(this IDictionary<string, TimeZoneInfo> a_cache, string a_TimezoneName)
        {
            // A null or empty name means the times are already UTC.
            if (string.IsNullOrEmpty(a_TimezoneName)) return TimeZoneInfo.Utc;
            if (a_cache != null && a_cache.TryGetValue(a_TimezoneName, out TimeZoneInfo tz))
                return tz;

            tz = TimezoneResolver.GetTimeZone(a_TimezoneName);
            if (a_cache != null) a_cache[a_TimezoneName] = tz;

            return tz;
        }

        /// <summary>
        /// Only a mask holding exactly one of the seven single-day flags matches. Combined masks
        /// and zero return false. This is the precondition for ToSystemDayOfWeek.
        /// </summary>
        public static bool IsExactlyOneDaySet(this DayOfWeekMask mask)
        {
            switch (mask)
            {
                case DayOfWeekMask.Sunday: 
                case DayOfWeekMask.Monday: 
                case DayOfWeekMask.Tuesday: 
                case DayOfWeekMask.Wednesday: 
                case DayOfWeekMask.Thursday: 
                case DayOfWeekMask.Friday: 
                case DayOfWeekMask.Saturday: 
                    return true;

                default: 
                    return false;
            }
        }

        public static System.DayOfWeek ToSystemDayOfWeek(this DayOfWeekMask mask)
        {
            switch (mask) {
                case DayOfWeekMask.Sunday:    return System.DayOfWeek.Sunday;
                case DayOfWeekMask.Monday:    return System.DayOfWeek.Monday;
                case DayOfWeekMask.Tuesday:   return System.DayOfWeek.Tuesday;
                case DayOfWeekMask.Wednesday: return System.DayOfWeek.Wednesday;
                case DayOfWeekMask.Thursday:  return System.DayOfWeek.Thursday;
                case DayOfWeekMask.Friday:    return System.DayOfWeek.Friday;
                case DayOfWeekMask.Saturday:  return System.DayOfWeek.Saturday;

                    default:
                    throw new ArgumentException("DayOfWeekMask can only be converted to DayOfWeek if exactly one day is selected");
            }
        }

        public static bool Contains(this DayOfWeekMask mask, System.DayOfWeek a_dow)
        {
            return mask.HasFlag(a_dow.ToDayOfWeekMask());
        }

        public static System.DayOfWeek[] ToSystemDayOfWeekArray(this DayOfWeekMask mask, DayOfWeekMask a_firstDOW)
        {
            return mask.ToSystemDayOfWeekArray(a_firstDOW.ToSystemDayOfWeek());
        }

        /// <summary>
        /// Lists the days in the mask in week order, starting at a_firstDOW and wrapping around.
        /// For example, Monday|Wednesday|Sunday with first day Monday gives [Monday, Wednesday,
        /// Sunday]. The bit shifts assume that the flag for each day is 1 &lt;&lt; (int)DayOfWeek,
        /// with Sunday = 1.
        /// </summary>
        public static System.DayOfWeek[] ToSystemDayOfWeekArray(this DayOfWeekMask mask, System.DayOfWeek a_firstDOW)
        {
            // Count Arrayelements
            int c = 0;
            // Counts the set bits: each d &= d - 1 clears the lowest set bit. For example,
            // 0b0100101 takes 3 steps.
            for (int d = (byte) mask; d > 0; d &= d - 1)
                c++;

            // Init Array
            System.DayOfWeek[] ret = new System.DayOfWeek[c];
            c = 0;
            // Only the low byte is used, so mask bits above bit 6 would be counted above but never
            // placed in the array.
            int m = (byte) mask;

            // First day..Saturday
            for (System.DayOfWeek i = a_firstDOW; i <= System.DayOfWeek.Saturday; i++)
            {
                if ((m & (1 << (int) i)) != 0) ret[c++] = i;
            }

            // Sunday..day before first day
            for (System.DayOfWeek i = System.DayOfWeek.Sunday; i < a_firstDOW; i++)
            {
                if ((m & (1 << (int) i)) != 0) ret[c++] = i;
            }

            return ret;
        }
        
        public static DayOfWeekMask ToDayOfWeekMask(this System.DayOfWeek dow)
        {
            switch (dow)
            {
                case System.DayOfWeek.Monday:    return DayOfWeekMask.Monday;
                case System.DayOfWeek.Tuesday:   return DayOfWeekMask.Tuesday;
                case System.DayOfWeek.Wednesday: return DayOfWeekMask.Wednesday;
                case System.DayOfWeek.Thursday:  return DayOfWeekMask.Thursday;
                case System.DayOfWeek.Friday:    return DayOfWeekMask.Friday;
                case System.DayOfWeek.Saturday:  return DayOfWeekMask.Saturday;
                case System.DayOfWeek.Sunday:    return DayOfWeekMask.Sunday;

                default: throw new ArgumentException($"{nameof(DayOfWeek)}.{nameof(ToDayOfWeekMask)}: Cannot convert value {dow}");
            }
        }


        // Return true if the appointment is a recurring event/task/whatever that 
        // has appointment instances at different dates in the future
        public static bool IsRecurring(this CalendarSourceAppointment a_appointment)
        {
            // Having no pattern at all counts as not recurring, the same as NoRecurrence.
            if (a_appointment.RecurrencePattern != null)
                return a_appointment.RecurrencePattern.Value.RecurrenceType !=  RecurrenceType_t.No_Recurrence;

            return false;
        }
        
        // Converts all dates in an Appointment to UtC times.
        // This does not apply to Recurring Appointments in Calendar, which store the start times in the recurrence table
        // in local time and explicitly exclude those from postprocessing. 
        // Also not applied for ItemType.TaskItem for Tasks which always have a tz property set always UTC.
        public static void ChangeToUtc(this CalendarSourceAppointment item, IDictionary<string, TimeZoneInfo> a_timezoneCache = null)
        {
            if (item == null) return;
            
            (item.StartTime, item.EndTime) = item.GetUtcStartAndEndDateTimes(a_timezoneCache);
            // StartTime and EndTime are now UTC. Clearing the zone keeps a second call from
            // converting them again.
            item.TimeZoneId = null; // is now UtC
        }

        // Get Start and End DateTime as UTC
        public static (DateTime, DateTime) GetUtcStartAndEndDateTimes(this CalendarSourceAppointment item, IDictionary<string, TimeZoneInfo> a_timezoneCache = null)
        {
             if (item is null) throw new ArgumentNullException(nameof(item));
             // For recurring appointments the stored times are not the times of a single instance.
             // Build an instance with CreateRecurrenceInstance first.
             if (item.IsRecurring()) throw new InvalidOperationException("GetUtcStartAndEndDateTimes not supported for recurring appointments");

            (DateTime, DateTime) result = new ();
            if (string.IsNullOrEmpty(item.TimeZoneId))
            {
                // Input is already UTC
                result.Item1 = DateTime.SpecifyKind(item.StartTime, DateTimeKind.Utc);
                // A positive Duration takes precedence over EndTime. For example, a start of 10:00
                // and a Duration of 90 give 11:30, whatever EndTime holds.
                if (item.Duration > 0)
                {
                    result.Item2 = result.Item1 + TimeSpan.FromMinutes(item.Duration);
                }
                else
                {
                    result.Item2 = DateTime.SpecifyKind(item.EndTime, DateTimeKind.Utc);
                }
            }
            else
            {
                // Calendar, etc.: Conversion to UTC needed
                TimeZoneInfo tz = a_timezoneCache.GetTimezoneByName(item.TimeZoneId);
                // ConvertTimeToUtc uses the Kind of StartTime. A Utc or Local Kind that does not
                // match tz makes this call throw.
                result.Item1 = TimeZoneInfo.ConvertTimeToUtc(item.StartTime, tz);
                if (item.Duration > 0)
                {
                    result.Item2 = result.Item1 + TimeSpan.FromMinutes(item.Duration);
                }
                else
                {
                    result.Item2 = TimeZoneInfo.ConvertTimeToUtc(item.EndTime, tz);
                }
            }

            return result;
        }

        public static bool IsInTimePeriod(this CalendarSourceAppointment item, DateTime a_earliest, DateTime a_latest)
            => TimePeriodsOverlap((item.StartTime, item.EndTime), (a_earliest, a_latest));
        
        // We assume all DateTime-objects are in UTC. No check on that here for performance reasons, use with care.
        public static bool TimePeriodsOverlap((DateTime, DateTime) a_Period1, (DateTime, DateTime) a_Period2)
            => (a_Period1.Item2 > a_Period2.Item1) && (a_Period1.Item1 < a_Period2.Item2);
        
        
        // Returns the number as ordinal string (for Debugging purposes)
        public static string th(this int i)
        {
            switch (i)
            {
                case 1:
                    return "1st";
                case 2:
                    return "2nd";
                case 3:
                    return "3rd";

                default:
                    return $"{i}th";
            }
        }


        /// <summary>
        /// Uses no timezone cache, so every call resolves the timezone again.
        /// </summary>
        public static AUPPeriod GetAUPPeriod(this CalendarSourceAppointment item)
        {
            (DateTime startTime, DateTime endTime) = item.GetUtcStartAndEndDateTimes();
            return new AUPPeriod(startTime, endTime);
        }


        
        public static DateTime RoundDownToMinute(this DateTime orig)
        {
            // Removes the sub-minute ticks and keeps Kind. For example, 10:15:42.5 becomes
            // 10:15:00.
            return new DateTime( orig.Ticks - (orig.Ticks % TimeSpan.TicksPerMinute), orig.Kind);
        }
        
        // Returns a single appointment instance for a regular occurrence of a recurring appointment
        // a_regularRecurrenceDate: If the appointment occurs at time 11:30 d in some timezone, its 
        //                          expanded instance date time is 11:30 d _even if_ it is not show
        //                          in  UTC-timezone as 11:30 d but as 09:00 d (UTC+2)
        //                 a_recEx: The corresponding recurrence exception (always the EXdate, i.e.
        //                          the regular/original date in the recurrence, even if that 
        //                          this exception moves something to a different regular date) or
        //                          null.
        public static CalendarSourceAppointment CreateRecurrenceInstance(
                this CalendarSourceAppointment appDef,                        
                DateTime a_regularRecurrenceDate,
                RecurrencePattern.RecurrenceException a_recEx = null,
                bool a_changeToUtc = true,
                bool a_includeRecipients = true,   // don't care if performance penalty low
                IDictionary<string, TimeZoneInfo> a_timezoneCache = null)
        {    
            if (appDef == null) throw new ArgumentNullException(nameof(appDef));
            if (!appDef.IsRecurring()) throw new ArgumentException();     
            // An exception must belong to exactly this regular date. A mismatch throws, with the
            // inputs stored in Data.
            if (a_recEx != null && a_recEx.OriginalDate != a_regularRecurrenceDate) 
                throw new ArgumentException("OriginalDate of recurrence exception a_recEx must match regular appointment instance date a_regularRecurrenceDate", nameof(a_recEx))
                    { Data = { {nameof(appDef), appDef.ToDisplayString()}, 
                               {nameof(a_regularRecurrenceDate), a_regularRecurrenceDate}, 
                               {nameof(a_recEx), a_recEx.ToDisplayString()} } };
            
            // Cancelled instances are not saved to the DB for now.
            // (Archive/later analysis tools could come to different conclusions which deleted items were of interest later)
            if (a_recEx != null && a_recEx.Cancelled) {
                // Cancelled occurrences yield null rather than an instance, so callers must check
                // for null.
                return null;
            }
                
            // Now Create EffAppD (effective Apps) [passed in as appDef]
            // by copying from AppFromMasterData  + RecEx!
            CalendarSourceAppointment cloned = appDef.Clone(a_includeRecipients: a_includeRecipients);

            // Use RecEx overrides if a_recEx exists:
            // (Changed Date is also used to modify the recurrence time. If only the changed time, 
            //  e.g. 'duration', should be modified, the modified start date time is also put into the table).
            DateTime changedDate = a_recEx?.ChangedDate ?? a_regularRecurrenceDate;

            // The time of day comes from the series start, in the series timezone, unless the
            // exception changes it. It is added to the date of the exception's ChangedDate, or to
            // the regular date.
            TimeSpan startTime = a_recEx?.ChangedStartTime_TZ ?? appDef.StartTime.TimeOfDay;
            cloned.StartTime = changedDate.Date + startTime;
            // Duration: Prefer using Duration (reliable); if Duration is unknown, 
            // fallback to EndTime - StartTime (should be in UtC due to ChangeToSQLStandard)
            TimeSpan duration = ((appDef.Duration > 0) ? TimeSpan.FromMinutes(appDef.Duration) : (appDef.EndTime - appDef.StartTime));
            // A changed duration from the exception replaces the series duration. Rounding to
            // whole minutes only affects the stored Duration value; EndTime keeps the exact span.
            duration = a_recEx?.ChangedDuration ?? duration;
            cloned.Duration = Convert.ToInt32(duration.TotalMinutes);
            cloned.EndTime = cloned.StartTime + duration;

            if (a_recEx != null)
            {
                // The zone is changed before the UTC conversion below, so the new zone is used to
                // interpret the instance's local times.
                if (a_recEx.ChangedTimezoneName != null) cloned.TimeZoneId = a_recEx.ChangedTimezoneName;
                if (a_recEx.ChangedSubject       != null) cloned.Subject = a_recEx.ChangedSubject;
                if (a_recEx.ChangedLocation      != null) cloned.Location = a_recEx.ChangedLocation;
                if (a_recEx.ChangedXPhoneMeeting != null) cloned.ConferenceGuid = a_recEx.ChangedXPhoneMeeting.Value;
                if (a_includeRecipients && a_recEx.ChangedMembers != null)  cloned.MessageRecipients = a_recEx.ChangedMembers;
                
                if (a_recEx.ResponseState != null) cloned.ResponseState = a_recEx.ResponseState.Value;
            }

            // The conversion must come last, after every time and zone override has been applied.
            // The clone is no longer recurring only if Clone leaves the pattern out; otherwise
            // GetUtcStartAndEndDateTimes throws here.
            if (a_changeToUtc)
            {
                cloned.ChangeToUtc(a_timezoneCache);
            }
            
            return cloned;
        }
        
    }
}
