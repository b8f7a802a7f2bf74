namespace AddinOutlookApp
{
    /// <summary>
    /// Outlook window kind a ribbon control belongs to (key of AddinModule._controlIDs_2_ctrls).
    /// </summary>
    public enum ControlOlContext
    {
        Explorer,
        Inspector,
        OutlookAppointment,
    }
}
