/*
 * Holds the settings of a "COMMANDER" endpoint: an internal name, two interim-result thresholds, a
 * size limit and one field mapping, which is kept in the base data's mapping dictionary under the
 * key "Commander". An instance comes from defaults, from binary serialization, or from an XML
 * "SpecialConfig" element. GetObjectData and the serialization constructor write and read the same
 * five named values. CreateConfigXml and SetConfiguration exchange four of them. After loading,
 * CorrectMapping brings an older mapping up to date: it ensures the providerInfo, xmppAddress and
 * xmppAccount entries, and for versions below 1.2 it adds sipAddress and raises ClassVersion.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using static CALBEREL.Atlas.VDir.Log;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint.Commander
{
    [Serializable]
    public class Configuration : VDEndpointConfiguration<Configuration>, ISerializable
    {
        /// <summary>
        /// Version 1.2 marks a configuration whose mapping already carries the sipAddress entry.
        /// CorrectMapping compares ClassVersion against it and sets ClassVersion to it once that
        /// entry is ensured.
        /// </summary>
        private readonly Version _versionContainsSipInMapping = new Version(1, 2);

        /// <summary>
        /// Format version of the stored settings. It is restored from serialized data or XML, and
        /// is 1.2 for defaults.
        /// </summary>
        public Version ClassVersion { get; private set; }

        public string NameInternal { get; set; }

        /// <summary>
        /// The default is 300; it is restored by both the serialization and XML paths.
        /// </summary>
        public int MsecToWaitBeforeInterimResultIsSend { get; set; }

        /// <summary>
        /// The default is 20; it is restored by both the serialization and XML paths.
        /// </summary>
        public int CountToWaitBeforeInterimResultIsSend { get; set; }


        /// <summary>
        /// A null schema makes the default mapping use VDConfigSchema.DefaultSchema.
        /// </summary>
        public Configuration(VDConfigSchema a_configSchema)
        {
            InitWithDefaultValues(a_configSchema);
        }

        /// <summary>
        /// GetValue throws when a named value is missing or cannot be converted. Any exception in
        /// the block sends control to the catch, which resets every setting to defaults.
        /// </summary>
        public Configuration(SerializationInfo info, StreamingContext context)
        {
            try
            {
                ClassVersion = (Version) info.GetValue(ConfigAttrNames.ClassVersion, typeof(Version));
                NameInternal = (string) info.GetValue(ConfigAttrNames.NameInternal, typeof(string));
                MsecToWaitBeforeInterimResultIsSend =
                    (int) info.GetValue(ConfigAttrNames.MsecToWaitBeforeInterimResultIsSend, typeof(int));
                CountToWaitBeforeInterimResultIsSend =
                    (int) info.GetValue(ConfigAttrNames.CountToWaitBeforeInterimResultIsSend, typeof(int));

                // Only the size limit of the base data is read back here. The mapping is not among
                // the values read.
                m_baseData.SizeLimit = (int) info.GetValue(ConfigAttrNames.SizeLimit, typeof(int));
            }
            catch (Exception)
            {
                // Values already read before the failure are overwritten as well, and the mapping
                // is built from the default schema.
                InitWithDefaultValues();
            }

            // Runs on both the restored path and the fallback path.
            CheckPhoneNumberFormat();
        }


        /// <summary>
        /// The provider and XMPP steps run on every call, whatever the version. Only the SIP step
        /// depends on version. For example, with ClassVersion 1.1 and no sipAddress entry, the
        /// entry is added and ClassVersion becomes 1.2, so a second call returns at the version
        /// check.
        /// </summary>
        public void CorrectMapping(VDConfigSchema a_schema)
        {
            if (IsMissingProviderInfo())
            {
                AddProviderInfoToMapping(a_schema);
            }
            
            UpdateXmppAddress(a_schema);
            UpdateXmppAccount(a_schema);

            // Version 1.2 or higher, or an empty mapping, leaves both the SIP entry and
            // ClassVersion untouched.
            if (VersionConsidersSipInMapping() || IsMappingEmpty())
            {
                return;
            }

            if (!ContainsSip())
            {
                AddSipAddressToMapping(a_schema);
            }

            // The version is raised even when sipAddress was already present, so the check is
            // skipped next time.
            ClassVersion = _versionContainsSipInMapping;
        }


        /// <summary>
        /// An existing providerInfo entry is kept as it is. Unlike the XMPP entries, its source and
        /// flags are not checked.
        /// </summary>
        private bool IsMissingProviderInfo()
        {
            return Mapping.ContainsMappingEntry("providerInfo") == false;
        }

        private void AddProviderInfoToMapping(VDConfigSchema a_schema)
        {
            var providerInfoEntry = new VDMappingEntry
            {
                Source = new IVDColumn[] { a_schema.GetAttribute("providerInfo") },
                Destination = new VDColumn("providerInfo"),
                TransferStrategySettings = new VDCopyTransferStrategySettings(),
                Flags = VDMappingEntryFlags.Hidden | VDMappingEntryFlags.WriteOnly | VDMappingEntryFlags.AllowEmpty
            };   
  
            Mapping.AddMappingEntry(providerInfoEntry);
        }

        /// <summary>
        /// The entry is kept only if its first source is a schema attribute named "xmppAddress" and
        /// its flags are exactly Hidden, WriteOnly and AllowEmpty. A missing flag, an extra flag or
        /// a different source makes it be rebuilt from the schema.
        /// </summary>
        private void UpdateXmppAddress(VDConfigSchema a_schema)
        {
            if (Mapping.TryGetMappingEntry("xmppAddress", out VDMappingEntry xmppAddressMappingEntry) == false)
            {
                AddXmppAddressToMapping(a_schema);
                return;
            }

            // The as cast gives null for a source column that is not a VDConfigSchemaAttribute, so
            // such an entry fails the name test and is replaced.
            var attributeName = (xmppAddressMappingEntry.Source[0] as VDConfigSchemaAttribute)?.AttributeName;
            if (attributeName != "xmppAddress" ||
                xmppAddressMappingEntry.Flags != (VDMappingEntryFlags.Hidden | VDMappingEntryFlags.WriteOnly | VDMappingEntryFlags.AllowEmpty))
            {
                Mapping.RemoveMappingEntry("xmppAddress");
                AddXmppAddressToMapping(a_schema);
            }
        }

        private void AddXmppAddressToMapping(VDConfigSchema a_schema)
        {
            var xmppAddressEntry = new VDMappingEntry
            {
                Source = new IVDColumn[] { a_schema.GetAttribute("xmppAddress") },
                Destination = new VDColumn("xmppAddress"),
                TransferStrategySettings = new VDCopyTransferStrategySettings(),
                Flags = VDMappingEntryFlags.Hidden | VDMappingEntryFlags.WriteOnly | VDMappingEntryFlags.AllowEmpty
            };   
  
            Mapping.AddMappingEntry(xmppAddressEntry);
        }

        /// <summary>
        /// Works like UpdateXmppAddress, but the entry found under the destination name
        /// "xmppAccount" must take its source from the schema attribute "internalXmppAddress".
        /// </summary>
        private void UpdateXmppAccount(VDConfigSchema a_schema)
        {
            if (Mapping.TryGetMappingEntry("xmppAccount", out VDMappingEntry xmppAccountMappingEntry) == false)
            {
                AddXmppAccountToMapping(a_schema);
                return;
            }

            var attributeName = (xmppAccountMappingEntry.Source[0] as VDConfigSchemaAttribute)?.AttributeName;
            if (attributeName != "internalXmppAddress" ||
                xmppAccountMappingEntry.Flags != (VDMappingEntryFlags.Hidden | VDMappingEntryFlags.WriteOnly | VDMappingEntryFlags.AllowEmpty))
            {
                Mapping.RemoveMappingEntry("xmppAccount");
                AddXmppAccountToMapping(a_schema);
            }
        }

        private void AddXmppAccountToMapping(VDConfigSchema a_schema)
        {
            var xmppAccountEntry = new VDMappingEntry
            {
                Source = new IVDColumn[] { a_schema.GetAttribute("internalXmppAddress") },
                Destination = new VDColumn("xmppAccount"),
                TransferStrategySettings = new VDCopyTransferStrategySettings(),
                Flags = VDMappingEntryFlags.Hidden | VDMappingEntryFlags.WriteOnly | VDMappingEntryFlags.AllowEmpty
            };   
  
            Mapping.AddMappingEntry(xmppAccountEntry);
        }

        private bool VersionConsidersSipInMapping()
        {
            // Version compares component by component: 1.1 gives false, while 1.2 and 1.2.5 give
            // true.
            return ClassVersion >= _versionContainsSipInMapping;
        }

        private bool IsMappingEmpty()
        {
            // A null mapping and a mapping with no entries both count as empty.
            return Mapping?.MappingEntries == null || Mapping.MappingEntries.Count == 0;
        }

        private bool ContainsSip()
        {
            return Mapping.ContainsMappingEntry("sipAddress");
        }

        /// <summary>
        /// Unlike the provider and XMPP entries, sipAddress gets no flags. This matches its entry
        /// in VDCommanderMapping's default list.
        /// </summary>
        private void AddSipAddressToMapping(VDConfigSchema a_vdConfigSchema)
        {
            var sipAddressEntry = new VDMappingEntry
            {
                Source = new IVDColumn[] {a_vdConfigSchema.GetAttribute("sipAddress")},
                Destination = new VDColumn("sipAddress"),
                TransferStrategySettings = new VDCopyTransferStrategySettings(),
                Flags = VDMappingEntryFlags.None
            };

            Mapping.AddMappingEntry(sipAddressEntry);
        }


        /// <summary>
        /// Without a schema the default mapping comes from VDConfigSchema.DefaultSchema. Each
        /// configuration gets its own new mapping.
        /// </summary>
        private void InitWithDefaultValues(VDConfigSchema a_configSchema=null)
        {
            // Defaults start at 1.2 because the default mapping already contains sipAddress, so
            // CorrectMapping skips the SIP step for them.
            ClassVersion = new Version(1, 2);

            // A fresh base data object replaces any earlier one. On the deserialization fallback,
            // partly restored base data is dropped too.
            m_baseData = new VDEndpointSerial();
            m_baseData.EndpointType = "COMMANDER";
            m_baseData.SizeLimit = 300;

            NameInternal = "Commander";

            // Assigned through the Mapping setter, which stores the mapping under the key
            // "Commander".
            Mapping = a_configSchema != null ? VDCommanderMapping.CreateDefaultMapping(a_configSchema) 
                                             : VDCommanderMapping.CreateDefaultMapping();

            m_baseData.DialParamGuid = VDTelephonyServices.GetDefaultDialParamGuid();
            m_baseData.PhoneNumberFormat = VDPhoneNumberFormat.Networkformat;

            CountToWaitBeforeInterimResultIsSend = 20;
            MsecToWaitBeforeInterimResultIsSend = 300;
            SizeLimit = 100;
        }

        /// <summary>
        /// Any phone number format other than network format is overwritten in the base data.
        /// </summary>
        private void CheckPhoneNumberFormat()
        {
            if (PhoneNumberFormat != VDPhoneNumberFormat.Networkformat)
            {
                m_baseData.PhoneNumberFormat = VDPhoneNumberFormat.Networkformat;
            }
        }


        /// <summary>
        /// Keys under which the values are stored in SerializationInfo; the version key is
        /// "Version". Renaming a key makes data stored under the old name unreadable, which sends
        /// the serialization constructor to its defaults.
        /// </summary>
        private static class ConfigAttrNames
        {
            public const string ClassVersion = "Version";
            public const string NameInternal = "NameInternal";
            public const string MsecToWaitBeforeInterimResultIsSend = "MsecToWaitBeforeInterimResultIsSend";
            public const string CountToWaitBeforeInterimResultIsSend = "CountToWaitBeforeInterimResultIsSend";
            public const string SizeLimit = "SizeLimit";
        }


        #region ISerializable member

        /// <summary>
        /// Writes the five values the serialization constructor reads back. The catch swallows any
        /// exception, so the object is still serialized with whatever values were added before the
        /// failure.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue(ConfigAttrNames.ClassVersion, ClassVersion);
                info.AddValue(ConfigAttrNames.NameInternal, NameInternal);
                info.AddValue(ConfigAttrNames.MsecToWaitBeforeInterimResultIsSend,
                    MsecToWaitBeforeInterimResultIsSend);
                info.AddValue(ConfigAttrNames.CountToWaitBeforeInterimResultIsSend,
                    CountToWaitBeforeInterimResultIsSend);
                info.AddValue(ConfigAttrNames.SizeLimit, m_baseData.SizeLimit);
            }
            catch (Exception)
            {
                // Store data anyway
            }
        }

        #endregion

        /// <summary>
        /// The getter returns the value of the first dictionary entry, whatever its key, or null
        /// when the dictionary is null or empty. The setter creates the dictionary on demand. If a
        /// "Commander" key exists, only its value is replaced. Otherwise every other entry is
        /// removed first, so {"Other": m} becomes {"Commander": value}.
        /// </summary>
        public VDMapping Mapping
        {
            get
            {
                //return null if mapping is not set
                if (m_baseData.Mapping == null)
                {
                    return null;
                }
                //return null if the first (and only) element doesn't has it's own mapping
                if (m_baseData.Mapping.Count < 1)
                {
                    return null;
                }

                return m_baseData.Mapping.ElementAt(0).Value;
            }
            set
            {
                if (m_baseData.Mapping == null)
                {
                    m_baseData.Mapping = new System.Collections.Generic.Dictionary<string, VDMapping>();
                }

                if (m_baseData.Mapping.ContainsKey("Commander"))
                {
                    m_baseData.Mapping["Commander"] = value;
                }
                else
                {
                    m_baseData.Mapping.Clear();
                    m_baseData.Mapping.Add("Commander", value);
                }
            }
        }

        /// <summary>
        /// Compares ClassVersion, Guid, Name, NameInternal and the two interim thresholds. The
        /// mapping, size limit and phone number format are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var compareObj = obj as Configuration;

            // If parameter cannot be cast to Configuration return false:
            if (compareObj == null)
            {
                return false;
            }

            if (compareObj.ClassVersion.Equals(ClassVersion))
                if (compareObj.Guid.Equals(Guid))
                    if (compareObj.Name.Equals(Name))
                        if (compareObj.NameInternal.Equals(NameInternal))
                            if (compareObj.CountToWaitBeforeInterimResultIsSend.Equals(
                                CountToWaitBeforeInterimResultIsSend))
                                if (compareObj.MsecToWaitBeforeInterimResultIsSend.Equals(
                                    MsecToWaitBeforeInterimResultIsSend))
                                    return true;

            return false;
        }

        /// <summary>
        /// Hashes the same six values Equals compares, joined into one string, so equal objects get
        /// equal hash codes. For example, version 1.2, name "A", internal name "Commander", 20 and
        /// 300 give "1.2", the Guid text, then "ACommander20300".
        /// </summary>
        public override int GetHashCode()
        {
            return string
                .Format("{0}{1}{2}{3}{4}{5}", ClassVersion, Guid, Name, NameInternal,
                    CountToWaitBeforeInterimResultIsSend, MsecToWaitBeforeInterimResultIsSend).GetHashCode();
        }

        /// <summary>
        /// Writes four values under a "SpecialConfig" root. The size limit and the mapping are not
        /// included. SetConfiguration reads the same element names, but it looks for
        /// "SpecialConfig" as a child of the element it is given.
        /// </summary>
        internal XElement CreateConfigXml()
        {
            var xml = new XElement("SpecialConfig");
            xml.Add(new XElement("Version", ClassVersion));
            xml.Add(new XElement("NameInternal", NameInternal));
            xml.Add(new XElement("CountToWaitBeforeInterimResultIsSend", CountToWaitBeforeInterimResultIsSend));
            xml.Add(new XElement("MsecToWaitBeforeInterimResultIsSend", MsecToWaitBeforeInterimResultIsSend));
            return xml;
        }

        /// <summary>
        /// Each value element is optional, and an absent one keeps the current value. Elements are
        /// read in order: Version, NameInternal, Count, Msec. If one fails to parse, such as "abc"
        /// for a count, the values already set stay and the later ones are not read.
        /// </summary>
        internal void SetConfiguration(XElement a_configXml)
        {
            XElement xElement = null;

            try
            {
                // When no "SpecialConfig" child exists, the method returns here, and the phone
                // number check at the end is skipped too. A null argument throws inside the try
                // and is logged with an empty element name.
                a_configXml = a_configXml.Element("SpecialConfig");
                if (a_configXml == null)
                {
                    return;
                }

                xElement = a_configXml.Element("Version");
                if (xElement != null)
                {
                    // The Version constructor needs at least two components: "1.1" parses, while
                    // "1" throws and is logged.
                    ClassVersion = new Version(xElement.Value);
                }

                xElement = a_configXml.Element("NameInternal");
                if (xElement != null)
                {
                    NameInternal = xElement.Value;
                }

                xElement = a_configXml.Element("CountToWaitBeforeInterimResultIsSend");
                if (xElement != null)
                {
                    CountToWaitBeforeInterimResultIsSend = int.Parse(xElement.Value);
                }

                xElement = a_configXml.Element("MsecToWaitBeforeInterimResultIsSend");
                if (xElement != null)
                {
                    MsecToWaitBeforeInterimResultIsSend = int.Parse(xElement.Value);
                }
            }
            catch (Exception ex)
            {
                // xElement still holds the last element looked up, so the log names the element
                // whose value failed to parse.
                Log.Common.LOG_ERROR("Commander.Configuration.SetConfiguration",
                    new ATFormatString("Exception: {0}\r\n" + "Element: {1}", ex.ToString(),
                        xElement != null ? xElement.Name : string.Empty));
            }

            // Runs after a logged exception too, but not after the early return for a missing
            // "SpecialConfig" element.
            CheckPhoneNumberFormat();
        }
    }
}
