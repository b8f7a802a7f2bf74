namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Result codes a search job ends with, in the numbering of the LDAP result codes (RFC 2251, 4.1.10);
    /// a cancelled job reports the client code 88 (user cancelled).
    /// </summary>
    public enum VDirResultCode
    {
        ldap_exec_job = 1,
        ldap_timelimitexceded = 3,
        ldap_sizelimitexceded = 4,
        ldap_cancelled = 88
    }
}
