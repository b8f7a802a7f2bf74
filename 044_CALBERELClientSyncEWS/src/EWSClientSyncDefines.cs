namespace CALBEREL.ClientSync.EWS
{
    /// <summary>
    ///  The set of defines belonging to a product
    /// </summary>
    public class EWSClientSyncDefines
    {
        /// <summary>
        /// These are relative subdirectory names resolved under the user's local directory, not
        /// absolute paths.
        /// </summary>
        public const string CalendarUserDataDir = "calberel\\ews\\settings";
        public const string CalendarUserDataDir2 = "calberel\\o365\\settings";
        public const string DefaultCalendarUserDataFile = "DefaultEWSCalendarUserData.xml";
        public const string DefaultCalendarUserDataFile2 = "XpClientSyncEWSCalendar.user.xml";
    }
}
