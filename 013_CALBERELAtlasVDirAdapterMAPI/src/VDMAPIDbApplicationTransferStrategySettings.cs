/*
 * Holds the settings for the VDMAPIDbApplicationTransferStrategy transfer strategy, which consist
 * of one integer version. Binary serialization stores the version under "v", and XML export stores
 * it as a Version child of TransferStrategySettings. CreateFromXml reads back exactly what
 * CreateConfigXml writes. Renaming either key on one side only breaks round-tripping of data that
 * was saved earlier.
 */
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Provides settings for the corresponding transfer strategy.
    /// </summary>
    [Serializable]
    public class VDMAPIDbApplicationTransferStrategySettings : IVDTransferStrategySettings, System.Runtime.Serialization.ISerializable, IVDConfigExporter
    {
        #region implementation

        /// <summary>
        /// Explicit interface implementation: through IVDTransferStrategySettings, it returns the
        /// StrategyType constant below.
        /// </summary>
        string IVDTransferStrategySettings.StrategyType { get { return StrategyType; } }

        /// <summary>
        /// A public constant exposed next to StrategyType.
        /// </summary>
        public const String Value = "OUTLOOK";

        public const string StrategyType = "VDMAPIDbApplicationTransferStrategy";

        /// <summary>
        /// Stays 0 when the parameterless constructor is used, until CreateFromXml or
        /// deserialization sets it.
        /// </summary>
        private int m_version;

        /// <summary>
        /// Creates a new <see cref="VDMAPIDbApplicationTransferStrategySettings"/> instance.
        /// </summary>
        public VDMAPIDbApplicationTransferStrategySettings() { }

        #endregion

        #region ISerialization interface

        /// <summary>
        /// Deserialization constructor. GetInt32 throws SerializationException if no "v" entry was
        /// stored.
        /// </summary>
        internal VDMAPIDbApplicationTransferStrategySettings(System.Runtime.Serialization.SerializationInfo info,
                                                              System.Runtime.Serialization.StreamingContext context)
        {
            m_version = info.GetInt32("v");
        }

        /// <summary>
        /// The LinkDemand requires the immediate caller to hold SerializationFormatter permission
        /// before it can pull data out.
        /// </summary>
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
            // With m_version 2, the output is <TransferStrategySettings
            // type="VDMAPIDbApplicationTransferStrategy"><Version>2</Version></TransferStrategySettings>.
            xe.Add(new XElement("Version", m_version));

            return xe;
        }

        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            VDMAPIDbApplicationTransferStrategySettings xs;

            xs = new VDMAPIDbApplicationTransferStrategySettings();

            // Reads only the Version child. The int cast throws ArgumentNullException when the
            // element is missing and FormatException when its text is not numeric.
            xs.m_version = (int)a_xmlConfig.Element("Version");

            return xs;

        }

        #endregion
    }
}
