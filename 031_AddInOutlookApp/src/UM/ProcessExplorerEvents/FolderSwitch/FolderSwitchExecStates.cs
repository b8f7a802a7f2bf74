namespace AddInOutlookApp.UM.ProcessExplorerEvents.FolderSwitch
{
    /// <summary>
    /// State of the folder-switch processing.
    /// </summary>
    public enum FolderSwitchExecStates
    {
        Ready,
        InProgress,
        Cancel,
    }
}
