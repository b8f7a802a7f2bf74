namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Outlook window kind in which a mail item is observed (explorer reading pane or inspector).
    /// </summary>
    public enum OlContext
    {
        Explorer,
        Inspector,
    }
}
