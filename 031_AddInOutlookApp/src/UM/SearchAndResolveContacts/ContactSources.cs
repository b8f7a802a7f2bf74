namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    /// <summary>
    /// Where the recipients of a new fax/SMS are searched: Outlook's address book or XPhone.
    /// </summary>
    public enum ContactSources
    {
        Outlook,
        XPhone,
    }
}
