/*
 * Holds the settings for the VDMAPIDbAppVersionTransferStrategy transfer strategy, which consist
 * of one integer version. The value travels two ways. Binary serialization stores it under the key
 * "v" through GetObjectData and the internal constructor. XML stores it as a Version child through
 * CreateConfigXml and CreateFromXml. Both paths must keep the same key and element names so that
 * data written earlier can still be read.
 */
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    [Serializable]
    public class VDMAPIDbAppVersionTransferStrategySettings : IVDTransferStrategySettings, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        #region implementation

        string IVDTransferStrategySettings.StrategyType { get { return StrategyType; } }

        /// <summary>
        /// This constant serves as both the interface's StrategyType and the XML type attribute, so
        /// the exported XML and the settings object always name the same strategy.
        /// </summary>
        public const string StrategyType = "VDMAPIDbAppVersionTransferStrategy";

        /// <summary>
        /// Stays 0 when the parameterless constructor is used, until CreateFromXml or
        /// deserialization sets it.
        /// </summary>
        private int m_version;

        /// <summary>
        /// Creates a new <see cref="VDMAPIDbAppVersionTransferStrategySettings"/> instance.
        /// </summary>
        public VDMAPIDbAppVersionTransferStrategySettings() { }

        #endregion

        #region ISerialization interface

        /// <summary>
        /// The formatter calls this constructor during deserialization. GetInt32 throws
        /// SerializationException if "v" is absent.
        /// </summary>
        internal VDMAPIDbAppVersionTransferStrategySettings(System.Runtime.Serialization.SerializationInfo info,
                                                              System.Runtime.Serialization.StreamingContext context)
        {
            m_version = info.GetInt32("v");
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                           System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("v", m_version);
        }

        #endregion

        #region IVDConfigExporter interface

        public XElement CreateConfigXml()
        {
            XElement xe;

            xe = new XElement("TransferStrategySettings", new XAttribute("type", StrategyType));
            // With m_version 3, the output is <TransferStrategySettings
            // type="VDMAPIDbAppVersionTransferStrategy"><Version>3</Version></TransferStrategySettings>.
            xe.Add(new XElement("Version", m_version));

            return xe;
        }

        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            VDMAPIDbAppVersionTransferStrategySettings xs;

            xs = new VDMAPIDbAppVersionTransferStrategySettings();

            // The explicit int conversion throws ArgumentNullException if Version is missing, and
            // FormatException if its text is not an integer.
            xs.m_version = (int)a_xmlConfig.Element("Version");

            return xs;

        }

        #endregion
    }
}
