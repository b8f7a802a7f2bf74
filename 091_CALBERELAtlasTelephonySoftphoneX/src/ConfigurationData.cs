/*
 * Converts a list of configuration entries to and from a single XML string. Serialize copies each
 * Entry into the XML-mapped InternalConfigurationDataConfiguration, with the Guid as text, and
 * writes them under an InternalConfigurationData root that carries the interface version.
 * Deserialize reverses this. Instead of throwing or returning null, it reports any unusable input
 * as an empty entry list with InterfaceVersion -1.
 */
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Telephony.SoftphoneXmlLib
{
    public class ConfigurationData
    {
        #region Properties

        /// <summary>
        /// The constructor stores the caller's list reference as is, so later changes to that list
        /// show up here; a null list makes Serialize throw in its loop.
        /// </summary>
        public List<Entry> Entries { get; private set; }

        /// <summary>
        /// This is 3 for objects built through the public constructors. After Deserialize it is the
        /// parsed Version, or -1 when no entries could be read.
        /// </summary>
        public Int32 InterfaceVersion { get; private set; }

        #endregion Properties

        #region Constructors

        public ConfigurationData() : this(new List<Entry>())
        {
        }

        public ConfigurationData(List<Entry> a_entries) : this(a_entries, 3)
        {
        }

        /// <summary>
        /// Only the constructor chain and Deserialize reach this, so outside code cannot pick the
        /// version.
        /// </summary>
        private ConfigurationData(List<Entry> a_entries, Int32 a_version)
        {
            this.Entries = a_entries;
            this.InterfaceVersion = a_version;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A version of 0 matches the DefaultValue on InternalConfigurationData.Version, so the
        /// attribute is left out of the XML and reads back as 0.
        /// </summary>
        public String Serialize()
        {
            InternalConfigurationData internalSettingListDeviceData = new InternalConfigurationData();
            internalSettingListDeviceData.Version = this.InterfaceVersion;
            List<InternalConfigurationDataConfiguration> internalDeviceList = new List<InternalConfigurationDataConfiguration>();

            foreach (Entry loopDevice in this.Entries)
            {
                InternalConfigurationDataConfiguration newDevice = new InternalConfigurationDataConfiguration();
                newDevice.ID = loopDevice.ID.ToString();
                newDevice.Type = loopDevice.Type;
                newDevice.Data = loopDevice.Data;
                newDevice.Supported = loopDevice.Supported;
                newDevice.ConfigurationStatus = loopDevice.ConfigurationStatus;
                newDevice.Status = loopDevice.Status;
                newDevice.ErrorMsg = loopDevice.ErrorMsg;
                internalDeviceList.Add(newDevice);
            }

            internalSettingListDeviceData.configuration = internalDeviceList.ToArray();
            XmlSerializer xmlTargetSerializer = new XmlSerializer(typeof(InternalConfigurationData));

            using (StringWriter textWriter = new StringWriter())
            {
                // The serializer's indenting writer breaks lines through this NewLine; emptying it
                // keeps the XML free of line breaks.
                textWriter.NewLine = "";
                xmlTargetSerializer.Serialize(textWriter, internalSettingListDeviceData);
                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Empty input, a root of another type, a document without configuration elements and any
        /// exception all end in the same empty result with version -1.
        /// </summary>
        public static ConfigurationData Deserialize(String a_xml)
        {
            try
            {
                if (!String.IsNullOrEmpty(a_xml))
                {
                    XmlSerializer xmlTargetSerializer = new XmlSerializer(typeof(InternalConfigurationData));

                    using (StringReader textReader = new StringReader(a_xml))
                    {
                        Object obj = xmlTargetSerializer.Deserialize(textReader);

                        if (obj is InternalConfigurationData)
                        {
                            InternalConfigurationData de = (InternalConfigurationData)obj;

                            // A document with Version 3 and no configuration elements still yields
                            // InterfaceVersion -1, not 3, because the version is only kept when at
                            // least one entry exists.
                            if (de.configuration != null && de.configuration.Count() > 0)
                            {
                                List<Entry> newDeviceList = new List<Entry>();

                                foreach (var loopDevice in de.configuration)
                                {
                                    Guid id;

                                    // A missing or malformed ID does not drop the entry; it
                                    // becomes Guid.Empty, so several entries can end up sharing
                                    // that ID.
                                    if (String.IsNullOrEmpty(loopDevice.ID) || Guid.TryParse(loopDevice.ID, out id) == false)
                                    {
                                        id = Guid.Empty;
                                    }

                                    newDeviceList.Add(new Entry(
                                        id,
                                        loopDevice.Type,
                                        loopDevice.Data,
                                        loopDevice.Supported,
                                        loopDevice.ConfigurationStatus,
                                        loopDevice.Status,
                                        loopDevice.ErrorMsg));
                                }

                                return new ConfigurationData(newDeviceList, de.Version);
                            }
                            else
                            {
                                return new ConfigurationData(new List<Entry>(), -1);
                            }
                        }
                    }
                }

                return new ConfigurationData(new List<Entry>(), -1);
            }
            catch
            {
                // Malformed XML gives the same result as empty input, so callers cannot tell the
                // two apart.
                return new ConfigurationData(new List<Entry>(), -1);
            }
        }

        #endregion Methods

        #region Classes

        /// <summary>
        /// ID can only be set through a constructor; all other fields stay writable after
        /// construction.
        /// </summary>
        public class Entry
        {
            #region Properties

            public Guid ID { get; private set; }

            public ConfigurationType Type { get; set; }

            public String Data { get; set; }

            public Boolean Supported { get; set; }

            public ConfigurationStatus ConfigurationStatus { get; set; }

            public Status Status { get; set; }

            public String ErrorMsg { get; set; }

            #endregion Properties

            #region Constructors

            public Entry(
                Guid a_id,
                ConfigurationType a_type,
                String a_data,
                Boolean a_supported,
                ConfigurationStatus a_configurationStatus,
                Status a_status,
                String a_errorMsg)
            {
                this.ID = a_id;
                this.Type = a_type;
                this.Data = a_data;
                this.Supported = a_supported;
                this.ConfigurationStatus = a_configurationStatus;
                this.Status = a_status;
                this.ErrorMsg = a_errorMsg;
            }

            /// <summary>
            /// Supported defaults to false here, but an XML configuration element with no Supported
            /// child reads back as true, because InternalConfigurationDataConfiguration starts with
            /// true.
            /// </summary>
            public Entry(Guid a_id)
                : this(a_id, ConfigurationType.UNKNOWN, String.Empty, false, ConfigurationStatus.UNKNOWN, Status.UNKNOWN, String.Empty)
            {
            }

            public Entry() : this(Guid.Empty)
            {
            }

            #endregion Constructors
        }

        #endregion Classes
    }
}
