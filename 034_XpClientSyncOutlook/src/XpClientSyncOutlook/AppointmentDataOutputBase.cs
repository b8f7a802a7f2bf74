/*
 * Base for appointment outputs: subclasses implement SendAppointments, and the shared static
 * helper pushes a list to the xphone server through a UserPresenceClient. The helper works out the
 * sync window, stamps the client's user GUID onto the list and, for a connection whose client
 * version is below 83, also fills the legacy Appointments list before pushing. Failures are logged
 * and returned as false rather than thrown.
 */
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Reflection;
using XpClientSyncOutlook.Redemption;

namespace XpClientSyncOutlook
{
    /// <summary>
    /// Serialize appointment data.
    /// </summary>
    public abstract class AppointmentDataOutputBase : IAppointmentDataOutput
    {
        /// <summary>
        /// Prefix for the error log line written by the outer catch.
        /// </summary>
        protected const string cModuleName = "AppointmentDataOutput";

        /// <summary>
        /// Output appointment data.
        /// </summary>
        /// <param name="calendarAppointmentListData">Appointment data to output.</param>
        /// <returns>true on success.</returns>
        public abstract bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);

        /// <summary>
        /// Send appointment data to xphone server (<see cref="UserPresenceClient.PushAppointmentData(CalendarAppointmentListData)"/>).
        /// </summary>
        /// <param name="calendarAppointmentListData">Data that are sent to xphone server.</param>
        /// <returns>true on success, false on error.</returns>
        protected static bool SendAppointmentListData(CalendarAppointmentListData calendarAppointmentListData)
        {
            if (calendarAppointmentListData == null)
                return false;

            Log.WriteLine(string.Format("Submitting {0} appointments to xphone server",
                calendarAppointmentListData.ComplexAppointments.Count));

            DateTime syncStart = calendarAppointmentListData.SyncStartTime;
            int syncDays = calendarAppointmentListData.SyncDays;
            // The window defaults to open-ended; int.MaxValue is excluded because
            // TimeSpan.FromDays cannot hold that many days and would throw. With 30 sync days the
            // end is start plus 30 days.
            DateTime syncEnd = ExchangeConversion.ExchangeMaxDate;
            if ((syncDays != int.MaxValue) && (syncDays >= 0))
                syncEnd = syncStart + TimeSpan.FromDays(syncDays);

            try
            {
                using (UserPresenceClient usc = new UserPresenceClient())
                {
                    // The GUID is set before the push so the server receives it with the data.
                    calendarAppointmentListData.UserGuid = usc.UserGuid;
                    // A failed legacy conversion is only logged; the push still goes ahead with
                    // whatever Appointments already holds.
                    try
                    {
                        if ((int)usc.m_connector.ConnectionStateInfo.ClientVersion < 83)
                        {
                            Log.WriteLine("Protocol version is " + usc.m_connector.ConnectionStateInfo.ClientVersion.ToString() +
                                ". Include legacy appointment format.");
                            calendarAppointmentListData.Appointments = CalendarSourceAppointmentSplitter.TrySplit(
                                calendarAppointmentListData.ComplexAppointments, syncStart, syncEnd, true, true, 99, null, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write("Conversion into legacy appointment format failed: " + ex.ToString());
                    }

                    // Any exception here reaches the outer catch, so the method returns false
                    // instead of true.
                    usc.PushAppointmentData(calendarAppointmentListData);
                    Log.WriteLine(string.Format("Loaded {0} appointments send.",
                        calendarAppointmentListData.ComplexAppointments.Count));
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine(string.Format("{0}.{1} ERR {2}",
                    cModuleName, MethodBase.GetCurrentMethod().Name, ex));
            }
            return false;
        }
    }
}
