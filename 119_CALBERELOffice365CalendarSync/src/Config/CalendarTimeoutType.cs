namespace CALBEREL.Office365.CalendarSync.Config
{
    /// <summary>
    /// CalendarTimeoutType defines the timeout mode of the synchronisation
    /// </summary>
    public enum CalendarTimeoutType
    {
        /// <summary>
        /// Value 0, the default of an unset field, so it marks a mode that was never configured.
        /// </summary>
        Udef = 0,
        SingleTimeout = 1,
        DayNightTimeout = 2
    }
}
