/*
 * Turns an optional day count from the command line into a UTC sync window starting now, then
 * hands it to a Redemption appointment loader; any exception from loading is logged, not rethrown.
 * Log echoes text to the console, and full lines also go to a client log that ATLog creates once.
 * UserPresenceClient opens a single-sign-on server connection when constructed and pushes
 * appointment lists through a short-lived contract wrapper. LoadAppointmentsResult pairs a mailbox
 * with its appointments.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace XpSyncOutlookRedemption32
{
    internal struct LoadAppointmentsResult
    {
        public string Mailbox { get; }
        public List<CalendarSourceAppointment> Appointments { get; }

        public LoadAppointmentsResult(string a_mailbox, List<CalendarSourceAppointment> a_appointments)
        {
            Mailbox = a_mailbox;
            Appointments = a_appointments;
        }
    }

    static class Log
    {
        /// <summary>
        /// Unlike the other methods, this writes only to the console and never reaches the client
        /// log.
        /// </summary>
        public static void Write(string a_text)
        {
            Console.Write(a_text);
        }

        public static void WriteLine(string a_text)
        {
            ATLog.Write.INFO(a_text);
            Console.WriteLine(a_text);
        }

        public static void WriteErrorLine(string a_text)
        {
            ATLog.Write.ERROR(a_text);
            Console.WriteLine(a_text);
        }

        public static void WriteLine()
        {
            ATLog.Write.INFO("");
            Console.WriteLine();
        }
    }

    static class ATLog
    {
        static IATLog _logger;

        /// <summary>
        /// Runs once, on first use of Write, so the log manager instance is set before the named
        /// client log is requested.
        /// </summary>
        static ATLog()
        {
            ATLogManagerBase.Instance = new ATClientLogManagerUserRegistry();

            _logger = ATLogFactory.GetOrCreateClientLog("XpSyncOutlookRedemption32");
        }

        internal static IATLog Write
        {
            get { return _logger; }
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            int loadingDays = 30;

            if (args.Length == 1)
            {
                // A failed parse sets loadingDays to 0, so an argument such as "abc" makes the
                // program exit below without syncing.
                Int32.TryParse(args[0], out loadingDays);
            }

            if (loadingDays == 0)
            {
                return;
            }

            var syncStartTime = DateTime.UtcNow;
            var syncEndTime = Redemption.ExchangeConversion.ExchangeMaxDate;

            // Int32.MaxValue or any negative count keeps the Exchange maximum date as an open end.
            // Int32.MaxValue days would overflow TimeSpan.FromDays. A count of 7 gives an end of
            // now plus 7 days.
            if (loadingDays != Int32.MaxValue && loadingDays >= 0)
            {
                syncEndTime = syncStartTime + TimeSpan.FromDays(loadingDays);
            }

            try
            {
                IAppointmentLoader loader = new Redemption.AppointmentLoader();
                // The raw day count is passed on with the window, including the open-ended values.
                loader.LoadAppointments(syncStartTime, syncEndTime, loadingDays);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine(string.Format("Calendar sync failed: {0}", ex));
            }
        }
    }

    class UserPresenceClient : IAUPClientCallbackContract, IDisposable
    {
        internal ATClientConnector m_connector;

        public ATGuid UserGuid
        {
            // Works only while the connector is set; after Dispose it throws
            // NullReferenceException.
            get { return m_connector.ConnectionStateInfo.UserInfo.Guid; }
        }

        public UserPresenceClient()
        {
            Log.WriteLine("Create connection to XPhone Server");
            m_connector = ATClientConnector.CreateWithUcSingleSignOn<IAUPServicesContract>(ConnectionDialogHandler.CreateWithNoParent());

            Log.WriteLine("Open connection to XPhone Server");
            m_connector.OpenInstantly();
        }

        public void PushAppointmentData(CalendarAppointmentListData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException("a_data");
            }

            var watch = Stopwatch.StartNew();
            Log.WriteLine("Connect to UserPresence Module");
            // This instance is passed as the callback target; the wrapper is disposed after
            // Detach.
            using (var cc = ATContractWrapper<IAUPClientContract, IAUPClientCallbackContract>.Create(m_connector.Unity, this))
            {
                Log.WriteLine(string.Format("Push appointment data to UserPresence Module ({0} ComplexAppointments, SyncStartTime {1}, SyncDays {2})",
                    a_data.ComplexAppointments.Count,
                    a_data.SyncStartTime,
                    a_data.SyncDays));
                // Attach must come before the update, and Detach releases the module afterwards.
                cc.Interface.Attach();
                cc.Interface.UpdateAppointments2(a_data);
                cc.Interface.Detach();
            }

            watch.Stop();
            Log.WriteLine(string.Format("Transfer completed in {0}ms", watch.ElapsedMilliseconds));
        }

        void IAUPClientCallbackContract.OnConfigChanged()
        {
        }

        void IAUPClientCallbackContract.OnStatusChanged()
        {
        }

        public void Dispose()
        {
            ATCSServices.SafeDispose(m_connector);
            // Cleared so a later Dispose hands null to SafeDispose instead of the closed
            // connector.
            m_connector = null;
        }
    }
}
