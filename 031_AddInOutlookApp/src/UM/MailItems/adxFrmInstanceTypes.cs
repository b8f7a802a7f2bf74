namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// Where an Add-in Express form region instance is shown.
    /// </summary>
    public enum adxFrmInstanceTypes
    {
        Normal,
        Explorer,
        Inspector,
        Duplicate,
    }
}
