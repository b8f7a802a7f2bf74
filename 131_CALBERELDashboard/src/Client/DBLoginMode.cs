namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// How the dashboard logs in to the web server; it selects the applink path (see DBServices).
    /// </summary>
    public enum DBLoginMode
    {
        Anonymous = 0,
        WindowsIntegrated = 1,
    }
}
