namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.VDir;

    /// <summary>
    /// Provides access to the handling M365 application.
    /// </summary>
    public interface IVDM365PermissionServices
    {
        /// <summary>
        /// Gets the M365 application permissions for a certain M365 app configuration.
        /// </summary>
        /// <param name="a_appConfig">The M365 app Configuration for which the Permissions are queried.</param>
        /// <returns>Returns the M365 app Permissions.</returns>
        ATOperationResult<VDM365AppPermissions> GetM365AppPermissions(VDM365AppConfig a_appConfig);
    }
}
