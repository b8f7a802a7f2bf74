namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    /// <summary>
    /// State of an explorer wrapper: Created once its events are attached.
    /// </summary>
    public enum ExplorerWrapperStates
    {
        None,
        Created,
    }
}
