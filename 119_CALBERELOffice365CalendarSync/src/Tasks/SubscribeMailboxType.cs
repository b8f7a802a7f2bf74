namespace CALBEREL.Office365.CalendarSync.Tasks
{
    /// <summary>
    /// SubscribeMailboxType defines the subscribtion types.
    /// </summary>
    public enum SubscribeMailboxType
    {
        /// <summary>
        /// Value 0, the default of an unset field, so it marks no subscription action chosen.
        /// </summary>
        Udef = 0,
        UpdateSubscription = 1,
        CreateSubscriptionForMailbox = 2,
        CreateSubscriptionAndAddMailbox = 3
    }
}
