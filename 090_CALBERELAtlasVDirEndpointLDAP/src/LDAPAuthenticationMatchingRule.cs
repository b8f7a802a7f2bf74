using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

// ReSharper disable once CheckNamespace
namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	///   <para>Converts vdir authentication types to and from strings.</para>
	/// </summary>
	/// <seealso cref="AuthenticationMatchingRuleResult" />
	public static class AuthenticationMatchingRuleIdentifierConverter
	{
		/// <summary>
		/// The enum member name is the stored form. FromString must recognize the same spelling, so
		/// renaming an enum member breaks saved configurations.
		/// </summary>
		public static string ToString( eAuthenticationMatchingRuleIdentifier a_eId )
		{
			return a_eId.ToString();
		}

		/// <summary>
		/// Only ActiveDirectory, XPhoneServer and All are recognized. Null, empty or any other text
		/// gives None. For example, "activedirectory" gives None because String.Compare here is
		/// case-sensitive.
		/// </summary>
		public static eAuthenticationMatchingRuleIdentifier FromString( string a_sId )
		{
			if ( a_sId == null )
			{
				return eAuthenticationMatchingRuleIdentifier.None;
			}
			
			if ( a_sId.Length < 1 )
			{
				return eAuthenticationMatchingRuleIdentifier.None;
			}

			// Each candidate is compared in turn. A combined value other than All, written by
			// ToString as a comma-separated list, does not round-trip and is read back as None.
			var eId = eAuthenticationMatchingRuleIdentifier.ActiveDirectory;
			var iCmp = String.Compare(eId.ToString() , a_sId);
			if ( iCmp == 0 )
			{
				return eId;
			}

			eId = eAuthenticationMatchingRuleIdentifier.XPhoneServer;
			iCmp = String.Compare( eId.ToString() , a_sId );
			if( iCmp == 0 )
			{
				return eId;
			}

			eId = eAuthenticationMatchingRuleIdentifier.All;
			iCmp = String.Compare( eId.ToString() , a_sId );
			if( iCmp == 0 )
			{
				return eId;
			}

			return eAuthenticationMatchingRuleIdentifier.None;
		}
	}

	/// <summary>
	/// 	 <para>
	///     Represents the result of a LDAP authentication matching rule.
	///   </para>
	/// </summary>
	/// <seealso cref="AuthenticationMatchingRuleIdentifierConverter" />
	public class AuthenticationMatchingRuleResult
	{
		/// <summary>
		///   <para>The value of the authentication attribute.</para>
		/// </summary>
		public string Value;

		/// <summary>
		///   <para>Gets the matching rule ID.</para>
		/// </summary>
		/// <returns>The matching rule ID.</returns>
		public eMatchingRuleIdentifier GetMatchingRuleId()
		{
			// Fixed value, whatever is in Value.
			return eMatchingRuleIdentifier.Authentication;
		}

		public AuthenticationMatchingRuleResult()
		{
			
		}

		public AuthenticationMatchingRuleResult( string a_value )
		{
			Value = a_value;
		}
	}

	/// <summary>
	///   <para>Represents a LDAP authentication matching rule configuration.</para>
	/// </summary>
	/// <remarks>
	///   <para>
	/// A valid matching rule configuration typically contains an identifier
  /// for the type of authentication matching rule and some parameters. It is
  /// passed as xml element during instantiation.
	///   </para>
	/// </remarks>
	[Serializable]
	public class LDAPMatchingRuleConfig
	{
		/// <summary>
		/// These names are the XML element names of the saved configuration. Changing one means
		/// existing files no longer load that setting.
		/// </summary>
		public const string XmlRoot				 = "LDAPMatchingRule";
		public const string AuthMethod		 = "AuthMethod";
		public const string AuthAdAttr		 = "AuthAdAttr";
		public const string AuthXpAttr		 = "AuthXpAttr";
		public const string AuthEnableCache	= "AuthEnableCache";
		public const string AuthCacheTimeout = "AuthCacheTimeout";
		public const string AuthEnable			 = "AuthEnable";
		/// <summary>
		/// AuthWarningAccepted is never written by CreateConfigXml and never read by CreateFromXml.
		/// Acceptance therefore starts false after every load.
		/// </summary>
		public const string AuthWarningAccepted = "AuthWarningAccepted";

		private eAuthenticationMatchingRuleIdentifier m_authenticationMethod;
		private string m_xpAuthenticationAttr;
		private string m_adAuthenticationAttr;
		private int m_authenticationCacheTimeout;
		private bool m_enableAuthenticationCache;
		private bool m_enableAuthentication;
		private bool m_securityWarningAccepted;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LDAPMatchingRuleConfig()
		{
			init();
		}

		/// <summary>
		/// init.
		/// </summary>
		private int init()
		{
			m_authenticationMethod	= eAuthenticationMatchingRuleIdentifier.None;
			// Default cache timeout is 480. The unit is not stated here.
			m_authenticationCacheTimeout	= 480;
			m_enableAuthenticationCache		= false;
			m_xpAuthenticationAttr				= String.Empty;
			m_adAuthenticationAttr				= String.Empty;
			m_enableAuthentication				= false;
			m_securityWarningAccepted = false;

			return 0;
		}

		public bool EnableAuthentication
		{
			get { return m_enableAuthentication; }
			set { m_enableAuthentication = value; }
		}
		public eAuthenticationMatchingRuleIdentifier AuthenticationMethod
		{
			get { return m_authenticationMethod; }
			set { m_authenticationMethod = value; }
		}
		public string XpAuthenticationAttr
		{
			get { return m_xpAuthenticationAttr; }
			set { m_xpAuthenticationAttr = value; }
		}
		public string ADAuthenticationAttr
		{
			get { return m_adAuthenticationAttr; }
			set { m_adAuthenticationAttr = value; }
		}
		public int AuthenticationCacheTimeout
		{
			get { return m_authenticationCacheTimeout; }
			set { m_authenticationCacheTimeout = value; }
		}
		public bool EnableAuthenticationCache
		{
			get { return m_enableAuthenticationCache; }
			set { m_enableAuthenticationCache = value; }
		}
		public bool SecurityWarningAccepted
		{
			get { return m_securityWarningAccepted; }
			set { m_securityWarningAccepted = value; }
		}

		/// <summary>
		/// Check if configuration is valid
		/// </summary>
		/// <returns><c>True</c> when configuration is valid. Otherwise <c>false</c>. </returns>
		public bool IsAuthenticationConfigValid()
		{
			// Every check must pass. A configuration that was not accepted, not enabled, or has
			// method None is never valid.
			if ( !m_securityWarningAccepted )
			{
				return false;
			}

			if ( !m_enableAuthentication )
			{
				return false;
			}

			if ( m_authenticationMethod == eAuthenticationMatchingRuleIdentifier.None )
			{
				return false;
			}

			// The method is tested as flags. All satisfies both branches only if it includes both
			// flag bits, and then both attribute names are needed.
			if (( m_authenticationMethod & eAuthenticationMatchingRuleIdentifier.ActiveDirectory ) != 0 )
			{
				if ( String.IsNullOrEmpty( m_adAuthenticationAttr ) )
				{
					return false;
				}
			}

			if (( m_authenticationMethod & eAuthenticationMatchingRuleIdentifier.XPhoneServer ) != 0 )
			{
				if ( String.IsNullOrEmpty( m_xpAuthenticationAttr ) )
				{
					return false;
				}
			}

			// The timeout must be positive only when the cache is on. With the cache off, 0 or a
			// negative value is accepted.
			if ( m_enableAuthenticationCache && m_authenticationCacheTimeout <= 0 )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Check if security message has to be confirmed.
		/// </summary>
		/// <returns><c>True</c>when security message hasn't been confirmed. Otherwise <c>False</c>.</returns>
		public bool IsAuthenticationConfirmationMissing()
		{
			// This reports true only when authentication is enabled, a method is set and
			// acceptance is missing.
			if ( !m_enableAuthentication )
			{
				return false;
			}

			if ( m_authenticationMethod == eAuthenticationMatchingRuleIdentifier.None )
			{
				return false;
			}

			if ( !m_securityWarningAccepted )
			{
				return true;
			}

			return false;
		}
		
		public LDAPMatchingRuleConfig Clone()
		{
			// Copies every field, including the acceptance flag, so the clone can differ from a
			// fresh load of the same XML.
			return new LDAPMatchingRuleConfig
						 {
							 EnableAuthentication = m_enableAuthentication,
							 m_authenticationMethod = m_authenticationMethod,
							 m_xpAuthenticationAttr = m_xpAuthenticationAttr,
							 m_adAuthenticationAttr = m_adAuthenticationAttr,
							 m_authenticationCacheTimeout	= m_authenticationCacheTimeout,
							 m_enableAuthenticationCache = m_enableAuthenticationCache,
							 m_securityWarningAccepted = m_securityWarningAccepted,
						 };
		}

		/// <summary>
		/// Creates an xml element filled with the matching rule config.
		/// </summary>
		/// <returns>The filled xml element.</returns>
		public XElement CreateConfigXml()
		{
			var eRoot = new XElement( XmlRoot );
			// The method is saved by name through the converter so that FromString can read it
			// back.
			eRoot.Add( new XElement( AuthMethod, AuthenticationMatchingRuleIdentifierConverter.ToString( m_authenticationMethod )) );
			eRoot.Add( new XElement( AuthAdAttr, m_adAuthenticationAttr) );
			eRoot.Add( new XElement( AuthXpAttr, m_xpAuthenticationAttr ) );
			eRoot.Add( new XElement( AuthEnableCache, m_enableAuthenticationCache ) );
			eRoot.Add( new XElement( AuthCacheTimeout, m_authenticationCacheTimeout ) );
			eRoot.Add( new XElement( AuthEnable, m_enableAuthentication ) );

			return eRoot;
		}

		/// <summary>
		/// Creates an LDAP authentication matching rule config object
		/// from an xml element.
		/// </summary>
		/// <param name="a_xmlConfig">An xml element with the matching rule config.</param>
		/// <returns>An LDAP authentication matching rule config object.</returns>
		public static LDAPMatchingRuleConfig CreateFromXml( XElement a_xmlConfig )
		{
			// Returns null for any other root name, rather than throwing. A null a_xmlConfig
			// throws.
			if ( a_xmlConfig.Name != XmlRoot )
			{
				return null;
			}

			LDAPMatchingRuleConfig cConfig = new LDAPMatchingRuleConfig();
			// Acceptance is never restored from XML, so a loaded configuration fails
			// IsAuthenticationConfigValid until it is accepted again.
			cConfig.SecurityWarningAccepted = false;

			// A missing element keeps the default from the constructor.
			XElement xAttr = a_xmlConfig.Element( AuthMethod );
			if ( xAttr != null )
			{
				cConfig.AuthenticationMethod = AuthenticationMatchingRuleIdentifierConverter.FromString( xAttr.Value );
			}

			xAttr = a_xmlConfig.Element( AuthAdAttr );
			if ( xAttr != null )
			{
				cConfig.ADAuthenticationAttr = xAttr.Value;
			}

			xAttr = a_xmlConfig.Element( AuthXpAttr );
			if ( xAttr != null )
			{
				cConfig.XpAuthenticationAttr = xAttr.Value;
			}

			xAttr = a_xmlConfig.Element( AuthEnableCache );
			if ( xAttr != null )
			{
				// Text that is not a Boolean, such as "yes", makes Convert.ToBoolean throw a
				// FormatException.
				cConfig.EnableAuthenticationCache = Convert.ToBoolean( xAttr.Value );
			}

			xAttr = a_xmlConfig.Element( AuthCacheTimeout );
			if ( xAttr != null )
			{
				// Text that is not a number, or is out of Int32 range, makes Convert.ToInt32
				// throw.
				cConfig.AuthenticationCacheTimeout = Convert.ToInt32( xAttr.Value );
			}

			xAttr = a_xmlConfig.Element( AuthEnable );
			if ( xAttr != null )
			{
				cConfig.EnableAuthentication = Convert.ToBoolean( xAttr.Value );
			}
			
			return cConfig;
		}
	}
}
