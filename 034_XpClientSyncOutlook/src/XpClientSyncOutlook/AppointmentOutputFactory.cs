namespace XpClientSyncOutlook
{
    /// <summary>
    /// Create output handler for appointment that were read from Outlook.
    /// </summary>
    public class AppointmentOutputFactory
    {
        /// <summary>
        /// Create outpot handler to serialize appointment data or write them to xml file.
        /// </summary>
        /// <param name="syncOptions">use options to determine output.</param>
        /// <returns>Serialization object.</returns>
        public static IAppointmentDataOutput Create(XpSyncOptions syncOptions)
        {
            // A missing options object falls back to the default output, without verbose logging
            // and with no output directory.
            if (syncOptions == null)
                return Create(XpSyncOutputOptions.Default, false, null);
            return Create(syncOptions.OutputOptions, syncOptions.Verbose, syncOptions.OutputDirectory);
        }

        /// <summary>
        /// Create outpot handler to serialize appointment data or write them to xml file.
        /// </summary>
        /// <param name="outputOptions">Output options.</param>
        /// <param name="verbose">Verbosity enaled/disabled.</param>
        /// <param name="a_outdir">Output directory (optional).</param>
        /// <returns>Serialization object.</returns>
        public static IAppointmentDataOutput Create(XpSyncOutputOptions outputOptions, bool verbose, string a_outdir = null)
        {
            switch (outputOptions)
            {
                case XpSyncOutputOptions.WriteFile:
                    return new Output.XpSyncOutputXml(a_outdir, verbose, null);
                // Both wraps the XML writer and the server sender in one handler; the XML writer
                // is listed first.
                case XpSyncOutputOptions.Both:
                    return new Output.XpSyncOutputMultiple(new IAppointmentDataOutput[]
                    {
                        new Output.XpSyncOutputXml(a_outdir, verbose, null),
                        new AppointmentDataSender()
                    });
                // Any value not matched above ends up sending to the server.
                case XpSyncOutputOptions.ServerSend:
                default:
                    return new AppointmentDataSender();
            }
        }
    }
}
