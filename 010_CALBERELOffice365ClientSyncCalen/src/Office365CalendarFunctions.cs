using System;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;

using CALBEREL.Office365.CalendarSync;
using CALBEREL.Office365.CalendarSync.Config;

using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Graph;

using CALBEREL.XPhone.ClientSync.Calendar;

using Microsoft.Graph;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    /// <summary>
    /// Calendar functions of the hosted sync: starts and stops the calendar synchronizer for the
    /// signed-in mailbox user, and converts the loaded series into single appointments.
    /// </summary>
    public class Office365CalendarFunctions : Office365Functions
    {
        /// <summary>
        /// Account name of the signed-in user; null when no Graph client was created.
        /// </summary>
        public static string GetUsername(IATLog a_logger)
        {
            return GraphClientHelperManager2.GetInstance(a_logger).GetUsername();
        }

        /// <summary>
        /// Starts the synchronizer (delta queries: a client process has no address that Graph could
        /// send change notifications to) and adds the user with his sync days. The config decides
        /// where the appointments go; without one the synchronizer reads its config file.
        /// </summary>
        public static bool StartCalendarSync(GraphServiceClient a_graphClient, ClientSyncCalendarUserData a_userData,
                                             int a_syncDays, CalendarSyncConfig a_calendarConfig, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            GraphUser graphUser = Convert(a_userData);
            if (a_graphClient == null || graphUser == null)
            {
                return false;
            }
            graphUser.GroupWareSyncDays = a_syncDays;

            var synchronizer = CalendarSynchronizer.GetInstance(logger);
            if (!synchronizer.Initialize(new ClientFactory(a_graphClient, new O365CalendarDataConverter(logger)),
                                         StartSyncMethod.Delta, null,
                                         () => System.Diagnostics.Process.GetCurrentProcess().ProcessName, a_calendarConfig))
            {
                logger.WARNING("Calendar synchronizer initialization failed.");
                return false;
            }
            synchronizer.AddOrUpdateUser(graphUser);
            return true;
        }

        public static bool CloseCalendarSync(IATLog a_logger)
        {
            CalendarSynchronizer.GetInstance(a_logger).Uninitialize();
            return true;
        }

        /// <summary>
        /// Splits the series of the list into single appointments of the sync period; null when
        /// the list holds no series or the split fails.
        /// </summary>
        public static CalendarAppointmentListData ConvertComplexAppointmentsToSimple(CalendarAppointmentListData a_input, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);
            if (a_input == null)
            {
                return null;
            }
            try
            {
                if (a_input.ComplexAppointments == null)
                {
                    throw new ArgumentException("Property ComplexAppointments must not be null", nameof(a_input));
                }
                DateTime syncStartUtc = a_input.SyncStartTime;
                DateTime syncEndUtc = (a_input.SyncDays == int.MaxValue) ? CalendarSourceAppointmentSplitter.END_OF_TIME : syncStartUtc + TimeSpan.FromDays(a_input.SyncDays);

                return new CalendarAppointmentListData
                {
                    SourceOrigin  = a_input.SourceOrigin,
                    SyncSource    = a_input.SyncSource,
                    SyncMethod    = a_input.SyncMethod,
                    UserGuid      = a_input.UserGuid,
                    UserMailbox   = a_input.UserMailbox,
                    Version       = a_input.Version,
                    SyncStartTime = syncStartUtc,
                    SyncDays      = System.Convert.ToInt32((syncEndUtc - syncStartUtc).TotalDays),
                    HasAttachment = a_input.HasAttachment,
                    Appointments  = CalendarSourceAppointmentSplitter.TrySplit(a_input.ComplexAppointments, syncStartUtc, syncEndUtc, true, true, 99, null, null),
                    ComplexAppointments = null
                };
            }
            catch (Exception ex)
            {
                logger.WARNING(ex);
            }
            return null;
        }

        /// <summary>
        /// Hands the synchronizer's tasks the one Graph client of this process and its converter.
        /// </summary>
        private class ClientFactory : IGraphServiceClientFactory
        {
            private readonly GraphServiceClient m_graphClient;
            private readonly IGraphDataConverter m_converter;

            public ClientFactory(GraphServiceClient a_graphClient, IGraphDataConverter a_converter)
            {
                m_graphClient = a_graphClient;
                m_converter = a_converter;
            }

            public GraphServiceClient GetServiceClient() { return m_graphClient; }

            public IGraphDataConverter GetConverter() { return m_converter; }
        }
    }
}
