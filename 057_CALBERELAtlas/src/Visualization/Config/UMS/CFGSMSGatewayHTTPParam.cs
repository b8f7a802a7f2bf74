using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Parametrierung eines SMS Gateways vom Typ 'HTTP'
	/// </summary>
	[DataContract]
	public class CFGSMSGatewayHTTPParam
		: CFGSMSGatewayParam
	{
		#region enums etc.

		/// <summary>
		/// These names are the field names, and AddChangeListener passes them as the fields an
		/// editor may change, so renaming a field without its constant breaks change tracking.
		/// </summary>
		public const string ParamURL								= "m_url";
		public const string ParamBody								= "m_body";
		public const string ParamPositivResponse					= "m_positivResponse";
		public const string ParamNegativResponse					= "m_negativResponse";
		public const string ParamAccountName						= "m_accountName";
		public const string ParamPasswort							= "m_passwort";
		public const string ParamUseProxy							= "m_useProxy";
		public const string ParamProxyServer						= "m_proxyServer";
		public const string ParamPort								= "m_port";
		public const string ParamDomain								= "m_domain";
		public const string ParamDomainUserAccount					= "m_domainUserAccount";
		/// <summary>
		/// The constant is named ParamDomainPasswort but holds the name of m_domainUserPasswort;
		/// keep both in step when renaming.
		/// </summary>
		public const string ParamDomainPasswort						= "m_domainUserPasswort";

		#endregion //enums etc.

		#region member

		/// <summary>
		/// The DataMember fields are serialized under their field names, so renaming one changes
		/// the data contract seen by the other side.
		/// </summary>
		[DataMember]
		private string													m_url;
		[DataMember]
		private string													m_body;
		[DataMember]
		private string													m_positivResponse;
		[DataMember]
		private string													m_negativResponse;
		[DataMember]
		private string													m_accountName;
		[DataMember]
		private string													m_passwort;
		[DataMember]
		private bool													m_useProxy;
		[DataMember]
		private string													m_proxyServer;
		[DataMember]
		private int														m_port;
		[DataMember]
		private string													m_domain;
		[DataMember]
		private string													m_domainUserAccount;
		[DataMember]
		private string													m_domainUserPasswort;

		#endregion //member

		#region c'tors/d'tor

		/// <summary>
		/// Konstruktor
		/// </summary>
		/// <param name="a_guid">Guid des Gateways</param>
		public CFGSMSGatewayHTTPParam(ATGuid a_guid, System.DateTime a_modifyTimeStamp)
			:base(a_guid, a_modifyTimeStamp)
		{
		}

		#endregion //c'tors/d'tor

		#region public interface
		/// <summary>
		/// URL o.ä. zum Aufbau eines HTTP-SMS-Request
		/// </summary>
		public string URL {
			get {
				return m_url;
			}
			set {
				m_url = value;
			}
		}

		/// <summary>
		/// Ergänzungen zur URL
		/// </summary>
		public string Body
		{
			get
			{
				return m_body;
			}
			set
			{
				m_body = value;
			}
		}
		/// <summary>
		/// Positive Erfolgsmeldung vom SMS-Dienstleister
		/// </summary>
		public string PositivResponse
		{
			get
			{
				return m_positivResponse;
			}
			set
			{
				m_positivResponse = value;
			}
		}
		/// <summary>
		/// Negative Erfolgsmeldung vom SMS-Dienstleister
		/// </summary>
		public string NegativResponse
		{
			get
			{
				return m_negativResponse;
			}
			set
			{
				m_negativResponse = value;
			}
		}
		/// <summary>
		/// Kundenkonto beim SMS-Dienstleister
		/// </summary>
		public string AccountName
		{
			get
			{
				return m_accountName;
			}
			set
			{
				m_accountName = value;
			}
		}
		/// <summary>
		/// Passwort für Kundenkonto beim SMS-Dienstleister
		/// </summary>
		public string Passwort
		{
			get
			{
				return m_passwort;
			}
			set
			{
				m_passwort = value;
			}
		}
		/// <summary>
		/// Hinweis, ob Proxy-Server verwendet wird
		/// </summary>
		public bool UseProxy
		{
			get
			{
				return m_useProxy;
			}
			set
			{
				m_useProxy = value;
			}
		}
		/// <summary>
		/// Proxy-Server für für HTTP-Request
		/// </summary>
		public string ProxyServer
		{
			get
			{
				return m_proxyServer;
			}
			set
			{
				m_proxyServer = value;
			}
		}
		/// <summary>
		/// Port für für HTTP-Request
		/// </summary>
		public int Port
		{
			get
			{
				return m_port;
			}
			set
			{
				m_port = value;
			}
		}
		/// <summary>
		/// Domäne für Proxy-Server
		/// </summary>
		public string Domain
		{
			get
			{
				return m_domain;
			}
			set
			{
				m_domain = value;
			}
		}
		/// <summary>
		/// User für Proxy-Server
		/// </summary>
		public string DomainUserAccount
		{
			get
			{
				return m_domainUserAccount;
			}
			set
			{
				m_domainUserAccount = value;
			}
		}
		/// <summary>
		/// Passwort für User für Proxy-Server
		/// </summary>
		public string DomainUserPasswort
		{
			get
			{
				return m_domainUserPasswort;
			}
			set
			{
				m_domainUserPasswort = value;
			}
		}
		#endregion //public interface

		/// <summary>
		/// Hinzufügen der Listener für diese Parameterklasse
		/// </summary>
		new public void AddChangeListener()
		{
			// The listener lists every editable field of this class plus the inherited gateway
			// name and ExtendedSettings, which is a property rather than a field.
			base.AddChangeListener(new ATVisualParamChangeListener("CFGSMSGatewayHTTPParam",
				new string[] {ParamAccountName, ParamBody, ParamDomain, ParamDomainPasswort, 
                ParamDomainUserAccount, ParamGatewayName, ParamNegativResponse, ParamPasswort,
                ParamPort, ParamPositivResponse, ParamProxyServer, ParamURL, ParamUseProxy,
                "ExtendedSettings"}));
		}
	}
}
