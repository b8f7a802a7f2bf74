namespace CALBEREL.Atlas.VDir.Endpoint.LDAP.SSL
{
	/// <summary>
	/// Certificator class.
	/// </summary>
	[System.Serializable]
	public class LDAPSCertificateExport
	{

		#region Properties

		/// <summary>
		/// Certificate store type
		/// </summary>
		public LDAPSStore Store { get; set; }

		/// <summary>
		/// Certificate as string
		/// </summary>
		public string Certificate { get; set; }
		#endregion	// Properties

	}

}
