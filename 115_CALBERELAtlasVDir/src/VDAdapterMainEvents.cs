namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;

    /// <summary>
    /// Delegate definitions of the events of adapter.
    /// </summary>
    public delegate void OnScheduleEventHandler();
    
    /// <summary>
    /// Delegate definitions of the events of adapter.
    /// </summary>
    /// <param name="a_sender">Sender adapter.</param>
    public delegate void OnActivatingEventHandler(ATGuid a_sender);
}
