/*
 * Builds the one-line summary of a journal entry: an optional state description, the relative
 * date, the time and, for outgoing or missed calls, a duration. The start time is converted to
 * local time first. Dates come from XPDateTimeToDisplayStringConverter and durations from
 * XPDurationToDisplayStringConverter.
 */
using System;
using System.Globalization;
using CALBEREL.Atlas.Journal;

namespace CALBEREL.XPhone.Model.Converter
{
    public sealed class XPJournalDateTimeAndDurationToDisplayStringConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return a_value is JournalEntry ? GetDisplayString(a_value as JournalEntry) : string.Empty;
        }

        public static string GetDisplayString(JournalEntry a_journalEntry)
        {
            var comType = a_journalEntry.ComState.GetComType();
            var dateTime = a_journalEntry.TimeStarted.ToLocalTime();
            var dateString = GetDateString(dateTime);
            var timeString = GetTimeString(dateTime);
            var secondsDuration = a_journalEntry.SecondsConnected;
            // The type carries no direction here: missed and outgoing calls are told by the state.
            var missed = JournalEnumConverter.GetComStatesByFilter(JournalFilterType.VoiceMissed)?.Contains(a_journalEntry.ComState) == true;
            var outgoing = a_journalEntry.ComState == ATComStateEnum.Outcall_Connect || a_journalEntry.ComState == ATComStateEnum.Outcall_NoConnect
                || a_journalEntry.ComState == ATComStateEnum.Outcall_NoConnect_Callback;

            // Missed calls, and voicemails with a positive Duration, use Duration; all other
            // entries report SecondsConnected.
            if (missed || (comType == ATComType.VoiceMail && a_journalEntry.Duration > 0))
            {
                secondsDuration = a_journalEntry.Duration;
            }

            var durationString = XPDurationToDisplayStringConverter.GetDurationStringShort(secondsDuration);
            // Other entries show only date and time. For example, an outgoing call from yesterday
            // reads as the yesterday text, the short time, a comma, then the duration label and
            // the short duration.
            var dateAndDurationString = (outgoing || missed) ?
                string.Format("{0} {1}, {2} {3}", dateString, timeString, ResX.Ids_Duration, durationString)
                : string.Format("{0} {1}", dateString, timeString);
            var description = XPJournalDisplayHelper.GetComStateDescription(a_journalEntry.ComState);

            if (string.IsNullOrEmpty(description))
            {
                return dateAndDurationString;
            }
            else
            {
                // A description, when present, comes first, followed by a comma and a space.
                return description + ", " + dateAndDurationString;
            }
        }

        private static string GetDateString(DateTime a_dateTime)
        {
            // Passing false gives the today text instead of a time, because the time is appended
            // separately and would otherwise appear twice.
            return XPDateTimeToDisplayStringConverter.GetDateString(a_dateTime, false);
        }

        private static string GetTimeString(DateTime a_dateTime)
        {
            return a_dateTime.ToShortTimeString();
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
