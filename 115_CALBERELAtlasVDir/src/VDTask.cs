namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Virtual Directory Task represents command used by <see cref="VDManager"/>.
    /// </summary>
    public enum VDTask
    {
        None = 0,			// None
        StartUp = 1,		// Starts the vd and all its endpoints untill a configuration error occurs. Endpoints are deactivated !
        Shutdown = 2,		// Stops the vd and all its endpoints.
        Modify = 3,			// Modifies the vd. Affects on changes made within the adapter configuration.
        Remove = 4,			// Removes the vd and all its endpoints.
        Goto_Config_Error_State = 5, // only valid from error_config and error_operating states
        /// <summary>
        /// Activate and Deactivate have no inline note; the only transition rule the enum itself
        /// states is the one on Goto_Config_Error_State.
        /// </summary>
        Activate = 6,
        Deactivate = 7
    }
}
