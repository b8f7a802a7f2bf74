using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Endpoint.LDAP.SSL;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Ldap admin interface declaration
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
	[ATContract(typeof(IVDEndpointAdminConfigLDAP))]
	[ServiceKnownType(typeof(LDAPIPRestrictionConfig))]
	[ServiceKnownType(typeof(LDAPIPRestrictionConfig.IPEntry))]

	[ServiceKnownType(typeof(System.Collections.Hashtable))]
	[ServiceKnownType(typeof(System.Collections.ArrayList))]
	[ServiceKnownType(typeof(System.Version))]

	[ServiceKnownType(typeof(LDAPIPBindingConfig))]
	[ServiceKnownType(typeof(LDAPIPBindingConfig.BindingEntry))]
	[ServiceKnownType(typeof(System.Net.IPAddress))]

	[ServiceKnownType(typeof(LDAPSearchConfig))]
	[ServiceKnownType(typeof(LDAPSearchConfig.ePublicAdapterContactSearchType))]

	[ServiceKnownType(typeof(LDAPMatchingRuleConfig))]
	[ServiceKnownType(typeof(eAuthenticationMatchingRuleIdentifier))]

	[ServiceKnownType(typeof(LDAPSStore))]
	[ServiceKnownType(typeof(LdapSpecializedUIConfig))]
	[ServiceKnownType(typeof(LdapActionAllowedUIType))]

	[ATWcfShieldExceptions(true, true)]
	public interface IVDEndpointAdminConfigLDAP
	{

		#region Operation Contracts

		/// <summary>
		/// Init interface client
		/// </summary>
		/// <param name="a_vdGuid">Ddi's guid</param>
		/// <param name="a_adapterGuid">Ddi's datasource guid</param>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.Init")]
		void Init(ATGuid a_vdGuid, ATGuid a_adapterGuid);


		#region IPBindings

		/// <summary>
		/// LDAP authentication user
		/// </summary>
		string User {[OperationContract(Name = "IVDEndpointAdminConfigLDAP.User.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.User.set")] set; }

		/// <summary>
		/// LDAP authentication password
		/// </summary>
		string Password { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.Password.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.Password.set")] set; }

		/// <summary>
		/// LDAP auth types bitmask
		/// </summary>
		uint AuthTypes { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.AuthTypes.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.AuthTypes.set")] set; }

		/// <summary>
		/// Get/Set current IP restriction config
		/// </summary>
		/// <value>Config as object</value>
		/// <returns>Config as object</returns>
		LDAPIPRestrictionConfig IPRestrictionConfig { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.IPRestrictionConfig.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.IPRestrictionConfig.set")] set; }

		/// <summary>
		/// Get the list of bound addresses
		/// </summary>
		/// <returns>List of bound sockets</returns>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.GetIpList")]
		System.Collections.ArrayList GetIpList();

		/// <summary>
		/// Get/Set current IP binding config
		/// </summary>
		/// <value>Config as object</value>
		/// <returns>Config as object</returns>
		LDAPIPBindingConfig BindingConfig { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.BindingConfig.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.BindingConfig.set")] set; }

		#endregion // IPBindings


		#region Search

		/// <summary>
		/// Get/Set current search config
		/// </summary>
		/// <value>Config as object</value>
		/// <returns>Config as object</returns>
		LDAPSearchConfig SearchConfig { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.SearchConfig.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.SearchConfig.set")] set; }


		/// <summary>
		/// Is this the primary endpoint?
		/// </summary>
		/// <value>True if it is flagged as primary endpoint</value>
		/// <returns>True if it is flagged as primary endpoint</returns>
		bool IsPrimaryEndpoint { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.IsPrimaryEndpoint.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.IsPrimaryEndpoint.set")] set; }

		#endregion // Search

		#region MatchingRules

		/// <summary>
		/// Get/Set current matching rule config
		/// </summary>
		/// <value>Config as object</value>
		/// <returns>Config as object</returns>
		LDAPMatchingRuleConfig MatchingRuleConfig { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.MatchingRuleConfig.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.MatchingRuleConfig.set")] set; }

		/// <summary>
		/// Get LDAP attributes for a given user rule identifier
		/// </summary>
		/// <param name="a_what">Identifier for user attribute set</param>
		/// <returns>Attributes as ArrayList</returns>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.GetUserClassAttributes")]
		System.Collections.ArrayList GetUserClassAttributes(eAuthenticationMatchingRuleIdentifier a_what);
		#endregion // MatchingRules

		#region SSL

		/// <summary>
		/// Flag for using default SSL certificate
		/// </summary>
		bool SSL_UseDefaultCertificate { [OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_UseDefaultCertificate.get")] get; [OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_UseDefaultCertificate.set")] set; }

		/// <summary>
		/// Select the SSL certificate from the given store
		/// </summary>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_SelectCertificate")]
		bool SSL_SelectCertificate(LDAPSStore a_store, string a_cert);

		/// <summary>
		/// Get the default SSL certificate
		/// </summary>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_GetDefaultCertificate")]
		string SSL_GetDefaultCertificate();

		/// <summary>
		/// Get the certificates of the given store
		/// </summary>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_GetCertificates")]
		LDAPSCertificateList SSL_GetCertificates(LDAPSStore a_store);

		/// <summary>
		/// Get the selected SSL certificate
		/// </summary>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_GetSelectedCertificate")]
		LDAPSCertificateExport SSL_GetSelectedCertificate();

		/// <summary>
		/// Get the certificate with the given serial number from the given store
		/// </summary>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.SSL_GetCertificateExport")]
		LDAPSCertificateExport SSL_GetCertificateExport(LDAPSStore a_store, string a_serial);
		#endregion // SSL

		/// <summary>
		/// Verify current configuration of the Endpoint
		/// </summary>
		/// <exception cref="CALBEREL.Atlas.VDir.Endpoint.LDAP.VDLdapInvalidConfigException">Thrown if configuration is invalid</exception>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.CheckConfig")]
		void CheckConfig();

		/// <summary>
		/// Get config for optional specialized admin UI
		/// </summary>
		/// <returns>Config </returns>
		[OperationContract(Name = "IVDEndpointAdminConfigLDAP.GetAllowedUIConfig")]
		LdapSpecializedUIConfig GetAllowedUIConfig();

		#endregion Operation Contracts
	}
}
