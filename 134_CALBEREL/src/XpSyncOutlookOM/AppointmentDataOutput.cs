/*
 * Sends a loaded appointment list to the server through a short-lived user presence client; the
 * sender class only delegates to the shared static helper. The helper works out the sync window
 * and copies the client's user GUID onto the data. For clients below version 83 it also adds a
 * split legacy appointment list, then pushes the data. Every failure ends in a logged false rather
 * than an exception.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;

namespace CALBEREL.XpSyncOutlookOM
{
    public abstract class AppointmentDataOutputBase : IAppointmentDataOutput
    {
        #region Constructor

        #endregion

        #region IAppointmentDataOutput impl

        public abstract bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);

        #endregion
        protected const string cModuleName = "AppointmentDataOutput";


        /// <summary>
        /// Helper method sending appointment list data using a <see cref="UserPresenceClient"/> object.
        /// </summary>
        /// <param name="calendarAppointmentListData"></param>
        /// <returns>true on success, otherwise false</returns>
        protected static bool SendAppointmentListData(CalendarAppointmentListData calendarAppointmentListData)
        {
            // A null list is reported as a failed send without contacting the server.
            if (calendarAppointmentListData == null) return false;
            Logger.INFO($"Submitting {calendarAppointmentListData.ComplexAppointments.Count} appointments to xphone server");

            DateTime fromdate = calendarAppointmentListData.SyncStartTime;
            int days = calendarAppointmentListData.SyncDays;
            // The window end defaults to the Exchange maximum date and is narrowed only for a
            // finite, non-negative day count: a start of 1 March with 14 days gives 15 March,
            // while -1 or Int32.MaxValue keep the maximum date.
            DateTime untildate = ExchangeConversion.ExchangeMaxDate;

            if (days != Int32.MaxValue && days >= 0) // max value indicates unlimited magnitude
            {
                untildate = fromdate + TimeSpan.FromDays(days);
            }
            try
            {
                using (UserPresenceClient client = new UserPresenceClient())
                {
                    // The GUID of the connected user is copied onto the data before the push.
                    calendarAppointmentListData.UserGuid = client.UserGuid;

                    // Split complex appointments into simple appointments
                    try
                    {
                        // Older protocol versions get the complex appointments expanded into
                        // simple ones within the sync window; for newer versions Appointments is
                        // left as it was.
                        if (client.m_connector.ConnectionStateInfo.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_83)
                        {
                            Logger.INFO("Protocol version is " + client.m_connector.ConnectionStateInfo.ClientVersion.ToString() + ". Include legacy appointment format.");
                            calendarAppointmentListData.Appointments = CalendarSourceAppointmentSplitter.TrySplit(
                                calendarAppointmentListData.ComplexAppointments,
                                fromdate,
                                untildate,
                                true,
                                true,
                                99,
                                null,
                                null
                                );
                        }
                    }
                    catch (Exception exSplitAppointments)
                    {
                        // A failed split is only logged, so the push below still runs with
                        // whatever Appointments held before.
                        Logger.ERROR("Conversion into legacy appointment format failed: " + exSplitAppointments);
                    }

                    client.PushAppointmentData(calendarAppointmentListData);
                    Logger.INFO($"Loaded {calendarAppointmentListData.ComplexAppointments.Count} appointments send.");
                    // Success means PushAppointmentData returned without throwing; the client is
                    // disposed on leaving the using block in both cases.
                    return true;
                }
            }
            catch (Exception exc)
            {
                Logger.ERROR(exc);
            }
            return false;
        }

        protected static IATLog Logger => Log.Write;

    }




    /// <summary>
    /// Sends appointments to xphone server
    /// </summary>
    public class AppointmentDataSender : AppointmentDataOutputBase
    {
        public override bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
        {

            return SendAppointmentListData(calendarAppointmentListData);
        }
    }
}
