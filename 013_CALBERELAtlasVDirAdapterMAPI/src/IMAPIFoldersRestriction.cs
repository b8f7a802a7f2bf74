namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Allows to filter mapi folders
    /// </summary>
    public interface IMAPIFoldersRestriction
    {
        /// <summary>
        /// Receives a folder set and returns the one that passes this restriction.
        /// </summary>
        MAPIFolders DoInclude(MAPIFolders folders);
    }
}
