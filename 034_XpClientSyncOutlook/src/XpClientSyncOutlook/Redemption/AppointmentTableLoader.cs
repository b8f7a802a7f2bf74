/*
 * Loads the default calendar of the logged-on profile in one pass and sends it to the
 * IAppointmentDataOutput given at construction. LoadAppointments opens an RDOSession and resolves
 * the calendar folder and mailbox address; LoadAppointmentsByTable then has a
 * MailAppointmentConverter walk the folder table and call back once per row, where
 * AddMissingMailData completes each appointment before it is collected into ComplexAppointments.
 * The list is sent at the end, and any failure makes LoadAppointments throw after it has released
 * the folder and closed the session. The stopwatch and the user address are instance fields that
 * each load overwrites, so one instance serves one load.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace XpClientSyncOutlook.Redemption
{
    // use a loader instance for one loading operation only
    internal class AppointmentTableLoader : AppointmentLoaderBase
    {
        #region protected
        protected readonly IAppointmentDataOutput m_output;

        private string m_userEmail;

        private Stopwatch m_sw;
        /// <summary>
        /// Ends in a space because it is placed directly before the log text.
        /// </summary>
        protected override string LoaderName
        {
            get { return "TableRestrict "; }
        }
        #endregion


        public AppointmentTableLoader(IAppointmentDataOutput output)
        {
            m_output = output;
        }

        public override void LoadAppointments(int a_syncDays)
        {
            // Timing starts before logon, so the time logged after sending covers the whole load.
            m_sw = Stopwatch.StartNew();

            RDOSession session = null;
            RDOFolder2 calendarFolder = null;
            try
            {
                #region get default folders
                Log.WriteLine(LoaderName + " Create RDOSession");
                session = new RDOSession();

                Log.WriteLine(LoaderName + " RDOSession.Logon()");
                // Every logon argument is Type.Missing, so no profile or credentials are passed
                // explicitly.
                session.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                Log.WriteLine(LoaderName + " session.GetDefaultFolder(olFolderCalendar)");
                calendarFolder = (RDOFolder2)session.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar);
				m_userEmail = GetEmailAddress(session);
				#endregion get default folders

				// A false result, from loading or from sending, is turned into an exception, so
				// callers see either success or a throw.
				if (!LoadAppointmentsByTable(calendarFolder, a_syncDays, m_userEmail))
				{
					throw new Exception("LoadAppointmentsByTable failed.");
				}
			}
			catch (Exception e)
			{
				Log.WriteErrorLine(string.Format("Failed to load appointments: {0}", e));
                // Rethrown after logging; the finally block still releases the folder and closes
                // the session.
                throw;
			}
			finally
			{
				#region release rdo folder and session
				calendarFolder.ReleaseComObjectSafe();
				session.CloseSafe();
				#endregion
			}
		}

		private bool LoadAppointmentsByTable(RDOFolder2 calendarFolder, int a_syncDays, string a_userEmail)
		{
			// Returning false here ends the load before any list is sent.
			if (calendarFolder == null)
			{
				return false;
			}

			#region var
			/// if empty loading failed or no items are there.
			/// we expect a valid list to send since it contains also delete flags.
			/// so its ok to have an empty list 
			CalendarAppointmentListData calendarAppointmentListData = new CalendarAppointmentListData();

			int nItems;
			MailAppointmentConverter converter = new MailAppointmentConverter();
			#endregion var

			try
			{
				nItems = 0;

				#region load appointments
				// A failed name-ID load ends the method with false, and nothing is sent.
				if (!converter.LoadNameIds(calendarFolder))
                {
                    Log.WriteLine("Err: NameId load failed. Unable to continue.");
					return false;
				}

                (DateTime syncStart, DateTime syncEnd) = GetSyncDateTimes(a_syncDays);
                // SyncStartTime becomes the current UTC time, while SyncDays keeps the raw
                // a_syncDays, so Int32.MaxValue stays the open-ended value that
                // ConvertComplexAppointmentsToSimple recognises.
                DateTime earliestSyncTime = syncStart;

				// fill output with "header"
				calendarAppointmentListData.SourceOrigin = "Outlook";
				calendarAppointmentListData.SyncMethod = CalendarSyncMethod.Client;
				calendarAppointmentListData.SyncSource = CalendarSyncSource.Outlook;
				calendarAppointmentListData.Version = 1;

				calendarAppointmentListData.SyncStartTime = earliestSyncTime;
				calendarAppointmentListData.SyncDays = a_syncDays;
				calendarAppointmentListData.UserMailbox = m_userEmail;
                calendarAppointmentListData.ComplexAppointments = new List<CalendarSourceAppointment>();


				bool loaded = converter.LoadAppointments(calendarFolder
											, (pStore, appData) =>
											{ 
												// Counted before any check, so nItems includes rows
												// that are skipped later: with 10 rows of which 2
												// are invalid, the log reports 10.
												++nItems;
												// A null store answers false to the converter,
												// unlike null or invalid row data, which is skipped
												// with true.
												if (pStore == null)
												{
													return false;
												}
												if (appData == null)
												{
													return true;
												}

												if (!appData.IsValid())
												{
													return true;
												}

												string subject = appData.GetSubjectSafe();

                                                (bool successful, CalendarSourceAppointment appointment) = AddMissingMailData(a_syncDays
																										, pStore
																										, appData, m_userEmail);
                                                // A failed completion is only logged; the row is
                                                // then not added, because a failed call returns no
                                                // appointment.
                                                if (!successful)
                                                {
                                                    Logger.INFO("AddMissingMailData for user " + a_userEmail + " failed.");
                                                }
                                                if (appointment != null)
                                                {

													// because appointmentItem is not thread safe we have to collect
													// and convert all sync relevant data to CalendarSourceAppointment first.
                                                    calendarAppointmentListData.ComplexAppointments.Add(appointment);

                                                    Logger.INFO($"{DateTime.Now} {nItems}. Adding appointment {subject}.");
                                                    CallDebugLoggerSafe($"{DateTime.Now} {nItems}." + " Adding appointment " + subject + ".");
                                                }
                                                else
                                                {
                                                    // Reached whenever AddMissingMailData gave back no
                                                    // appointment, which includes every failed call.
                                                    CallDebugLoggerSafe($"{DateTime.Now} {nItems}." + " Appointment " + subject + " not in timeframe.");
                                                }
                                                return true;
                                            }
											);
				// A converter failure ends the method with false, and nothing is sent.
				if (!loaded)
				{
					Log.WriteLine("Err: Appointment table load failed. Unable to continue.");
					return false;
				}

                Log.WriteLine($"LoadAppointments for user {m_userEmail} retrieved { nItems}.Appointments (SyncDays: { a_syncDays }).");
				#endregion load appointments

			}
			catch (Exception e)
			{
                // Nulling the list makes the send step below report false without sending, and
                // LoadAppointments then turns that into an exception.
                calendarAppointmentListData = null;
                Log.WriteErrorLine(string.Format("{0}.{1} ERR {2}", cModuleName, MethodBase.GetCurrentMethod().Name, e));
			}

			#region send
			long count = calendarAppointmentListData.GetCountSafe();
			Logger.INFO($"{DateTime.Now} Start sending {count} items to server....");
			CallDebugLoggerSafe($"{DateTime.Now} Start sending {count} items to server....");
			// This method returns the send result, so a false from the output also fails the load.
			return SendAppointments(m_output, calendarAppointmentListData, m_sw);
			#endregion send
		}
	}
}
