using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Serializable class for LDAP search configuration.
	/// </summary>
	[Serializable]
	public class LDAPSearchConfig : ISerializable, ICloneable
	{
		#region Enums

		/// <summary>
		/// Defines when the public adapter will be used for a contact search
		/// </summary>
		public enum ePublicAdapterContactSearchType : byte
		{
			/// <summary>
			/// Always include public adapter.
			/// </summary>
			Always = 0,

			/// <summary>
			/// Never include public adapter.
			/// </summary>
			Never = 1,

			/// <summary>
			/// Include public adapter only if there are data points in the search request.
			/// </summary>
			OnlyForSearchRequestWithPoints = 2,
		}
		#endregion	// Enums


		#region Properties

		/// <summary>
		/// Version of this class (used for serialization)
		/// </summary>
		public Version ClassVersion { get; private set; }

		/// <summary>
		/// Is prioritizing of contacts allowed?
		/// </summary>
		public bool IncludePriority { get; set; }

		/// <summary>
		/// Use public adapter for a call number search (in cases where we do not have an GUID, connection type and so on
		/// </summary>
		public bool PublicAdapterUseForCallNumberSearch { get; set; }

		/// <summary>
		/// When to use public adapter for a contact search
		/// </summary>
		public ePublicAdapterContactSearchType PublicAdapterContactSearchType { get; set; }
		#endregion	// Properties

		#region Constructor, init

		/// <summary>
		/// Create a new <see cref="LDAPSearchConfig"/> instance with default values
		/// </summary>
		public LDAPSearchConfig()
		{
			// The defaults allow priority, public adapter use for call number search, and public
			// adapter only for requests with points.
			InitDefaults();
		}


		/// <summary>
		/// Create a new <see cref="LDAPSearchConfig"/> with given values
		/// </summary>
		/// <param name="a_includePriority">Is prioritizing of contacts allowed?</param>
		/// <param name="a_publicAdapterUseForCallNumberSearch">Use public adapter for a call number search (in cases where we do not have an GUID, connection type and so on</param>
		/// <param name="a_publicAdapterContactSearchType">When to use public adapter for a contact search</param>
		public LDAPSearchConfig(bool a_includePriority, bool a_publicAdapterUseForCallNumberSearch,
								ePublicAdapterContactSearchType a_publicAdapterContactSearchType)
		{
			// This constructor skips InitDefaults, so ClassVersion stays null here and in anything
			// cloned from it.
			IncludePriority = a_includePriority;
			PublicAdapterUseForCallNumberSearch = a_publicAdapterUseForCallNumberSearch;
			PublicAdapterContactSearchType = a_publicAdapterContactSearchType;
		}


		/// <summary>
		/// Init class members with default values
		/// </summary>
		private void InitDefaults()
		{
			ClassVersion = new Version(1, 0, 0);

			IncludePriority = true;
			PublicAdapterUseForCallNumberSearch = true;
			PublicAdapterContactSearchType = ePublicAdapterContactSearchType.OnlyForSearchRequestWithPoints;
		}
		#endregion	// Constructor, init

		#region Overrides

		/// <summary>
		/// Is equal to a given object?
		/// </summary>
		/// <param name="obj">Object to compare</param>
		/// <returns>TRUE, if this is equal to the object passed in parameter 'obj' otherwise FALSE</returns>
		public override bool Equals(object obj)
		{
			LDAPSearchConfig other = obj as LDAPSearchConfig;

			if (other == null)
			{
				return false;
			}

			// All three settings must match; ClassVersion does not take part in equality.
			if (IncludePriority.Equals(other.IncludePriority))
			{
				if (PublicAdapterContactSearchType.Equals(other.PublicAdapterContactSearchType))
				{
					return PublicAdapterUseForCallNumberSearch.Equals(other.PublicAdapterUseForCallNumberSearch);
				}

				return false;
			}

			return false;
		}


		/// <summary>
		/// Get hashcode for current object.
		/// </summary>
		/// <remarks>Needed for comparing objects inside collections.</remarks>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The hash text joins the three values in a fixed order, e.g.
			// "TrueTrueOnlyForSearchRequestWithPoints".
			return string.Format("{0}{1}{2}", IncludePriority, PublicAdapterUseForCallNumberSearch, PublicAdapterContactSearchType).GetHashCode();
		}
		#endregion // Overrides

		#region Serialization

		/// <summary>
		/// Deserializes a <see cref="LDAPSearchConfig"/> object.
		/// </summary>
		/// <param name="info">Data to set</param>
		/// <param name="context">Streaming context</param>
		public LDAPSearchConfig(SerializationInfo info, StreamingContext context)
		{
			try
			{
				// These key strings are stored in serialized data; renaming one makes older data
				// load as defaults.
				ClassVersion = (Version)info.GetValue("Version", typeof(Version));
				IncludePriority = info.GetBoolean("IncludePriority");
				// The enum is read back as a byte, matching its byte underlying type.
				PublicAdapterContactSearchType = (ePublicAdapterContactSearchType)info.GetByte("PublicAdapterContactSearchType");
				PublicAdapterUseForCallNumberSearch = info.GetBoolean("PublicAdapterUseForCallNumberSearch");
			}
			catch (Exception)
			{
				// Any missing or mistyped key resets every setting to defaults.
				InitDefaults();
			}
		}

		/// <summary>
		/// Serializes a <see cref="LDAPSearchConfig"/> object.
		/// </summary>
		/// <param name="info">Data</param>
		/// <param name="context">Streaming context</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Exceptions are swallowed, so a failed write is silent.
			try
			{
				info.AddValue("Version", ClassVersion);
				info.AddValue("IncludePriority", IncludePriority);
				info.AddValue("PublicAdapterContactSearchType", PublicAdapterContactSearchType);
				info.AddValue("PublicAdapterUseForCallNumberSearch", PublicAdapterUseForCallNumberSearch);
			}
			catch (Exception)
			{
			}
		}
		#endregion // Serialization

		#region ICloneable Berechnung

		/// <summary>
		/// Creates a new <see cref="LDAPSearchConfig"/> object that is a deep copy of the current instance.
		/// </summary>
		/// <returns>A new <see cref="LDAPSearchConfig"/> object that is a copy of this instance.</returns>
		public object Clone()
		{
			// The object initializer runs after the default constructor, so ClassVersion keeps its
			// default value.
			LDAPSearchConfig newObj = new LDAPSearchConfig
			{
				IncludePriority = IncludePriority,
				PublicAdapterContactSearchType = PublicAdapterContactSearchType,
				PublicAdapterUseForCallNumberSearch = PublicAdapterUseForCallNumberSearch
			};

			return newObj;
		}
		#endregion	// ICloneable Berechnung

		#region Xml

		/// <summary>
		/// Root element of xml config
		/// </summary>
		public const string XML_CONFIG_ROOT = "LDAPSearchConfig";


		/// <summary>
		/// Create <see cref="XElement"/> from current object state
		/// </summary>
		/// <returns><see cref="XElement"/>> instance</returns>
		public XElement CreateConfigXml()
		{
			// ClassVersion is not written, so reading this XML always leaves the default version.
			XElement xmlConfig = new XElement(XML_CONFIG_ROOT);

			// IncludePriority
			xmlConfig.Add(new XElement("IncludePriority", IncludePriority));

			// PublicAdapterUseForCallNumberSearch
			xmlConfig.Add(new XElement("PublicAdapterUseForCallNumberSearch", PublicAdapterUseForCallNumberSearch));

			// PublicAdapterContactSearchType
			xmlConfig.Add(new XElement("PublicAdapterContactSearchType", PublicAdapterContactSearchType));

			return xmlConfig;
		}


		/// <summary>
		/// Create LDAPSearchConfig instance from given <see cref="XElement"/>
		/// </summary>
		/// <param name="a_xmlConfig">Input xml node for creation of config instance</param>
		/// <returns>LDAPSearchConfig instance created from xml node</returns>
		public static LDAPSearchConfig CreateFromXml(XElement a_xmlConfig)
		{
			// A wrong root element yields null rather than an exception.
			if (a_xmlConfig.Name != XML_CONFIG_ROOT)
			{
				return null;
			}

			LDAPSearchConfig newObject = new LDAPSearchConfig();

			//ClassVersion
			var xmlVersion = a_xmlConfig.Element("ClassVersion");
			if (xmlVersion != null)
			{
				newObject.ClassVersion = new Version(xmlVersion.Value);
			}

			//IncludePriority
			var xmlIncludePriority = a_xmlConfig.Element("IncludePriority");
			if (xmlIncludePriority != null)
			{
				// Only "True" or "False" in any case are accepted; other text throws.
				newObject.IncludePriority = Convert.ToBoolean(xmlIncludePriority.Value);
			}

			//PublicAdapterUseForCallNumberSearch
			var xmlPublicAdapterUseForCallNumberSearch = a_xmlConfig.Element("PublicAdapterUseForCallNumberSearch");
			if (xmlPublicAdapterUseForCallNumberSearch != null)
			{
				newObject.PublicAdapterUseForCallNumberSearch = Convert.ToBoolean(xmlPublicAdapterUseForCallNumberSearch.Value);
			}

			//PublicAdapterContactSearchType
			var xmlPublicAdapterContactSearchType = a_xmlConfig.Element("PublicAdapterContactSearchType");
			if (xmlPublicAdapterContactSearchType != null)
			{
				// Enum.Parse accepts the name written by CreateConfigXml or a numeric string; an
				// unknown name throws and is not caught.
				newObject.PublicAdapterContactSearchType =
						(ePublicAdapterContactSearchType)Enum.Parse(typeof(ePublicAdapterContactSearchType), xmlPublicAdapterContactSearchType.Value);
			}

			return newObject;
		}
		#endregion // Xml
	}
}
