namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;

    /// <summary>
    /// Allowed UI for WebClient endpoint.
    /// </summary>
    [Flags]
    public enum WebClientEpActionAllowedUIType : int
    {
        /// <summary>
        /// Allow everything
        /// </summary>
        AllowEverything = 0,
        /// <summary>
        /// Hide Integrated Windows Authentication from UI
        /// </summary>
        HideIntegratedWindowsAuthentication = 0x001
    }
}
