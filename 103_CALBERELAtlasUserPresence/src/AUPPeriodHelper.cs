/*
 * Turns validity periods and status durations into short, localised display texts. Period times
 * are shifted either to the machine's time zone or by a client UTC offset in minutes.
 * DateTime.MaxValue and DateTime.MinValue, cut to whole seconds, pass through unchanged and mark
 * an open end or an open start. The public display methods pick one of three layouts (same day,
 * one whole day, or a start text joined with an end text) and call the start, end and short-date
 * helpers, which use resource texts for today, tomorrow and yesterday and otherwise apply a
 * per-language date pattern. Those patterns are built on first use and kept in four static
 * Hashtables keyed by the language string, which VerifyUserLanguage first turns from blank into
 * the resource culture's two-letter name. The duration methods map each enumeration value to a
 * resource text and, for fixed-length durations, the end time of a new period.
 */
using System;
using System.Collections;
using System.Globalization;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// Helper class with methods to help with AUP periods.
    /// </summary>
    public static class AUPPeriodHelper
    {
        #region Private members

        /// <summary>DateTime.MaxValue with milliseconds set to zero.</summary>
        private static DateTime s_maxDateTime = new DateTime(DateTime.MaxValue.Year, DateTime.MaxValue.Month, DateTime.MaxValue.Day, DateTime.MaxValue.Hour, DateTime.MaxValue.Minute, DateTime.MaxValue.Second);

        /// <summary>
        /// Counterpart of s_maxDateTime, built the same way. The conversion helpers return a value
        /// equal to it unchanged, and GetValidityPeriodDisplayStartTime shows no start text for it,
        /// so it marks a period without a start.
        /// </summary>
        private static DateTime s_minDateTime = new DateTime(DateTime.MinValue.Year, DateTime.MinValue.Month, DateTime.MinValue.Day, DateTime.MinValue.Hour, DateTime.MinValue.Minute, DateTime.MinValue.Second);

        /// <summary>Cache for storing date formats for different languages</summary>
        private static Hashtable s_shortDateFormats = new Hashtable();

        /// <summary>Cache for storing 'shortest' date formats for different languages</summary>
        private static Hashtable s_shortestDateFormats = new Hashtable();

        /// <summary>Cache for storing date and time formats for different languages</summary>
        private static Hashtable s_shortDateTimeFormats = new Hashtable();

        /// <summary>Cache for storing 'shortest' date and time formats for different languages</summary>
        private static Hashtable s_shortestDateTimeFormats = new Hashtable();

        #endregion

        #region Public methods

        /// <summary>
        /// Builds and caches the four date patterns for one language on first request, so later
        /// calls only look them up. Callers must read the caches with the same normalised language
        /// that is used as the key here.
        /// </summary>
        private static void CheckDateTimeFormats(string a_userLanguage)
        {
            // The ref only changes this method's own copy of the language, which is why callers
            // also normalise their copy before reading the caches.
            VerifyUserLanguage(ref a_userLanguage);

            // The four caches are always locked one inside another in this fixed order, so two
            // threads filling formats cannot each hold a lock the other one needs. New code that
            // locks more than one of them should keep this order.
            lock (s_shortDateFormats)
            {
                lock (s_shortestDateFormats)
                {
                    lock (s_shortDateTimeFormats)
                    {
                        lock (s_shortestDateTimeFormats)
                        {
                            // If the date and time formats don't exist for the specified language, create them
                            if (!s_shortDateFormats.Contains(a_userLanguage))
                            {
                                // An unknown language name makes CultureInfo.CreateSpecificCulture
                                // throw before anything is added, so no cache gets a partial
                                // entry. A neutral name such as "de" yields a specific culture for
                                // that language.
                                CultureInfo culture = GetUserLanguageSpecificCulture(a_userLanguage);

                                // The culture's full short date pattern, used for dates outside
                                // the current year, e.g. "dd.MM.yyyy" for German.
                                string shortNowYearFormat = culture.DateTimeFormat.ShortDatePattern;
                                string shortDateFormat = shortNowYearFormat;
                                // The shortest format keeps the pattern up to and including its
                                // last date separator. This usually drops a trailing year. For
                                // example, "dd.MM.yyyy" becomes "dd.MM." and "M/d/yyyy" becomes
                                // "M/d/". When the year comes first, as in "yyyy-MM-dd", the year
                                // and its separator are dropped instead, giving "MM-dd". If the
                                // pattern has no separator, LastIndexOf returns -1 and the result
                                // is an empty string.
                                string dateSeparator = culture.DateTimeFormat.DateSeparator;
                                // The check for a leading "y" is ordinal and case-sensitive. Trace
                                // for "yyyy-MM-dd" with separator "-": IndexOf gives 4, plus the
                                // separator length 1 gives 5, and Substring(5) keeps "MM-dd".
                                string shortestDateFormat = shortDateFormat.StartsWith("y", StringComparison.Ordinal)
                                    ? shortDateFormat.Substring(shortDateFormat.IndexOf(dateSeparator, StringComparison.CurrentCulture) + dateSeparator.Length)
                                    : shortDateFormat.Substring(0, shortDateFormat.LastIndexOf(dateSeparator, StringComparison.CurrentCulture) + 1);

                                // The time part is a fixed 24-hour "HH:mm" appended after a space,
                                // whatever the culture's own time pattern, e.g. "dd.MM.yyyy
                                // HH:mm".
                                string shortNowYearTimeFormat = shortNowYearFormat + " HH:mm";
                                // The shortest date-time pattern drops the year in the same way,
                                // e.g. "dd.MM. HH:mm".
                                string shortestDateTimeFormat = shortestDateFormat + " HH:mm";

                                // All four entries are added together under the locks. The single
                                // Contains check on s_shortDateFormats therefore stands for all
                                // four caches, and Hashtable.Add never meets a duplicate key here.
                                s_shortDateFormats.Add(a_userLanguage, shortNowYearFormat);
                                s_shortestDateFormats.Add(a_userLanguage, shortestDateFormat);
                                s_shortDateTimeFormats.Add(a_userLanguage, shortNowYearTimeFormat);
                                s_shortestDateTimeFormats.Add(a_userLanguage, shortestDateTimeFormat);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Get short date format</summary>
        /// <param name="a_userLanguage">Language of the date format. Defaults to language used when application was started if this parameter contains whitespace.</param>
        /// <param name="a_dateTime">The date time</param>
        private static string GetShortDateFormat(string a_userLanguage, DateTime a_dateTime)
        {
            // The key used for the lookups below must equal the key that CheckDateTimeFormats
            // stored, and that method's own normalisation does not reach this copy.
            VerifyUserLanguage(ref a_userLanguage);
            // Fills the caches for this language if they are missing, so the indexer reads below
            // find an entry.
            CheckDateTimeFormats(a_userLanguage);

            // Dates in the current local year get the shortest pattern without the year, and all
            // other dates get the full one. For example, with today in 2024, a German date of
            // 2024-05-03 gets "dd.MM." while one of 2023-05-03 gets "dd.MM.yyyy".
            if (a_dateTime.Year == TodayLocal.Year)
            {
                return (string) s_shortestDateFormats[a_userLanguage];
            }

            return (string) s_shortDateFormats[a_userLanguage];
        }

        /// <summary>Get the specified date in a very short format</summary>
        /// <param name="a_userLanguage">Language of the date format. Defaults to language used when application was started if this parameter contains whitespace.</param>
        /// <param name="a_dateTime">The date time.</param>
        private static string GetShortDateText(string a_userLanguage, DateTime a_dateTime)
        {
            // Today is read once, so all three comparisons use the same day even if midnight
            // passes during the call. Only the date parts are compared, so any time of day
            // matches.
            DateTime todayLocal = TodayLocal;

            // Relative words take priority over a formatted date. For example, with today
            // 2024-03-10, a value of 2024-03-11 23:59 returns the tomorrow text.
            if (a_dateTime.Date == todayLocal.Date)
            {
                return ResX.Ids_AUPPeriodHelper_Today;
            }

            if (a_dateTime.Date == todayLocal.Date.AddDays(1))
            {
                return ResX.Ids_AUPPeriodHelper_Tomorrow;
            }

            if (a_dateTime.Date == todayLocal.Date.AddDays(-1))
            {
                return ResX.Ids_AUPPeriodHelper_Yesterday;
            }

            // Every other day is formatted with the cached pattern for the language.
            // GetShortDateFormat normalises the language itself, so a blank language works here
            // too.
            return a_dateTime.ToString(GetShortDateFormat(a_userLanguage, a_dateTime));
        }

        /// <summary>
        /// Gets the validity period display time.
        /// </summary>
        /// <param name="a_validityPeriod">The validity period.</param>
        /// <param name="a_userLanguage">The user language.</param>
        /// <returns>Display time for given validity period</returns>
        public static string GetValidityPeriodDisplayTime(AUPPeriod a_validityPeriod, string a_userLanguage)
        {
            VerifyUserLanguage(ref a_userLanguage);

            // An empty period yields an empty string before any conversion. The period itself must
            // not be null, since IsEmpty is read on it.
            if (a_validityPeriod.IsEmpty)
            {
                return string.Empty;
            }

            string displayTime = string.Empty;

            DateTime startTime;
            DateTime endTime;

            // Without a client offset, both ends are converted with the machine's time zone; with
            // an offset, both are shifted by that many minutes. The open-start and open-end
            // markers stay unchanged either way.
            if (!a_validityPeriod.ClientLocalUtcOffsetInMinutes.HasValue)
            {
                startTime = ToLocalTime(a_validityPeriod.StartTime);
                endTime = ToLocalTime(a_validityPeriod.EndTime);
            }
            else
            {
                startTime = ToClientLocalTimeWithUtcOffset(a_validityPeriod.StartTime, a_validityPeriod.ClientLocalUtcOffsetInMinutes);
                endTime = ToClientLocalTimeWithUtcOffset(a_validityPeriod.EndTime, a_validityPeriod.ClientLocalUtcOffsetInMinutes);
            }

            // Three layouts follow: both ends on the same day, exactly one whole day from midnight
            // to midnight, or anything else, which joins separate start and end texts.
            if (startTime.Date == endTime.Date)
            {
                // The start is compared with the machine's local date even when a client offset
                // was applied.
                if (startTime.Date == TodayLocal)
                {
                    // A start at 00:00 is shown as the today text, and an end at 00:00 as the
                    // end-of-day text. For example, start today 09:00 and end today 17:30 gives
                    // the today layout with "09:00" and "17:30".
                    displayTime = ResX.Ids_AUPPeriodHelper_DisplayTime_Today(startTime.Hour == 0 && startTime.Minute == 0 ? ResX.Ids_AUPPeriodHelper_Today : startTime.ToString("HH:mm"), endTime.Hour == 0 && endTime.Minute == 0 ? ResX.Ids_AUPPeriodHelper_EndOfDay : endTime.ToString("HH:mm"));
                }
                else
                {
                    // On another day the date text comes first, a midnight start is left out as an
                    // empty string, and a midnight end again reads as end of day. For example,
                    // 2024-03-15 00:00 to 2024-03-15 12:00 passes the date text, "" and "12:00".
                    displayTime = ResX.Ids_AUPPeriodHelper_DisplayTime(GetShortDateText(a_userLanguage, startTime), startTime.Hour == 0 && startTime.Minute == 0 ? "" : startTime.ToString("HH:mm"), endTime.Hour == 0 && endTime.Minute == 0 ? ResX.Ids_AUPPeriodHelper_EndOfDay : endTime.ToString("HH:mm"));
                }
            }
            else if (endTime.Date == startTime.AddDays(1).Date && startTime.Hour == 0 && startTime.Minute == 0 && endTime.Hour == 0 && endTime.Minute == 0)
            {
                // Reached only for a span from midnight to the next midnight, which shows just the
                // day. For example, 2024-03-11 00:00 to 2024-03-12 00:00 with today 2024-03-10
                // gives the tomorrow text.
                displayTime = GetShortDateText(a_userLanguage, startTime);
            }
            else
            {
                // The helpers convert the period's times again themselves, passing the period's
                // own offset so their conversion matches the one above. The start text is empty
                // for an open start, and the end text is empty for an open end.
                string startString = GetValidityPeriodDisplayStartTime(a_validityPeriod, a_userLanguage, a_validityPeriod.ClientLocalUtcOffsetInMinutes);
                string endString = GetValidityPeriodDisplayEndTime(a_validityPeriod, a_userLanguage, a_validityPeriod.ClientLocalUtcOffsetInMinutes);

                // Empty parts are dropped so the result has no leading or trailing space. If both
                // parts are empty, the result is an empty string.
                if (startString == "")
                {
                    displayTime = endString;
                }
                else if (endString == "")
                {
                    displayTime = startString;
                }
                else
                {
                    displayTime = startString + " " + endString;
                }
            }

            return displayTime;
        }


        /// <summary>
        /// Gets the validity period display time with explicit client utc offset.
        /// </summary>
        /// <param name="a_validityPeriod">The validity period.</param>
        /// <param name="a_userLanguage">The user language.</param>
        /// <param name="a_clienLocalUtcOffsetInMinutes">The client local utc offset in minutes.</param>
        /// <returns>Display time for given validity period</returns>
        public static string GetValidityPeriodDisplayTimeWithExplicitClientUtcOffset(AUPPeriod a_validityPeriod, string a_userLanguage, int? a_clienLocalUtcOffsetInMinutes)
        {
            // Follows the same layout rules as GetValidityPeriodDisplayTime, but the offset comes
            // from the caller instead of from the period.
            VerifyUserLanguage(ref a_userLanguage);

            if (a_validityPeriod.IsEmpty)
            {
                return string.Empty;
            }

            string displayTime = string.Empty;

            // Both ends always go through ToClientLocalTimeWithUtcOffset here. A null offset
            // therefore leaves these two stored times unshifted instead of converting them with
            // the machine's time zone.
            DateTime startTime = ToClientLocalTimeWithUtcOffset(a_validityPeriod.StartTime, a_clienLocalUtcOffsetInMinutes);
            DateTime endTime = ToClientLocalTimeWithUtcOffset(a_validityPeriod.EndTime, a_clienLocalUtcOffsetInMinutes);
           

            if (startTime.Date == endTime.Date)
            {
                if (startTime.Date == TodayLocal)
                {
                    displayTime = ResX.Ids_AUPPeriodHelper_DisplayTime_Today(startTime.Hour == 0 && startTime.Minute == 0 ? ResX.Ids_AUPPeriodHelper_Today : startTime.ToString("HH:mm"), endTime.Hour == 0 && endTime.Minute == 0 ? ResX.Ids_AUPPeriodHelper_EndOfDay : endTime.ToString("HH:mm"));
                }
                else
                {
                    displayTime = ResX.Ids_AUPPeriodHelper_DisplayTime(GetShortDateText(a_userLanguage, startTime), startTime.Hour == 0 && startTime.Minute == 0 ? "" : startTime.ToString("HH:mm"), endTime.Hour == 0 && endTime.Minute == 0 ? ResX.Ids_AUPPeriodHelper_EndOfDay : endTime.ToString("HH:mm"));
                }
            }
            else if (endTime.Date == startTime.AddDays(1).Date && startTime.Hour == 0 && startTime.Minute == 0 && endTime.Hour == 0 && endTime.Minute == 0)
            {
                displayTime = GetShortDateText(a_userLanguage, startTime);
            }
            else
            {
                // The start and end helpers receive the same caller offset. When that offset is
                // null, they convert with the machine's time zone, while the two values above stay
                // unshifted.
                string startString = GetValidityPeriodDisplayStartTime(a_validityPeriod, a_userLanguage, a_clienLocalUtcOffsetInMinutes);
                string endString = GetValidityPeriodDisplayEndTime(a_validityPeriod, a_userLanguage, a_clienLocalUtcOffsetInMinutes);

                if (startString == "")
                {
                    displayTime = endString;
                }
                else if (endString == "")
                {
                    displayTime = startString;
                }
                else
                {
                    displayTime = startString + " " + endString;
                }
            }

            return displayTime;
        }

        /// <summary>
        /// Gets the validity period display end time.
        /// </summary>
        /// <param name="a_validityPeriod">The validity period.</param>
        /// <param name="a_userLanguage">The user language.</param>
        /// <param name="a_clientLocalUtcOffsetInMinutes">The client local UTC offsetInMinutes.</param>
        /// <returns>Display end time for given validity period</returns>
        private static string GetValidityPeriodDisplayEndTime(AUPPeriod a_validityPeriod, string a_userLanguage, int? a_clientLocalUtcOffsetInMinutes = null)
        {
            VerifyUserLanguage(ref a_userLanguage);

            // A null period yields an empty string here, so this helper accepts null even though
            // the public callers read the period before calling it.
            if (a_validityPeriod == null)
            {
                return "";
            }

            string displayEndTime = "";
            // The offset chooses the conversion as in the public methods: none means the machine's
            // time zone, otherwise a shift by the given minutes.
            DateTime endTime = !a_clientLocalUtcOffsetInMinutes.HasValue ? ToLocalTime(a_validityPeriod.EndTime) : ToClientLocalTimeWithUtcOffset(a_validityPeriod.EndTime, a_clientLocalUtcOffsetInMinutes);

            // The open-end marker survives conversion unchanged, so this equality check finds it
            // and the end text stays empty.
            if (endTime.Equals(s_maxDateTime))
            {
                displayEndTime = string.Empty;
            }
            else
            {
                // An end exactly at the midnight that starts tomorrow is moved back one day and
                // shown as the end of today. For example, with today 2024-03-10, an end of
                // 2024-03-11 00:00 becomes 2024-03-10 00:00 and reads as end of day.
                if (endTime.Hour == 0 && endTime.Minute == 0 && endTime.Date.AddDays(-1) == TodayLocal.Date)
                {
                    endTime = endTime.AddDays(-1);
                    displayEndTime = ResX.Ids_AUPPeriodHelper_EndTime_Today(endTime.Date == TodayLocal ? ResX.Ids_AUPPeriodHelper_EndOfDay : "");
                }
                else
                {
                    // Any other end shows its date text and its clock time. A midnight end on a
                    // later day therefore shows "00:00": with today 2024-03-10, an end of
                    // 2024-03-13 00:00 gives the formatted date and "00:00".
                    displayEndTime = ResX.Ids_AUPPeriodHelper_EndTime_NotToday(GetShortDateText(a_userLanguage, endTime), endTime.ToString("HH:mm"));
                }
            }

            return displayEndTime;
        }

        /// <summary>
        /// Gets the validity period display start time.
        /// </summary>
        /// <param name="a_validityPeriod">The validity period.</param>
        /// <param name="a_userLanguage">The user language.</param>
        /// <param name="a_clientLocalUtcOffsetInMinutes">The client local UTC offsetInMinutes.</param>
        /// <returns>Display start time for given validity period</returns>
        private static string GetValidityPeriodDisplayStartTime(AUPPeriod a_validityPeriod, string a_userLanguage, int? a_clientLocalUtcOffsetInMinutes = null)
        {
            VerifyUserLanguage(ref a_userLanguage);

            if (a_validityPeriod == null)
            {
                return "";
            }

            string displayStartTime = "";

            DateTime startTime;
            DateTime endTime;

            // Both ends are converted because the open-end check on the end decides the prefix of
            // the start text.
            if (!a_clientLocalUtcOffsetInMinutes.HasValue)
            {
                startTime = ToLocalTime(a_validityPeriod.StartTime);
                endTime = ToLocalTime(a_validityPeriod.EndTime);
            }
            else
            {
                startTime = ToClientLocalTimeWithUtcOffset(a_validityPeriod.StartTime, a_clientLocalUtcOffsetInMinutes);
                endTime = ToClientLocalTimeWithUtcOffset(a_validityPeriod.EndTime, a_clientLocalUtcOffsetInMinutes);
            }

            // An open start yields no text at all.
            if (!startTime.Equals(s_minDateTime))
            {
                // The from-past or from-future prefix is set only when the end is open, by
                // comparing the converted start with the machine's current time. A start at
                // exactly 00:00 leaves the time part empty, and Trim removes the spaces that empty
                // parts leave at the ends. For example, start 2024-03-08 00:00 with an open end
                // and today 2024-03-10 gives the past prefix, the formatted date and "".
                displayStartTime = ResX.Ids_AUPPeriodHelper_StartTime_NotToday(endTime.Equals(s_maxDateTime) ? (startTime.CompareTo(DateTime.Now) < 0 ? ResX.Ids_AUPPeriodHelper_From_Past : ResX.Ids_AUPPeriodHelper_From_Future) : "", GetShortDateText(a_userLanguage, startTime), startTime.ToString("HH:mm") == "00:00" ? "" : startTime.ToString("HH:mm")).Trim();
            }

            return displayStartTime;
        }

        /// <summary>Gets todays date in local time</summary>
        private static DateTime TodayLocal
        {
            get
            {
                // Every today, tomorrow and yesterday check in this helper uses the machine's
                // local date, even when times were shifted by a client offset.
                return DateTime.Now.Date;
            }
        }

        /// <summary>Converts the given UTC date time to a local date time</summary>
        /// <param name="a_utcDateTime">The UTC date time.</param>
        private static DateTime ToLocalTime(DateTime a_utcDateTime)
        {
            // Milliseconds are dropped for the marker check. A stored DateTime.MaxValue, whose
            // last second has fractional ticks, would otherwise not match s_maxDateTime.
            DateTime dateTimeWithMillisecondsSetToZero = new DateTime(a_utcDateTime.Year, a_utcDateTime.Month, a_utcDateTime.Day, a_utcDateTime.Hour, a_utcDateTime.Minute, a_utcDateTime.Second);

            if (dateTimeWithMillisecondsSetToZero.Equals(s_maxDateTime)
                || dateTimeWithMillisecondsSetToZero.Equals(s_minDateTime))
            {
                // Markers come back truncated and unconverted, so later equality checks against
                // s_maxDateTime and s_minDateTime still hold.
                return dateTimeWithMillisecondsSetToZero;
            }

            // All other values are converted with their milliseconds kept, using the machine's
            // current time zone.
            return TimeZone.CurrentTimeZone.ToLocalTime(a_utcDateTime);
        }

        /// <summary>Converts the given UTC date time to a client local date time using the given UTC offset</summary>
        /// <param name="a_utcDateTime">The UTC date time.</param>
        /// <param name="a_clientLocalUtcOffset">The client local UTC offset in minutes.</param>
        public static DateTime ToClientLocalTimeWithUtcOffset(DateTime a_utcDateTime, int? a_clientLocalUtcOffset)
        {
            // The same truncation as in ToLocalTime lets both markers pass through unchanged.
            DateTime dateTimeWithMillisecondsSetToZero = new DateTime(a_utcDateTime.Year, a_utcDateTime.Month, a_utcDateTime.Day, a_utcDateTime.Hour, a_utcDateTime.Minute, a_utcDateTime.Second);

            if (dateTimeWithMillisecondsSetToZero.Equals(s_maxDateTime) || dateTimeWithMillisecondsSetToZero.Equals(s_minDateTime))
            {
                return dateTimeWithMillisecondsSetToZero;
            }

            // A null offset returns the input unchanged; otherwise the minutes are added. For
            // example, 2024-03-10 22:30 with offset 120 gives 2024-03-11 00:30, and with offset
            // -300 gives 2024-03-10 17:30. A shift past the DateTime range throws
            // ArgumentOutOfRangeException.
            DateTime adjustedDate = a_utcDateTime;
            if (a_clientLocalUtcOffset.HasValue)
            {
                adjustedDate = a_utcDateTime.AddMinutes(a_clientLocalUtcOffset.Value);
            }

            return adjustedDate;
        }

        /// <summary>Get a CultureInfo based on the specified language string</summary>
        /// <param name="a_userLanguage">The user language</param>
        private static CultureInfo GetUserLanguageSpecificCulture(string a_userLanguage)
        {
            // A non-empty name gives a specific culture, so a neutral name such as "de" still has
            // full date formats. An empty string falls back to the resource culture.
            if (a_userLanguage != "")
            {
                return CultureInfo.CreateSpecificCulture(a_userLanguage);
            }

            return ATResourceServices.CurrentResourceCultureInfo;
        }

        /// <summary>
        /// Gets the duration format.
        /// </summary>
        /// <param name="a_duration">The duration.</param>
        /// <param name="a_addEndTime">if set to <c>true</c> the end time is appended.</param>
        /// <returns>The display text for the duration</returns>
        public static string GetDurationFormat(AUPStatusDurations a_duration, bool a_addEndTime = true)
        {
            // Without the end time, the format "{0}" ignores the second argument, so endTime stays
            // MinValue and is never shown.
            DateTime endTime = DateTime.MinValue;
            string format = "{0}";
            if (a_addEndTime)
            {
                // The end of a new period for the duration is converted to local time and shown
                // with the current culture's short time pattern ("t"). This runs before the
                // switch, so it also runs for the cases that do not show the end time.
                endTime = AUPPeriod.NewPeriod(a_duration).EndTime.ToLocalTime();
                format = "{0} ({1:t})";
            }

            // Fixed-length durations produce the amount text followed by the end time in brackets,
            // or the amount text alone. For example, Minutes_30 with a period ending at 14:35
            // local yields the 30-minutes text and "(14:35)" in a culture whose short time pattern
            // is HH:mm.
            switch (a_duration)
            {
                case AUPStatusDurations.Minutes_5:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(5), endTime);
                case AUPStatusDurations.Minutes_10:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(10), endTime);
                case AUPStatusDurations.Minutes_15:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(15), endTime);
                case AUPStatusDurations.Minutes_20:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(20), endTime);
                case AUPStatusDurations.Minutes_25:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(25), endTime);
                case AUPStatusDurations.Minutes_30:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(30), endTime);
                case AUPStatusDurations.Minutes_35:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(35), endTime);
                case AUPStatusDurations.Minutes_40:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(40), endTime);
                case AUPStatusDurations.Minutes_45:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(45), endTime);
                case AUPStatusDurations.Minutes_50:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(50), endTime);
                case AUPStatusDurations.Minutes_55:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Minutes(55), endTime);
                case AUPStatusDurations.Hours_1:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_1_Hour, endTime);
                case AUPStatusDurations.Hours_2:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(2), endTime);
                case AUPStatusDurations.Hours_3:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(3), endTime);
                case AUPStatusDurations.Hours_4:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(4), endTime);
                case AUPStatusDurations.Hours_5:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(5), endTime);
                case AUPStatusDurations.Hours_6:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(6), endTime);
                case AUPStatusDurations.Hours_7:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(7), endTime);
                case AUPStatusDurations.Hours_8:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(8), endTime);
                case AUPStatusDurations.Hours_10:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(10), endTime);
                case AUPStatusDurations.Hours_12:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(12), endTime);
                case AUPStatusDurations.Hours_14:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(14), endTime);
                case AUPStatusDurations.Hours_16:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(16), endTime);
                case AUPStatusDurations.Hours_18:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(18), endTime);
                case AUPStatusDurations.Hours_20:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(20), endTime);
                case AUPStatusDurations.Hours_24:
                    return string.Format(format, ResX.Ids_AUPPeriodHelper_X_Hours(24), endTime);
                // Calendar-bound and unlimited durations show only their text, with its first
                // letter uppercased, and never an end time. Values not listed fall to the
                // unspecified text.
                case AUPStatusDurations.Today:
                    return ToTitleCase(ResX.Ids_AUPPeriodHelper_Today);
                case AUPStatusDurations.ThisWeek:
                    return ToTitleCase(ResX.Ids_AUPPeriodHelper_ThisWeek);
                case AUPStatusDurations.ThisMonth:
                    return ToTitleCase(ResX.Ids_AUPPeriodHelper_ThisMonth);
                case AUPStatusDurations.ThisYear:
                    return ToTitleCase(ResX.Ids_AUPPeriodHelper_ThisYear);
                case AUPStatusDurations.Unlimited:
                    return ToTitleCase(ResX.Ids_AUPPeriodHelper_Unlimited);
                default:
                    return ToTitleCase(ResX.Ids_AUPPeriodHelper_Unspecified);
            }
        }

        /// <summary>
        /// Gets the display text and end time for a specific status duration
        /// </summary>
        /// <param name="a_duration">AUPStatusDurations</param>
        /// <param name="a_addEndTime">if set to <c>true</c> the end time of a new period with the duration is calculated.</param>
        /// <returns>The display text and the end time, or no end time for durations without a fixed length</returns>
        public static ValueTuple<string, DateTime?> GetDisplayTextAndTimeForDuration(AUPStatusDurations a_duration, bool a_addEndTime = true)
        {
            // Unlike GetDurationFormat, the end time is returned as NewPeriod gives it, without
            // conversion to local time.
            DateTime endTime = DateTime.MinValue;
            if (a_addEndTime)
            {
                endTime = AUPPeriod.NewPeriod(a_duration).EndTime;
            }

            // The fixed-length cases return endTime even when a_addEndTime is false, so callers
            // then get DateTime.MinValue rather than null. Only the calendar-bound, unlimited and
            // unlisted cases return null.
            switch (a_duration)
            {
                case AUPStatusDurations.Minutes_5:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(5), endTime);
                case AUPStatusDurations.Minutes_10:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(10), endTime);
                case AUPStatusDurations.Minutes_15:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(15), endTime);
                case AUPStatusDurations.Minutes_20:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(20), endTime);
                case AUPStatusDurations.Minutes_25:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(25), endTime);
                case AUPStatusDurations.Minutes_30:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(30), endTime);
                case AUPStatusDurations.Minutes_35:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(35), endTime);
                case AUPStatusDurations.Minutes_40:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(40), endTime);
                case AUPStatusDurations.Minutes_45:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(45), endTime);
                case AUPStatusDurations.Minutes_50:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(50), endTime);
                case AUPStatusDurations.Minutes_55:
                    return (ResX.Ids_AUPPeriodHelper_X_Minutes(55), endTime);
                case AUPStatusDurations.Hours_1:
                    return (ResX.Ids_AUPPeriodHelper_1_Hour, endTime);
                case AUPStatusDurations.Hours_2:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(2), endTime);
                case AUPStatusDurations.Hours_3:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(3), endTime);
                case AUPStatusDurations.Hours_4:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(4), endTime);
                case AUPStatusDurations.Hours_5:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(5), endTime);
                case AUPStatusDurations.Hours_6:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(6), endTime);
                case AUPStatusDurations.Hours_7:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(7), endTime);
                case AUPStatusDurations.Hours_8:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(8), endTime);
                case AUPStatusDurations.Hours_10:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(10), endTime);
                case AUPStatusDurations.Hours_12:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(12), endTime);
                case AUPStatusDurations.Hours_14:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(14), endTime);
                case AUPStatusDurations.Hours_16:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(16), endTime);
                case AUPStatusDurations.Hours_18:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(18), endTime);
                case AUPStatusDurations.Hours_20:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(20), endTime);
                case AUPStatusDurations.Hours_24:
                    return (ResX.Ids_AUPPeriodHelper_X_Hours(24), endTime);
                case AUPStatusDurations.Today:
                    return (ToTitleCase(ResX.Ids_AUPPeriodHelper_Today), null);
                case AUPStatusDurations.ThisWeek:
                    return (ToTitleCase(ResX.Ids_AUPPeriodHelper_ThisWeek), null);
                case AUPStatusDurations.ThisMonth:
                    return (ToTitleCase(ResX.Ids_AUPPeriodHelper_ThisMonth), null);
                case AUPStatusDurations.ThisYear:
                    return (ToTitleCase(ResX.Ids_AUPPeriodHelper_ThisYear), null);
                case AUPStatusDurations.Unlimited:
                    return (ToTitleCase(ResX.Ids_AUPPeriodHelper_Unlimited), null);
                default:
                    return (ToTitleCase(ResX.Ids_AUPPeriodHelper_Unspecified), null);
            }
        }

        /// <summary>Verify that the specified user language is not only made up of whitespaces. If it is, the two letter language name of the current resource culture is used instead.</summary>
        /// <param name="a_userLanguage">The user language.</param>
        private static void VerifyUserLanguage(ref string a_userLanguage)
        {
            // Null, empty and whitespace-only values all become the two-letter name of the
            // resource culture, e.g. "de". Because the parameter is ref, the caller's variable is
            // replaced.
            if (string.IsNullOrWhiteSpace(a_userLanguage))
            {
                CultureInfo culture = ATResourceServices.CurrentResourceCultureInfo;
                a_userLanguage = culture.TwoLetterISOLanguageName;
            }
        }

        /// <summary>
        /// Convert the first letter of the given string to upper case.
        /// </summary>
        /// <param name="a_str">The str.</param>
        private static string ToTitleCase(string a_str)
        {
            // Only the first character is uppercased, using the current culture, and the rest is
            // kept, so "this week" becomes "This week".
            if (string.IsNullOrEmpty(a_str))
            {
                return string.Empty;
            }
            // A one-character string has no remainder to append, so the whole string is
            // uppercased.
            if (a_str.Length == 1)
            {
                return a_str.ToUpper();
            }
            return char.ToUpper(a_str[0]) + a_str.Substring(1);
        }
        #endregion
    }
}
