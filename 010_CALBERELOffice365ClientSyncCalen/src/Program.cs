/*
 * Entry point that parses the arguments and sends the process down one of four paths. These are a
 * debug test path with a console, a direct calendar sync (CalSync), a console-hosted command-line
 * sync (CmdLine), or a service process host. Help requests are shown in a message box and end the
 * run, and the debug-attach flag pauses at a dialog before continuing in debug mode. Failures in
 * each path are caught and logged through Log.Write, and do not reach Main.
 */
using System;
using System.Windows.Forms;

using CALBEREL.Office365.ClientSync;
using CALBEREL.Office365.ClientSync.Calendar.Output;
using CALBEREL.Office365.CalendarSync.Logging;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.ExternalProcess;

using CALBEREL.XPhone.ClientSync.Calendar;
using CALBEREL.XPhone.ClientSync.ExternalProcess.Process;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    class Program
    {
        /// <summary>
        /// Argument key that the separate command-line parser in initProcess looks up.
        /// </summary>
        public const string ConfigFilename = "ConfigFilename";  // /CF={ATLAS.XML}

        /// <summary>
        /// Parses the config-file argument with a second parser. Any exception is logged and
        /// swallowed, so that service startup continues.
        /// </summary>
        static void initProcess(String[] a_args)
        {
            try
            {
                if (a_args != null)
                {
                    Office365CalendarCommandLineParser cmds = new Office365CalendarCommandLineParser(ConfigFilename);
                    cmds.Match(a_args);
                    Office365CalendarCommandLineArg arg = cmds[ConfigFilename];
                    if (arg != null)
                    {
                        String strVal = arg.Value;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Opens a console, sends log output both to the process log and to the console, and runs
        /// the command-line sync host until its loop ends.
        /// </summary>
        public static bool SyncMainCmdLine(String[] a_args)
        {
            Office365CalendarSynchronizationCmdLine.AllocConsole();
            Console.WriteLine("Office365CalendarSyncCmdline console output initialized...");
            Office365CalendarProcessHelper helper = Office365CalendarProcessHelper.Instance;
            O365TSConsoleLogger consoleLogger = new O365TSConsoleLogger();
            O365DelegateLogger multiLogger = new O365DelegateLogger();
            multiLogger.Add(Log.Write);
            multiLogger.Add(consoleLogger);
            try
            {
                Office365CalendarSynchronizationCmdLine host = new Office365CalendarSynchronizationCmdLine(multiLogger);
                host.DebugLogger = consoleLogger;
                // The callback returns true to keep running and false once the process helper
                // signals shutdown.
                host.Run(a_args, () =>
                {
                    if (helper.IsShutdownSignalled(4))
                    {
                        return false;
                    }
                    return true;
                });
                // Close is reached only when Run returns normally; an exception skips it and is
                // logged instead.
                host.Close();
                return true;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }

            return false;
        }

        protected static bool SyncMainService(String[] args)
        {
            initProcess(args);
            // Puts a thread-safe Unity container into the call context before the process host is
            // created.
            ATUnityExtensions.SetToCallContext(ATThreadSafeUnityContainer.Create());
            String[] extractedArgs = args;
            try
            {
                Office365CalendarProcessHelper helper = Office365CalendarProcessHelper.Instance;
                using (XpProcessHost<IClientCalendarSynchronizationService> host = new XpProcessHost<IClientCalendarSynchronizationService>(Log.Write, extractedArgs, typeof(Office365CalendarSynchronizationService)))
                {
                    host.Open();
                    // Blocks until the helper's shutdown event is set, then the using block
                    // disposes the host.
                    host.WaitForExit(helper.ShutdownEvent);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when help was requested; in that case it shows a non-empty help text
        /// in a message box, and Main exits.
        /// </summary>
        protected static bool ShowHelpMessage(O365SyncOptions options)
        {
            if (options == null)
            {
                return false;
            }
            if (!options.HelpRequested)
            {
                return false;
            }
            options.ShowHelp((String msg) =>
            {
                if (!String.IsNullOrEmpty(msg))
                {
                    MessageBox.Show(msg, "Office365 CalSync", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            });
            return true;
        }

        /// <summary>
        /// Clamps the day count to 1..1000 and replaces values outside it with 30, so 0 (from an
        /// out-of-range sd) and 5000 both become 30. Debug mode uses a console logger and needs no
        /// user data. Normal mode stops with a warning when the serialized user data is missing.
        /// </summary>
        protected static bool CmdMain(String[] args, O365SyncOptions options, int nSyncDays, bool bDebugMode = false)
        {
            if (options == null)
            {
                return false;
            }
            // testing only
            IATLog debugLogger = null;
            String serializedCalendarUserData = null;
            int syncDays = nSyncDays;
            if (syncDays < 1)
            {
                syncDays = 30;
            }
            if (syncDays > 1000)
            {
                syncDays = 30;
            }
            try
            {
                if (bDebugMode)
                {
                    debugLogger = new O365ConsoleLogger();
                }
                else
                {
                    serializedCalendarUserData = options.SerializedCalendarUserData;
                    if (String.IsNullOrEmpty(serializedCalendarUserData))
                    {
                        Log.Write.WARNING("Invalid ClientSyncCalendarUserData received (null or empty). Unable to continue.");
                        return false;
                    }
                }

                // create output interface
                IAppointmentDataOutput syncOutput = Output.AppointmentOutputFactory.Create(options, Log.Write);

                // The warning also goes to the console logger, which exists only in debug mode.
                if (syncOutput == null)
                {
                    String msg = "Failed to create output interface. Unable to continue.";
                    Log.Write.WARNING(msg);
                    if (debugLogger != null)
                    {
                        debugLogger.WARNING(msg);
                    }
                    return false;
                }

                bool bConvert2Simple = options.Convert2Simple;
                // The debug overload starts the sync without serialized user data; the other
                // overload passes it together with the same days and conversion flag.
                if (bDebugMode)
                {
                    return Office365CalendarSynchronizationApp.StartCalendarSync(syncOutput, syncDays, bConvert2Simple, debugLogger);
                }
                else
                {
                    return Office365CalendarSynchronizationApp.StartCalendarSync(syncOutput, serializedCalendarUserData, syncDays, bConvert2Simple, debugLogger);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(String.Format("Calendar sync failed: {0}", ex));
            }
            return false;
        }

        // test debug only

        static bool TestAquireTokenInteractive(AquireTokenInteractiveOptions aqOptions, IATLog a_logger)
        {
            // Runs the interactive token test once, logs whether it succeeded, and turns an
            // exception into false.
            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                bool bSucceeded = Office365CalendarSynchronizationApp.AquireTokenInteractiveTest(
                    aqOptions, logger);
                if (bSucceeded)
                {
                    logger.INFO("AquireTokenInteractive()  Token aquired successfully.");
                }
                else
                {
                    logger.WARNING("AquireTokenInteractive()  failed.");
                }
                return bSucceeded;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Begins with 30 days, debug off and the Default mode, so a run with no arguments (Match
        /// returns null) goes to the service host.
        /// </summary>
        static void Main(string[] args)
        {
            int syncDays = 30;
            bool bDebugTestMode = false;
            O365CalendarSyncMode syncMode = O365CalendarSyncMode.Default;
            O365SyncOptions options = O365SyncOptions.Match(args);
            if (options != null)
            {
                if (ShowHelpMessage(options))
                {
                    return;
                }
                bDebugTestMode = options.DebugTestMode;
                syncDays = options.SyncDays;
                syncMode = options.CalendarSyncMode;

                // A debugger can attach while the dialog is open. Cancel ends the process, and OK
                // forces the debug test path.
                if (options.DebugAttach)
                {
                    DialogResult result = MessageBox.Show("Click ok to continue...", "DebugAttach", MessageBoxButtons.OKCancel);
                    if (result != DialogResult.OK)
                    {
                        // cancel
                        return;
                    }
                    bDebugTestMode = true;
                }
            }

            // CREATE a Console
            if (bDebugTestMode)
            {
                // Gives the debug path a console for the console loggers that follow.
                TestConsoleApp.AllocConsole();

                // --ati
                if (options.IsAquireTokenInteractiveTestRequested())
                {
                    AquireTokenInteractiveOptions aqOptions = options.OptionAquireTokenInteractive;

                    O365ConsoleLogger logger = new O365ConsoleLogger();

                    TestAquireTokenInteractive(aqOptions, logger);
                    return;
                }

                CmdMain(args, options, syncDays, true);
            }
            else if (O365CalendarSyncMode.CalSync == syncMode)
            {
                // Direct sync, selected by sd, cs or sm; it needs the ud user data.
                CmdMain(args, options, syncDays);
            }
            else if (O365CalendarSyncMode.CmdLine == syncMode)
            {
                // CmdLine mode runs the console-hosted sync with the raw arguments.
                SyncMainCmdLine(args);
            }
            else
            {
                // Without a recognized mode, the process runs as a hosted synchronization service.
                SyncMainService(args);
            }
        }
    }
}
