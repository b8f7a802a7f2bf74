namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
	/// <summary>
	/// Depicts a common interface for request classes
	/// </summary>
	public interface IRfcRequest
	{
        /// <summary>
        /// Copies a request with a new base and filter.
        /// </summary>
        IRfcRequest dupRequest(string base_Renamed, string filter, bool reference);

        RfcLdapDN getRequestDN();
	}
}
