/*
 * Settings with no options for the no-operation transfer strategy. Only a version number persists:
 * under the key "v" in binary form, and as a Version child of an XML "TransferStrategySettings"
 * element with type "VDNoOperationTransferStrategy".
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Serializable]
    public class VDNoOperationTransferStrategySettings 
        : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
    {
        public const string StrategyType = "VDNoOperationTransferStrategy";

        int m_version;

        public VDNoOperationTransferStrategySettings()
        {
        }

        #region IVDTransferStrategySettings Members

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }

        #endregion

        #region Serializable
        internal VDNoOperationTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
        }

        #endregion
        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            XElement elem = new XElement("TransferStrategySettings", new XAttribute("type", StrategyType));
            elem.Add(new XElement("Version", m_version));
            return elem;
        }

        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            VDNoOperationTransferStrategySettings result = new VDNoOperationTransferStrategySettings();

            // The explicit XElement-to-int conversion throws ArgumentNullException when the
            // Version element is missing, and FormatException when its text is not an integer.
            result.m_version = (int)a_xmlConfig.Element("Version");

            return result;
        }
        #endregion
    }
}
