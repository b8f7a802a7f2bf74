/*
 * Joins the first entry of each source column present in the record into one delimited string and
 * adds it as the single destination value. The settings class carries the delimiter and
 * round-trips it through binary serialisation and config XML. Transfer casts the mapping entry's
 * settings to this settings type, so any other settings type throws an InvalidCastException here.
 */
using CALBEREL.Atlas.Serialisation;
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Serializable]
    public class VDAppendTransferStrategySettings : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
    {
        public VDAppendTransferStrategySettings()
        {
            // Without an explicit delimiter, joined values are separated by one space, so "x" and
            // "y" become "x y".
            Delimiter = " ";
        }

        public VDAppendTransferStrategySettings(string a_delimiter)
        {
            Delimiter = a_delimiter;
        }

        public string Delimiter { get; set; }

        public const string StrategyType = "VDAppendTransferStrategy";
        /// <summary>
        /// Only written to and read back from the binary and XML forms; this class does not
        /// otherwise use it.
        /// </summary>
        private int m_version = 0;

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }

        #region Allgorithm-relevante Methoden

        /// <summary>
        /// Reads the same "v" and "d" keys that GetObjectData writes, so both must change together.
        /// </summary>
        internal VDAppendTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
            Delimiter = info.GetString("d");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("d", Delimiter);
        }

        #endregion Allgorithm-relevante Methoden

        #region VDConfigExport zur Novetierung des Admintools

        public XElement CreateConfigXml()
        {
            XElement conf = new XElement("TransferStrategySettings",
                                            new XAttribute("type", StrategyType));


            conf.Add(new XElement("Version", m_version));

            conf.Add(new XElement("Delimiter", Delimiter));

            return conf;
        }

        /// <summary>
        /// A missing Version element makes the int cast throw. A missing Delimiter element yields
        /// null, which Transfer treats as joining without any separator.
        /// </summary>
        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            return 
            new VDAppendTransferStrategySettings()
            {
                m_version = (int)a_xmlConfig.Element("Version"),
                Delimiter = (string)a_xmlConfig.Element("Delimiter")
            };
        }

        #endregion
    }

    public class VDAppendTransferStrategy : IVDTransferStrategy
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
            VDAppendTransferStrategySettings settings
                = (VDAppendTransferStrategySettings)a_mappingEntry.TransferStrategySettings;

            // Stays true only if none of the source columns is found in the record; a column that
            // is present but holds zero entries still counts as found.
            bool isMissingSource = true;
            
            bool first = true;

            StringBuilder strBuf = new StringBuilder();

            if (a_mappingEntry.Source != null)
            {
                foreach (IVDColumn col in a_mappingEntry.Source)
                {
                    IVDValue val;
                    if (a_sourceVals.TryGetValue(col.ID, out val))
                    {
                        isMissingSource = false;

                        if (val.ValueCount > 0)
                        {
                            // Only entry 0 of each column is used. With delimiter "-", columns
                            // holding "x" and "y" give "x-y"; with a null delimiter every value
                            // takes this branch, giving "xy".
                            if (first || settings.Delimiter == null)
                            {
                                strBuf.AppendFormat("{0}", val.GetStringValue(0));
                                first = false;
                            }
                            else
                            {
                                strBuf.AppendFormat("{0}{1}", settings.Delimiter, val.GetStringValue(0));
                            }
                        }
                    }
                }
            }

            // Returning false leaves the destination without a column or value, and the caller
            // then does not add it to the result record.
            if (a_skipOnMissingSource && isMissingSource)
            {
                return false;
            }

            // When no skip applies, an empty string is still added if every found column was
            // empty.
            a_destVal.Column = a_mappingEntry.Destination;
            a_destVal.AddValue(strBuf.ToString());

            return true;
        }
    }
}
