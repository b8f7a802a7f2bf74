using System.Collections;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP.SSL
{
	/// <summary>
	/// Certificator class.
	/// </summary>
	[System.Serializable]
	public class LDAPSCertificateList
	{

		/// <summary>
		/// Certificate list as string: Store type and serial number.
		/// </summary>
		public ArrayList Certificates;

		#region Properties

		/// <summary>
		/// Certificate store type
		/// </summary>
		public LDAPSStore Store { get; set; }
		#endregion	// Properties



	}

}
