/*
 * Holds the work shared by appointment loaders: choosing between listing categories and loading
 * appointments, working out the sync window, finding the user data that says how to reach
 * Exchange, and sending finished results to an output. User data comes from the first source that
 * applies: a serialized command-line string, then XML files when an auth type argument was given,
 * then defaults that use the current process user's mailbox. Subclasses supply Initialize,
 * LoadAppointments and ListCategories and reach the logger through Logger. The static helpers log
 * failures as warnings and return null or false rather than throwing.
 */
using CALBEREL.Atlas;
using CALBEREL.ClientSync.EWS;
using CALBEREL.ClientSync.EWS.ExchangeAccess;
using CALBEREL.ClientSync.EWS.Output;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.EWS.CategorySync;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Diagnostics;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.EWS;

namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    internal abstract class AppointmentLoaderBase
    {
        /// <summary>
        /// Defines used to read or write calendar user data
        /// </summary>
        public class Defines : EWSClientSyncDefines
        {
            public Defines()
            { }
        }

        /// <summary>
        /// Never null after construction, because a null logger passed in is replaced by the EWS
        /// Outlook sync log.
        /// </summary>
        private readonly IATLog m_logger;
        /// <summary>
        /// Subclasses read this flag to decide whether results are simplified before sending.
        /// </summary>
        protected bool _convert2Simple = false;
        protected bool m_debugLog = false;

        public abstract bool Initialize();
        public abstract bool LoadAppointments(int nSyncDays);
        public abstract bool ListCategories();

        protected AppointmentLoaderBase(IATLog a_logger)
        {
            m_logger = a_logger;
            if (m_logger == null)
            {
                m_logger = Log.EWSOutlookSync;
            }
        }

        public bool DebugLog { get => m_debugLog; set => m_debugLog = value; }
        public bool Convert2Simple { get => _convert2Simple; set => _convert2Simple = value; }

        /// <summary>
        /// Null messages are dropped, and all others go straight to the console rather than to the
        /// logger.
        /// </summary>
        protected void CallDebugLoggerSafe(string? a_logMessage)
        {
            if (null == a_logMessage)
                return;
            Console.WriteLine(a_logMessage);
        }
        public bool Execute(EWSClientAppointmentOption appointmentOption, int nSyncDays)
        {
            bool bResult = false;
            // Only ListCategories takes the category path; Default and SyncCategories both load
            // appointments.
            if (appointmentOption == EWSClientAppointmentOption.ListCategories)
            {
                bResult = ListCategories();
            }
            else
            {
                bResult = LoadAppointments(nSyncDays);
            }

            return bResult;
        }

        public static (DateTime Start, DateTime End) GetSyncDateTimes(int a_syncDays)
        {
            // Start is always the current UTC time, and the end defaults to ExchangeMaxDate.
            DateTime searchStarted = DateTime.UtcNow;
            DateTime searchEnded = ExchangeConversion.ExchangeMaxDate;
            // Example: 7 gives now plus seven days, and 0 gives a window whose end equals its
            // start. Both int.MaxValue and any negative value keep the end at ExchangeMaxDate.
            if (a_syncDays != int.MaxValue &&
                a_syncDays >= 0)
            {
                searchEnded = searchStarted.Add(TimeSpan.FromDays(a_syncDays));
            }
            return (Start: searchStarted, End: searchEnded);
        }

        public static string? GetEmailAddress(IATLog a_logger)
        {
            IATLog logger = a_logger.Verify();
            try
            {
                logger.INFO("Get Mailbox address: ");
                // The mailbox is returned only when the lookup reports success; otherwise a
                // warning is logged and null is returned.
                if (EWSClientConfig.GetCurrentProcessUserMailbox(out string? sMailbox))
                {
                    logger.TRACE($"Current user mailbox is {sMailbox}.", null, ATLogEventType.Auto, ATLogLevel.Debug);
                    return sMailbox;
                }
                logger.WARNING("Current user mailbox not found.", null, ATLogLevel.Warning);
            }
            catch (Exception e)
            {
                logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return null;
        }

        public IEWSExchangeServiceProvider? CreateServiceProvider(EWSCalendarUserData userData)
        {
            // Null user data yields null, which Initialize treats as a failure.
            if (userData == null)
                return null;
            return EWSServiceCreator.CreateServiceProvider(userData, Logger);
        }

        public static EWSCalendarUserData? TryGetUserData(XpSyncOptions? syncOptions, IATLog a_logger)
        {
            IATLog logger = a_logger.Verify();
            try
            {
                // Without options, the loader falls back to default credentials and the current
                // user's mailbox.
                if (syncOptions == null)
                {
                    return GetDefaultUserData(logger);
                }

                return TryGetUserData(syncOptions.SerializedCalendarUserData, syncOptions.AuthType, syncOptions.IsAuthTypeArgumentProvided(), logger);
            }
            catch (Exception e)
            {
                logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return null;
        }

        public static EWSCalendarUserData? TryGetUserData(string? sCalendarUserData, EWSAuthType a_authType, bool authTypeArgumentProvided, IATLog a_logger)
        {
            IATLog logger = a_logger.Verify();
            try
            {
                // A serialized string takes priority over every other source. Strings of three
                // characters or fewer, such as "abc", are treated as absent.
                if (!string.IsNullOrWhiteSpace(sCalendarUserData) && sCalendarUserData.Length > 3)
                {
                    return LoadUserData(sCalendarUserData, logger);
                }

                // With an explicit auth type the user data must come from a file, and the
                // argument's auth type overrides the one stored there; if no file is found the
                // result is null.
                if (authTypeArgumentProvided)
                {
                    var userData = ReadCalendarUserData(logger);
                    if (userData == null)
                        return null;

                    userData.AuthType = (int)a_authType;
                    return userData;
                }
                else
                {
                    // With neither a serialized string nor an auth type, default credentials are
                    // used with the current user's mailbox.
                    return GetDefaultUserData(logger);
                }
            }
            catch (Exception e)
            {
                logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return null;
        }

        protected static EWSCalendarUserData? GetDefaultUserData(IATLog a_logger)
        {
            // Email is null when the mailbox lookup fails.
            return new EWSCalendarUserData()
            {
                AuthType = (int)EWSAuthType.DefaultCredentials,
                Email = GetEmailAddress(a_logger)
            };
        }

        protected static EWSCalendarUserData? ReadCalendarUserData(IATLog a_logger)
        {
            // The default file name is tried first, and the second name only when the first yields
            // nothing.
            var userData = ReadCalendarUserData("DefaultEWSCalendarUserData.xml", a_logger);
            if (userData == null)
            {
                //  Check to see if the new name exists
                userData = ReadCalendarUserData("XpClientSyncEWSCalendar.user.xml", a_logger);
            }
            return userData;
        }

        protected static EWSCalendarUserData? LoadUserData(string sUserData, IATLog a_logger)
        {
            IATLog logger = a_logger.Verify();

            try
            {
                EWSCalendarUserData? userData = default;
                // The deserialized command-line string replaces the null default, and a null
                // result is logged and returned as null.
                userData = userData.Deserialize(sUserData, logger);
                if (userData == null)
                {
                    logger.WARNING("Failed to read user data from cmdline arg. Unable to continue.", null, ATLogLevel.Warning);
                    return null;
                }
                return userData;
            }
            catch (Exception e)
            {
                logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return null;
        }

        protected static EWSCalendarUserData? ReadCalendarUserData(string a_fileName, IATLog a_logger)
        {
            IATLog logger = a_logger.Verify();
            // Each file name gets two reads, with the second reader used only when the first
            // returns null, so ReadCalendarUserData(IATLog) makes up to four reads in all.
            var userData = EWSCalendarUserDataFunctions.ReadCalendarUserData(a_fileName, logger);
            if (userData == null)
            {
                userData = EWSCalendarUserDataFunctions.ReadCalendarUserData2(a_fileName, logger);
            }
            return userData;
        }

        /// <summary>
        /// Send calendar data to the given output.
        /// </summary>
        protected static bool SendAppointments(IEWSCalendarDataOutput sender, CalendarAppointmentListData? calendarAppointmentListData, Stopwatch? sw, IATLog a_logger)
        {
            IATLog logger = a_logger.Verify();
            try
            {
                // Null data skips the output entirely and the method returns false.
                if (calendarAppointmentListData != null)
                {
                    bool bResult = sender.SendAppointments(calendarAppointmentListData);
                    // Elapsed time is taken after sending, so it includes the send itself; a null
                    // stopwatch logs 0ms.
                    long elapsedTime = sw == null ? 0 : sw.ElapsedMilliseconds;
                    logger.INFO($"Loaded {calendarAppointmentListData.GetCountSafe()} appointments in {elapsedTime}ms");
                    // The output's own success flag is returned, and the count is logged whether
                    // sending succeeded or not.
                    return bResult;
                }
            }
            catch (Exception e)
            {
                logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return false;
        }

        protected IATLog Logger => m_logger;
    }
}
