namespace CALBEREL.Atlas.EWS.CalendarSync
{
    /// <summary>
    /// Recipient type stored in CalendarMessageRecipient.RecipientType (MAPI values, as the other sync sources write them).
    /// </summary>
    public enum RecipientType
    {
        To = 1,
        Cc = 2,
    }
}
