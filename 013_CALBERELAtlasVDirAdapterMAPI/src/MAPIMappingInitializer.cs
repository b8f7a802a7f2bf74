/*
 * Builds and inspects the mapping that links directory schema attributes to MAPI property columns.
 * A generic creator constructs an initializer type, lets it add contact attribute entries to a
 * fresh VDMapping, then appends constant default columns taken from the default schema. The result
 * is returned either raw or wrapped in MAPIFieldMapping, which names it and exports its column
 * tags into sets and dictionaries. Attributes missing from the schema are skipped without error,
 * and exceptions from adding entries are caught, except for the application-id entry. MAPIError
 * turns a MAPI result code and description into exceptions or display text, and two static classes
 * hold folder and attribute flag constants.
 */
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	/// <summary>
	/// Initialize is virtual so a subclass can supply a different attribute set.
	/// TMAPIMappingCreator constructs it through its parameterless constructor.
	/// </summary>
	public class MAPIMappingInitializer
	{
		/// <summary>
		/// Each attribute name is resolved against a_schema, so one hard-coded list serves any
		/// schema: names the schema lacks simply add nothing. Plain properties go through a
		/// tag-based MAPICol, the three mail addresses through named-property columns, and hasPhoto
		/// through the picture-flag column.
		/// </summary>
		public virtual int Initialize(VDConfigSchema a_schema, VDMapping a_mapping)
		{
			bool allAdded = true;
			// The && chain short-circuits: once any entry reports false, every later entry in the
			// chain is skipped. The allAdded result is never returned; Initialize always yields 0.
			allAdded &= addMappingEntry(a_schema, a_mapping, "entryID", 268370178u, VDMappingEntryFlags.HashPrimaryKeyCandidate) && addMappingEntry(a_schema, a_mapping, "company", 974520350u) && addMappingEntry(a_schema, a_mapping, "displayName", 805371934u) && addMappingEntry(a_schema, a_mapping, "l", 975634462u) && addMappingEntry(a_schema, a_mapping, "co", 975568926u) && addMappingEntry(a_schema, a_mapping, "st", 975699998u) && addMappingEntry(a_schema, a_mapping, "streetAddress", 975765534u) && addMappingEntry(a_schema, a_mapping, "facsimileTelephoneNumber", 975372318u) && addMappingEntry(a_schema, a_mapping, "postalCode", 975831070u) && addMappingEntry(a_schema, a_mapping, "givenName", 973471774u) && addMappingEntry(a_schema, a_mapping, "sn", 974192670u) && addMappingEntry(a_schema, a_mapping, "title", 974585886u) && addMappingEntry(a_schema, a_mapping, "telephoneNumber", 973602846u) && addMappingEntry(a_schema, a_mapping, "telephoneNumber3", 974848030u) && addMappingEntry(a_schema, a_mapping, "mobile", 974913566u) && addMappingEntry(a_schema, a_mapping, "telephoneNumber2", 975110174u) && addMappingEntry(a_schema, a_mapping, "homePhone", 973668382u) && addMappingEntry(a_schema, a_mapping, "salutation", 977600542u) && addMappingEntry(a_schema, a_mapping, "url", 978386974u) && addMappingEntry(a_schema, a_mapping, "customerID", 977928223u) && addMappingEntry(a_schema, a_mapping, "vendorID", 973078558u) && addMappingEntry(a_schema, a_mapping, "birthdate", 977403968u) && addMappingEntry(a_schema, a_mapping, "department", 974651422u) && addMappingEntry(a_schema, a_mapping, "privateAddressState", 979107870u) && addMappingEntry(a_schema, a_mapping, "privateAddressCountry", 978976798u) && addMappingEntry(a_schema, a_mapping, "privateAddressCity", 978911262u) && addMappingEntry(a_schema, a_mapping, "privateAddressStreet", 979173406u) && addMappingEntry(a_schema, a_mapping, "privateAddressPostalCode", 979042334u) && addMappingEntry(a_schema, a_mapping, "initials", 973733918u) && addPidLidEntry(a_schema, a_mapping, "mail", "00062004-0000-0000-c000-000000000046", 32899u, 30u) && addPidLidEntry(a_schema, a_mapping, "mail2", "00062004-0000-0000-c000-000000000046", 32915u, 30u) && addPidLidEntry(a_schema, a_mapping, "mail3", "00062004-0000-0000-c000-000000000046", 32931u, 30u) && addMappingEntry(a_schema, a_mapping, "hasPhoto", VDMappingEntryFlags.PrimaryKeyCandidate, createHasPictureColumn());
			// jpegPhoto sits outside the chain, so it is attempted whatever the chain produced. It
			// uses TreatAsLongValue with image transfer settings instead of the default append
			// settings.
			addMappingEntry(a_schema, a_mapping, "jpegPhoto", VDMappingEntryFlags.TreatAsLongValue, createPictureDataColumn(), new VDImageTransferStrategySettings(true));
			return 0;
		}

		/// <summary>
		/// Builds a named-property column from a property-set GUID string, a numeric id and a type
		/// value, rather than a single tag. It uses flags None and append transfer settings.
		/// </summary>
		protected static bool addPidLidEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, string a_guid, uint a_columnName, uint colType)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, VDMappingEntryFlags.None, new MAPIPidCol(a_guid, a_columnName, colType));
		}

		/// <summary>
		/// The overloads funnel into the six-argument version. A bare tag becomes a MAPICol,
		/// omitted flags become None, and omitted settings become a new
		/// VDAppendTransferStrategySettings.
		/// </summary>
		protected static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, uint a_columnName)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_columnName, VDMappingEntryFlags.None);
		}

		protected static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, uint a_columnName, VDMappingEntryFlags a_flags)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_flags, new MAPICol(a_columnName));
		}

		protected static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, uint a_columnName, VDMappingEntryFlags a_flags, IVDTransferStrategySettings a_transferSettings)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_flags, new MAPICol(a_columnName), a_transferSettings);
		}

		protected static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, VDMappingEntryFlags a_flags, IVDColumn a_col)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_flags, a_col, new VDAppendTransferStrategySettings());
		}

		/// <summary>
		/// Builds one entry with exactly one source column. The entry is only created and added
		/// when the schema knows the attribute.
		/// </summary>
		protected static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, VDMappingEntryFlags a_flags, IVDColumn a_col, IVDTransferStrategySettings a_transferSettings)
		{
			VDMappingEntry entry = new VDMappingEntry();
			// GetAttribute's result doubles as the existence check for the attribute.
			entry.Destination = a_schema.GetAttribute(a_attributeName);
			if (entry.Destination != null)
			{
				entry.Source = new IVDColumn[1]
				{
					a_col
				};
				entry.TransferStrategySettings = a_transferSettings;
				entry.Flags = a_flags;
				addMappingEntry(a_mapping, entry);
			}
			// Returns true whether the attribute was missing, the add succeeded or the private
			// helper caught an exception, because that helper's result is not used here.
			return true;
		}

		/// <summary>
		/// Turns any exception from VDMapping.AddMappingEntry into a false result instead of
		/// letting it escape to Initialize.
		/// </summary>
		private static bool addMappingEntry(VDMapping a_mapping, VDMappingEntry a_entry)
		{
			bool result = true;
			try
			{
				a_mapping.AddMappingEntry(a_entry);
			}
			catch (Exception x)
			{
				result = false;
				logex("addMappingEntry", x);
			}
			return result;
		}

		/// <summary>
		/// The flag column and the data column below are both built from fixed tags. They differ
		/// only in tag and Description.
		/// </summary>
		protected static IVDColumn createHasPictureColumn()
		{
			return new MAPICol(2147287043u)
			{
				Description = "Has_ContactPhoto"
			};
		}

		protected static IVDColumn createPictureDataColumn()
		{
			return new MAPICol(2147418123u)
			{
				Description = "ContactPhoto"
			};
		}

		private static void logex(string a_func, Exception x)
		{
			string.Format("{0}.{1}", "MAPI", a_func);
			string.Format("Exception:\r\n{0}\r\nStackTrace:\r\n{1}", x, new StackTrace());
		}
	}
	/// <summary>
	/// TInitializer decides which attribute entries a mapping receives, and the new() constraint
	/// lets initMapping construct it. All members are static and the constructor is protected, so
	/// subclasses such as MAPIDefaultMapping only fix the initializer type.
	/// </summary>
	public class TMAPIMappingCreator<TInitializer> where TInitializer : MAPIMappingInitializer, new()
	{
		protected TMAPIMappingCreator()
		{
		}

		/// <summary>
		/// Returns false for a null or empty mapping, for any null entry, for any entry without
		/// TransferStrategySettings, and for any exception while enumerating. For example, with
		/// three entries where the second has null settings, the loop stops at the second and
		/// returns false, while the finally block still disposes the enumerator.
		/// </summary>
		public static bool IsValid(VDMapping a_mapping)
		{
			bool valid = false;
			if (a_mapping == null)
			{
				return valid;
			}
			try
			{
				if (a_mapping.Count < 1)
				{
					return valid;
				}
				IVDMappingEnumerator enumerator = a_mapping.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						VDMappingEntry current = enumerator.Current;
						if (current == null)
						{
							return false;
						}
						if (current.TransferStrategySettings == null)
						{
							return false;
						}
					}
				}
				finally
				{
					// IVDMappingEnumerator is only disposed when the runtime object actually
					// implements IDisposable.
					if (enumerator is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Each call builds a new mapping and a new initializer. Wrapping it in MAPIFieldMapping
		/// also sets its Name to "mapi".
		/// </summary>
		public static MAPIFieldMapping GetMapping(VDConfigSchema a_schema)
		{
			VDMapping mapping = new VDMapping();
			initMapping(a_schema, mapping);
			return new MAPIFieldMapping(mapping);
		}

		/// <summary>
		/// Same construction as GetMapping, but without the wrapper, so Name is left as VDMapping
		/// sets it.
		/// </summary>
		public static VDMapping GetVDMapping(VDConfigSchema a_schema)
		{
			VDMapping mapping = new VDMapping();
			initMapping(a_schema, mapping);
			return mapping;
		}

		/// <summary>
		/// Lets callers append the default columns to a mapping built elsewhere. It returns 0 when
		/// every default was added and -1 otherwise.
		/// </summary>
		public static int AddDefaultColumns(VDMapping a_mapping)
		{
			return addDefaultColumns(a_mapping);
		}

		/// <summary>
		/// These private helpers copy the initializer's helpers so the static default-column code
		/// can use them. This catch records no log call.
		/// </summary>
		private static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, uint a_columnName)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_columnName, VDMappingEntryFlags.None);
		}

		private static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, uint a_columnName, VDMappingEntryFlags a_flags)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_flags, new MAPICol(a_columnName));
		}

		private static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, VDMappingEntryFlags a_flags, IVDColumn a_col)
		{
			return addMappingEntry(a_schema, a_mapping, a_attributeName, a_flags, a_col, new VDAppendTransferStrategySettings());
		}

		private static bool addMappingEntry(VDConfigSchema a_schema, VDMapping a_mapping, string a_attributeName, VDMappingEntryFlags a_flags, IVDColumn a_col, IVDTransferStrategySettings a_transferSettings)
		{
			VDMappingEntry entry = new VDMappingEntry();
			entry.Destination = a_schema.GetAttribute(a_attributeName);
			if (entry.Destination != null)
			{
				entry.Source = new IVDColumn[1]
				{
					a_col
				};
				entry.TransferStrategySettings = a_transferSettings;
				entry.Flags = a_flags;
				addMappingEntry(a_mapping, entry);
			}
			return true;
		}

		private static bool addMappingEntry(VDMapping a_mapping, VDMappingEntry a_entry)
		{
			bool result = true;
			try
			{
				a_mapping.AddMappingEntry(a_entry);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// status never changes from 1, so this always returns 0 whatever the initializer or default
		/// columns report.
		/// </summary>
		private static int initMapping(VDConfigSchema a_schema, VDMapping a_mapping)
		{
			int status = 1;
			// A fresh initializer per call means no initializer state carries between mappings.
			// Its entries are added before the default columns.
			TInitializer initializer = new TInitializer();
			initializer.Initialize(a_schema, a_mapping);
			addDefaultColumns(a_mapping);
			if (status != 0)
			{
				return 0;
			}
			return -1;
		}

		private static int addDefaultColumns(VDMapping a_mapping)
		{
			bool allAdded = true;
			VDConfigSchema defaultSchema = VDConfigSchema.DefaultSchema;
			// Every default column shares these four flags, including ConfirmGuidCreation and both
			// hash candidate flags.
			VDMappingEntryFlags flags = VDMappingEntryFlags.PrimaryKeyCandidate | VDMappingEntryFlags.ConfirmGuidCreation | VDMappingEntryFlags.HashPrimaryKeyCandidate | VDMappingEntryFlags.HashImplicitPrimaryKeyCandidate;
			// Defaults resolve against VDConfigSchema.DefaultSchema, not the caller's schema. The
			// first eight use append settings, and recordInfo through dbServer each carry their
			// own transfer settings type.
			allAdded = (allAdded && addMappingEntry(defaultSchema, a_mapping, "vdir", flags, new VDConstColumnVDir()) && addMappingEntry(defaultSchema, a_mapping, "adapter", flags, new VDConstColumnAdapter()) && addMappingEntry(defaultSchema, a_mapping, "distinguishedName", flags, new VDConstColumnDistinguishedName()) && addMappingEntry(defaultSchema, a_mapping, "docref", flags, new VDConstColumnDocRef()) && addMappingEntry(defaultSchema, a_mapping, "objectClass", flags, new VDConstColumnObjectClass()) && addMappingEntry(defaultSchema, a_mapping, "adapterDisplayName", flags, new VDConstColumnAdapterDisplayName()) && addMappingEntry(defaultSchema, a_mapping, "adapterType", flags, new VDConstColumnAdapterType()) && addMappingEntry(defaultSchema, a_mapping, "adapterId", flags, new VDConstColumnAdapterId()) && addMappingEntry(defaultSchema, a_mapping, "recordInfo", flags, new VDConstColumnRecordInfo(), new VDMAPIRecordInfoTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "editInfo", flags, new VDConstColumnEditInfo(), new VDMAPIEditInfoTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbAppVersion", flags, new VDConstColumnDbAppVersion(), new VDMAPIDbAppVersionTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbDataBase", flags, new VDConstColumnDbDataBase(), new VDMAPIDbDataBaseTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbEntityType", flags, new VDConstColumnDbEntityType(), new VDMAPIDbEntityTypeTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbInstance", flags, new VDConstColumnDbInstance(), new VDMAPIDbInstanceTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbNativeId", flags, new VDConstColumnDbNativeId(), new VDMAPIDbNativeIdTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbParentId", flags, new VDConstColumnDbParentId(), new VDMAPIDbParentIdTransferStrategySettings()) && addMappingEntry(defaultSchema, a_mapping, "dbServer", flags, new VDConstColumnDbServer(), new VDMAPIDbServerTransferStrategySettings()));
			// The application-id entry is added directly, outside any try/catch and regardless of
			// allAdded. An exception here therefore propagates through initMapping to GetMapping
			// or AddDefaultColumns.
			VDMappingEntry mappingEntry = VDMappingDashboardHelper.CreateDefaultApplicationIdMappingEntry("MSOUTLOOK");
			a_mapping.AddMappingEntry(mappingEntry);
			// Short-circuits on allAdded: if the first group failed, none of these columns are added
			// and -1 is returned.
			if (allAdded && addMappingEntry(defaultSchema, a_mapping, "adapterClassification", flags, new VDColumn("adapterClassification")) && addMappingEntry(defaultSchema, a_mapping, "priority", flags, new VDColumn("priority")) && addMappingEntry(defaultSchema, a_mapping, "fuzzyMatch", flags, new VDColumn("fuzzyMatch")) && addMappingEntry(defaultSchema, a_mapping, "aggregatedMatch", flags, new VDColumn("aggregatedMatch")) && addMappingEntry(defaultSchema, a_mapping, "iconIndex", flags, new VDColumn("iconIndex")) && addMappingEntry(defaultSchema, a_mapping, "jpegPhotoSource", flags, new VDConstColumnJpgPhotoSource()))
			{
				return 0;
			}
			return -1;
		}

		/// <summary>
		/// Maps each uint column ID to the destination attribute's ID text. An existing key is
		/// kept, so the first entry seen for a tag wins.
		/// </summary>
		private void addEntry(VDMappingEntry a_source, Dictionary<uint, string> a_target)
		{
			if (a_source != null)
			{
				IVDColumn[] source = a_source.Source;
				if (source != null)
				{
					int length = source.GetLength(0);
					if (length >= 1)
					{
						for (int i = 0; i < length; i++)
						{
							if (source[i] != null && source[i].ID is uint tag && !a_target.ContainsKey(tag))
							{
								a_target.Add(tag, a_source.Destination.ID.ToString());
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Binds the creator to the base initializer. Callers use the static members, for example
	/// MAPIDefaultMapping.GetMapping(schema).
	/// </summary>
	public class MAPIDefaultMapping : TMAPIMappingCreator<MAPIMappingInitializer>
	{
		protected MAPIDefaultMapping()
		{
		}
	}
	/// <summary>
	/// Pairs a MAPI result code with optional text. Both fields are public and mutable, and the
	/// parameterless constructor leaves them at their defaults.
	/// </summary>
	public class MAPIError
	{
		public eMapiError Result;

		public string Description;

		public MAPIError()
		{
		}

		public MAPIError(eMapiError a_result, string a_desc)
		{
			Result = a_result;
			Description = a_desc;
		}

		/// <summary>
		/// A null Description becomes "Unknown Error". For FailOneProvider the extra resource text
		/// is appended after a CRLF, and for other codes the description passes through unchanged.
		/// </summary>
		public static VDMAPIException CreateException(MAPIError a_instance)
		{
			string resultName = null;
			string description = ((a_instance.Description != null) ? a_instance.Description : "Unknown Error");
			string errorInformation = getErrorInformation(a_instance.Result);
			if (errorInformation != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(description);
				stringBuilder.Append("\r\n");
				stringBuilder.Append(errorInformation);
				description = stringBuilder.ToString();
			}
			string enumName = a_instance.Result.ToString();
			if (enumName != null)
			{
				resultName = string.Copy(enumName);
			}
			// The enum is cast to uint for the numeric code, and its name travels alongside as
			// resultName.
			return new VDMAPIException((uint)a_instance.Result, ResXCltExport.Log_GenericExceptionObj(description), resultName);
		}

		/// <summary>
		/// Unlike CreateException, this never appends the extra error information. bWarn only
		/// selects warning or error formatting of the description.
		/// </summary>
		public static VDMAPIException CreateSpecialException(MAPIError a_instance, bool bWarn)
		{
			uint code = (uint)a_instance.Result;
			string resultName = null;
			string description = ((a_instance.Description != null) ? a_instance.Description : "Unknown Error");
			string enumName = a_instance.Result.ToString();
			if (enumName != null)
			{
				resultName = string.Copy(enumName);
			}
			if (bWarn)
			{
				return new VDMAPIException(code, ResXCltExport.Log_GenericWarningObj(description), resultName);
			}
			return new VDMAPIException(code, ResXCltExport.Log_GenericErrorObj(description), resultName);
		}

		public VDMAPIException ToException()
		{
			return CreateException(this);
		}

		public VDMAPIException ToExceptionError()
		{
			return CreateSpecialException(this, bWarn: false);
		}

		public VDMAPIException ToExceptionWarning()
		{
			return CreateSpecialException(this, bWarn: true);
		}

		public string ToDisplayString()
		{
			return toDisplayString();
		}

		/// <summary>
		/// Only FailOneProvider has extra text. Every other code yields null, which CreateException
		/// treats as nothing to append.
		/// </summary>
		private static string getErrorInformation(eMapiError a_err)
		{
			string result = null;
			switch (a_err)
			{
			case eMapiError.FailOneProvider:
				result = string.Copy(ResXCltExport.Inf_FailOneProvider);
				break;
			default:
				result = null;
				break;
			}
			return result;
		}

		/// <summary>
		/// Result 0 yields "ErrorSuccess". Otherwise the code is printed in uppercase hex without
		/// padding, so a code of 255 with a null Description gives "Error 0xFF, ".
		/// </summary>
		protected string toDisplayString()
		{
			uint code = (uint)Result;
			if (code == 0)
			{
				return "ErrorSuccess";
			}
			string hexCode = code.ToString("X");
			string description = Description ?? "";
			return string.Format("Error 0x{0}, {1}", hexCode, description);
		}
	}
	/// <summary>
	/// Wraps one VDMapping and exposes its source columns keyed by MAPI tag.
	/// </summary>
	public class MAPIFieldMapping
	{
		private VDMapping m_mapping;

		public VDMapping Mapping
		{
			get
			{
				return m_mapping;
			}
			set
			{
				m_mapping = value;
			}
		}

		/// <summary>
		/// Renames the caller's mapping object itself. A null argument therefore fails here, and
		/// assigning through the Mapping setter later does not rename.
		/// </summary>
		public MAPIFieldMapping(VDMapping Mapping)
		{
			m_mapping = Mapping;
			m_mapping.Name = "mapi";
		}

		/// <summary>
		/// Looks up the entry for a_attrName and reads only its first source column. The result is
		/// false when the entry is absent, has no source, or that column is not an IMAPIColumn, and
		/// a_colTag is then left untouched.
		/// </summary>
		public bool GetColumnName(string a_attrName, ref uint a_colTag)
		{
			if (!m_mapping.TryGetMappingEntry(a_attrName, out var entry))
			{
				return false;
			}
			if (entry.Source == null || entry.Source.Length < 1)
			{
				return false;
			}
			if (!(entry.Source[0] is IMAPIColumn column))
			{
				return false;
			}
			// The cast unboxes ID, so an IMAPIColumn here must hold its ID as a uint.
			a_colTag = (uint)column.ID;
			return true;
		}

		/// <summary>
		/// Requires every entry to have a Source with at least one element, since Source[0] is read
		/// unchecked. Non-uint IDs are skipped, and the HashSet absorbs duplicate tags.
		/// </summary>
		public void ToSet(HashSet<uint> a_Set)
		{
			IVDMappingEnumerator enumerator = m_mapping.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					VDMappingEntry current = enumerator.Current;
					if (current.Source[0].ID is uint)
					{
						a_Set.Add((uint)current.Source[0].ID);
					}
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Fills a tag-to-attribute-ID map. Keys already in a_Map are never overwritten, so
		/// existing contents and earlier entries take precedence.
		/// </summary>
		public void ToMap(Dictionary<uint, string> a_Map)
		{
			IVDMappingEnumerator enumerator = m_mapping.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					VDMappingEntry current = enumerator.Current;
					addEntry(current, a_Map);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Keys by column.GetName() rather than by ID and stores the column object itself.
		/// Duplicate names likewise keep the first column.
		/// </summary>
		public void ToMap(Dictionary<uint, IMAPIColumn> a_Map)
		{
			IVDMappingEnumerator enumerator = m_mapping.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					VDMappingEntry current = enumerator.Current;
					addEntry(current, a_Map);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
		}

		public bool IsValid()
		{
			return IsValid(m_mapping);
		}

		/// <summary>
		/// Applies the same checks as TMAPIMappingCreator.IsValid, so a mapping from GetMapping
		/// passes as long as every entry carries transfer settings.
		/// </summary>
		public static bool IsValid(VDMapping a_mapping)
		{
			bool valid = false;
			if (a_mapping == null)
			{
				return valid;
			}
			try
			{
				if (a_mapping.Count < 1)
				{
					return valid;
				}
				IVDMappingEnumerator enumerator = a_mapping.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						VDMappingEntry current = enumerator.Current;
						if (current == null)
						{
							return false;
						}
						if (current.TransferStrategySettings == null)
						{
							return false;
						}
					}
				}
				finally
				{
					if (enumerator is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		private void addEntry(VDMappingEntry a_source, Dictionary<uint, string> a_target)
		{
			if (a_source != null)
			{
				IVDColumn[] source = a_source.Source;
				if (source != null)
				{
					int length = source.GetLength(0);
					if (length >= 1)
					{
						for (int i = 0; i < length; i++)
						{
							if (source[i] != null && source[i].ID is uint tag && !a_target.ContainsKey(tag))
							{
								a_target.Add(tag, a_source.Destination.ID.ToString());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only IMAPIColumn sources are collected. Other column kinds, such as the constant default
		/// columns, add nothing.
		/// </summary>
		private void addEntry(VDMappingEntry a_source, Dictionary<uint, IMAPIColumn> a_target)
		{
			if (a_source != null)
			{
				IVDColumn[] source = a_source.Source;
				if (source != null)
				{
					int length = source.GetLength(0);
					if (length >= 1)
					{
						for (int i = 0; i < length; i++)
						{
							if (source[i] != null && source[i] is IMAPIColumn column)
							{
								uint key = column.GetName();
								if (!a_target.ContainsKey(key))
								{
									a_target.Add(key, column);
								}
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// None and Default share 0, and Max equals AddressBook. The fields are static but not
	/// readonly, so code can reassign them at runtime.
	/// </summary>
	public static class MAPIFolderTags
	{
		public static int None = 0;

		public static int Default = 0;

		public static int PublicFolder = 2;

		public static int ContactFolder = 3;

		public static int AddressBook = 4;

		public static int Max = 4;
	}
	/// <summary>
	/// Each value is a distinct bit, so flags combine bitwise; for example Hidden | ReadOnly is 3.
	/// </summary>
	public static class MAPIAttrFlags
	{
		public static int None = 0;

		public static int Hidden = 1;

		public static int ReadOnly = 2;

		public static int System = 4;
	}
}
