/*
 * Loads calendar items from the default Outlook calendar through a Redemption session and passes
 * them, as one appointment list, to the configured output. LoadAppointments logs on, gets the
 * calendar folder and the user's address, then hands the folder's items and a converter callback
 * to CreateAppointmentsForServer. That method fills the list header, walks only the items that
 * match a date filter, lets AddMail add each converted item, and finally calls SendAppointments.
 * The stopwatch started in LoadAppointments is shared through m_sw, so the timing given to
 * SendAppointments covers the whole load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using static CALBEREL.Atlas.ATMarshalHelper;


namespace XpClientSyncOutlook.Redemption
{
    internal class AppointmentFilterLoader : AppointmentLoaderBase
    {
        protected readonly IAppointmentDataOutput m_output;
        
        /// <summary>
        /// Set during LoadAppointments and read when the list header is filled, so it must be set
        /// before CreateAppointmentsForServer runs.
        /// </summary>
        private string m_userEmail;
        
        public AppointmentFilterLoader(IAppointmentDataOutput output)
        {
            this.m_output = output;
        }

        protected override string LoaderName => "Filter ";

        private Stopwatch m_sw;

        public override void LoadAppointments(int a_syncDays)
        {
            m_sw = Stopwatch.StartNew();

            RDOSession session = null;
            RDOFolder2 calendarFolder = null;
            RDOItems rdoItems = null;
            RDOStore rdoStore = null;
            MailConverter mailConverter = null;

            try
            {
                Log.WriteLine(LoaderName + " Create RDOSession");
                session = new RDOSession();

                Log.WriteLine(LoaderName + " RDOSession.Logon()");
                session.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // Get Calendar Folder
                Log.WriteLine(LoaderName + " session.GetDefaultFolder(olFolderCalendar)");
                calendarFolder = (RDOFolder2) session.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar);


                m_userEmail = AppointmentLoaderBase.GetEmailAddress(session);


                // alle Appointments laden
                rdoItems = calendarFolder.Items;
                var itemCount = rdoItems != null ? rdoItems.Count : 0;

                // Daten für einzelnen Server erstellen (mehrfacher Aufruf ist nicht mehr notwendig)
                if (!CreateAppointmentsForServer(rdoItems, a_syncDays, (objMailItem) => 
                {
                    // Null items convert to null; the converter is created on the first real item
                    // and reused for every later one.
                    if (objMailItem == null)
                        return null;

                    if (mailConverter == null)
                    {
                        mailConverter = new MailConverter();
                    }

                    return mailConverter.Convert(calendarFolder, objMailItem); ;
                } ))
                {
                    // A false result becomes an exception, so the catch below logs it and rethrows
                    // it to the caller.
                    throw new Exception("CreateAndLoadAppointments Failed");
                }
            }
            catch (Exception e)
            {
                Log.WriteErrorLine($"Failed to load appointments: {e}");
                throw;
            }
            finally
            {
                // COM objects are released whether loading succeeded or failed, then the session
                // is closed.
                ReleaseComObjectSafe(rdoStore, rdoItems, calendarFolder);
                session.CloseSafe();
            }
        }

        private bool CreateAppointmentsForServer(RDOItems a_rdoItems, int a_syncDays, Func<object, CalendarSourceAppointment> fnConvertMail)
        {
            // Without an items collection nothing is sent and the load counts as failed.
            if (a_rdoItems == null) return false;

            CalendarAppointmentListData aptListData = new CalendarAppointmentListData();

            try
            {
                var itemCount = a_rdoItems.Count;

                // Item1 is used as the window start and Item2 as the window end, both computed
                // from the day count.
                var dateTimes = AppointmentLoaderBase.GetSyncDateTimes(a_syncDays);
                DateTime startTimeLocalRange = dateTimes.Item1;
                DateTime endTimeLocalRange = dateTimes.Item2;

                aptListData.SourceOrigin = "Outlook";
                aptListData.SyncMethod = CalendarSyncMethod.Client;
                aptListData.SyncSource = CalendarSyncSource.Outlook;
                aptListData.Version = 1;
                aptListData.SyncStartTime = startTimeLocalRange;
                aptListData.SyncDays = a_syncDays;
                aptListData.UserMailbox = m_userEmail;

                // hier müssen alle Termine rein
                aptListData.ComplexAppointments = new List<CalendarSourceAppointment>();

                // 820E0040 DTSTART
                // 820D0040 DTEND
                var filter1 = string.Format("\"http://schemas.microsoft.com/mapi/id/{{00062002-0000-0000-C000-000000000046}}/820D0040\" <= '{0:yyyy-MM-dd HH:mm:ss}' " +
                                            "AND " +
                                            "\"http://schemas.microsoft.com/mapi/id/{{00062002-0000-0000-C000-000000000046}}/820E0040\" >= '{1:yyyy-MM-dd HH:mm:ss}' " +
                                            "OR " +
                                            "\"http://schemas.microsoft.com/mapi/id/{{00062002-0000-0000-C000-000000000046}}/8223000B\" = 1", endTimeLocalRange, startTimeLocalRange);
                // In the filter above, {0} takes the window end and {1} the window start, both
                // formatted as yyyy-MM-dd HH:mm:ss; the doubled braces escape the literal braces
                // around the property-set GUID.
                Log.WriteLine("Filter items with filter " + filter1);
                {
                    // Find returns the first matching item and FindNext each following one until
                    // null; each item is released right after AddMail has used it.
                    for (RDOMail rdoMail = a_rdoItems.Find(filter1); rdoMail != null; rdoMail = a_rdoItems.FindNext())
                    {
                        AddMail(startTimeLocalRange, endTimeLocalRange, aptListData, rdoMail, fnConvertMail);
                        rdoMail.ReleaseComObjectSafe();
                    }
                }
            }
            catch (Exception e)
            {
                // On any error the partly filled list is dropped, yet SendAppointments below still
                // runs with the null list, and its result is returned.
                aptListData = null;
                Log.WriteErrorLine($"{cModuleName}.{MethodBase.GetCurrentMethod().Name} ERR {e}");
            }
            finally
            {
                ReleaseComObjectSafe(a_rdoItems);
            }

            return SendAppointments(m_output, aptListData, m_sw);
        }
    }
}
