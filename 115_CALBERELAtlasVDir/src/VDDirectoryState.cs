namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// States of a virtual directory: Stopped -> Configuring -> Started -> Deactivating -> Stopped.
    /// </summary>
    public enum VDDirectoryState
    {
        Stopped,
        Configuring,
        Started,
        Deactivating,
    }
}
