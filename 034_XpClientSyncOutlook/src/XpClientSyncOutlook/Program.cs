/*
 * Turns the command line into a day count, a load method and output options, then builds the
 * output and the loader and runs one load for that many days. A single numeric argument is taken
 * as the day count and bypasses option parsing. Any other command line goes through XpSyncOptions;
 * when that yields null, the defaults of 30 days and the default method stay.
 */
using System;
using CALBEREL.Atlas.Log;
using XpClientSyncOutlook.Redemption;

namespace XpClientSyncOutlook
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            int syncDays = 30;
            bool debugLog = false;
            var loadMethod = AppointmentLoadMethod.Default;
            XpSyncOptions opts = null;

            if (args.Length == 1)
            {
                // keep for now: add number only to start sync with directly with given days.
                int tryDays;
                // Example: "14" gives 14 days with the default method; "-5" also parses and later
                // ends the run without loading.
                if (int.TryParse(args[0], out tryDays))
                {
                    syncDays = tryDays;
                    loadMethod = AppointmentLoadMethod.Default;
                }
                else
                {
                    opts = XpSyncOptions.Match(args);
                }
            }
            else
            {
                opts = XpSyncOptions.Match(args);
            }

            if (opts != null)
            {
                if (opts.HelpRequested)
                {
                    opts.ShowHelp(System.Console.Out);
                    return;
                }
                debugLog = opts.DebugTestMode;
                loadMethod = opts.LoadMethod;
                syncDays = opts.SyncDays;
                // Blocks until a line is read from the console and also forces debug logging on.
                if (opts.DebugAttach)
                {
                    System.Console.WriteLine("DebugAttach: Enter string plus return to continue...");
                    System.Console.ReadLine();
                    debugLog = true;
                }
            }

            // Zero or negative days end the run silently; the option parser sets out-of-range
            // values to 0, so those runs also end here.
            if (syncDays < 1)
            {
                return;
            }

            // Get Outlook appointments
            try
            {
                IAppointmentDataOutput output = AppointmentOutputFactory.Create(opts);
                var loader = AppointmentLoaderFactory.Create(loadMethod, output, debugLog);
                loader.LoadAppointments(syncDays);
            }
            catch (Exception e)
            {
                // Any exception from building the output or loading ends here as an error log
                // line, and Main then returns normally.
                Log.WriteErrorLine($"Calendar sync failed: {e}");
            }
        }
    }
}
