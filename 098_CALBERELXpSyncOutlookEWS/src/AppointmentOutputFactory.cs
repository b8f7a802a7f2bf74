using CALBEREL.Atlas.EWS.Logging;
using CALBEREL.Atlas.Log;
using CALBEREL.ClientSync.EWS.Output;

namespace CALBEREL.XpSyncOutlookEWS
{
    /// <summary>
    /// Creates the logger and the output for the loaded appointments: the presence server, an XML file or both.
    /// </summary>
    internal class AppointmentOutputFactory
    {
        /// <summary>
        /// In debug test mode the log goes to the console as well.
        /// </summary>
        public static IATLog CreateLogger(bool a_debugTestMode)
        {
            if (!a_debugTestMode)
            {
                return Log.EWSOutlookSync;
            }

            EWSDelegateLogger logger = new EWSDelegateLogger();
            logger.Add(Log.EWSOutlookSync);
            logger.Add(new EWSConsoleLogger());
            return logger;
        }

        /// <summary>
        /// Null options (only a day count given) send to the server.
        /// </summary>
        public static IEWSCalendarDataOutput Create(XpSyncOptions a_syncOptions, IATLog a_logger)
        {
            if (a_syncOptions == null)
            {
                return Create(XpSyncOutputOptions.Default, null, false, a_logger);
            }
            return Create(a_syncOptions.OutputOptions, a_syncOptions.OutputDirectory, a_syncOptions.Verbose, a_logger);
        }

        public static IEWSCalendarDataOutput Create(XpSyncOutputOptions a_outputOptions, string a_outdir, bool a_verbose, IATLog a_logger)
        {
            switch (a_outputOptions)
            {
                case XpSyncOutputOptions.WriteFile:
                    return new EWSOutputXml(a_outdir, a_verbose, a_logger);
                case XpSyncOutputOptions.Both:
                    return new EWSOutputMultiple(a_logger, new EWSOutputXml(a_outdir, a_verbose, a_logger), new AppointmentDataSender(a_logger));
                default:
                    return new AppointmentDataSender(a_logger);
            }
        }
    }
}
