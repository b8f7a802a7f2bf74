using Novell.Directory.Ldap.Asn1;


namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
	/// <summary>
	/// Depicts a common interface for response classes
	/// </summary>
	public interface IRfcResponse
	{
		/// <summary>
		/// Shared result fields of a directory protocol response: result code, matched DN, error
		/// message and referrals.
		/// </summary>
		Asn1Enumerated resultCode
		{
			get;
			set;
		}
		
		RfcLdapDN matchedDN
		{
			get;
			set;
		}
		
		RfcLdapString errorMessage
		{
			get;
			set;
		}
		
		RfcReferral referrals
		{
			get;
			set;
		}
	}
}
