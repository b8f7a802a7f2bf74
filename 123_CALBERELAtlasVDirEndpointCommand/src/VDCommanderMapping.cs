/*
 * Builds the Commander default field mapping. Each entry copies one schema attribute (the source)
 * into an endpoint column (the destination). The constructor resolves every source against a
 * schema, DefaultSchema when none is given. It adds a fixed list in three flag groups: no flags,
 * Hidden/WriteOnly/AllowEmpty, and the same plus ReadonlySource for jpegPhotoSource alone.
 * CreateDefaultMapping copies these entries into a plain VDMapping named "Commander", the form
 * Configuration stores. VerifyMapping rejects a mapping that is null, empty, or has no entry whose
 * first source ID is "entryID".
 */
using System;

using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Endpoint.Commander
{

    public class VDCommanderMapping : VDMapping
    {
        /// <summary>
        /// Name given to the default mapping, also used by the mapping extensions. Configuration
        /// uses the same text as its dictionary key.
        /// </summary>
        public const string Key = "Commander";

        /// <summary>
        /// Set before AddFieldMappings runs, because every entry's source is fetched from it.
        /// </summary>
        private readonly VDConfigSchema _schema;

        /// <summary>
        /// One static copy-strategy settings object, shared by every entry except jpegPhoto and by
        /// all instances.
        /// </summary>
        private static readonly IVDTransferStrategySettings DefaultTransferStrategySettings = new VDCopyTransferStrategySettings();



        public VDCommanderMapping() : this(VDConfigSchema.DefaultSchema)
        {
        }

        public VDCommanderMapping(VDConfigSchema a_schema)
        {
            _schema = a_schema;
            AddFieldMappings();
        }



        /// <summary>
        /// Returns the ID of the first source column of the entry stored under a_queryField, or
        /// null if there is none. For the default list, "xmppAccount" yields the ID of the
        /// attribute fetched for "internalXmppAddress". An ID that is not a string makes the cast
        /// throw.
        /// </summary>
        public String GetAttributeName(String a_queryField)
        {
            VDMappingEntry mappingItem;
            if (!TryGetMappingEntry(a_queryField, out mappingItem)) return null;
            return (String)mappingItem.Source[0].ID;
        }


        /// <summary>
        /// defaultFlags changes as the list goes on. Entries before it is reassigned get no flags,
        /// later ones are hidden, write-only and may be empty, and the final OR affects only the
        /// last entry.
        /// </summary>
        private void AddFieldMappings()
        {
            VDMappingEntryFlags defaultFlags = VDMappingEntryFlags.None;


            AddMappingEntry("company", "company", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("company2", "company2", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("department", "department", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("givenName", "givenName", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("sn", "sn", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("title", "title", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("personalTitle", "personalTitle", defaultFlags,
                DefaultTransferStrategySettings);
            // VDMappingEntryFlags.None here is the same value defaultFlags holds at this point.
            AddMappingEntry("salutation", "salutation", VDMappingEntryFlags.None,
                DefaultTransferStrategySettings);
            AddMappingEntry("customerID", "customerID", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("l", "l", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("streetAddress", "streetAddress", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("postalCode", "postalCode", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("co", "co", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("st", "st", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("privateAddressCity", "privateAddressCity", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("privateAddressStreet", "privateAddressStreet", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("privateAddressPostalCode", "privateAddressPostalCode", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("privateAddressCountry", "privateAddressCountry", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("privateAddressState", "privateAddressState", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("telephoneNumber", "telephoneNumber", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("mobile", "mobile", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("homePhone", "homePhone", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("telephoneNumber2", "telephoneNumber2", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("telephoneNumber3", "telephoneNumber3", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("facsimileTelephoneNumber", "facsimileTelephoneNumber", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("facsimileTelephoneNumber2", "facsimileTelephoneNumber2", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("mail", "mail", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("mail2", "mail2", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("mail3", "mail3", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("url", "url", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("birthdate", "birthdate", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("businessCategory", "businessCategory", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("notice", "notice", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("custom1", "custom1", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("custom2", "custom2", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("custom3", "custom3", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("custom4", "custom4", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("adapterClassification", "adapterClassification",
                defaultFlags, DefaultTransferStrategySettings);
            AddMappingEntry("priority", "priority", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("fuzzyMatch", "fuzzyMatch", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("aggregatedMatch", "aggregatedMatch", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("iconIndex", "iconIndex", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("hasPhoto", "hasPhoto", defaultFlags,
                DefaultTransferStrategySettings);
            // Only jpegPhoto gets its own image transfer settings instead of the shared copy
            // settings.
            AddMappingEntry("jpegPhoto", "jpegPhoto", defaultFlags,
                new VDImageTransferStrategySettings(false));

            // Configuration.CorrectMapping adds this same entry, with no flags, to mappings from
            // versions before 1.2.
            AddMappingEntry("sipAddress", "sipAddress", defaultFlags,
                DefaultTransferStrategySettings);

            // Configuration.UpdateXmppAddress and UpdateXmppAccount require exactly this flag set
            // on their entries; any other set makes them rebuild the entry.
            defaultFlags = VDMappingEntryFlags.AllowEmpty | VDMappingEntryFlags.Hidden |
                           VDMappingEntryFlags.WriteOnly;
            AddMappingEntry("providerInfo", "providerInfo", defaultFlags,
                DefaultTransferStrategySettings);
            // The only entry whose source and destination names differ: the schema's
            // internalXmppAddress feeds the xmppAccount column.
            AddMappingEntry("internalXmppAddress", "xmppAccount", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("xmppAddress", "xmppAddress", defaultFlags,
                DefaultTransferStrategySettings);

            // VerifyMapping requires an entry with the source ID "entryID", so removing this line
            // makes the default mapping fail verification.
            AddMappingEntry("entryID", "entryID", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("editInfo", "editInfo", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("recordInfo", "recordInfo", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dataSource", "dataSource", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbAppVersion", "dbAppVersion", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbApplication", "dbApplication", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbDataBase", "dbDataBase", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbEntityType", "dbEntityType", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbInstance", "dbInstance", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbNativeId", "dbNativeId", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbParentId", "dbParentId", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("dbServer", "dbServer", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("adapter", "adapter", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("docref", "docref", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("distinguishedName", "distinguishedName", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("intuserguid", "intuserguid", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("vdir", "vdir", defaultFlags,
                DefaultTransferStrategySettings);

            AddMappingEntry("adapterType", "adapterType", defaultFlags,
                DefaultTransferStrategySettings);
            AddMappingEntry("adapterDisplayName", "adapterDisplayName", defaultFlags,
                DefaultTransferStrategySettings);

            // The OR keeps the three hidden flags and adds ReadonlySource. Because it comes last,
            // only jpegPhotoSource gets it.
            defaultFlags |= VDMappingEntryFlags.ReadonlySource;
            AddMappingEntry("jpegPhotoSource", "jpegPhotoSource", defaultFlags, DefaultTransferStrategySettings);

        }


        /// <summary>
        /// Wraps the schema attribute in a one-element source array and hands the entry to the base
        /// class's AddMappingEntry overload.
        /// </summary>
        private void AddMappingEntry(string a_vdirAttribute, string a_endpointAttribute, VDMappingEntryFlags a_flags,
            IVDTransferStrategySettings a_transferStrategySettings)
        {
            var mappingItem = new VDMappingEntry
            {
                Source = new IVDColumn[] {_schema.GetAttribute(a_vdirAttribute)},
                Destination = new VDColumn(a_endpointAttribute),
                TransferStrategySettings = a_transferStrategySettings,
                Flags = a_flags
            };
            AddMappingEntry(mappingItem);
        }



        public static VDMapping CreateDefaultMapping()
        {
            return CreateDefaultMapping(VDConfigSchema.DefaultSchema);
        }

        /// <summary>
        /// Each call builds a new mapping from a_schema, so changes made by one caller do not
        /// affect others.
        /// </summary>
        public static VDMapping CreateDefaultMapping(VDConfigSchema a_schema)
        {
            // The result is a plain VDMapping, not a VDCommanderMapping, so GetAttributeName
            // cannot be called on it. The temporary VDCommanderMapping only supplies the entries.
            var mapping = new VDMapping {Name = Key};
            var fieldMappings = new VDCommanderMapping(a_schema);
            IVDMappingEnumerator en = fieldMappings.GetEnumerator();
            while (en.MoveNext())
            {
                mapping.AddMappingEntry(en.Current);
            }

            return mapping;
        }


        /// <summary>
        /// Returns normally for a valid mapping. It throws VDInvalidMappingException when the
        /// mapping is null or empty, or when no entry takes its first source from "entryID".
        /// </summary>
        public static void VerifyMapping(VDMapping a_mapping)
        {
            if(EmptyMapping(a_mapping))
                throw new VDInvalidMappingException();
            if(EntryIdMissing(a_mapping))
                throw new VDInvalidMappingException();
        }

        private static bool EmptyMapping(VDMapping a_mapping)
        {
            // A null mapping counts as empty, so EntryIdMissing is only reached with a non-null
            // mapping.
            if(null == a_mapping || 0 == a_mapping.Count)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Scans until the first entry whose first source ID is the string "entryID". Entries with
        /// a null or empty Source and non-string IDs are skipped. For example, a mapping with only
        /// "mail" and "sn" returns true, and VerifyMapping throws.
        /// </summary>
        private static bool EntryIdMissing(VDMapping a_mapping)
        {
            bool entryIdIsMissing = true;
            IVDMappingEnumerator enu = a_mapping.GetEnumerator();
            while (enu.MoveNext())
            {
                if (enu.Current.Source == null || enu.Current.Source.Length == 0)
                {
                    continue;
                }

                if (enu.Current.Source[0].ID is string &&
                    ((string)enu.Current.Source[0].ID) == "entryID")
                {
                    entryIdIsMissing = false;
                    break;
                }
            }

            return entryIdIsMissing;
        }
    }
}
