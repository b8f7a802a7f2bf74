/*
 * Rebuilds a calendar appointment list so that its complex appointments are replaced by the plain
 * appointments that CalendarSourceAppointmentSplitter.TrySplit produces over the list's sync
 * window. The window starts at SyncStartTime and runs for SyncDays days, or up to the splitter's
 * END_OF_TIME when SyncDays is Int32.MaxValue. Header fields are copied into a new list whose
 * ComplexAppointments is left null, and any failure is logged as a warning and yields null.
 */
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;


namespace CALBEREL.Atlas.EWS
{
    public class EWSAppointmentFormatConverter
    {
        /// <summary>
        /// The protected constructor blocks direct instantiation; callers use the static method.
        /// </summary>
        protected EWSAppointmentFormatConverter()
        {

        }

        /// <summary>
        /// Converts input from 'complex appointments' to 'simple appointments'
        /// </summary>
        ///
        public static CalendarAppointmentListData ConvertComplexAppointmentsToSimple(CalendarAppointmentListData a_input, IATLog a_logger)
        {
            var _logger = ATLogVerifier.Verify(a_logger);
            CalendarAppointmentListData l_input = a_input;
            if (l_input == null)
            {
                return null;
            }

            try
            {
                // Without complex appointments there is nothing to split, so the input is passed
                // through or dropped.
                if (l_input.ComplexAppointments == null)
                {

                    _logger.WARNING("Property ComplexAppointments must not be null input.", null, ATLogLevel.Warning, "ConvertComplexAppointmentsToSimple", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSAppointmentFormatConverter.cs", 34);
                    if (l_input.Appointments != null)
                    {
                        // This is the caller's own instance, not a copy.
                        return l_input;
                    }
                    // Neither list is present, so there is nothing to send.
                    return null;
                }
                // Split appointment into several day chunks
                DateTime l_startTime = l_input.SyncStartTime;
                // Int32.MaxValue days would overflow TimeSpan.FromDays, so it is mapped to
                // END_OF_TIME. Otherwise, a start of 1 Jan 08:00 with SyncDays 14 gives an end of
                // 15 Jan 08:00, and the new SyncDays is recomputed as 14.
                DateTime l_endTime = l_input.SyncDays == Int32.MaxValue ? CalendarSourceAppointmentSplitter.END_OF_TIME : l_startTime + TimeSpan.FromDays(l_input.SyncDays);

                // Init new (converted) input
                CalendarAppointmentListData l_killOutput = new CalendarAppointmentListData()
                {
                    SourceOrigin = l_input.SourceOrigin,
                    SyncSource = l_input.SyncSource,
                    SyncMethod = l_input.SyncMethod,
                    UserGuid = l_input.UserGuid,
                    UserMailbox = l_input.UserMailbox,
                    Version = l_input.Version,
                    SyncStartTime = l_startTime,
                    SyncDays = Convert.ToInt32((l_endTime - l_startTime).TotalDays),
                    HasAttachment = l_input.HasAttachment,
                    Appointments = CalendarSourceAppointmentSplitter.TrySplit(
                        l_input.ComplexAppointments,
                        l_startTime,
                        l_endTime,
                        true,
                        true,
                        99,
                        null,
                        null),
                    ComplexAppointments = null,      // Make sure we set this, even if empty, we should not send a complex appointment if server doesn't understand it!

                };
                // The input list is not modified; only the new object carries the split
                // appointments.
                return l_killOutput;
            }
            catch (Exception ex)
            {
                // Exceptions from the splitter or the date arithmetic end up here and fall through
                // to the null result.
                _logger.WARNING(ex, null, ATLogLevel.Warning, "ConvertComplexAppointmentsToSimple", "E:\\SRC\\CALBEREL UC\\Publish\\V10\\V10.1\\Applications\\XPhone Server\\AtlasModule\\common\\AtlasEWSLibrary\\EWSAppointmentFormatConverter.cs", 71);
            }
            return null;
        }
    }
}
