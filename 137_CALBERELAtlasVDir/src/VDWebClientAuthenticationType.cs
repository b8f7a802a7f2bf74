namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Authentication type of a web client endpoint. Its value is the endpoint's
    /// "AuthenticationType" configuration parameter, parsed by name.
    /// </summary>
    public enum VDWebClientAuthenticationType
    {
    }
}
