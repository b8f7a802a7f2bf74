namespace CALBEREL.Office365.CalendarSync
{
    /// <summary>
    /// StartSyncMethod gives the different sync methods. Just manual query or delta or notifications.
    /// </summary>
    public enum StartSyncMethod
    {
        /// <summary>
        /// Not a flags enum: Both is its own value 4, not Delta | Notifications (2 | 3 = 3).
        /// </summary>
        Udef = 0,

        Polling,

        Delta,

        Notifications,

        Both,
    }
}
