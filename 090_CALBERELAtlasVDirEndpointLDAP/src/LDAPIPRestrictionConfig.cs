using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Endpoint.LDAP
{
	/// <summary>
	/// Serializable class for the LDAP IP restriction configuration.
	/// </summary>
	[Serializable]
	public class LDAPIPRestrictionConfig : ISerializable, ICloneable
	{
		#region Members

		// Keys for serialization
		private const string KeyVersion = "KeyVersion";
		/// <summary>
		/// These key strings are stored in serialized data; renaming one makes older data fall back
		/// to defaults on load.
		/// </summary>
		private const string KeyIsRestriction = "KeyIsRestriction";
		private const string KeyRestrictionList = "KeyRestrictionList";

		/// <summary>
		/// Root element of xml config
		/// </summary>
		public const string XML_CONFIG_ROOT = "IPRestrictions";
		#endregion	// Members

		#region Properties

		/// <summary>
		/// Version of this class (used for serialization)
		/// </summary>
		public Version ClassVersion { get; private set; }

		/// <summary>
		/// Is IP restriction active?
		/// </summary>
		public bool IsRestriction { get; set; }

		/// <summary>
		/// List of IP restriction entries (<see cref="LDAPIPRestrictionConfig.IPEntry"/>)
		/// </summary>
		public ArrayList RestrictionList { get; set; }
		#endregion	// Properties

		#region Constructor, init

		/// <summary>
		/// Create a new <see cref="LDAPIPRestrictionConfig"/> instance with default values
		/// </summary>
		public LDAPIPRestrictionConfig()
		{
			// The list starts empty, so XML loading and Clone can append to it without a null
			// check.
			InitDefaults();
		}


		/// <summary>
		/// Init variables with default values
		/// </summary>
		private void InitDefaults()
		{
			ClassVersion = new Version(1, 0, 0);
			IsRestriction = false;
			RestrictionList = new ArrayList();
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
			LDAPIPRestrictionConfig ipRestrictionConfig = obj as LDAPIPRestrictionConfig;

			// A null or an object of another type, including a subclass cast failure, is never
			// equal.
			if (ipRestrictionConfig == null)
			{
				return false;
			}

			if (IsRestriction != ipRestrictionConfig.IsRestriction)
			{
				return false;
			}

			//both null, so they are equal
			if ((ipRestrictionConfig.RestrictionList == null) && (RestrictionList == null))
			{
				// Both lists null counts as equal even though GetHashCode would throw on a null
				// list.
				return true;
			}

			//one null, so they are not equal
			if ((ipRestrictionConfig.RestrictionList != null) && (RestrictionList != null))
			{
				// check if count and list is equal
				if (RestrictionList.Count != ipRestrictionConfig.RestrictionList.Count)
				{
					return false;
				}
				// Order matters: the same entries in a different order compare as not equal.
				for (int i = 0; i < RestrictionList.Count; i++)
				{
					// Entries are compared with IPEntry.Equals, so a non-IPEntry element in the
					// list is compared by its own Equals.
					if (RestrictionList[i].Equals(ipRestrictionConfig.RestrictionList[i]) == false)
					{
						return false;
					}
				}
			}
			else
			{
				//one is null --> not equal
				return false;
			}

			return true;
		}


		/// <summary>
		/// Get hashcode for current object.
		/// </summary>
		/// <remarks>Needed for comparing objects inside collections.</remarks>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// The hash concatenates the flag and every address as text, matching what Equals
			// compares, so equal configs hash alike.
			StringBuilder id = new StringBuilder();

			id.Append(IsRestriction);

			// Throws if RestrictionList is null or holds anything other than IPEntry.
			foreach (IPEntry entry in RestrictionList)
			{
				id.Append(entry.IP1);
				id.Append(entry.IP2);
			}

			return id.ToString().GetHashCode();
		}
		#endregion // Overrides

		#region Serialization

		/// <summary>
		/// Deserializes a <see cref="LDAPIPRestrictionConfig"/> object.
		/// </summary>
		/// <param name="info">Data to set</param>
		/// <param name="context">Streaming context</param>
		public LDAPIPRestrictionConfig(SerializationInfo info, StreamingContext context)
		{
			// Any missing key or wrong type resets the whole object to defaults instead of failing
			// deserialization.
			try
			{
				ClassVersion = (Version)info.GetValue(KeyVersion, typeof(Version));
				IsRestriction = info.GetBoolean(KeyIsRestriction);
				RestrictionList = (ArrayList)info.GetValue(KeyRestrictionList, typeof(ArrayList));
			}
			catch (Exception)
			{
				// Values already read before the failure are overwritten, so a partial load never
				// survives.
				InitDefaults();
			}
		}

		/// <summary>
		/// Serializes a <see cref="LDAPIPRestrictionConfig"/> object.
		/// </summary>
		/// <param name="info">Data</param>
		/// <param name="context">Streaming context</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Exceptions are swallowed, so a failed write leaves an incomplete SerializationInfo
			// without any error.
			try
			{
				info.AddValue(KeyVersion, ClassVersion);
				info.AddValue(KeyRestrictionList, RestrictionList);
				info.AddValue(KeyIsRestriction, IsRestriction);
			}
			catch (Exception)
			{
			}
		}
		#endregion // Serialization

		#region ICloneable Berechnung

		/// <summary>
		/// Creates a new <see cref="LDAPIPRestrictionConfig"/> object that is a deep copy of the current instance.
		/// </summary>
		/// <returns>A new <see cref="LDAPIPRestrictionConfig"/> object that is a copy of this instance.</returns>
		public object Clone()
		{
			// The copy keeps the default ClassVersion rather than the source's version.
			LDAPIPRestrictionConfig newObj = new LDAPIPRestrictionConfig();

			newObj.IsRestriction = IsRestriction;

			// Each entry is cloned so the copy shares no IPAddress objects with the original; a
			// null list throws here.
			foreach (IPEntry entry in RestrictionList)
			{
				newObj.RestrictionList.Add(entry.Clone());
			}

			return newObj;
		}
		#endregion	// ICloneable Berechnung

		#region Xml

		/// <summary>
		/// Create <see cref="XElement"/> from current object state
		/// </summary>
		/// <returns><see cref="XElement"/>> instance</returns>
		public XElement CreateConfigXml()
		{
			XElement xmlConfig = new XElement(XML_CONFIG_ROOT);

			// Version
			xmlConfig.Add(new XElement("ClassVersion", ClassVersion));

			// bIsRestricted
			xmlConfig.Add(new XElement("Restricted", IsRestriction));

			// RestrictionList
			if (RestrictionList != null)
			{
				// A null list writes no entries, and reading it back yields an empty list, not
				// null.
				foreach (IPEntry entry in RestrictionList)
				{
					xmlConfig.Add(entry.CreateConfigXml());
				}
			}

			return xmlConfig;
		}


		/// <summary>
		/// Create IPBindingConfig instance from given <see cref="XElement"/>
		/// </summary>
		/// <param name="a_xmlConfig">Input xml node for creation of config instance</param>
		/// <returns>IPBindingConfig instance created from xml node</returns>
		public static LDAPIPRestrictionConfig CreateFromXml(XElement a_xmlConfig)
		{
			// A wrong root element yields null rather than an exception, so callers must check the
			// result.
			if (a_xmlConfig.Name != XML_CONFIG_ROOT)
			{
				return null;
			}

			LDAPIPRestrictionConfig newObject = new LDAPIPRestrictionConfig();

			//ClassVersion
			var xmlVersion = a_xmlConfig.Element("ClassVersion");
			if (xmlVersion != null)
			{
				// A malformed version string throws here; it is not caught.
				newObject.ClassVersion = new Version(xmlVersion.Value);
			}

			//bIsRestricted
			var xmlIsRestricted = a_xmlConfig.Element("Restricted");
			if (xmlIsRestricted != null)
			{
				// Convert.ToBoolean accepts only "True" or "False" in any case; other text throws.
				newObject.IsRestriction = Convert.ToBoolean(xmlIsRestricted.Value);
			}

			//list of entries
			foreach (XElement xmlEntry in a_xmlConfig.Descendants("IPEntry"))
			{
				// Descendants finds IPEntry elements at any depth, not only direct children.
				newObject.RestrictionList.Add(IPEntry.CreateFromXml(xmlEntry));
			}

			return newObject;
		}
		#endregion // Xml

		#region sub-class IPEntry

		/// <summary>
		/// Serializable class which represents a single LDAP IP restriction configuration entry
		/// </summary>
		[Serializable]
		public class IPEntry : ISerializable, ICloneable
		{
			#region Members

			// Keys for serialization
			private const string KeyVersion = "KeyVersion";
			/// <summary>
			/// Renaming these keys makes previously serialized entries fall back to IPAddress.None.
			/// </summary>
			private const string KeyIP1 = "KeyIP1";
			private const string KeyIP2 = "KeyIP2";

			/// <summary>
			/// Root element of xml config
			/// </summary>
			public const string XML_CONFIG_ROOT = "IPEntry";
			#endregion	// Members

			#region Properties

			/// <summary>
			/// Version of this class (used for serialization)
			/// </summary>
			public Version ClassVersion { get; private set; }

			/// <summary>
			/// First entry limit of a IP range or single IP entry
			/// </summary>
			public IPAddress IP1 { get; set; }

			/// <summary>
			/// Close entry limit of a IP range or <see cref="IPAddress.None"/> for a single IP entry
			/// </summary>
			public IPAddress IP2 { get; set; }
			#endregion	// Properties

			#region Constructor, init

			/// <summary>
			/// Create a new <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/>.
			/// </summary>
			/// <param name="a_IP1">First entry limit of IP range / single IP entry</param>
			/// <param name="a_IP2">Close entry limit of IP range or <see cref="IPAddress.None"/> for a single IP entry</param>
			public IPEntry(IPAddress a_IP1, IPAddress a_IP2)
			{
				// Defaults are set first so the version is initialised; the given addresses then
				// replace the defaults, and a null argument is stored as null.
				InitDefaults();
				IP1 = a_IP1;
				IP2 = a_IP2;
			}


			/// <summary>
			/// Create a new <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/>
			/// </summary>
			/// <param name="a_IP1">First entry limit of IP range / single IP entry</param>
			public IPEntry(IPAddress a_IP1)
				: this(a_IP1, IPAddress.None)
			{ }


			/// <summary>
			/// Create a new <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/> with IP1 and IP2 set to <see cref="IPAddress.None"/>
			/// </summary>
			public IPEntry()
				: this(IPAddress.None, IPAddress.None)
			{ }


			/// <summary>
			/// Returns the current object serialized to a string.
			/// </summary>
			/// <returns>String representation of this instance.</returns>
			public override string ToString()
			{
				// Throws if IP1 is null.
				string result = IP1.ToString();
				if (IP2 != null)
				{
					if (Equals(IP2, IPAddress.None) == false)
					{
						result = result + " - " + IP2.ToString();
					}
				}

				return result;
			}


			/// <summary>
			/// Init variables with default values
			/// </summary>
			private void InitDefaults()
			{
				ClassVersion = new Version(1, 0, 0);
				IP1 = IPAddress.None;
				IP2 = IPAddress.None;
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
				LDAPIPRestrictionConfig.IPEntry ipEntry = obj as IPEntry;

				if (ipEntry == null)
				{
					return false;
				}


				// Both limits must match; IP1 or IP2 being null on this instance throws.
				if (IP1.Equals(ipEntry.IP1) && IP2.Equals(ipEntry.IP2))
				{
					return true;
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
				// Both addresses are joined as text, so this agrees with Equals for non-null
				// addresses.
				return (IP1.ToString() + IP2.ToString()).GetHashCode();
			}
			#endregion // Overrides

			#region Serialization

			/// <summary>
			/// Deserializes a <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/> object.
			/// </summary>
			/// <param name="info">Data to set</param>
			/// <param name="context">Streaming context</param>
			public IPEntry(SerializationInfo info, StreamingContext context)
			{
				// On any read failure both addresses become IPAddress.None rather than keeping
				// partial values.
				try
				{
					ClassVersion = (Version)info.GetValue(KeyVersion, typeof(Version));
					IP1 = (IPAddress)info.GetValue(KeyIP1, typeof(IPAddress));
					IP2 = (IPAddress)info.GetValue(KeyIP2, typeof(IPAddress));
				}
				catch (Exception)
				{
					InitDefaults();
				}
			}

			/// <summary>
			/// Serializes a <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/> object.
			/// </summary>
			/// <param name="info">Data</param>
			/// <param name="context">Streaming context</param>
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				// Exceptions are swallowed, leaving a possibly incomplete SerializationInfo.
				try
				{
					info.AddValue(KeyVersion, ClassVersion);
					info.AddValue(KeyIP1, IP1);
					info.AddValue(KeyIP2, IP2);
				}
				catch (Exception)
				{
				}
			}
			#endregion // Serialization

			#region ICloneable Berechnung

			/// <summary>
			/// Creates a new <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/> object that represents a deep copy of the current instance.
			/// </summary>
			/// <returns>A new <see cref="LDAPIPRestrictionConfig"/>.<see cref="LDAPIPRestrictionConfig.IPEntry"/> object that is a copy of this instance.</returns>
			public object Clone()
			{
				// IP's have no Clone() implementation, we have to make a new bytewise copy
				IPEntry newObj = new IPEntry
				{
					IP1 = new IPAddress(IP1.GetAddressBytes()),
					IP2 = new IPAddress(IP2.GetAddressBytes())
				};

				// The copy keeps the default ClassVersion, and a null address throws in the byte
				// copy.
				return newObj;
			}
			#endregion	// ICloneable Berechnung

			#region Xml

			/// <summary>
			/// Create <see cref="XElement"/> from current object state
			/// </summary>
			/// <returns><see cref="XElement"/> instance</returns>
			public XElement CreateConfigXml()
			{
				// Addresses are written with ToString so CreateFromXml can read them back with
				// IPAddress.Parse.
				XElement xmlConfig = new XElement(XML_CONFIG_ROOT);

				// Version
				xmlConfig.Add(new XElement("ClassVersion", ClassVersion));

				// IP1
				xmlConfig.Add(new XElement("IP1", IP1.ToString()));

				// IP2
				xmlConfig.Add(new XElement("IP2", IP2.ToString()));

				return xmlConfig;
			}


			/// <summary>
			/// Create IPEntry instance from given <see cref="XElement"/>
			/// </summary>
			/// <param name="a_xmlConfig">Input xml node for creation of config instance</param>
			/// <returns>IPEntry instance created from xml node</returns>
			public static IPEntry CreateFromXml(XElement a_xmlConfig)
			{
				// A wrong root name yields null, which the parent then adds to its list as a null
				// entry.
				if (a_xmlConfig.Name != XML_CONFIG_ROOT)
				{
					return null;
				}

				IPEntry ipEntryConfig = new IPEntry();

				//ClassVersion
				var xmlVersion = a_xmlConfig.Element("ClassVersion");
				if (xmlVersion != null)
				{
					ipEntryConfig.ClassVersion = new Version(xmlVersion.Value);
				}

				//IP1
				var xmlIP1 = a_xmlConfig.Element("IP1");
				if (xmlIP1 != null)
				{
					// A malformed address throws FormatException; a missing element keeps
					// IPAddress.None.
					ipEntryConfig.IP1 = IPAddress.Parse(xmlIP1.Value);
				}

				//IP2
				var xmlIP2 = a_xmlConfig.Element("IP2");
				if (xmlIP2 != null)
				{
					ipEntryConfig.IP2 = IPAddress.Parse(xmlIP2.Value);
				}

				return ipEntryConfig;
			}
			#endregion // Xml

		}
		#endregion // sub-class IPEntry
	}
}
