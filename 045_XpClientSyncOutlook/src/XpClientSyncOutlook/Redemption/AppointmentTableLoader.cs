/*
 * Loads the default Outlook calendar through a Redemption session, turns each calendar row into a
 * sync appointment and hands the collected list to the send step. LoadAppointments creates the
 * session, logs on, opens the calendar folder and reads the user's mail address, then calls
 * LoadAppointmentsByTable, which drives MailAppointmentConverter with a per-row callback that
 * fills a CalendarAppointmentListData. LoadAppointments stores the stopwatch and mail address in
 * fields that LoadAppointmentsByTable later reads, so the table load must run after them. A
 * failure in LoadAppointments is logged and rethrown once the folder and session are released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;

namespace XpClientSyncOutlook.Redemption
{
    internal class AppointmentTableLoader : AppointmentLoaderBase
    {
        /// <summary>
        /// Receives the finished list through SendAppointments; it is set once in the constructor.
        /// </summary>
        protected readonly IAppointmentDataOutput m_output;
        private string m_userEmail = null;
        private Stopwatch m_sw = null;

        public AppointmentTableLoader(IAppointmentDataOutput output)
        {
            m_output = output;
        }

        /// <summary>
        /// Prefix for log lines; the trailing space lets it be joined directly to a message, giving
        /// "TableRestrict Create RDOSession".
        /// </summary>
        protected override string LoaderName
        {
            get { return "TableRestrict "; }
        }

        //##################################################################################

        public override void LoadAppointments(int a_syncDays)
        {
            // Start the stopwatch for timing
            m_sw = Stopwatch.StartNew();

            RDOSession session = null;
            RDOFolder2 calendar = null;

            try
            {
                Log.WriteLine(LoaderName + "Create RDOSession");
                session = RedemptionLoader.new_RDOSession();

                Log.WriteLine(LoaderName + "RDOSession.Logon()");
                session.Logon();

                Log.WriteLine(LoaderName + "session.GetDefaultFolder(olFolderCalendar)");
                // The cast to RDOFolder2 is needed because the converter's table and store access
                // takes that interface.
                calendar = (RDOFolder2) session.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar);

                m_userEmail = GetEmailAddress(session);
                
                // A false result is turned into an exception, so callers see a single failure path
                // through the catch below.
                if (!LoadAppointmentsByTable(calendar, a_syncDays, m_userEmail))
                    throw new Exception("LoadAppointmentsByTable failed.");
            }
            catch (Exception e)
            {
                Log.WriteErrorLine($"Failed to load appointments: {e}");
                throw;
            }
            finally
            {
                // Runs on success and on failure; the folder is released before the session that
                // owns it is closed.
                calendar.ReleaseComObjectSafe();
                session.CloseSafe();
            }
        }

        //##################################################################################

        private bool LoadAppointmentsByTable(
            RDOFolder2 calendarFolder,
            int a_syncDays,
            string a_userEmail
            )
        {
            if (calendarFolder == null)
                return false;

            CalendarAppointmentListData result = new CalendarAppointmentListData();
            MailAppointmentConverter bridge = new MailAppointmentConverter();

            try
            {
                // Counts every row handed to the callback, including rows that are skipped, so the
                // logged total can exceed the number of appointments added.
                int nItems = 0;

                //Load name Id for this mailbox store
                if (!bridge.LoadNameIds(calendarFolder))
                {
                    Log.WriteLine("Err: NameId load failed. Unable to continue.");
                    return false;
                }

                // Only the start time is stored in the result; the end of the window is not used
                // here.
                var (dtStart, dtEnd) = GetSyncDateTimes(a_syncDays);

                result.SourceOrigin = "Outlook";
                result.SyncMethod = CalendarSyncMethod.Full;
                result.SyncSource = CalendarSyncSource.AtSync;
                result.Version = 1;
                result.SyncStartTime = dtStart;
                result.SyncDays = a_syncDays;
                result.UserMailbox = m_userEmail;
                result.ComplexAppointments = new List<CalendarSourceAppointment>();
                
                // Callback contract: returning false stops the table walk and returning true moves
                // on to the next row. A null store stops the walk, while a null or invalid row is
                // only skipped.
                bool loaded = bridge.LoadAppointments(calendarFolder, (
                    (RDOStore pStore, MailAppointmentData appData) =>
                    {
                        ++nItems;
                        if (pStore == null)
                            return false;
                        if (appData == null)
                            return true;
                        if (!appData.IsValid())
                            return true;

                        var subject = appData.GetSubjectSafe();

                        // Load missing mail addresses (attendee, exchange distribution list)
                        (bool success, CalendarSourceAppointment appointment) = AddMissingMailData(a_syncDays, pStore, appData,
                            m_userEmail);
                        // A failed address lookup is logged but does not drop the row: the
                        // appointment is still added below if one was returned.
                        if (success == false)
                        {
                            Logger.INFO(
                                $"{DateTime.Now} {nItems}. {a_userEmail} AddMissingMailData for appointment {subject} failed.");
                            CallDebugLoggerSafe($"{DateTime.Now} {nItems}. {a_userEmail} AddMissingMailData for appointment {subject} failed.");
                        }

                        // A null appointment is logged as outside the time frame; for example,
                        // with 10 rows of which 3 return null, nItems is 10 and 7 appointments are
                        // added.
                        if (appointment != null)
                        {
                            result.ComplexAppointments.Add(appointment);
                            Logger.INFO($"{DateTime.Now} {nItems}. Adding appointment {subject}.");
                            CallDebugLoggerSafe($"{DateTime.Now} {nItems}. Adding appointment {subject}.");
                        }
                        else
                        {
                            CallDebugLoggerSafe($"{DateTime.Now} {nItems}. Appointment {subject} not in timeframe.");
                        }

                        return true;
                    }));
                if (!loaded)
                {
                    Log.WriteLine("Err: Appointment table load failed. Unable to continue.");
                    return false;
                }
                Log.WriteLine(
                    $"LoadAppointments for user {m_userEmail} retrieved {nItems}.Appointments (SyncDays: {a_syncDays}).");
            }
            catch (Exception e)
            {
                result = null;
                Log.WriteErrorLine($"{cModuleName}.{System.Reflection.MethodInfo.GetCurrentMethod().Name} ERR {e}");
            }

            // Calculate the number of items    
            int itemCount = result.GetCountSafe();
            Logger.INFO($"{DateTime.Now} Start sending {itemCount} items to server....");
            CallDebugLoggerSafe($"{DateTime.Now} Start sending {itemCount} items to server....");
            // The possibly converted list is sent together with the stopwatch that
            // LoadAppointments started, so the timing covers logon, loading and sending.
            CalendarAppointmentListData modifiedResult = ModifyResultBeforeSendIfRequested(result);
            return SendAppointments(m_output, modifiedResult, m_sw);
        }

        protected override CalendarAppointmentListData ModifyResultBeforeSendIfRequested(
            CalendarAppointmentListData a_result)
        {
            // When the flag is set, the complex appointments are converted to the simple form
            // before sending; otherwise the list passes through unchanged.
            if (_convert2Simple)
            {
                return ConvertComplexAppointmentsToSimple(a_result, Logger);
            }
            return a_result;
        }
    }
}
