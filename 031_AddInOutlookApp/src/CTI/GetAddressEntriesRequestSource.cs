namespace AddinOutlookApp.CTI
{
    /// <summary>
    /// Window the address entries are requested for.
    /// </summary>
    public enum GetAddressEntriesRequestSource
    {
        Explorer,
        Inspector,
    }
}
