/*
 * Reads the default calendar through a Redemption RDO session, keeps appointments that overlap the
 * sync window, converts them and pushes them to the server through UserPresenceClient.
 * LoadAppointments opens and logs on the session and stores the mailbox SMTP address in
 * m_userEmail. It then passes the calendar items to CreateAppointmentsForServer, which relies on
 * m_userEmail and m_sw being set first. COM objects are released in finally blocks at both levels.
 * A false result from the helper becomes an exception, which is logged and rethrown to the caller.
 */
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace XpSyncOutlookRedemption32.Redemption
{
    class AppointmentLoader : IAppointmentLoader
    {
        /// <summary>
        /// Prefix for error log lines written by this loader.
        /// </summary>
        private const String m_moduleName = "AppointmentLoader32";
        /// <summary>
        /// Set in LoadAppointments before the helper runs, then copied into UserMailbox of the
        /// pushed data.
        /// </summary>
        private String m_userEmail;
        /// <summary>
        /// Restarted on each load, so the final log line reports the time from session creation to
        /// push.
        /// </summary>
        private Stopwatch m_sw;

        public void LoadAppointments(DateTime a_earliestUtc, DateTime a_latestUtc, Int32 a_syncDays)
        {
            m_sw = Stopwatch.StartNew();
            RedemptionCALBEREL.RDOSession rdoSession = null;
            RedemptionCALBEREL.RDOFolder2 rdoCalendarFolder = null;
            RedemptionCALBEREL.RDOItems rdoCalendarItems = null;
            RedemptionCALBEREL.RDOStore rdoCalendarStore = null;
            try
            {
                Log.WriteLine("Create RDOSession");
                rdoSession = XpSyncOutlookRedemption32.RedemptionLoader.new_RDOSession();

                Log.WriteLine("RDOSession.Logon()");
                // Type.Missing is passed for every optional argument, so the COM defaults apply.
                rdoSession.Logon(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                Log.WriteLine("session.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar)");
                rdoCalendarFolder = (RedemptionCALBEREL.RDOFolder2)rdoSession.GetDefaultFolder(RedemptionCALBEREL.rdoDefaultFolders.olFolderCalendar);

                Log.Write("Get Mailbox address: ");
                var rdoAddressEntry = rdoSession.CurrentUser;
                m_userEmail = rdoAddressEntry.SMTPAddress;
                // Released here because the address entry is not in the release list of the
                // finally block.
                Marshal.ReleaseComObject(rdoAddressEntry);
                Log.WriteLine(m_userEmail);

                rdoCalendarItems = rdoCalendarFolder.Items;
                // A false result is turned into an exception, so the catch below logs it and the
                // caller sees a failure.
                if (!CreateAppointmentsForServer(rdoCalendarItems, a_syncDays))
                {
                    throw new Exception("CreateAndLoadAppointments Failed");
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine(String.Format("Failed to load appointments: {0}", ex));
                throw;
            }
            finally
            {
                // Errors from Logoff are swallowed so that the COM release below still runs.
                try { if (rdoSession != null) rdoSession.Logoff(); }
                catch (Exception) { }

                // The release order runs from the innermost object out to the session.
                CALBEREL.Atlas.ATMarshalHelper.ReleaseComObjectSafe(new object[] {
                    rdoCalendarStore,
                    rdoCalendarItems,
                    rdoCalendarFolder,
                    rdoSession});
            }
        }

        /// <summary>
        /// Builds the appointment list, fills it with converted items and pushes it. Returns false
        /// on null items, on the first item that fails to convert, or on any other exception,
        /// including a failed push.
        /// </summary>
        private bool CreateAppointmentsForServer(RedemptionCALBEREL.RDOItems a_rdoItems, Int32 a_syncDays)
        {
            if (a_rdoItems == null) return false;

            Boolean rv = true;
            try
            {
                var appointment = new CalendarAppointmentListData();
                var syncStart = DateTime.UtcNow;
                var syncEnd = ExchangeConversion.ExchangeMaxDate;
                // Example: a_syncDays = 14 gives syncEnd = now + 14 days. A negative value or
                // int.MaxValue keeps ExchangeMaxDate as the end.
                if (a_syncDays != int.MaxValue && a_syncDays >= 0)
                {
                    syncEnd = syncStart + TimeSpan.FromDays(a_syncDays);
                }

                appointment.SourceOrigin = "Outlook";
                appointment.SyncMethod = CalendarSyncMethod.ImOnly;
                appointment.SyncSource = CalendarSyncSource.Outlook;
                appointment.Version = 1;
                appointment.SyncStartTime = syncStart;
                appointment.SyncDays = a_syncDays;
                appointment.UserMailbox = m_userEmail;
                appointment.ComplexAppointments = new System.Collections.Generic.List<CalendarSourceAppointment>();

                // Filter: All appointments, that are inside the sync period OR all recurring appointments.
                // We want to download all requests and responses. If something is missing, then we don't care.
                var filter = string.Format(
                    "\"{0}\" <= '{1:yyyy-MM-dd HH:mm:ss}' AND \"{2}\" >= '{3:yyyy-MM-dd HH:mm:ss}'"
                    + " OR \"{4}\" = 1", // Restriction.
                    Consts.DASL_PidLidAppointmentStartWhole, syncEnd,
                    Consts.DASL_PidLidAppointmentEndWhole, syncStart,
                    Consts.DASL_PidLidRecurring); // Find all recurring items.

                Log.WriteLine("Filter items with filter " + filter);
                // Find returns the first match of the filter and FindNext each following one; the
                // loop ends when FindNext returns null.
                for (RedemptionCALBEREL.IRDOAppointmentItem rdoItem = (RedemptionCALBEREL.IRDOAppointmentItem)a_rdoItems.Find(filter);
                                                       rdoItem != null;
                                                       rdoItem = (RedemptionCALBEREL.IRDOAppointmentItem)a_rdoItems.FindNext())
                {
                    try
                    {
                        try
                        {
                            // Do another clip here. Because we can have non recurring items,
                            // that are outside the sync range.
                            var clip = RedemptionConversion.CalculateClipUtc(rdoItem);
                            var itemStart = clip.Item1;
                            var itemEnd = clip.Item2;

                            // Overlap test: with a window of 1 to 15 June, an item from 31 May to
                            // 2 June is kept and one starting 16 June is dropped.
                            if (itemStart <= syncEnd
                             && itemEnd >= syncStart)
                            {
                                var conv = RedemptionConversion.ConvertAppointment(rdoItem);
                                Log.WriteLine(conv.ToString());

                                appointment.ComplexAppointments.Add(conv);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The first failing item stops the loop, and because rv is false
                            // nothing is pushed.
                            rv = false;
                            Log.WriteErrorLine($"{m_moduleName}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
                            break;
                        }
                    }
                    finally
                    {
                        // Each item is released whether or not its conversion succeeded.
                        CALBEREL.Atlas.ATMarshalHelper.ReleaseComObjectSafe(new object[] { rdoItem });
                    }
                }

                Log.WriteLine(string.Format("Submitting {0} appointments to xphone server", appointment.ComplexAppointments.Count));
                using (var connector = new UserPresenceClient())
                {
                    appointment.UserGuid = connector.UserGuid;

                    try
                    {
                        // Below protocol version 83 the split legacy list is sent as well, clipped
                        // to the same window as the complex list.
                        if (connector.m_connector.ConnectionStateInfo.ClientVersion < 83) // old version.
                        {
                            Log.WriteLine("Protocol version is " + connector.m_connector.ConnectionStateInfo.ClientVersion + ". Include legacy appointment format.");
                            appointment.Appointments = CalendarSourceAppointmentSplitter.TrySplit(appointment.ComplexAppointments.Cast<CalendarSourceAppointment>(), syncStart, syncEnd, true, true, 99);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here is only logged; the push below still sends the complex
                        // appointments.
                        Log.Write("Conversion into legacy appointment format failed: " + ex);
                    }

                    if (rv)
                    {
                        // The push happens only when every item matched by the filter was handled
                        // without error.
                        connector.PushAppointmentData(appointment);
                        Log.WriteLine($"Loaded {appointment.ComplexAppointments.Count} appointments in {m_sw.ElapsedMilliseconds}ms");
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller turns this false into an exception.
                rv = false;
                Log.WriteErrorLine($"{m_moduleName}.{System.Reflection.MethodBase.GetCurrentMethod().Name} ERR {ex}");
            }
            finally
            {
                CALBEREL.Atlas.ATMarshalHelper.ReleaseComObjectSafe(new object[] { a_rdoItems });
            }

            return rv;
        }
    }
}
