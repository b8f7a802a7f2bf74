/*
 * Runs an Office 365 calendar synchronization as a console application. Initialize(string[]) loads
 * user data from one of two XML files, reads sync days and output options from the command line,
 * and passes them to the typed Initialize overload. That overload creates the Graph service client
 * through a shared helper singleton, fills in a missing email from the signed-in user, validates
 * the settings and starts the sync. On any failure it marks the instance disposed, so later calls
 * return early. Close stops the sync and signals process shutdown, and category syncing is given a
 * callback that picks random colors.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Graph;
using GraphCalendar = Microsoft.Graph.Calendar;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Authorization;
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.ClientSync.Calendar.Output;
using CALBEREL.XPhone.ClientSync.Calendar;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public class Office365CalendarSynchronizationCmdLine : ConsoleEventApp
    {
        public const string DefaultAccount = "Me";

        public const string DefaultSynchronizerAppName = "XpClientSyncOffice365CalendarCmdline";

        public static void AllocConsole()
        {
            O365ConsoleHelper.ShowConsoleWindow();
            Console.WriteLine("Exit system with external CTRL-C, or process kill, or shutdown...");
            Console.WriteLine();
        }

        public override bool Initialize(string[] args)
        {
            try
            {
                // DefaultCalendarUserData.xml is tried first, and the second file is read only if
                // that yields null. If both yield null, initialization stops with false.
                ClientSyncCalendarUserData userData = Office365Functions.ReadDefaultCalendarUserData("DefaultCalendarUserData.xml", Logger);
                if(userData == null)
                {
                    userData = Office365Functions.ReadDefaultCalendarUserData("XpClientSyncOffice365Calendar.user.xml", Logger);
                    if (userData == null)
                    {
                        Logger.WARNING("Failed to read default user data file. Unable to continue.");
                        CallDebugLoggerSafe("Failed to read default user data file. Unable to continue.");
                        return false;
                    }
                }

                m_clientSyncUserData = userData;

                // The 30-day default holds when no options match the arguments; config then stays
                // null.
                m_syncDays = 30;

                CalendarSyncConfig config = null;

                var options = O365SyncOptions.Match(args);
                if (options != null)
                {
                    m_syncDays = options.SyncDays;
                    // Clamps sync days into 1..365, so 0 becomes 1 and 500 becomes 365.
                    if(m_syncDays < 1)
                    {
                        m_syncDays = 1;
                    }
                    if(m_syncDays > 365)
                    {
                        m_syncDays = 365;
                    }

                    m_outputOptions = options.OutputOptions;
                    config = CalendarSyncConfig.CreateConfig(Office365Functions.Convert(m_outputOptions));
                }

                // Exceptions thrown by the overload, such as invalid user data or a failed start,
                // are caught below and logged, so this method returns false.
                Initialize(m_clientSyncUserData, m_syncDays, config);

                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return false;
        }

        public override bool Close()
        {
            try
            {
                // The sync is closed before the shutdown signal. An exception from either call is
                // logged and makes Close return false.
                CloseCalendarSync();
                SignalShutdown();
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Swallows any exception from the debug logger so that diagnostic output never interrupts
        /// the caller.
        /// </summary>
        protected void CallDebugLoggerSafe(string msg)
        {
            try
            {
                m_debugLogger?.INFO(msg);
            }
            catch
            {
                ;// ignore;
            }
        }

        /// <summary>
        /// Setting this also hands the logger to Office365Functions, so the shared helper calls
        /// write to the same debug output.
        /// </summary>
        public IATLog DebugLogger
        {
            set
            {
                m_debugLogger = value;
                Office365Functions.DebugLogger = value;
            }
            get
            {
                return m_debugLogger;
            }
        }
        private readonly object m_lock = new object();

        /// <summary>
        /// Once set, the typed Initialize returns immediately and does nothing. Every failure path
        /// of that method sets it.
        /// </summary>
        private bool m_disposed = false;

        private int m_syncDays = 30;

        private Random m_categoryColorRandom = new Random();

        private ClientSyncCalendarUserData m_clientSyncUserData;
        private O365OutputOptions m_outputOptions;

        /// <summary>
        /// additional logger used for debug output. May be null.
        /// </summary>
        private IATLog m_debugLogger;

        private readonly IATLog _logger;

        public Office365CalendarSynchronizationCmdLine(IATLog a_logger)
        {
            _logger = ATLogVerifier.Verify(a_logger);
        }

        public void Initialize(ClientSyncCalendarUserData a_userData, int a_syncDays, CalendarSyncConfig calendarConfig)
        {
            if(m_disposed)
            {
                return;
            }

            if (a_userData == null)
            {
                m_disposed = true;
                throw new Exception("Invalid argument(UserData is null)");
            }

            // The service client is created before the email fallback below, which asks the same
            // helper instance for the user name.
            GraphClientHelperManager2.GetInstance(Logger).CreateServiceClient(a_userData.AppId, a_userData.TenantId, a_userData.PermissionsScope, a_userData.Email);

            if (string.IsNullOrEmpty(a_userData.Email))
            {
                a_userData.Email = GraphClientHelperManager2.GetInstance(Logger).GetUsername();
            }

            GraphServiceClient graphClient = GraphClientHelperManager2.GetInstance(Logger).GraphClient;
            // A null client marks the instance disposed and throws, so the sync is never started.
            if (graphClient == null)
            {
                m_disposed = true;
                throw new Exception("ServiceClient is null");
            }

            // Overwrites the clamped value from the string-args Initialize with the caller's
            // argument; direct callers of this overload get no 1..365 clamping.
            m_syncDays = a_syncDays;

            m_clientSyncUserData = a_userData;
            if (!areUserSettingsValid(m_clientSyncUserData))
            {
                m_disposed = true;
                throw new Exception("Found invalid user data.");
            }

            // On a failed start the process shutdown is signalled before throwing.
            if (!StartCalendarSync(graphClient, m_clientSyncUserData, calendarConfig))
            {
                m_disposed = true;
                SignalShutdown();
                throw new Exception("Start calendar sync failed.");
            }
        }

        public string GetUsername()
        {
            return Office365CalendarFunctions.GetUsername(Logger);
        }

        public async System.Threading.Tasks.Task SyncCategories(List<string> a_xphoneCategories)
        {
            // The lambda is passed as a color factory, and each call draws a fresh random
            // CategoryColor from m_categoryColorRandom.
            await Office365Functions.SyncCategories(a_xphoneCategories, () => { return (CategoryColor?)GetRandomCategoryColor(); }, Logger);
        }
        public void Deinitialize()
        {
            CloseCalendarSync();
        }

        public bool ShowMailboxUser(GraphServiceClient a_serviceClient, IATLog a_log)
        {
            if (Office365MailboxSettings.ShowMailboxUser(a_serviceClient, a_log))
            {
                return true;
            }

            // Shows a modal message box on failure, so this method blocks until the user dismisses
            // it.
            MessageBox.Show("Unable to retrieve current mailbox user...");
            return false;
        }

        private CategoryColor GetRandomCategoryColor()
        {
            // Preset0 is returned as the fallback if the enum lookup or indexing throws.
            CategoryColor ret = CategoryColor.Preset0;
            try
            {
                var vals = Enum.GetValues(typeof(CategoryColor));
                // Next(vals.Length) yields an index from 0 to Length-1, so every enum value,
                // Preset0 included, can be picked with equal chance.
                ret = (CategoryColor)vals.GetValue(m_categoryColorRandom.Next(vals.Length));
            }
            catch(Exception ex)
            {
                Logger.ERROR(ex);
            }

            return ret;
        }

        protected bool StartCalendarSync(
            GraphServiceClient graphClient, 
            ClientSyncCalendarUserData a_clientSyncUser, 
            CalendarSyncConfig calendarConfig)
        {
            // Passes the instance's m_syncDays rather than a parameter, so that field must already
            // be set, as the typed Initialize does just before calling this.
            return Office365CalendarFunctions.StartCalendarSync(graphClient, a_clientSyncUser, m_syncDays, calendarConfig, Logger);
        }

        protected bool CloseCalendarSync()
        {
            return Office365CalendarFunctions.CloseCalendarSync(Logger);
        }

        protected IATLog Logger
        {
            get
            {
                return _logger;
            }
        }

        public class Office365 : Office365CalendarFunctions
        {
        }

        /// <summary>
        /// Signals through a process-wide singleton, so the shutdown affects the whole process and
        /// not only this instance.
        /// </summary>
        protected static void SignalShutdown()
        {
            Office365CalendarProcessHelper.Instance.SignalShutdown();
        }
        private bool areUserSettingsValid(ClientSyncCalendarUserData clientSyncUser)
        {
            return Office365Functions.AreUserSettingsValid(clientSyncUser, Logger);
        }
    }
}
