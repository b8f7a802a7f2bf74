namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// Invokes starting a full cycle.
    /// </summary>
    /// <param name="a_fullCycle">A delegate reference.</param>
    public delegate void StartFullQueryCycle(IVDFullCycle a_fullCycle);
}
