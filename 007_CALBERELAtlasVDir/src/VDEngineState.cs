namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// States of the engine: Shut_Down -> Configured -> Activated -> Shutting_Down -> Shut_Down.
    /// </summary>
    public enum VDEngineState
    {
        Shut_Down,
        Configured,
        Activated,
        Shutting_Down,
    }
}
