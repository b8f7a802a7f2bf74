/*
 * Delivers one synced batch of calendar appointments to the XPhone server over a user-presence
 * connection. The abstract base defines SendAppointments; the shared static helper does the work,
 * and AppointmentDataSender only forwards its logger to it. The helper works out the end of the
 * sync window, opens a connection, stamps the batch with the connected user's GUID, and converts
 * the data to the legacy list format when the server is older than Version_83. It then pushes the
 * batch and reports success as a bool, never throwing.
 */
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.ClientSync.EWS.Output;
using System;
using System.Reflection;

namespace CALBEREL.XpSyncOutlookEWS
{
    /// <summary>
    /// Base implementation to output data (default is to write directly to xPhone CalendarDb).
    /// </summary>
    public abstract class AppointmentDataOutputBase : IEWSCalendarDataOutput
    {
        /// <summary>
        /// Used as the prefix of the error log entry, together with the name of the failing method.
        /// </summary>
        protected const string cModuleName = "AppointmentDataOutput";

        //---------------------------------------------------------------------
        public abstract bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);

        //---------------------------------------------------------------------
        protected static bool SendAppointmentListData(CalendarAppointmentListData calendarAppointmentListData, IATLog a_logger)
        {
            // A null batch is rejected silently with false; nothing is logged and no connection is
            // opened.
            if (null == calendarAppointmentListData)
            {
                return false;
            }

            IATLog logger = (a_logger != null) ? a_logger : Log.EWSOutlookSync;
            {
                logger.INFO(string.Format("Submitting {0} appointments to xphone server", calendarAppointmentListData.GetCountSafe()));

                DateTime syncStartTime = calendarAppointmentListData.SyncStartTime;
                int syncDays = calendarAppointmentListData.SyncDays;

                // The window end defaults to the Exchange maximum date. It is narrowed only for a
                // finite, non-negative day count: SyncDays 30 gives SyncStartTime plus 30 days,
                // while int.MaxValue or any negative value keeps the maximum date.
                DateTime syncMaxDate = CalendarSync.ExchangeConversion.ExchangeMaxDate;
                if (int.MaxValue != syncDays)
                {
                    if (syncDays >= 0)
                    {
                        syncMaxDate = syncStartTime.AddDays(syncDays);
                    }
                }

                try
                {
                    // The constructor opens the server connection at once; the using block
                    // disposes it again after the push, whether the push succeeds or throws.
                    using (var userPresence = new UserPresenceClient2())
                    {
                        // The user GUID comes from the open connection, so the batch must be
                        // stamped here, after connecting and before the push.
                        calendarAppointmentListData.UserGuid = userPresence.UserGuid;
                        {
                            try
                            {
                                // For servers older than Version_83, Appointments is replaced by
                                // ComplexAppointments split into plain appointments inside the
                                // window from syncStartTime to syncMaxDate.
                                if (CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_83 > userPresence.m_connector.ConnectionStateInfo.ClientVersion)
                                {
                                    Log.EWSOutlookSync.INFO(@"Protocol version is " + userPresence.m_connector.ConnectionStateInfo.ClientVersion.ToString() + @". Include legacy appointment format.");

                                    calendarAppointmentListData.Appointments = CalendarSourceAppointmentSplitter.TrySplit(calendarAppointmentListData.ComplexAppointments, syncStartTime, syncMaxDate, true, true, 99, null, null);
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed legacy conversion only goes to the console; the push
                                // still runs with Appointments as it was before.
                                Log.WriteConsole(@"Conversion into legacy appointment format failed: " + e?.ToString());
                            }

                            userPresence.PushAppointmentData(calendarAppointmentListData);

                            logger.INFO($@"Loaded {calendarAppointmentListData.GetCountSafe()} appointments send.");

                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures to connect or push end up here, are logged with module and method
                    // name, and fall through to return false.
                    logger.ERROR($@"{AppointmentDataOutputBase.cModuleName}.{MethodBase.GetCurrentMethod().Name} ERR {e}");
                }
            }

            return false;
        }

    }


    /// <summary>
    /// Output implemenation to write directly to xPhone CalendarDb.
    /// </summary>
    public class AppointmentDataSender : AppointmentDataOutputBase
    {
        /// <summary>
        /// A null logger falls back to the module-wide EWSOutlookSync log, so _logger is never null
        /// after construction.
        /// </summary>
        public AppointmentDataSender(IATLog a_logger)
        {
            _logger = a_logger;
            if (_logger == null)
            {
                _logger = Log.EWSOutlookSync;
            }
        }

        public override bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
        {
            return SendAppointmentListData(calendarAppointmentListData, _logger);
        }

        protected readonly IATLog _logger;
    }
}
