/*
 * Defines the default attribute schema of the VDir configuration. It holds string constants for
 * attribute names and matching-rule ids, plus a dictionary of VDConfigSchemaAttribute objects
 * keyed by lower-cased name, which the constructor fills through CreateAttributes. Lookups by
 * name, by AttributeFlags or by matching-rule id all filter a fresh list copied from that
 * dictionary. GetSearchFlags turns a rule id into flags first. A static default instance backs
 * several static getters that build column-name arrays on their first call and cache them in
 * static fields shared by every caller. GetOne2OneMapping turns the schema into a VDMapping where
 * each attribute is both source and destination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// VDConfig-Schema-Konfiguration, d.h. die im VDConfig definierten Attribute.
	/// </summary>
	[Serializable]
	public class VDConfigSchema
	{
		#region constants
		/// <summary>
		/// These values are the names passed to CreateAttribute and the keys, lower-cased, of
		/// m_attributes, so GetAttribute finds them in any casing. Of the attribute-name constants
		/// in this class, objectType and xmppAccount are not registered by CreateAttributes, so
		/// GetAttribute returns null for them.
		/// </summary>
		public const string adapterType = "adapterType";
		public const string adapterDisplayName = "adapterDisplayName";
		public const string adapterId = "adapterId";
		public const string adapter = "adapter";
		public const string vdir = "vdir";
		public const string intuserguid = "intuserguid";
		public const string docref = "docref";
		public const string priority = "priority";
		public const string adapterClassification = "adapterClassification";
		// Fuzzy Match, tells whether the search result is a fuzzy match or not.
		public const string fuzzyMatch = "fuzzyMatch";
		// Fuzzy Match, tells whether the search result is an aggregation of search results.
		public const string aggregatedMatch = "aggregatedMatch";
		public const string iconIndex = "iconIndex";
		// LDAP
		public const string dn = "dn";
		public const string distinguishedName = "distinguishedName";
		public const string objectClass = "objectClass";
		public const string objectType = "objectType";
		// note: just the vdlookup provider sets this attribute, aggregating providers may expect it to be set.
		public const string recordInfo = "recordInfo";
		public const string editInfo = "editInfo";
		public const string dataSource = "dataSource";
		public const string entryID = "entryID";
		public const string providerInfo = "providerInfo";

		/// <summary>
		/// Registered with the Index flag, so it appears in GetIndexedAttributes-style queries and
		/// in full-text rule lookups that map to Index.
		/// </summary>
		public const string displayName = "displayName";

		// email address
		public const string mail = "mail"; // exchange default, primary address
		/// <summary>
		/// The identifier is lower case but the value is camel case; since the dictionary key is
		/// the lower-cased value, both spellings resolve through GetAttribute.
		/// </summary>
		public const string homephone = "homePhone";
		public const string pager = "pager";
		public const string mobile = "mobile";
		public const string telephoneNumber = "telephoneNumber";
		public const string facsimileTelephoneNumber = "facsimileTelephoneNumber";

		// Standard Document

		public const string personalTitle = "personalTitle";
		public const string department = "department";
		public const string physicalDeliveryOfficeName = "physicalDeliveryOfficeName";
		public const string company = "company";
		public const string url = "url";

		public const string givenName = "givenName";
		public const string initials = "initials";
		public const string sn = "sn";
		public const string l = "l";
		public const string streetAddress = "streetAddress";
		public const string postalCode = "postalCode";
		public const string co = "co";
		public const string st = "st";

		public const string privateAddressCity = "privateAddressCity";
		public const string privateAddressStreet = "privateAddressStreet";
		public const string privateAddressPostalCode = "privateAddressPostalCode";
		public const string privateAddressCountry = "privateAddressCountry";
		public const string privateAddressState = "privateAddressState";

		public const string otherAddressCity = "otherAddressCity";
		public const string otherAddressStreet = "otherAddressStreet";
		public const string otherAddressPostalCode = "otherAddressPostalCode";
		public const string otherAddressCountry = "otherAddressCountry";
		public const string otherAddressState = "otherAddressState";

		public const string mail2 = "mail2";
		public const string mail3 = "mail3";

		public const string telephoneNumber2 = "telephoneNumber2";
		public const string telephoneNumber3 = "telephoneNumber3";

		public const string salutation = "salutation";
		// XpInfo
		public const string birthdate = "birthdate";
		public const string customerID = "customerID";
		public const string title = "title";
		public const string facsimileTelephoneNumber2 = "facsimileTelephoneNumber2";
		public const string billingInformation = "billingInformation";
		public const string businessCategory = "businessCategory";
		public const string company2 = "company2";
		public const string notice = "notice";
		/// <summary>
		/// The registered name and the dictionary key come from this value ("privatmark" after
		/// lower-casing), not from the field name, so lookups must go through the constant.
		/// </summary>
		public const string privateMark = "privatMark";
		public const string vendorID = "vendorID";
		public const string messenger = "messenger";
		public const string messenger2 = "messenger2";
		public const string sex = "sex";
		public const string sipAddress = "sipAddress";
		public const string xmppAddress = "xmppAddress";
		public const string internalXmppAddress = "internalXmppAddress";
		public const string xmppAccount = "xmppAccount";

		public const string ContactUrl = "contactUrl";
		public const string ContactUrl2 = "contactUrl2";
		public const string ContactUrl3 = "contactUrl3";

		public const string custom1 = "custom1";
		public const string custom2 = "custom2";
		public const string custom3 = "custom3";
		public const string custom4 = "custom4";
		public const string custom5 = "custom5";
		public const string custom6 = "custom6";
		public const string custom7 = "custom7";
		public const string custom8 = "custom8";
		public const string custom9 = "custom9";
		public const string custom10 = "custom10";
		public const string custom11 = "custom11";
		public const string custom12 = "custom12";
		public const string custom13 = "custom13";
		public const string custom14 = "custom14";
		public const string custom15 = "custom15";
		public const string custom16 = "custom16";
		public const string custom17 = "custom17";
		public const string custom18 = "custom18";
		public const string custom19 = "custom19";
		public const string custom20 = "custom20";

		public const string hasPhoto = "hasPhoto";
		/// <summary>
		/// Among the attributes CreateAttributes registers, jpegPhoto is the only one of
		/// AttributeType.Image, which makes GetOne2OneMapping give it image transfer settings;
		/// GetAllDefaultColumnsExceptPhoto drops both this and hasPhoto.
		/// </summary>
		public const string jpegPhoto = "jpegPhoto";
		/// <summary>
		/// Transported and internal field only (not VDir)
		/// </summary>
		public const string jpegPhotoSource = "jpegPhotoSource";

		// Detail Gateway infos
		public const string dbNativeId = "dbNativeId";
		/// <summary>
		/// All eight db* names are registered as AttributeType.DetailGateway with no search flags,
		/// so no matching rule or flag query returns them.
		/// </summary>
		public const string dbParentId = "dbParentId";
		public const string dbApplication = "dbApplication";
		public const string dbServer = "dbServer";
		public const string dbDataBase = "dbDataBase";
		public const string dbInstance = "dbInstance";
		public const string dbAppVersion = "dbAppVersion";
		public const string dbEntityType = "dbEntityType";
		#endregion constants

		#region constants MatchingRules
		/// <summary>
		/// Id and name come in pairs, and GetSearchFlags switches on the id only. The
		/// search-modifier, authentication and M365 authentication ids have no case there, so they
		/// resolve to AttributeFlags.Unspecified like any unknown id.
		/// </summary>
		public const string PhoneNumberMatchingRuleId = "1.3.6.1.4.1.453.33.333";
		public const string PhoneNumberMatchingRuleName = "NumberSearch";
		public const string FullTextSearchMatchingRuleId = "1.3.6.1.4.1.453.33.334";
		public const string FullTextSearchMatchingRuleName = "ExtendedSearch";
		public const string SearchModifierMatchingRuleId = "1.3.6.1.4.1.453.33.335";
		public const string SearchModifierMatchingRuleName = "SearchModifier";
		public const string AuthenticationMatchingRuleId = "1.3.6.1.4.1.453.33.336";
		public const string AuthenticationMatchingRuleName = "authentication";
		public const string XMPPSearchMatchingRuleId = "1.3.6.1.4.1.453.33.337";
		public const string XMPPSearchMatchingRuleName = "xmppSearch";
		public const string SIPSearchMatchingRuleId = "1.3.6.1.4.1.453.33.338";
		public const string SIPSearchMatchingRuleName = "sipSearch";
		public const string EMailSearchMatchingRuleId = "1.3.6.1.4.1.453.33.339";
		public const string EMailSearchMatchingRuleName = "emailSearch";
		public const string IMSearchMatchingRuleId = "1.3.6.1.4.1.453.33.340";
		public const string IMSearchMatchingRuleName = "imSearch";
		public const string M365AuthenticationMatchingRuleId = "1.3.6.1.4.1.453.33.341";
		public const string M365AuthenticationMatchingRuleName = "m365authentication";
		#endregion constants MatchingRules

		/// <summary>
		/// Keys are attribute names lower-cased with ToLower(); values are the attribute objects.
		/// Every reader lower-cases its input the same way before looking up, and CreateAttribute
		/// refuses a second entry with the same key.
		/// </summary>
		Dictionary<string, VDConfigSchemaAttribute> m_attributes = new Dictionary<string, VDConfigSchemaAttribute>();

		/// <summary>
		/// Returns a standard schema containing all default attributes.
		/// </summary>
		public VDConfigSchema()
		{
			// Each instance gets its own dictionary filled with the same attribute set, so
			// instances never share attribute storage with DefaultSchema or with each other.
			CreateAttributes();
		}

		/// <summary>
		/// A reference to a standard VDir-Schema (static!)
		/// </summary>
		public static VDConfigSchema DefaultSchema { get { return s_defaultSchema; } }

		/// <summary>
		/// A string array with all column (or attribute ids) that are defined within the VDir configuration.
		/// This is just a convienence method!
		/// Extending the schema dynamically will not be aware!
		/// The entire array may be re-used my multiple consumers (so do not modify the array!)
		/// </summary>
		/// <returns>A string array with all column (or attribute ids) allowed for within VDir</returns>
		public static string[] GetAllDefaultColumnsExceptPhoto()
		{
			// The cache is filled from s_defaultSchema, never from an instance, so attributes
			// added to another instance never show up here. After the first call every caller
			// receives the same array object.
			if (s_defaultAllColumnsExceptPhoto != null)
			{
				return s_defaultAllColumnsExceptPhoto;
			}

			List<string> columns = new List<string>();

			foreach (VDConfigSchemaAttribute attr in s_defaultSchema.Attributes)
			{
				// Comparison is whole-string and case-insensitive, so only "jpegPhoto" and
				// "hasPhoto" are dropped while "jpegPhotoSource" stays. An ID that is not a string
				// becomes null through "as" and compares unequal to both, so the check lets it
				// through.
				if (string.Compare(attr.ID as string, VDConfigSchema.jpegPhoto, StringComparison.InvariantCultureIgnoreCase) != 0
					&& string.Compare(attr.ID as string, VDConfigSchema.hasPhoto, StringComparison.InvariantCultureIgnoreCase) != 0)
				{
					columns.Add((string)attr.ID);
				}
			}

			// The order follows the enumeration of m_attributes.Values at the time of the first
			// call.
			s_defaultAllColumnsExceptPhoto = columns.ToArray();
			return s_defaultAllColumnsExceptPhoto;
		}

		public static string[] GetAllDefaultVoiceAndFaxNumberColumns()
		{
			if (s_defaultAllVoiceAndFaxNumberColumns != null)
			{
				return s_defaultAllVoiceAndFaxNumberColumns;
			}
			// In the default schema, PhoneNumberSearch is set on exactly eight attributes:
			// homePhone, pager, mobile, telephoneNumber, telephoneNumber2, telephoneNumber3 and
			// the two fax numbers. Unlike GetAllDefaultColumnsExceptPhoto, this reads
			// AttributeName rather than ID.
			s_defaultAllVoiceAndFaxNumberColumns = s_defaultSchema.GetAttributeNames(AttributeFlags.PhoneNumberSearch).ToArray();
			return s_defaultAllVoiceAndFaxNumberColumns;
		}

		public static string[] GetAllDefaultVoiceNumberColumns()
		{
			if (s_defaultAllVoiceNumberColumns != null)
			{
				return s_defaultAllVoiceNumberColumns;
			}
			List<string> columns = new List<string>();
			// Starts from the same eight PhoneNumberSearch attributes and drops the two fax names,
			// leaving six voice numbers. Fax entries are recognized by name, not by
			// AttributeType.Fax.
			foreach (VDConfigSchemaAttribute attr in s_defaultSchema.GetAttributes(AttributeFlags.PhoneNumberSearch))
			{
				string attrName = (string)attr.ID;
				// This is an ordinal, case-sensitive comparison of the ID against the constants,
				// so a fax attribute must carry exactly these strings to be skipped.
				if (attrName == facsimileTelephoneNumber || attrName == facsimileTelephoneNumber2)
				{
					continue;
				}
				columns.Add((string)attr.ID);
			}
			s_defaultAllVoiceNumberColumns = columns.ToArray();
			return s_defaultAllVoiceNumberColumns;
		}

		public static string[] GetAllDefaultFaxNumberColumns()
		{
			if (s_defaultAllFaxNumberColumns != null)
			{
				return s_defaultAllFaxNumberColumns;
			}
			// The array is a fixed pair of constants and is not read from the schema, so changes
			// to the schema's flags do not affect it.
			s_defaultAllFaxNumberColumns = new List<string> { facsimileTelephoneNumber, facsimileTelephoneNumber2 }.ToArray();
			return s_defaultAllFaxNumberColumns;
		}

		/// <summary>
		/// Returns the collection of configured attribute within this schema.
		/// Whenever this property is called, a new list is created!
		/// </summary>
		public List<VDConfigSchemaAttribute> Attributes
		{
			// ToList copies the values into a new list on every access, so callers may add or
			// remove entries without touching m_attributes. The attribute objects inside are the
			// same instances the dictionary holds, so changing one changes the schema.
			get { return m_attributes.Values.ToList(); }
		}

		/// <summary>
		/// Returns the given attribute if it is configured within this schema.
		/// </summary>
		/// <param name="attributeName">The attribute name (case insensitive)</param>
		/// <returns>the attribute, if it is defined within this schema, null otherwise</returns>
		public VDConfigSchemaAttribute GetAttribute(string attributeName)
		{
			// Null or empty names return null before ToLower would be reached. Otherwise the name
			// is lower-cased for both the existence check and the indexer, so "GivenName" finds
			// the entry stored under "givenname".
			if (string.IsNullOrEmpty(attributeName))
			{
				return null;
			}
			if (!m_attributes.Keys.Contains(attributeName.ToLower()))
			{
				return null;
			}
			return m_attributes[attributeName.ToLower()];
		}

		/// <summary>
		/// Returns a list of attributes that match the given attribute flag.
		/// </summary>
		/// <param name="a_flags">The flags that should match (in combination)</param>
		/// <returns>A list of attributes matching the given criteria</returns>
		public List<VDConfigSchemaAttribute> GetAttributes(AttributeFlags a_flags)
		{
			// An attribute qualifies when it shares at least one bit with a_flags, not all of
			// them. For example, PhoneNumberSearch | EmailSearch returns the eight phone and fax
			// attributes plus mail, mail2 and mail3, eleven in total for the default schema.
			return Attributes.Where(attr => (attr.Flags & a_flags) != 0).ToList();
		}

		/// <summary>
		/// Returns a list of attribute names that match the given attribute flag.
		/// </summary>
		/// <param name="a_flags">The flags that should match (in combination)</param>
		/// <returns>A list of attribute names matching the given criteria</returns>
		public List<string> GetAttributeNames(AttributeFlags a_flags)
		{
			// Uses the same any-bit test as the flag overload of GetAttributes, but projects each
			// match to its AttributeName.
			return Attributes.Where(attr => (attr.Flags & a_flags) != 0).Select(attr => attr.AttributeName).ToList();
		}

		/// <summary>
		/// Returns a list of attributes that are configured to support the given matching rule.
		/// </summary>
		/// <param name="a_matchingRuleId">The matching rule (oid)</param>
		/// <returns>A list of attributes matching the given criteria</returns>
		public List<VDConfigSchemaAttribute> GetAttributes(string a_matchingRuleId)
		{
			// The rule id is first turned into a single flag by GetSearchFlags, and then the same
			// any-bit filter runs. For example, SIPSearchMatchingRuleId gives SIPSearch, which in
			// the default schema is set only on sipAddress.
			AttributeFlags searchFlags = GetSearchFlags(a_matchingRuleId);
			return Attributes.Where(attr => (attr.Flags & searchFlags) != 0).ToList();
		}

		/// <summary>
		/// Returns a list of attribute names that are configured to support the given matching rule.
		/// </summary>
		/// <param name="a_matchingRuleId">The matching rule (oid)</param>
		/// <returns>A list of attribute names matching the given criteria</returns>
		public List<string> GetAttributeNames(string a_matchingRuleId)
		{
			AttributeFlags searchFlags = GetSearchFlags(a_matchingRuleId);
			// For example, IMSearchMatchingRuleId maps to IMSearch, which yields mail, sipAddress,
			// xmppAddress and internalXmppAddress, four names for the default schema.
			return Attributes.Where(attr => (attr.Flags & searchFlags) != 0).Select(attr => attr.AttributeName).ToList();
		}

		private AttributeFlags GetSearchFlags(string a_matchingRuleId)
		{
			// A C# string switch matches exactly and case-sensitively. A null id, a differently
			// written id or any rule without a case falls to the default branch. The full-text
			// rule maps to the Index flag rather than a search flag of its own.
			switch (a_matchingRuleId)
			{
				case PhoneNumberMatchingRuleId:
					return AttributeFlags.PhoneNumberSearch;
				case FullTextSearchMatchingRuleId:
					return AttributeFlags.Index;
				case SIPSearchMatchingRuleId:
					return AttributeFlags.SIPSearch;
				case XMPPSearchMatchingRuleId:
					return AttributeFlags.XMPPSearch;
				case EMailSearchMatchingRuleId:
					return AttributeFlags.EmailSearch;
				case IMSearchMatchingRuleId:
					return AttributeFlags.IMSearch;
				default:
					return AttributeFlags.Unspecified;
			}
		}
		/// <summary>
		/// If you use a one2one mapping, this method sets up the destination/source mapping
		/// </summary>
		public VDMapping GetOne2OneMapping()
		{
			// Builds one entry per attribute of this instance, with the attribute itself as
			// destination and as its only source column, which relies on VDConfigSchemaAttribute
			// implementing IVDColumn. Flags stay None for every entry.
			VDMapping mapping = new VDMapping();

			foreach (VDConfigSchemaAttribute attr in this.Attributes)
			{
				VDMappingEntry entry = new VDMappingEntry();
				entry.Destination = attr;
				entry.Source = new IVDColumn[] { attr };
				entry.Flags = VDMappingEntryFlags.None;
				// Only Image-typed attributes get image transfer settings; every other type,
				// including hasPhoto and jpegPhotoSource, is copied as is.
				if (attr.AttributeType == AttributeType.Image)
				{
					entry.TransferStrategySettings = new VDImageTransferStrategySettings(false);
				}else{
					entry.TransferStrategySettings = new VDCopyTransferStrategySettings();
				}
				mapping.AddMappingEntry(entry);
			}
			
			return mapping;
		}

		/// <summary>
		/// Returns a list of attributes that are marked as indexed, i.e. full-text-search (ftsearch) is supported via LDAP
		/// </summary>
		/// <returns></returns>
		public List<VDConfigSchemaAttribute> GetIndexedAttributes()
		{
			// This filters on the attribute's IsIndexed property, while IsAttributeIndexed tests
			// the Index flag directly.
			return Attributes.Where(attr => attr.IsIndexed).ToList();
		}

		/// <summary>
		/// Returns a list of names of attributes that are marked as indexed, i.e. full-text-search (ftsearch) is supported via LDAP
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetIndexedAttributeNames()
		{
			// Attributes is read, and so copied, when this method is called, but the Where and
			// Select run only when the caller enumerates the result, each time over that same
			// snapshot.
			return Attributes.Where(attr => attr.IsIndexed).Select(attr => attr.AttributeName);
		}

		/// <summary>
		/// Returns whether the given attribute name is marked as indexed in the attribute schema
		/// </summary>
		/// <returns>true, if the given attribute is marked as indexed</returns>
		/// <param name="a_attributeName">The name of the attribute. Comparison occurs case insensitive</param>
		public bool IsAttributeIndexed(string a_attributeName)
		{
			// An empty, null or unregistered name yields null from GetAttribute, which turns into
			// false here rather than an exception.
			VDConfigSchemaAttribute attr = this.GetAttribute(a_attributeName);
			if (attr == null)
			{
				return false;
			}
			return (attr.Flags & AttributeFlags.Index) != 0;
		}

		/// <summary>
		/// Returns whether the given attribute name is configured to support the corresponsing matching rule
		/// </summary>
		/// <returns>true, if the given attribute supports the requested matching rule</returns>
		public bool DoAttributeSupportMatchingRule(string a_attributeName, string a_matchingRuleId)
		{
			VDConfigSchemaAttribute attr = this.GetAttribute(a_attributeName);
			if (attr == null)
			{
				return false;
			}
			// An unknown rule id becomes AttributeFlags.Unspecified, so the answer then depends
			// only on whether the attribute's flags share a bit with that value.
			var searchFlags = this.GetSearchFlags(a_matchingRuleId);

			return (attr.Flags & searchFlags) != 0;
		}

		/// <summary>
		/// Returns a array of IVDColumns, wich represent the configured attributes
		/// </summary>		
		/// <returns>The array of columns representing a attribute configured in this schema</returns>
		public IVDColumn[] GetAttributesAsColumns()
		{
			// A new VDConfigSchemaAttribute[] is created on each call and returned as IVDColumn[]
			// through array covariance. Storing an IVDColumn of another type into it throws
			// ArrayTypeMismatchException at run time.
			IVDColumn[] columnList = m_attributes.Values.ToArray();
			return columnList;
		}

		/// <summary>
		/// Erstellt die Attribute gemäß Schema-Konvention.
		/// </summary>
		private void CreateAttributes()
		{
			// The call order sets the insertion order of m_attributes, which the list-returning
			// methods and GetOne2OneMapping follow when enumerating. Because CreateAttribute
			// ignores a name it already holds, the first registration of a name decides its type
			// and flags.
			CreateAttribute(VDConfigSchema.givenName, VDirCltResX.Ids_SchemaGivennameObj, AttributeType.Name, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.sn, VDirCltResX.Ids_SchemaSnObj, AttributeType.Name, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.salutation, VDirCltResX.Ids_SchemaSalutationObj, AttributeType.Name);
			CreateAttribute(VDConfigSchema.personalTitle, VDirCltResX.Ids_SchemaPersonalTitleObj, AttributeType.Name);
			CreateAttribute(VDConfigSchema.company, VDirCltResX.Ids_SchemaCompanyObj, AttributeType.Name, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.company2, VDirCltResX.Ids_SchemaCompany2Obj, AttributeType.Name, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.initials, VDirCltResX.Ids_SchemaInitialsObj, AttributeType.Name);
			CreateAttribute(VDConfigSchema.displayName, VDirCltResX.Ids_SchemaDisplayNameObj, AttributeType.Name, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.physicalDeliveryOfficeName, VDirCltResX.Ids_SchemaPhysicalDeliveryOfficeNameObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.l, VDirCltResX.Ids_SchemaLObj, AttributeType.Address, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.streetAddress, VDirCltResX.Ids_SchemaStreetAddressObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.postalCode, VDirCltResX.Ids_SchemaPostalCodeObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.co, VDirCltResX.Ids_SchemaCoObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.st, VDirCltResX.Ids_SchemaStObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.privateAddressCity, VDirCltResX.Ids_SchemaPrivateAddressCityObj, AttributeType.Address, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.privateAddressStreet, VDirCltResX.Ids_SchemaPrivateAddressStreetObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.privateAddressPostalCode, VDirCltResX.Ids_SchemaPrivateAddressPostalCodeObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.privateAddressCountry, VDirCltResX.Ids_SchemaPrivateAddressCountryObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.privateAddressState, VDirCltResX.Ids_SchemaPrivateAddressStateObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.otherAddressCity, VDirCltResX.Ids_SchemaOtherAddressCityObj, AttributeType.Address, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.otherAddressStreet, VDirCltResX.Ids_SchemaOtherAddressStreetObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.otherAddressPostalCode, VDirCltResX.Ids_SchemaOtherAddressPostalCodeObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.otherAddressCountry, VDirCltResX.Ids_SchemaOtherAddressCountryObj, AttributeType.Address);
			CreateAttribute(VDConfigSchema.otherAddressState, VDirCltResX.Ids_SchemaOtherAddressStateObj, AttributeType.Address);

			// All phone and fax numbers carry PhoneNumberSearch and Index. The two fax entries are
			// typed Fax, but the voice/fax splitters tell them apart by name.
			CreateAttribute(VDConfigSchema.homephone, VDirCltResX.Ids_SchemaHomephoneObj, AttributeType.Phone, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.pager, VDirCltResX.Ids_SchemaPagerObj, AttributeType.Phone, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.mobile, VDirCltResX.Ids_SchemaMobileObj, AttributeType.Phone, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.telephoneNumber, VDirCltResX.Ids_SchemaTelephoneNumberObj, AttributeType.Phone, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.telephoneNumber2, VDirCltResX.Ids_SchemaTelephoneNumber2Obj, AttributeType.Phone, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.telephoneNumber3, VDirCltResX.Ids_SchemaTelephoneNumber3Obj, AttributeType.Phone, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.facsimileTelephoneNumber, VDirCltResX.Ids_SchemaFacsimileTelephoneNumberObj, AttributeType.Fax, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.facsimileTelephoneNumber2, VDirCltResX.Ids_SchemaFacsimileTelephoneNumber2Obj, AttributeType.Fax, AttributeFlags.PhoneNumberSearch | AttributeFlags.Index);
			// Of the three mail attributes, only mail also carries IMSearch, so the IM rule
			// returns mail but not mail2 or mail3.
			CreateAttribute(VDConfigSchema.mail, VDirCltResX.Ids_SchemaMailObj, AttributeType.eMail, AttributeFlags.Index | AttributeFlags.EmailSearch | AttributeFlags.IMSearch);
			CreateAttribute(VDConfigSchema.mail2, VDirCltResX.Ids_SchemaMail2Obj, AttributeType.eMail, AttributeFlags.Index | AttributeFlags.EmailSearch);
			CreateAttribute(VDConfigSchema.mail3, VDirCltResX.Ids_SchemaMail3Obj, AttributeType.eMail, AttributeFlags.Index | AttributeFlags.EmailSearch);
			CreateAttribute(VDConfigSchema.entryID, VDirCltResX.Ids_SchemaEntryIDObj, AttributeType.DetailGateway, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.recordInfo, VDirCltResX.Ids_SchemaRecordInfoObj, AttributeType.DetailGateway, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.editInfo, VDirCltResX.Ids_SchemaEditInfoObj, AttributeType.DetailGateway);

			CreateAttribute(VDConfigSchema.dbNativeId, VDirCltResX.Ids_SchemaDbNativeIdObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbParentId, VDirCltResX.Ids_SchemaDbParentIdObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbApplication, VDirCltResX.Ids_SchemaDbApplicationObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbServer, VDirCltResX.Ids_SchemaDbServerObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbDataBase, VDirCltResX.Ids_SchemaDbDataBaseObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbInstance, VDirCltResX.Ids_SchemaDbInstanceObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbAppVersion, VDirCltResX.Ids_SchemaDbAppVersionObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.dbEntityType, VDirCltResX.Ids_SchemaDbEntityTypeObj, AttributeType.DetailGateway);
			CreateAttribute(VDConfigSchema.objectClass, VDirCltResX.Ids_SchemaObjectClassObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.distinguishedName, VDirCltResX.Ids_SchemaDistinguishedNameObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.adapter, VDirCltResX.Ids_SchemaAdapterObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.vdir, VDirCltResX.Ids_SchemaVdirObj, AttributeType.Other);
			// Carries only HideInAdapterMappingIfNotMapped and no search flag, so no matching rule
			// selects it.
			CreateAttribute(VDConfigSchema.intuserguid, VDirCltResX.Ids_SchemaIntuserguidObj, AttributeType.Other, AttributeFlags.HideInAdapterMappingIfNotMapped);
			CreateAttribute(VDConfigSchema.docref, VDirCltResX.Ids_SchemaDocRefObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.dn, VDirCltResX.Ids_SchemaDNObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.adapterType, VDirCltResX.Ids_SchemaAdapterTypeObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.adapterDisplayName, VDirCltResX.Ids_SchemaAdapterDisplayNameObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.adapterId, VDirCltResX.Ids_SchemaAdapterIdObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.providerInfo, VDirCltResX.Ids_SchemaProviderInfoObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.department, VDirCltResX.Ids_SchemaDepartmentObj, AttributeType.Other, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.url, VDirCltResX.Ids_SchemaUrlObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.dataSource, VDirCltResX.Ids_SchemaDataSourceObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.birthdate, VDirCltResX.Ids_SchemaBirthdateObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.customerID, VDirCltResX.Ids_SchemaCustomerIDObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.title, VDirCltResX.Ids_SchemaTitleObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.billingInformation, VDirCltResX.Ids_SchemaBillingInformationObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.notice, VDirCltResX.Ids_SchemaNoticeObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.businessCategory, VDirCltResX.Ids_SchemaBusinessCategoryObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.privateMark, VDirCltResX.Ids_SchemaPrivateMarkObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.vendorID, VDirCltResX.Ids_SchemaVendorIDObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.messenger, VDirCltResX.Ids_SchemaMessengerObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.messenger2, VDirCltResX.Ids_SchemaMessenger2Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.sex, VDirCltResX.Ids_SchemaSexObj, AttributeType.Other);
			// SIP and XMPP addresses each carry their own rule flag plus IMSearch and Index.
			// internalXmppAddress additionally carries HideInAdapterMappingIfNotMapped.
			CreateAttribute(VDConfigSchema.sipAddress, VDirCltResX.Ids_SchemaSIPAddressObj, AttributeType.Other, AttributeFlags.Index | AttributeFlags.SIPSearch | AttributeFlags.IMSearch);
			CreateAttribute(VDConfigSchema.xmppAddress, VDirCltResX.Ids_SchemaXMPPAddressObj, AttributeType.Other, AttributeFlags.Index | AttributeFlags.XMPPSearch | AttributeFlags.IMSearch);
			CreateAttribute(VDConfigSchema.internalXmppAddress, VDirCltResX.Ids_SchemaInternalXMPPAddressObj, AttributeType.Other, AttributeFlags.Index | AttributeFlags.HideInAdapterMappingIfNotMapped | AttributeFlags.XMPPSearch | AttributeFlags.IMSearch);

			CreateAttribute(VDConfigSchema.ContactUrl, VDirCltResX.Ids_SchemaContactUrlObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.ContactUrl2, VDirCltResX.Ids_SchemaContactUrl2Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.ContactUrl3, VDirCltResX.Ids_SchemaContactUrl3Obj, AttributeType.Other);

			// Only custom1 to custom5 are indexed; custom6 to custom20 have no flags.
			CreateAttribute(VDConfigSchema.custom1, VDirCltResX.Ids_SchemaCustom1Obj, AttributeType.Other, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.custom2, VDirCltResX.Ids_SchemaCustom2Obj, AttributeType.Other, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.custom3, VDirCltResX.Ids_SchemaCustom3Obj, AttributeType.Other, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.custom4, VDirCltResX.Ids_SchemaCustom4Obj, AttributeType.Other, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.custom5, VDirCltResX.Ids_SchemaCustom5Obj, AttributeType.Other, AttributeFlags.Index);
			CreateAttribute(VDConfigSchema.custom6, VDirCltResX.Ids_SchemaCustom6Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom7, VDirCltResX.Ids_SchemaCustom7Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom8, VDirCltResX.Ids_SchemaCustom8Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom9, VDirCltResX.Ids_SchemaCustom9Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom10, VDirCltResX.Ids_SchemaCustom10Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom11, VDirCltResX.Ids_SchemaCustom11Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom12, VDirCltResX.Ids_SchemaCustom12Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom13, VDirCltResX.Ids_SchemaCustom13Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom14, VDirCltResX.Ids_SchemaCustom14Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom15, VDirCltResX.Ids_SchemaCustom15Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom16, VDirCltResX.Ids_SchemaCustom16Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom17, VDirCltResX.Ids_SchemaCustom17Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom18, VDirCltResX.Ids_SchemaCustom18Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom19, VDirCltResX.Ids_SchemaCustom19Obj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.custom20, VDirCltResX.Ids_SchemaCustom20Obj, AttributeType.Other);

			// hasPhoto is typed Other, so in a one-to-one mapping it uses copy settings; only
			// jpegPhoto, typed Image, gets image settings.
			CreateAttribute(VDConfigSchema.hasPhoto, VDirCltResX.Ids_SchemaHasPhotoObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.jpegPhoto, VDirCltResX.Ids_SchemaJpegPhotoObj, AttributeType.Image);
			CreateAttribute(VDConfigSchema.jpegPhotoSource, VDirCltResX.Ids_SchemaJpegPhotoSourceObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.adapterClassification, VDirCltResX.Ids_SchemaAdapterClassificationObj, AttributeType.Other);
			CreateAttribute(VDConfigSchema.priority, VDirCltResX.Ids_SchemaPriorityObj, AttributeType.Other);
			// These three result markers, like intuserguid and internalXmppAddress, carry
			// HideInAdapterMappingIfNotMapped.
			CreateAttribute(VDConfigSchema.fuzzyMatch, VDirCltResX.Ids_SchemaFuzzyMatchObj, AttributeType.Other, AttributeFlags.HideInAdapterMappingIfNotMapped);
			CreateAttribute(VDConfigSchema.aggregatedMatch, VDirCltResX.Ids_SchemaAggregatedMatchObj, AttributeType.Other, AttributeFlags.HideInAdapterMappingIfNotMapped);
			CreateAttribute(VDConfigSchema.iconIndex, VDirCltResX.Ids_SchemaIconIndexObj, AttributeType.Other, AttributeFlags.HideInAdapterMappingIfNotMapped);
		}

		private void CreateAttribute(string a_attrName, CALBEREL.Atlas.Resource.ATResourceString a_dispName, AttributeType a_attrType)
		{
			// Attributes registered without flags get AttributeFlags.Unspecified, which the
			// any-bit filters test like any other flag value.
			CreateAttribute(a_attrName, a_dispName, a_attrType, AttributeFlags.Unspecified);
		}

		private void CreateAttribute(string a_attrName, CALBEREL.Atlas.Resource.ATResourceString a_dispName, AttributeType a_attrType, AttributeFlags a_searchFlags)
		{
			// Duplicates are detected by the lower-cased name and silently skipped, so a second
			// call with "GivenName" after "givenName" keeps the first attribute. A null name would
			// throw at ToLower, but every call in CreateAttributes passes a constant.
			if (m_attributes.Keys.Contains(a_attrName.ToLower()))
			{
				return;
			}

			// The key is lower-cased while the attribute object is constructed from the name as
			// given.
			m_attributes.Add(a_attrName.ToLower(), new VDConfigSchemaAttribute(a_attrName, a_dispName, a_attrType, a_searchFlags));
		}

		/// <summary>
		/// Defines the objectClass names for the VDir and person.
		/// </summary>
		public class ObjectClass
		{
			/// <summary>
			/// objectClass values. Adapter and VDir hold the same strings as the outer adapter and
			/// vdir attribute constants. The private constructor leaves these constants as the
			/// class's only use.
			/// </summary>
			public const string Person = "person";
			public const string Adapter = "adapter";
			public const string VDir = "vdir";

			/// <summary>
			/// Private constructor to prevent object instantiation.
			/// </summary>
			private ObjectClass() { }
		}

		// Statics
		private static VDConfigSchema s_defaultSchema = new VDConfigSchema();
		/// <summary>
		/// Static field initializers run in textual order, so s_defaultSchema is fully built before
		/// these caches are set to null. Each cache stays null until its getter first runs, then
		/// holds the array handed to every later caller; writing into an element changes it for all
		/// of them.
		/// </summary>
		private static string[] s_defaultAllColumnsExceptPhoto = null;
		private static string[] s_defaultAllVoiceAndFaxNumberColumns = null;
		private static string[] s_defaultAllVoiceNumberColumns = null;
		private static string[] s_defaultAllFaxNumberColumns = null;
	}
}
