using CALBEREL.Atlas.VDir.Endpoint.LDAP.SSL;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// String constants of the supported channel protocol types
	/// </summary>
	public static class ProtocolTypes
	{
		/// <summary>
		/// Undefined.
		/// </summary>
		public const string None = "Undefined";

		/// <summary>
		/// Undefined; used by the decorator.
		/// </summary>
		public const string Udef = "Undefined";

		/// <summary>
		/// Default interface: LDAP, used by the undecorated VDir.
		/// </summary>
		public const string Default = "LDAP";

		/// <summary>
		/// LDAP String.
		/// </summary>
		public const string Ldap = "LDAP";

		/// <summary>
		/// LDAPS String.
		/// </summary>
		public const string Ldaps = "LDAPS";


		/// <summary>
		/// Convert string to enum
		/// </summary>
		/// <param name="s_protocolType">Type as string</param>
		/// <returns>Type as enum</returns>
		public static LdapInterfaceType ToInterfaceType(string s_protocolType)
		{
			// Null maps to None instead of throwing.
			if (s_protocolType == null)
			{
				return LdapInterfaceType.None;
			}

			// The match is case-sensitive and culture-aware, so "ldap" maps to None.
			if (string.Compare(Ldap, s_protocolType) == 0)
			{
				return LdapInterfaceType.Ldap;
			}

			if (string.Compare(Ldaps, s_protocolType) == 0)
			{
				return LdapInterfaceType.Ldaps;
			}

			// Any other text, including "Undefined", maps to None.
			return LdapInterfaceType.None;
		}
	}
}
