namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Picks the output target for loaded appointments from the sync output options.
    /// </summary>
    public class AppointmentOutputFactory
    {
        /// <summary>
        /// Creates the appointment output - full version
        /// </summary>
        /// <param name="syncOptions">The synchronization options.</param>
        /// <returns></returns>
        public static IAppointmentDataOutput Create(XpSyncOptions syncOptions)
        {
            // Null options fall back to the default output option with no output directory.
            if (syncOptions == null)
            {
                return Create(XpSyncOutputOptions.Default);
            }
            return Create(syncOptions.OutputOptions, syncOptions.OutputDirectory);
        }
        /// <summary>
        /// Creates the appointment output full version
        /// </summary>
        /// <param name="outputOptions"></param>
        /// <param name="a_outdir"></param>
        /// <returns></returns>
        public static IAppointmentDataOutput Create(XpSyncOutputOptions outputOptions, string a_outdir=null)
        {
            // WriteFile only writes the XML file, Both combines the XML file with sending to the
            // server, and any other value only sends to the server.
            switch (outputOptions)
            {
                case XpSyncOutputOptions.WriteFile:
                    return new Output.XpSyncOutputXml(a_outdir);
                case XpSyncOutputOptions.Both:
                    return new Output.XpSyncOutputMultiple(new Output.XpSyncOutputXml(a_outdir), new AppointmentDataSender());
                default:
                    return new AppointmentDataSender();
            }
        }
    }
}
