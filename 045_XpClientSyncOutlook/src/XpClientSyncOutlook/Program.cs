/*
 * Reads the command line and picks the sync days, load method and flags, then builds an output and
 * a loader and runs one load; any exception ends as a logged error line.
 */
using System;

namespace XpClientSyncOutlook
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            int syncDays = 30;
            bool debugLog = false;
            bool convert2Simple = false;
            AppointmentLoadMethod loadMethod = AppointmentLoadMethod.Default;
            XpSyncOptions options = null;

            // A single numeric argument, e.g. "14", becomes the day count with no options object;
            // anything else goes to XpSyncOptions, and a null result keeps the 30-day defaults.
            if (args.Length == 1)
            {
                if (int.TryParse(args[0], out int days))
                {
                    syncDays = days;
                    loadMethod = AppointmentLoadMethod.Default;
                }
                else
                {
                    options = XpSyncOptions.Match(args);
                }
            }
            else
            {
                options = XpSyncOptions.Match(args);
            }

            // Parsed options override every default, even after a help request. DebugAttach pauses
            // for a console line so a debugger can attach, then forces debug logging on.
            if (options != null)
            {
                debugLog = options.DebugTestMode;
                loadMethod = options.LoadMethod;
                syncDays = options.SyncDays;
                convert2Simple = options.Convert2Simple;

                if (options.DebugAttach)
                {
                    Console.WriteLine("DebugAttach: Enter string plus return to continue...");
                    Console.ReadLine();
                    debugLog = true;
                }
            }

            // Zero or negative days end the run quietly, e.g. "-5", or a SyncDays value that the
            // parser reset to 0.
            if (syncDays < 1)
            {
                return;
            }

            try
            {
                IAppointmentDataOutput output = AppointmentOutputFactory.Create(options);
                AppointmentLoaderFactory.Create(loadMethod, output, convert2Simple, debugLog).LoadAppointments(syncDays);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine(string.Format("Calendar sync failed: {0}", ex));
            }
        }
    }
}
