namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Stores the webproxy log config. This config controls when the VDirServer should log the requests or not.
    /// </summary>
    public class VDWebProxyConfigContainer
    {
        /// <summary>
        /// Carries the web proxy log setting that decides whether the server logs requests.
        /// </summary>
        public VDWebProxyConfig ProxyConfig { get; set; }
    }
}
