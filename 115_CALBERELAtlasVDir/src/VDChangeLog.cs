namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.VDir;

    /// <summary>
    /// Component that is <see cref="ChangeLogActionId"/> done on.
    /// </summary>
    public enum ChangeLogComponent
    {
        /// <summary>
        /// Adapter Component.
        /// </summary>
        Adapter = 0,
        
        /// <summary>
        /// Endpoint Componet.
        /// </summary>
        Endpoint = 1
    }

    /// <summary>
    /// Supported actions to be logged.
    /// </summary>
    public enum ChangeLogActionId
    {
        /// <summary>
        /// Create Action.
        /// </summary>
        Create = 0,
        
        /// <summary>
        /// Deactivate Action.
        /// </summary>
        Deactivate = 1,

        /// <summary>
        /// Remove Action.
        /// </summary>
        Remove = 2,

        /// <summary>
        /// Activate Action.
        /// </summary>
        Activate = 3,

        /// <summary>
        /// ImportConfig Action.
        /// </summary>
        ImportConfig = 4,

        /// <summary>
        /// Change Action.
        /// </summary>
        Change = 5,

        /// <summary>
        /// Create Failed Action
        /// When adapter/endpoint fails to create, no rollback done, no log written.
        /// </summary>
        CreateFailed = 6
    }
}
