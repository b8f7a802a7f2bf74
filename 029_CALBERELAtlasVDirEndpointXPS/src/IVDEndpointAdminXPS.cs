namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    /// <summary>
    /// Administration of a running endpoint of the XPS family (XPS, COMMANDER).
    /// </summary>
    public interface IVDEndpointAdminXPS : IVDEndpointAdmin
    {
    }
}
