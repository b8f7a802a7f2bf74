/*
 * Holds the shared machinery for appointment loaders that read a mail store and hand the results
 * to an output. Concrete loaders implement LoadAppointments and use the static helpers:
 * GetSyncDateTimes sets the window, AddMail filters and converts each item into a
 * CalendarAppointmentListData, AddMissingMailData fills in details from the store,
 * ConvertComplexAppointmentsToSimple optionally splits the list, and SendAppointments passes it
 * on. The helpers catch their own exceptions, log them as warnings through the shared ATLog, and
 * report failure by return value instead of throwing.
 */
using System;
using System.Diagnostics;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;

namespace XpClientSyncOutlook.Redemption
{
    /// <summary>
    /// base class for all appointment sender classes
    /// </summary>
    public abstract class AppointmentLoaderBase : IAppointmentLoader
    {
        // ReSharper disable once InconsistentNaming
        protected const string cModuleName = nameof(AppointmentLoaderBase);

        /// <summary>
        /// AppointmentLoaderFactory sets these through the Convert2Simple and DebugLog properties
        /// right after construction.
        /// </summary>
        protected bool _convert2Simple = false;
        protected bool m_debugLog = false;

        public abstract void LoadAppointments(int a_syncDays);

        public bool DebugLog
        {
            get
            {
                return m_debugLog;
            }
            set
            {
                m_debugLog = value;
            }
        }

        public bool Convert2Simple
        {
            get { return _convert2Simple; }
            set { _convert2Simple = value; }
        }

        protected void CallDebugLoggerSafe(string a_logMessage)
        {
            if (a_logMessage == null)
            {
                return;
            }

            Console.WriteLine(a_logMessage);
        }

        /// <summary>
        /// Hook for subclasses to alter the list just before sending; the base returns its input
        /// unchanged.
        /// </summary>
        protected virtual CalendarAppointmentListData ModifyResultBeforeSendIfRequested(CalendarAppointmentListData a_result)
        {
            return a_result;
        }

        protected virtual string LoaderName { get { return "";  } }

