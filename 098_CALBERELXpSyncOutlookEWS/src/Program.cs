/*
 * Entry point of the sync tool. A single numeric argument is read as the day count; anything else
 * goes through XpSyncOptions, which can also request help, debug waits and other settings. After
 * validating the day count, Main creates a logger, an output and a loader through the factories.
 * It runs Execute only if Initialize succeeds. All failures end in a log entry or a silent return,
 * never an exception out of Main.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.ClientSync.EWS.Output;
using CALBEREL.XpSyncOutlookEWS.CalendarSync;
using System;

namespace CALBEREL.XpSyncOutlookEWS
{
    class Program
    {
        //-------------------------------------------------------------------------
        static void Main(string[] args)
        {
            {
                // Default window when no usable day count is given.
                int nSyncDays = 30;
                EWSClientAppointmentOption eAppointmentOption = EWSClientAppointmentOption.Default;

                // Parameter
                bool debugTestMode = false;
                XpSyncOptions syncOptions = null;
                {
                    // A lone integer argument such as "14" sets nSyncDays to 14 and leaves
                    // syncOptions null. A lone non-numeric argument is parsed as options instead.
                    if (1 == args.Length)
                    {
                        int nSyncDaysParam;
                        bool nSyncDaysParsed = int.TryParse(args[0], out nSyncDaysParam);
                        if (nSyncDaysParsed)
                        {
                            nSyncDays = nSyncDaysParam;
                        }
                        else
                        {
                            syncOptions = XpSyncOptions.Match(args);
                        }
                    }
                    else
                    {
                        // With no arguments Match returns null, so every default above stays in
                        // effect.
                        syncOptions = XpSyncOptions.Match(args);
                    }

                    if (syncOptions != null)
                    {
                        if (syncOptions.HelpRequested)
                        {
                            syncOptions.ShowHelp(System.Console.Out);
                            return;
                        }
                        eAppointmentOption = syncOptions.AppointmentOption;
                        debugTestMode = syncOptions.DebugTestMode;
                        // Parsed options always overwrite nSyncDays, with 30 when -sd is absent
                        // and 0 when -sd is outside 1 to 10000.
                        nSyncDays = syncOptions.SyncDays;
                        bool convert2Simple = syncOptions.Convert2Simple;  // unused

                        // Blocks on console input so a debugger can attach before any connection
                        // is made.
                        if (syncOptions.DebugAttach)
                        {
                            System.Console.WriteLine(@"DebugAttach: Enter string plus return to continue...");
                            System.Console.ReadLine();
                            debugTestMode = true;
                        }
                    }
                }

                // Day counts below one end the program without a log entry; for example, "0", "-5"
                // or "-sd=20000" (which the parser turns into 0) all stop here.
                if (nSyncDays < 1)
                {
                    return;
                }

                try
                {
                    IATLog logger = AppointmentOutputFactory.CreateLogger(debugTestMode);
                    {
                        IEWSCalendarDataOutput output = AppointmentOutputFactory.Create(syncOptions, logger);
                        AppointmentLoaderBase appointmentLoader = AppointmentLoaderFactory.Create(output, syncOptions, nSyncDays, logger);
                        if (appointmentLoader == null)
                        {
                            logger.ERROR(@"Failed to create appointmentLoader. Unable to continue...");
                            return;
                        }

                        // Execute runs only after a successful Initialize; a failed Initialize
                        // ends the run without a further message here.
                        if (appointmentLoader.Initialize())
                        {
                            appointmentLoader.Execute(eAppointmentOption, nSyncDays);
                        }
                    }

                    // In debug mode the console window is held open until a key is pressed.
                    if (debugTestMode)
                    {
                        System.Console.WriteLine(@"Press any key to finish...");

                        System.Console.ReadKey();
                    }
                }
                catch (Exception e)
                {
                    // Errors are written to the module log, not to the logger created above, since
                    // that logger may not exist if its creation threw.
                    Log.EWSOutlookSync.ERROR($@"Calendar sync failed: {e}");
                }
            }
        }
    }
}
