namespace AddInOutlookApp.UM.ProcessExplorerEvents.MustCheckFolder
{
    /// <summary>
    /// Store kind of an Outlook folder.
    /// </summary>
    public enum OlFolderTypes
    {
        Mailbox,
        Public,
        Other,
    }
}