        /// <summary>
        /// Returns true when the item was handled, even if it fell outside the window, was skipped
        /// or was only logged as unknown; it returns false only for a null item or an exception.
        /// </summary>
        protected static bool AddMail(DateTime earliestUtc, DateTime latestUtc, CalendarAppointmentListData calendarAppointmentListData, RDOMail mailItem, Func<object, CalendarSourceAppointment> fnConvertMail)
        {
            if (mailItem == null)
            {
                return false;
            }

            try
            {
                if (mailItem is IRDOAppointmentItem appointment)
                {
                    // Its an RedemptionCALBEREL.RDOAppointmentItem from a mapi table
                    (DateTime eventStartUtc, DateTime eventEndUtc) = RecurrencePatternConverter.CalculateClipUtc(appointment);

                    // Keeps items whose span overlaps the window, ends included: with a window
                    // ending 12:00, an event running 12:00 to 13:00 is kept, while one ending
                    // 09:59 before a 10:00 start is not.
                    if (eventStartUtc <= latestUtc && eventEndUtc >= earliestUtc)
                    {
                        var atlasAppointment = RedemptionConversion.ConvertAppointment(appointment);

                        Log.WriteLine(atlasAppointment.ToString());

                        calendarAppointmentListData.ComplexAppointments.Add(atlasAppointment);
                    }
                }
                else if (ContainsMessageClass(mailItem, @"Appointment", true))
                {
                    // These are items that are not appointment objects but whose message class
                    // contains "appointment" in any case. A null converter or a null result drops
                    // them silently.
                    if (null != fnConvertMail)
                    {
                        CalendarSourceAppointment atlasAppointment = fnConvertMail(mailItem);
                        if (atlasAppointment != null)
                        {
                            calendarAppointmentListData.ComplexAppointments.Add(atlasAppointment);
                        }
                    }
                }
                else
                {
                    LogUnknownMessageType(mailItem);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns (false, null) for a null store, invalid data or an exception. Otherwise it
        /// returns true with either the original appointment or one enriched from the stored item,
        /// so the returned appointment is the one to keep.
        /// </summary>
        protected static (bool validData, CalendarSourceAppointment updatedAppointment) AddMissingMailData(int a_syncDays, RDOStore pStore, MailAppointmentData appData, string userEmail = "")
        {
            if (pStore == null)
            {
                return (false, null);
            }

            if (! appData.IsValid())
            {
                return (false, null);
            }

            var appointment = appData.Appointment;
            string atlasEntryId = appointment.EntryId;

            bool LoadRequired = appData.IsMailLoadRequired();

            RDOMail mailItem = null;
            try
            {
                // This runs before the load check, so the flag is patched even when no item is
                // loaded; two null ids also compare equal here.
                if (string.Equals(appointment.ConferenceOriginalEntryId, appointment.EntryId))
                {
                    // not really needed, but patch it if needed
                    appointment.ConferenceFlags = 2;
                }

                if (! LoadRequired)
                {
                    return (true, appointment);
                }

                // A missing item still counts as valid data: the appointment is returned as it
                // was, with a log line naming the mailbox and the id.
                mailItem = pStore.GetMailItemSafe(atlasEntryId);
                if (mailItem == null)
                {
                    Log.WriteLine("Unable to load RDOMail for " + userEmail + ", " + atlasEntryId + ".");
                    return (true, appointment);
                }

                // Appointment objects get the overload that takes the day count; other
                // appointment-class items get the overload that does not.
                if (mailItem is IRDOAppointmentItem appItemData)
                {
                    var updatedAppointment = RedemptionConversion.AddMissingMailData(a_syncDays, appData, appItemData);
                    return (true, updatedAppointment);
                }

                if (ContainsMessageClass(mailItem, @"Appointment", true))  // "IPM.Appointment"
                {
                    var updatedAppointment = RedemptionConversion.AddMissingMailData(appData, mailItem);

                    Log.WriteLine(updatedAppointment.ToDisplayString());

                    return (true, updatedAppointment);
                }

                LogUnknownMessageType(mailItem);

                return (true, appointment);
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            finally
            {
                // This runs on every path, including the early returns, so whatever item was
                // loaded is released before the tuple is returned.
                mailItem.ReleaseComObjectSafe();
            }
            return (false, null);
        }

        /// <summary>
        /// The window starts now in UTC. For example, 30 days ends 30 days later and 0 ends at the
        /// start, while int.MaxValue or a negative count pushes the end out to
        /// ExchangeConversion.ExchangeMaxDate.
        /// </summary>
        protected static (DateTime syncStartUtc, DateTime syncEndUtc) GetSyncDateTimes(int a_syncDays)
        {
            DateTime syncStartUtc = DateTime.UtcNow;
            DateTime syncEndUtc = ExchangeConversion.ExchangeMaxDate;
            if (a_syncDays != int.MaxValue && a_syncDays >= 0)
            {
                syncEndUtc  = syncStartUtc + TimeSpan.FromDays(a_syncDays);
            }

            return (syncStartUtc, syncEndUtc);
        }

        /// <summary>
        /// get the email address of current user
        /// Caller has to keep the RedemptionCALBEREL.RDOStore in the callstack instance alive as long as the return value is needed!
        /// </summary>
        /// <returns>SMTP address of current user</returns>
        public static string GetEmailAddress(RDOSession session)
        {
            if (session == null)
            {
                return null;
            }

            try
            {
                // The prompt is written without a newline, so the address printed below lands on
                // the same console line.
                Log.WriteConsole(@"Get Mailbox address: ");
                RDOAddressEntry user = session.CurrentUser;
                string smtpAddress = user.SMTPAddress;
                // The address entry is released as soon as its SMTP address has been read, so no
                // reference to CurrentUser outlives this call.
                user.ReleaseComObjectSafe();
                Log.WriteLine(smtpAddress);
                return smtpAddress;
            }
            catch (Exception ex)
            {
                Logger.WARNING( ex);
            }
            return null;
        }


        /// <summary>
        /// Returns true only when the warning was written; reading the item's properties can throw,
        /// which is caught and yields false.
        /// </summary>
        protected static bool LogUnknownMessageType(RDOMail mailItem)
        {
            if (mailItem == null)
            {
                return false;
            }

            try
            {
                var messageClass = mailItem.MessageClass;
                var entryId = mailItem.EntryID;
                var subject = mailItem.Subject;

                Logger.WARNING(@"Calendar entry is not an appointment: (" + messageClass + @"), (" + subject + @"), (" + entryId + ").");

                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Matches by substring, not by equality: with ignoreCase, "IPM.Appointment.Extra" contains
        /// "Appointment" and so matches. A null mail or a blank class on either side returns false.
        /// </summary>
        public static bool ContainsMessageClass(IRDOMail a_mail, string a_messageClass, bool ignoreCase)
        {
            if (a_mail == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(a_messageClass))
            {
                return false;
            }

            string messageClass = a_mail.MessageClass;
            if (string.IsNullOrWhiteSpace(messageClass))
            {
                return false;
            }

            if (ignoreCase)
            {
                string mc = messageClass.ToLower();
                string amc = a_messageClass.ToLower();
                if (mc.Contains(amc))
                {
                    return true;
                }
            }
            else
            {
                if (messageClass.Contains(a_messageClass))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null list returns false without calling the sender. Otherwise the sender's result is
        /// returned after a line giving the count and the stopwatch's elapsed milliseconds, or 0
        /// when no stopwatch is given. An exception gives false.
        /// </summary>
        protected static bool SendAppointments(IAppointmentDataOutput sender, CalendarAppointmentListData calendarAppointmentListData, Stopwatch sw)
        {
            try
            {
                if (calendarAppointmentListData != null)
                {
                    var sendResult = sender.SendAppointments(calendarAppointmentListData);

                    long miliSec = sw == null ? 0L : sw.ElapsedMilliseconds;
                    Log.WriteLine(string.Format("{0} Loaded {1} appointments in {2}ms", DateTime.Now, calendarAppointmentListData.GetCountSafe(), (miliSec)));
                    return sendResult;
                }
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }

        /// <summary>
        /// Converts complex appointments to simple ones
        /// </summary>
        public static CalendarAppointmentListData ConvertComplexAppointmentsToSimple(CalendarAppointmentListData a_input, IATLog a_logger)
        {
            IATLog log = ATLogVerifier.Verify(a_logger);
            CalendarAppointmentListData appointmentData = a_input;
            // Null input gives null. A list without ComplexAppointments raises an
            // ArgumentException that the catch below logs, so that case also ends in null.
            if (appointmentData == null)
            {
                return null;
            }
            try
            {
                if (appointmentData.ComplexAppointments == null)
                {
                    throw new ArgumentException($"Property ComplexAppointments must not be null",
                                                    nameof(a_input));
                }

                DateTime syncStartUtc = appointmentData.SyncStartTime;

                // int.MaxValue days means an open window ending at the splitter's END_OF_TIME;
                // otherwise, e.g., 30 days from the sync start ends 30 days later.
                DateTime syncEndUtc = (appointmentData.SyncDays == int.MaxValue) ? CalendarSourceAppointmentSplitter.END_OF_TIME : syncStartUtc + TimeSpan.FromDays(appointmentData.SyncDays);

                // The copy keeps the source's identity fields and replaces the complex list with
                // the split simple appointments. SyncDays is recomputed from the window, rounded
                // to whole days, so 30 stays 30.
                CalendarAppointmentListData simpleCalendarAppointmentListData = new CalendarAppointmentListData
                {
                    SourceOrigin = appointmentData.SourceOrigin,
                    SyncSource = appointmentData.SyncSource,
                    SyncMethod = appointmentData.SyncMethod,
                    UserGuid = appointmentData.UserGuid,
                    UserMailbox = appointmentData.UserMailbox,
                    Version = appointmentData.Version,
                    SyncStartTime = syncStartUtc, // DateTime in UTC
                    SyncDays = Convert.ToInt32((syncEndUtc-syncStartUtc).TotalDays),
                    
                    HasAttachment = appointmentData.HasAttachment,

                    Appointments = CalendarSourceAppointmentSplitter.TrySplit(
                        appointmentData.ComplexAppointments, 
                        syncStartUtc, 
                        syncEndUtc, 
                        true,
                        true,
                        99,
                        null,
                        null ),
                    ComplexAppointments = null
                };
                return simpleCalendarAppointmentListData;
            }
            catch (Exception e)
            {
                log.WARNING(e);
            }
            return null;
        }

        /// <summary>
        /// Every static helper here logs through this one shared ATLog instance.
        /// </summary>
        protected static IATLog Logger
        {
            get { return ATLog.Write; }
        }
    }
}
