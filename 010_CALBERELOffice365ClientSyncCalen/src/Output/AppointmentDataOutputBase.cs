/*
 * Pushes a calendar appointment list to the server through a UserPresenceClient. The abstract base
 * keeps a logger, falling back to the global Log.Write when none is given. Its static
 * SendAppointmentListData does the actual work, and AppointmentDataSender only forwards its list
 * and logger to it. The send computes the sync time window, stamps the client's user GUID onto the
 * list, adds a legacy split appointment list for older protocol versions and pushes the data,
 * reporting success as a bool instead of throwing.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Globalization;
using System.Reflection;

namespace CALBEREL.Office365.ClientSync.Calendar.Output
{
    public interface IAppointmentDataOutput
    {
        bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);
    }

    public abstract class AppointmentDataOutputBase : IAppointmentDataOutput
    {
        protected const string cModuleName = "AppointmentDataOutput";
        protected IATLog _logger;

        public abstract bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData);

        protected AppointmentDataOutputBase(IATLog a_logger)
        {
            _logger = a_logger;
            if (_logger == null)
            {
                _logger = Log.Write;
            }
        }

        /// <summary>
        /// Returns false for a null list, or when opening the client or pushing the data throws;
        /// that exception is logged as a warning.
        /// </summary>
        protected static bool SendAppointmentListData(CalendarAppointmentListData calendarAppointmentListData, IATLog a_logger)
        {
            var logger = ATLogVerifier.Verify(a_logger);

            if (calendarAppointmentListData == null)
            {
                return false;
            }

            logger.INFO($"Submitting {calendarAppointmentListData.ComplexAppointments.Count} appointments to xphone server");

            // find upfront correct start- and endtime filter range
            var ts      = calendarAppointmentListData.SyncStartTime;
            var days    = calendarAppointmentListData.SyncDays;
            // The window end defaults to a century from now. It becomes start plus SyncDays only
            // for a finite, non-negative count: 30 gives start + 30 days, while int.MaxValue or -1
            // keep the default.
            var tse     = DateTime.UtcNow.AddYears(100);
            {
                if (days != int.MaxValue && days >= 0)
                {
                    tse = ts + TimeSpan.FromDays(days);
                }
            }

            try
            {
                using (var usrPres = new UserPresenceClient(logger))
                {
                    // The list takes the GUID of the connected user before it is pushed.
                    calendarAppointmentListData.UserGuid = usrPres.UserGuid;

                    // This sits in its own try so that a failed legacy conversion is only logged,
                    // and the push below still runs with the complex appointments.
                    try
                    {
                        // Only client protocol versions below 83 get the flat Appointments list,
                        // split from ComplexAppointments within the ts to tse window.
                        if ((int)usrPres.m_connector.ConnectionStateInfo.ClientVersion < 83)
                        {
                            logger.INFO("Protocol version is " + usrPres.m_connector.ConnectionStateInfo.ClientVersion + ". Include legacy appointment format.");
                            calendarAppointmentListData.Appointments = CalendarSourceAppointmentSplitter.TrySplit(calendarAppointmentListData.ComplexAppointments,
                                                                                                                  ts, tse);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.WARNING("Conversion into legacy appointment format failed: " + ex);
                    }

                    usrPres.PushAppointmentData(calendarAppointmentListData);
                    logger.INFO($"Loaded {calendarAppointmentListData.ComplexAppointments.Count} appointments send.");
                    // Success means PushAppointmentData returned without throwing; the client is
                    // disposed when the using block exits.
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.WARNING($"{cModuleName}.{MethodBase.GetCurrentMethod().Name} ERR {ex}");
            }

            return false;
        }

        protected IATLog Logger => _logger;
    }

    public class AppointmentDataSender : AppointmentDataOutputBase
    {
        public AppointmentDataSender(IATLog a_logger)
            : base(a_logger)
        {
        }

        public override bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
        {
            return SendAppointmentListData(calendarAppointmentListData, Logger);
        }
    }
}
