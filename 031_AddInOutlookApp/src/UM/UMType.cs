namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Kind of a unified-messaging item (mail, fax, Sms, voice).
    /// </summary>
    public enum UMType
    {
        Mail,
        Fax,
        Sms,
        Voice,
    }
}
