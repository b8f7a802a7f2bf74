/*
 * Loads calendar items from the default calendar folder of a logged-on Redemption session, keeping
 * those that a MAPI filter matches against the sync window, and hands the assembled list to the
 * output. LoadAppointments opens the session, stores the stopwatch and the user's address in
 * fields, then calls CreateAppointmentsForServer with a lambda that converts each matched item.
 * CreateAppointmentsForServer fills a CalendarAppointmentListData, walks the matches with Find and
 * FindNext, then passes the list through ModifyResultBeforeSendIfRequested and SendAppointments.
 * The fields are set only by LoadAppointments, so CreateAppointmentsForServer relies on being
 * called from it.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace XpClientSyncOutlook.Redemption
{
    class AppointmentFilterLoader : AppointmentLoaderBase
    {
        /// <summary>
        /// Sink handed to SendAppointments once the list is built.
        /// </summary>
        protected readonly IAppointmentDataOutput m_output;
        /// <summary>
        /// Set from the logged-on session in LoadAppointments and copied into the result's
        /// UserMailbox.
        /// </summary>
        private string m_userEmail;
        /// <summary>
        /// Started at the top of LoadAppointments and passed to SendAppointments, so its elapsed
        /// time covers logon, filtering and conversion.
        /// </summary>
        private Stopwatch m_sw;

        protected override string LoaderName => "Filter ";

        public AppointmentFilterLoader(IAppointmentDataOutput output)
        {
            m_output = output;
        }

        /// <summary>
        /// Any failure, including a false return from CreateAppointmentsForServer, is logged and
        /// rethrown, so callers get an exception rather than a status.
        /// </summary>
        public override void LoadAppointments(int a_syncDays)
        {
            m_sw = Stopwatch.StartNew();
            // Declared outside the try so the finally block can release whatever was created
            // before a failure.
            RDOSession session = null;
            RDOFolder2 calendarFolder = null;
            RDOItems rdoItems = null;
            RDOStore store = null;
            MailConverter mailConverter = null;
            try
            {
                Log.WriteLine(LoaderName + " Create RDOSession");

                session = RedemptionLoader.new_RDOSession();
                Log.WriteLine(LoaderName + "  Create RDOSession()");
                session.Logon();
                Log.WriteLine(LoaderName + " session.GetDefaultFolder(olFolderCalendar)");
                calendarFolder = (RDOFolder2)session.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar);
                // Read before CreateAppointmentsForServer runs, because that method copies it into
                // the result.
                m_userEmail = GetEmailAddress(session);

                rdoItems = calendarFolder.Items;
                if (rdoItems != null)
                {
                    var size = rdoItems.Count;
                }

                // The lambda creates the MailConverter on the first non-null item and reuses it
                // for every later item, always converting against the same calendarFolder.
                if (!CreateAppointmentsForServer(rdoItems, a_syncDays, objMailItem =>
                {
                    if (objMailItem == null)
                        return null;
                    if (mailConverter == null)
                        mailConverter = new MailConverter();
                    return mailConverter.Convert(calendarFolder, objMailItem);
                }))
                {
                    // False comes either from a null item collection or from a failed send;
                    // turning it into an exception routes it through the logging catch below.
                    throw new Exception("CreateAndLoadAppointments Failed");
                }
            }
            catch (Exception exception)
            {
                Log.WriteErrorLine($"Failed to load appointments: {exception}");
                throw;
            }
            finally
            {
                // Runs whether loading succeeded or threw, so the COM references and the session
                // are released on both paths.
                ATMarshalHelper.ReleaseComObjectSafe(store, rdoItems, calendarFolder);
                session.CloseSafe();
            }
        }

        /// <summary>
        /// Returns false at once for a null collection; otherwise the return value comes from
        /// SendAppointments. An exception while filtering sets the list to null, which is still
        /// passed to the modify and send steps.
        /// </summary>
        private bool CreateAppointmentsForServer(RDOItems a_rdoItems, int a_syncDays, Func<object, CalendarSourceAppointment> fnConvertMail)
        {
            if (a_rdoItems == null)
                return false;

            CalendarAppointmentListData result = new CalendarAppointmentListData();
            try
            {
                var size = a_rdoItems.Count;
                var (utcStartSyncDate, utcEndSyncDate) = GetSyncDateTimes(a_syncDays);
                result.SourceOrigin = "Outlook";
                result.SyncMethod = CalendarSyncMethod.XAPI;
                result.SyncSource = CalendarSyncSource.Outlook;
                result.Version = 1;
                result.SyncStartTime = utcStartSyncDate;
                result.SyncDays = a_syncDays;
                result.UserMailbox = m_userEmail;
                // Starts empty; AddMail appends one entry per matched item.
                result.ComplexAppointments = new List<global::CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment>();

                const string mapiApptStartWhole = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/820D0040";
                const string mapiApptEndWhole = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/820E0040";
                const string mapiApptIsRecurring = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8223000B";
                // Selects items whose start is at or before the window end and whose end is at or
                // after the window start, plus items flagged recurring. For example, with a
                // seven-day window an item that began yesterday and ends tomorrow matches, because
                // its start precedes the window end and its end follows the window start.
                string filter = string.Format(
                    "\"{0}\" <= '{1:yyyy-MM-dd HH:mm:ss}' AND \"{2}\" >= '{3:yyyy-MM-dd HH:mm:ss}' OR \"{4}\" = 1",
                    mapiApptStartWhole, utcEndSyncDate,
                    mapiApptEndWhole, utcStartSyncDate,
                    mapiApptIsRecurring);
                Log.WriteLine("Filter items with filter " + filter);
                // Find returns the first match and FindNext each following one; null ends the
                // loop. Each item is released right after AddMail has used it.
                for (RDOMail a_olMail = a_rdoItems.Find(filter);
                    a_olMail != null;
                    a_olMail = a_rdoItems.FindNext())
                {
                    AddMail(utcStartSyncDate, utcEndSyncDate, result, a_olMail, fnConvertMail);
                    a_olMail.ReleaseComObjectSafe();
                }
            }
            catch (Exception ex)
            {
                result = null;
                Log.WriteErrorLine($"{cModuleName}.{MethodBase.GetCurrentMethod().Name} ERR {ex}");
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(a_rdoItems);
            }

            // The list goes through the optional conversion before it is sent.
            var out_result = ModifyResultBeforeSendIfRequested(result);
            return SendAppointments(m_output, out_result, m_sw);
        }

        protected override CalendarAppointmentListData ModifyResultBeforeSendIfRequested(CalendarAppointmentListData a_result)
        {
            // When _convert2Simple is set, the complex appointments are converted to their simple
            // form with Logger; otherwise the list is returned unchanged.
            if (_convert2Simple)
                return ConvertComplexAppointmentsToSimple(a_result, Logger);
            return a_result;
        }
    }
}
