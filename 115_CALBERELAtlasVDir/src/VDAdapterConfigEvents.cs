namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;

    /// <summary>
    /// Delegate definitions of the events of endpoint.
    /// </summary>
    /// <param name="a_sender">Sender endpoint.</param>
    public delegate void OnRemoveTaskDoneEventHandler(ATGuid a_sender);

    /// <summary>
    /// Delegate definitions of the event of endpoint args.
    /// </summary>
    /// <param name="a_sender">Sender endpoint.</param>
    public delegate void OnShutdownTaskDoneEventHandler(ATGuid a_sender);

    /// <summary>
    /// Delegate of the onDispose event.
    /// </summary>
    /// <param name="a_sender">Sender adapter.</param>
    /// <param name="a_inDispose">Indicates this object is disposing.</param>
    /// <param name="a_object">Object to be disposed.</param>
    public delegate void OnDisposeEventHandler(ATGuid a_sender, bool a_inDispose, object a_object);
}
