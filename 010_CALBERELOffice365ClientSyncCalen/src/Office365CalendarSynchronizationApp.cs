/*
 * Loads the calendar appointments of one configured mailbox through Microsoft Graph and hands them
 * to an appointment output sink. The static StartCalendarSync entry points build an instance and
 * call Initialize, using either the default user data file or a serialized string. They then run
 * the instance StartCalendarSync, which loads the appointments, optionally simplifies them and
 * sends them on. Initialize must succeed first, because it creates the Graph client and stores the
 * user data and day count that LoadAppointments reads. Failures are logged and reported as false
 * instead of escaping to the caller, and a separate experimental section only reads user data and
 * requests a token interactively.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.ClientSync.Calendar.Output;

using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.XPGraphAPILibrary.Graph;

using CALBEREL.XPhone.ClientSync;
using CALBEREL.XPhone.ClientSync.Calendar;

using Microsoft.Graph;

namespace CALBEREL.Office365.ClientSync.Calendar
{

    /// <summary>
    /// Helpers such as ReadDefaultCalendarUserData, Convert, SendAppointments and
    /// AreUserSettingsValid are called unqualified and are not declared here, so they come from the
    /// Office365Functions base class.
    /// </summary>
    public class Office365CalendarSynchronizationApp : Office365Functions
    {
        public const string DefaultSynchronizerAppName = "Office365CalendarSynchronizationApp";

        /// <summary>
        /// Set to true when Initialize receives null user data or finds no Graph service client
        /// afterwards.
        /// </summary>
        protected bool m_disposed = false;
        protected readonly object m_lock = new object();

        /// <summary>
        /// Receives the loaded appointments in SendAppointments; the token test path passes null
        /// here because it never sends anything.
        /// </summary>
        protected readonly IAppointmentDataOutput m_output;
        protected readonly IATLog m_logger;
        /// <summary>
        /// Optional second log; CallDebugLoggerSafe writes to it only when it is set.
        /// </summary>
        protected IATLog m_debugLogger;

        public IATLog DebugLogger
        {
            get => m_debugLogger;
            set => m_debugLogger = value;
        }

        /// <summary>
        /// Written by Initialize or InitializeAquireTokenTest; LoadAppointments and the token tests
        /// read it, so it must be set before they run.
        /// </summary>
        protected ClientSyncCalendarUserData m_clientSyncUserData = null;
        /// <summary>
        /// Defaults to 30 until Initialize overwrites it; StartCalendarSync passes it through
        /// SyncDays to LoadAppointments.
        /// </summary>
        protected int m_syncDays = 30;

        protected int SyncDays => m_syncDays;

        /// <summary>
        /// One generator per instance, so repeated category color picks within a run draw from the
        /// same sequence.
        /// </summary>
        System.Random m_categoryColorRandom = new System.Random();

        public Office365CalendarSynchronizationApp(IAppointmentDataOutput a_output, IATLog logger)
        {
            m_logger = ATLogVerifier.Verify(logger);
            m_output = a_output;
        }

        /// <summary>
        /// Entry point that reads user data from the default file. It returns false if
        /// initialization fails or anything throws; exceptions go to Log.Write only, not to
        /// debugLogger.
        /// </summary>
        public static bool StartCalendarSync(IAppointmentDataOutput output, int nSyncDays,
                                             bool convert2Simple, IATLog debugLogger)
        {
            try
            {
                // The instance logs to the global Log.Write. debugLogger receives only the
                // messages routed through CallDebugLoggerSafe plus the warning below.
                var sync = new Office365CalendarSynchronizationApp(output, Log.Write);
                sync.DebugLogger = debugLogger;                // It is convenient to pass in an instance of IATLog to our classes.

                if (!sync.Initialize(nSyncDays))
                {
                    string sMsg = "Initialize sync app failed.";
                    Log.Write.WARNING(sMsg);
                    debugLogger?.WARNING(sMsg);
                    return false;
                }

                // The stopwatch starts after initialization, so the time handed to
                // SendAppointments covers loading, optional conversion and sending, but not
                // Initialize.
                var sw = Stopwatch.StartNew();
                return sync.StartCalendarSync(sw, convert2Simple);
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// Same flow as the overload above, except the user data comes from a serialized string
        /// instead of the default file.
        /// </summary>
        public static bool StartCalendarSync(IAppointmentDataOutput output, string serializedCalendarUserData, int nSyncDays,
                                             bool convert2Simple, IATLog debugLogger)
        {
            try
            {
                var sync = new Office365CalendarSynchronizationApp(output, Log.Write);
                sync.DebugLogger = debugLogger;                // It is convenient to pass in an instance of IATLog to our classes.

                if (!sync.Initialize(serializedCalendarUserData, nSyncDays))
                {
                    string sMsg = "Initialize sync app failed.";
                    Log.Write.WARNING(sMsg);
                    debugLogger?.WARNING(sMsg);
                    return false;
                }

                var sw = Stopwatch.StartNew();
                return sync.StartCalendarSync(sw, convert2Simple);
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// Runs the steps in order: Graph client, load, optional conversion, send. Any failing step
        /// logs a warning and returns false before the later steps run.
        /// </summary>
        protected bool StartCalendarSync(Stopwatch sw, bool convert2Simple)
        {
            try
            {
                // Read from the GraphClientHelperManager2 instance on every access; it is null
                // when Initialize never created a service client.
                var graphClient = GraphClient;
                if (graphClient == null)
                {
                    string sMsg = "SyncApp init failed. GraphClient == null.";
                    Log.Write.WARNING(sMsg);
                    CallDebugLoggerSafe(sMsg);
                    return false;
                }

                (bool success, CalendarAppointmentListData appointmentListData) = LoadAppointments(graphClient, SyncDays);

                if (!success)
                {
                    string sMsg = $"SyncApp  LoadAppointments failed.";
                    Log.Write.WARNING(sMsg);
                    CallDebugLoggerSafe(sMsg);
                    return false;
                }

                if (convert2Simple)
                {
                    // The converted list replaces the loaded one, so only simplified appointments
                    // reach the output.
                    appointmentListData = Office365CalendarFunctions.ConvertComplexAppointmentsToSimple(appointmentListData, Log.Write);
                }

                if (!SendAppointments(appointmentListData, sw))
                {
                    string sMsg = $"SyncApp SendAppointments failed.";
                    Log.Write.WARNING(sMsg);
                    CallDebugLoggerSafe(sMsg);
                    return false;
                }

                string sMsg2 = "SyncApp SendAppointments successfull.";
                CallDebugLoggerSafe(sMsg2);
                return true;
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
            return false;
        }

        public bool Initialize(int syncDays)
        {
            // Reads DefaultCalendarUserDataFile; a missing or unreadable file yields null and
            // stops here.
            var userData = ReadDefaultCalendarUserData(DefaultCalendarUserDataFile, Logger);
            if (userData == null)
            {
                Logger.WARNING("Failed to read default user data. Unable to continue.");
                return false;
            }
            return Initialize(userData, syncDays);
        }

        public bool Initialize(string sUserData, int syncDays)
        {
            ClientSyncCalendarUserData userData = null;
            // Deserialize is invoked on a null variable, which only works because it is an
            // extension method; an instance call on null would throw NullReferenceException.
            userData = userData.Deserialize(sUserData, Logger);
            if (userData == null)
            {
                Logger.WARNING("Failed to read default user data. Unable to continue.");
                return false;
            }
            return Initialize(userData, syncDays);
        }

        /// <summary>
        /// Core initialization. It creates the service client first, then fills a missing email
        /// from the signed-in account, checks the client, stores the settings and finally validates
        /// them.
        /// </summary>
        protected bool Initialize(ClientSyncCalendarUserData a_userData, int a_syncDays)
        {
            if (a_userData == null)
            {
                m_disposed = true;
                Logger.ERROR("Invalid argument(UserData is null)");
                CallDebugLoggerSafe("Invalid argument(UserData is null)");
                return false;
            }

            try
            {
                // Creates the client that the GraphClient property later reads back from the same
                // GraphClientHelperManager2.GetInstance call.
                GraphClientHelperManager2.GetInstance(Logger).CreateServiceClient(
                       a_userData.AppId,
                       a_userData.TenantId,
                       a_userData.PermissionsScope, a_userData.Email);

                // An empty configured email is replaced by the signed-in username. For example, an
                // empty Email becomes the name returned by GetUsername, so LoadAppointments has an
                // address to compare.
                if (string.IsNullOrEmpty(a_userData.Email))
                {
                    a_userData.Email = GraphClientHelperManager2.GetInstance(Logger).GetUsername();
                }

                GraphServiceClient serviceClient = GraphClientHelperManager2.GetInstance(Logger).GraphClient;
                if (serviceClient == null)
                {
                    m_disposed = true;
                    // Caught by the handler below, which logs it and returns false.
                    throw new Exception("ServiceClient is null");
                }

                // Both fields are stored before validation, so the instance holds the new data
                // even when the check below rejects it.
                m_syncDays = a_syncDays;
                m_clientSyncUserData = a_userData;

                if (!areUserSettingsValid(m_clientSyncUserData))
                {
                    Logger.WARNING("Found invalid user data. Unable to continue...");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                CallDebugLoggerSafe(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns (true, list) only when every step succeeds. Conversion to a Graph user, the
        /// mailbox lookup and SynchronizeCalendar can each end the call with (false, null), as can
        /// any exception.
        /// </summary>
        public (bool success, CalendarAppointmentListData appointmentListData) LoadAppointments(GraphServiceClient graphClient, int syncDays)
        {
            try
            {
                var graphUser = Convert(m_clientSyncUserData);

                if (graphUser == null)
                {
                    string sMsg = "UserData invalid. Cannot create GraphUser. Unable to continue.";
                    Logger.WARNING(sMsg);
                    CallDebugLoggerSafe(sMsg);
                    return (false, null);
                }

                (bool success, string redirectedMailAddress) = Office365MailboxSettings.GetMailboxUserAndSetMailIfValid(graphClient, graphUser, Logger);

                // No extra logging is done here when the mailbox lookup fails.
                if (!success)
                {
                    return (false, null);
                }

                // Compares the configured email with the address returned by the mailbox lookup.
                CheckConfiguredVsLoggedInUser(m_clientSyncUserData.Email, redirectedMailAddress, Logger);

                // The sync window comes from the argument; StartCalendarSync passes SyncDays,
                // which is 30 unless Initialize set another value.
                graphUser.GroupWareSyncDays = syncDays;

                CallDebugLoggerSafe($"About to run calendar sync for: {graphUser.ToShortString()}.");

                // The data converter is given Log.Write, while the other calls in this method use
                // Logger.
                var appointmentList = CALBEREL.Office365.CalendarSync.Tasks.CalendarRunCalSync.SynchronizeCalendar(graphClient, new O365CalendarDataConverter(Log.Write), graphUser, Logger);

                // A null list from SynchronizeCalendar is treated as failure; an empty list passes
                // through as success.
                if (appointmentList == null)
                {
                    string sMsg = $"SynchronizeCalendar for { graphUser.ToShortString() } failed. AppointmentList == null.";
                    Logger.WARNING(sMsg);
                    CallDebugLoggerSafe(sMsg);
                    return (false, null);
                }
                return (true, appointmentList);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                CallDebugLoggerSafe(ex);
            }
            return (false, null);
        }

        /// <summary>
        /// Returns the signed-in username, or null if the lookup throws.
        /// </summary>
        public string GetAuthUsername()
        {
            try
            {
                return GraphClientHelperManager2.GetInstance(Logger).GetUsername();
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                CallDebugLoggerSafe(ex);
            }
            return null;
        }

        /// <summary>
        /// Passes a delegate rather than one color, so each call of the delegate by the base helper
        /// draws a fresh random color.
        /// </summary>
        public async Task SyncCategories(List<string> a_xphoneCategories)
        {
            await Office365Functions.SyncCategories(a_xphoneCategories, () => GetRandomCategoryColor(), Logger);
        }

        public void Deinitialize()
        {
        }

        #region AquireToken-Test (Experimental)

        /// <summary>
        /// Reads user data without creating a Graph client. It falls back to
        /// DefaultCalendarUserDataFile2 when the first file yields nothing.
        /// </summary>
        protected bool InitializeAquireTokenTest(int syncDays)
        {

            ClientSyncCalendarUserData userData = ReadDefaultCalendarUserData(DefaultCalendarUserDataFile, Logger);
            if (userData == null)
            {
                userData = ReadDefaultCalendarUserData(DefaultCalendarUserDataFile2, Logger);
                if (userData == null)
                {
                    Logger.WARNING("Failed to read default user data. Unable to continue.");
                    return false;
                }
            }
            m_clientSyncUserData = userData;
            return true;
        }

        /// <summary>
        /// Default and EmbeddedUi call the same overload; any other option value calls the overload
        /// that takes a leading true.
        /// </summary>
        protected bool AquireTokenInteractiveTest(AquireTokenInteractiveOptions aquireTokenOptions)
        {
            if (m_clientSyncUserData == null)
            {
                Logger.WARNING("ClientUserData not found. Unable to continue.");
                return false;
            }

            try
            {
                string sAppId = m_clientSyncUserData.AppId.ToString();
                string sTenant = m_clientSyncUserData.TenantId;
                string[] vPermissions = m_clientSyncUserData.PermissionsScope;
                bool bRememberAccount = m_clientSyncUserData.RememberAccount;

                bool success;
                if (AquireTokenInteractiveOptions.Default == aquireTokenOptions)
                {
                    success = GraphAccessController2.AquireTokenInteractive(sAppId, sTenant, vPermissions, Logger);
                }
                else if (AquireTokenInteractiveOptions.EmbeddedUi == aquireTokenOptions)
                {
                    success = GraphAccessController2.AquireTokenInteractive(sAppId, sTenant, vPermissions, Logger);
                }
                else
                {
                    success = GraphAccessController2.AquireTokenInteractive(true, sAppId, sTenant, vPermissions, Logger);
                }
                return success;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Requests a token with the given parent window handle, using the stored app id, tenant
        /// and permission scopes.
        /// </summary>
        protected bool AquireTokenInteractiveTest(IntPtr parentWindow)
        {
            if (m_clientSyncUserData == null)
            {
                Logger.WARNING("ClientUserData not found. Unable to continue.");
                return false;
            }

            try
            {
                string sAppId = m_clientSyncUserData.AppId.ToString();
                string sTenant = m_clientSyncUserData.TenantId;
                string[] vPermissions = m_clientSyncUserData.PermissionsScope;
                bool bRememberAccount = m_clientSyncUserData.RememberAccount;

                return GraphAccessController2.AquireTokenInteractive(parentWindow, sAppId, sTenant, vPermissions, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Builds a throwaway instance, loads user data from the default files and requests a
        /// token. EmbeddedUi goes through the window-handle overload with IntPtr.Zero; every other
        /// option goes through the options overload.
        /// </summary>
        public static bool AquireTokenInteractiveTest(AquireTokenInteractiveOptions aquireTokenOptions, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                // No output is needed because this path never loads or sends appointments.
                var sync = new Office365CalendarSynchronizationApp(null, logger);

                bool success = sync.InitializeAquireTokenTest(30);

                if (!success)
                {
                    string sMsg = "Initialize sync app failed.";
                    logger.WARNING(sMsg);
                    return false;
                }

                if (AquireTokenInteractiveOptions.EmbeddedUi == aquireTokenOptions)
                {
                    success = sync.AquireTokenInteractiveTest(IntPtr.Zero);
                }
                else
                {
                    success = sync.AquireTokenInteractiveTest(aquireTokenOptions);
                }
                return success;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
            return false;
        }

        #endregion AquireToken-Test (Experimental)

        protected Microsoft.Graph.GraphServiceClient GraphClient => GraphClientHelperManager2.GetInstance(Logger).GraphClient;

        /// <summary>
        /// Delegates to the base overload with this instance's output and logger, turning any
        /// exception into a false result.
        /// </summary>
        protected bool SendAppointments(CalendarAppointmentListData appointmentListData, Stopwatch sw)
        {
            try
            {
                return SendAppointments(m_output, appointmentListData, sw, Logger);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Picks a uniformly random CategoryColor value. Next(colors.Length) yields an index from 0
        /// to Length - 1, so every defined value can be chosen; if anything throws, the result
        /// stays Preset0.
        /// </summary>
        private CategoryColor GetRandomCategoryColor()
        {
            CategoryColor color = CategoryColor.Preset0;
            try
            {
                CategoryColor[] colors = (CategoryColor[])Enum.GetValues(typeof(CategoryColor));
                color = (CategoryColor)colors.GetValue(m_categoryColorRandom.Next(colors.Length));
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return color;
        }

        protected IATLog Logger => m_logger;

        /// <summary>
        /// Forwards the shutdown request to Office365CalendarProcessHelper.Instance.
        /// </summary>
        protected static void SignalShutdown()
        {
            Office365CalendarProcessHelper.Instance.SignalShutdown();
        }

        /// <summary>
        /// Instance wrapper that supplies this object's logger to the base validation.
        /// </summary>
        private bool areUserSettingsValid(ClientSyncCalendarUserData clientSyncUser)
        {
            return AreUserSettingsValid(clientSyncUser, Logger);
        }

        /// <summary>
        /// Silently ignores a missing debug logger or a null message. Everything is written at INFO
        /// level, so warnings and exceptions passed here appear as INFO entries in the debug log.
        /// </summary>
        protected void CallDebugLoggerSafe(object msg)
        {
            if (m_debugLogger == null)
            {
                return;
            }

            if (msg == null)
            {
                return;
            }

            m_debugLogger.INFO(msg);
        }

    }

}
