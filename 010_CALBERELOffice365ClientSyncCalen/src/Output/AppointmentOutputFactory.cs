/*
 * Chooses how synced appointment data leaves the process, based on the output mode in the parsed
 * options: it is written as XML to a directory, sent to UserPresence, or both through a combined
 * output. The options overload reads the mode, directory and verbose flag and hands them to the
 * explicit overload.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Office365.ClientSync.Calendar.Output
{
    public class AppointmentOutputFactory
    {
        public static IAppointmentDataOutput Create(O365SyncOptions syncOptions, IATLog a_logger)
        {
            if (syncOptions == null)
            {
                // With no options, this falls back to the Default mode with no directory and no
                // verbose output, which the switch below turns into the sender.
                return Create(O365OutputOptions.Default, null, false, a_logger);
            }
            return Create(syncOptions.OutputOptions, syncOptions.OutputDirectory, syncOptions.Verbose, a_logger);
        }

        public static IAppointmentDataOutput Create(O365OutputOptions outputOptions, string a_outdir, bool verbose, IATLog a_logger)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            IAppointmentDataOutput outputter;
            switch (outputOptions)
            {
                case O365OutputOptions.WriteFile:
                    if (verbose)
                    {
                        // In verbose mode, the XML writer receives a formatter that renders each
                        // list with ToDisplayString, and an empty string for a null list.
                        outputter = new XpSyncOutputXml(a_outdir, (CalendarAppointmentListData listData) =>
                        {
                            return (listData != null) ? listData.ToDisplayString(false) : "";
                        });  // debug output ToDisplayString()
                    }
                    else
                    {
                        outputter = new XpSyncOutputXml(a_outdir, null);
                    }
                    break;
                case O365OutputOptions.Both:
                    // Both mode combines an XML writer, which has no formatter, with a sender.
                    outputter = new O365OutputMultiple(
                        new XpSyncOutputXml(a_outdir, null),
                        new AppointmentDataSender(logger));
                    break;
                default:
                    // Default and any other unlisted mode send the data to UserPresence only.
                    outputter = new AppointmentDataSender(logger);
                    break;
            }
            return outputter;
        }

    }
}
