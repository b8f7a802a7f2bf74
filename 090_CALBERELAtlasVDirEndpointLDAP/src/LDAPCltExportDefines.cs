namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Constants of the LDAP client export assembly
	/// </summary>
	public static class LDAPCltExportDefines
	{
		/// <summary>
		/// Resource identifier
		/// </summary>
		public const string ResourceIdentifier = "VDirEndpointLDAPCltExport";

		/// <summary>
		/// Base name of the satellite assembly
		/// </summary>
		public const string SatelliteAssemblyBaseName = "VDirEndpointLDAPCltExport";

		/// <summary>
		/// Base name of the resources
		/// </summary>
		public const string ResourceBaseName = "CALBEREL.Atlas.VDir.Endpoint.LDAP.VDirEndpointLDAPCltExport";

		/// <summary>
		/// Log category
		/// </summary>
		public const string LogCategory = "LDAP";
	}
}
