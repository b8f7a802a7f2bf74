namespace CALBEREL.Atlas.VDir
{
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// Invokes starting a delta cycle.
    /// </summary>
    /// <param name="a_fullCycle">A delegate reference.</param>
    public delegate void StartDeltaQueryCycle(IVDDeltaCycle a_fullCycle);
}
