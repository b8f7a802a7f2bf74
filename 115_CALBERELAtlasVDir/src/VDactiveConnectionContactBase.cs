namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.VDir;
    using CALBEREL.Atlas.VDir.Security;

    /// <summary>
    /// Delegate invoked to populate a principal.
    /// </summary>
    /// <param name="a_principal">The principal to populate.</param>
    public delegate void OnPopulatePrincipalDelegate(VDPrincipal a_principal);
}
