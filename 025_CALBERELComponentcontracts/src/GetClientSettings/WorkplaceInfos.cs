namespace CALBEREL.Component.contracts.GetClientSettings
{
    /// <summary>
    /// Capability keys that are queried through IGetClientSettings. The names combine a client and
    /// a feature, for example Outlook_Fax; Workplace, IsReception and PrintServerAvailable are keys
    /// of the workplace itself.
    /// </summary>
    public enum WorkplaceInfos
    {
        Mobility_CTI,
        Notes_CTI,
        Notes_Fax,
        Notes_SMS,
        Notes_Voice,
        Outlook_CTI,
        Outlook_Fax,
        Outlook_SMS,
        Outlook_Voice,
        Smartphone_CTI,
        XPhone_CTI,
        XPhone_Fax,
        XPhone_SMS,
        XPhone_Voice,
        Workplace,
        IsReception,
        PrintServerAvailable
    }
}
