/*
 * Copies every entry of every source column present in the record, as text, into the destination
 * value, keeping the order of the Source array. The settings class holds only a version number for
 * binary serialisation and config XML. Unlike the append strategy, this one assigns the
 * destination column before deciding whether to skip.
 */
using CALBEREL.Atlas.Serialisation;
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Serializable]
    public class VDCopyTransferStrategySettings : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
    {
        public VDCopyTransferStrategySettings()
        { }

        public const string StrategyType = "VDCopyTransferStrategy";
        private int m_version = 0;

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }

        #region Allgorithm-relevante Methoden

        internal VDCopyTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            // Must read the same "v" key that GetObjectData writes.
            m_version = info.GetInt32("v");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
        }

        #endregion Allgorithm-relevante Methoden

        #region VDConfigExport zur Novetierung des Admintools

        public XElement CreateConfigXml()
        {
            XElement conf = new XElement("TransferStrategySettings",
                                            new XAttribute("type", StrategyType));


            conf.Add(new XElement("Version", m_version));

            return conf;
        }

        /// <summary>
        /// A missing Version element makes the int cast throw.
        /// </summary>
        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            return
            new VDCopyTransferStrategySettings()
            {
                m_version = (int)a_xmlConfig.Element("Version")
            };
        }

        #endregion
    }

    public class VDCopyTransferStrategy : IVDTransferStrategy
    {
        public bool Transfer(IVDRecord a_sourceVals, 
                                VDMappingEntry a_mappingEntry,
                                int a_recordNo,
                                bool a_skipOnMissingSource,
                                object a_param, 
                                IVDValue a_destVal,
                                ref bool a_moreValuesAvailable,
                                AddPostRecordProzessing a_addPostRecordProzessing)
        {
            bool isMissingSource = true;

            // Set first, so the destination carries its column even when the transfer is later
            // skipped.
            a_destVal.Column = a_mappingEntry.Destination;            
            
            if (a_mappingEntry.Source != null)
            {
                foreach (IVDColumn col in a_mappingEntry.Source)
                {
                    IVDValue val;
    
                    if (a_sourceVals.TryGetValue(col.ID, out val))
                    {
                        isMissingSource = false;

                        // Entries are appended, not joined: a column A holding "1" and "2"
                        // followed by a column B holding "3" gives the destination "1", "2", "3".
                        // Non-string entries become whatever GetStringValue returns.
                        for (int valIdx = 0; valIdx < val.ValueCount; valIdx++)
                        {
                            a_destVal.AddValue(val.GetStringValue(valIdx));
                        }
                    }
                }
            }

            // A found column with no entries counts as present, so the destination is kept with no
            // values rather than skipped.
            if (a_skipOnMissingSource && isMissingSource)
            {
                return false;
            }

            return true;
        }
    }
}
