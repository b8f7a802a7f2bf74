using System;
using System.Collections;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Ldap dynamic ui config
	/// </summary>
	[Serializable]	// <FXCop: BaseTypesShouldBeValid>
	public class LdapSpecializedUIConfig
	{
		#region Public members

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_DefaultTypesAndPorts">List of default types and startup ports</param>
		/// <param name="a_Manual">Documentation</param>
		/// <param name="a_AllowedUI">UI control</param>
		public LdapSpecializedUIConfig(Hashtable a_DefaultTypesAndPorts, string a_Manual, LdapActionAllowedUIType a_AllowedUI)
		{
			// The Hashtable is stored as passed, so later changes by the caller show through this
			// object.
			DefaultTypesAndPorts = a_DefaultTypesAndPorts;
			Manual = a_Manual;
			AllowedUI = a_AllowedUI;
		}
		#endregion


		#region Properties

		/// <summary>
		/// List of default types and startup ports
		/// </summary>
		public Hashtable DefaultTypesAndPorts { get; private set; }

		/// <summary>
		/// Documentation
		/// </summary>
		public string Manual { get; private set; }

		/// <summary>
		/// UI control
		/// </summary>
		public LdapActionAllowedUIType AllowedUI { get; private set; }

		/// <summary>
		/// Maximum allowed value
		/// </summary>
		public int MaxSizeLimit { get; set; }
		#endregion


		#region Public methods

		/// <summary>
		/// Show that ui action is allowed
		/// </summary>
		/// <param name="a_allowed">'Measure' to test</param>
		/// <returns></returns>
		public bool IsSet(LdapActionAllowedUIType a_allowed)
		{
			// True when any flag in a_allowed is set in AllowedUI, not only when all of them are;
			// a zero argument always gives false.
			return ((AllowedUI & a_allowed) == 0) ? false : true;
		}
		#endregion
		#endregion
	}
}
