using System;
using System.Collections.Specialized;

using System.Xml.Linq;
using System.Text;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Strategy for denormalizing tagged string attribute to the parent. 
    /// Right now the strategy only looks for the value in one source tag and 
    /// writes it to the parent ID.
    /// </summary>
    [Serializable]
    public class VDDenormalizeTransferStrategySettings : IVDTransferStrategySettings , ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// Strategy type identifier for Configuration registry
        /// </summary>
        public const string StrategyType = "VDDenormalizeTransferStrategy";

        /// <summary>
        /// Keep track of the version - if we have found a new version we will have to update the cached items.
        /// </summary>
        private int m_version;

        /// <summary>
        /// Constructor
        /// </summary>
        public VDDenormalizeTransferStrategySettings()
        {
            // The dictionary starts empty rather than null, so CreateConfigXml and CreateFromXml
            // can use it straight away.
            SourceTagNames = new ListDictionary();
        }

        /// <summary>
        /// Collection of attribute names and source tag names. 
        /// Attribute Name as key - mapped tag name as value
        /// </summary>
        public ListDictionary SourceTagNames
        {
            get;
            set;
        }

        /// <summary>
        /// Attribut gonna store the final termination string.
        /// </summary>
        public string TaggedAttriubteID
        {
            get;
            set;
        }

        /// <summary>
        /// <c>true</c> write tag in attriubte ; <c>false</c>  tag/value
        /// Needed for: SingleAttribute = false
        /// </summary>
        public bool TagAttribute
        {
            get;
            set;
        }

        #region IVDTransferStrategySettings Members

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }

        #endregion

        #region Internal

        /// <summary>
        /// SerializationInfo constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        internal VDDenormalizeTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            // The field names "v", "stn", "id" and "ta" must match those written in GetObjectData,
            // or deserialization fails.
            this.m_version = info.GetInt32("v");

            // A ListDictionary searches in a linear way; it keeps insertion order, and that order
            // decides the order of the exported SourceTagName elements.
            this.SourceTagNames = (ListDictionary)info.GetValue("stn", typeof(ListDictionary));
            this.TaggedAttriubteID = info.GetString("id");
            this.TagAttribute = info.GetBoolean("ta");
        }

        /// <summary>
        /// Serializable
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //! Version
            info.AddValue("v", this.m_version);

            info.AddValue("stn", this.SourceTagNames);
            info.AddValue("id", this.TaggedAttriubteID);
            info.AddValue("ta", this.TagAttribute);
        }

        #endregion

        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            // CreateFromXml reads this layout back; the element names, including the spelling of
            // TaggedAttriubteID, must stay the same on both sides.
            XElement container = new XElement("TransferStrategySettings", new XAttribute("type", StrategyType));

            //! Optional version
            container.Add(new XElement("Version", this.m_version));

            foreach (string key in SourceTagNames.Keys)
            {
                XElement sourceTagName = new XElement("SourceTagName");
                sourceTagName.Add(new XElement("AttributeName", key));
                sourceTagName.Add(new XElement("TagName", SourceTagNames[key]));
                container.Add(sourceTagName);
            }
            // A null TaggedAttriubteID is written as an empty element and read back as an empty
            // string, not null.
            container.Add(new XElement("TaggedAttriubteID", TaggedAttriubteID));
            container.Add(new XElement("TagAttribute", TagAttribute));
            return container;
        }

        #endregion

        /// <summary>
        /// Initialization method - called after the concrete configuration is read
        /// </summary>
        /// <param name="a_xmlConfig"></param>
        /// <returns>
        /// Error when <c>null</c> is returned by this method
        /// </returns>
        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            VDDenormalizeTransferStrategySettings m_settings = new VDDenormalizeTransferStrategySettings();

            //! Optional version
            XElement x;
            x = a_xmlConfig.Element("Version");
            if (x != null)
                m_settings.m_version = Convert.ToInt32(x.Value);

            // Descendants also finds SourceTagName elements nested at any depth, not only direct
            // children.
            foreach (XElement sourceTagNames in a_xmlConfig.Descendants("SourceTagName"))
            {
                string attributeName = null, tagName = null;

                x = sourceTagNames.Element("AttributeName");
                if (x != null)
                {
                    attributeName = x.Value;
                }

                x = sourceTagNames.Element("TagName");
                if (x != null)
                {
                    tagName = x.Value;
                }

                // add key/value pair only when both is given
                if (!String.IsNullOrEmpty(attributeName) && !String.IsNullOrEmpty(tagName))
                {
                    // ListDictionary.Add throws ArgumentException when the same attribute name
                    // appears twice.
                    m_settings.SourceTagNames.Add(attributeName, tagName);
                }
            }

            x = a_xmlConfig.Element("TaggedAttriubteID");
            if (x != null)
            {
                m_settings.TaggedAttriubteID = x.Value;
            }

            x = a_xmlConfig.Element("TagAttribute");
            if (x != null)
            {
                // Only "True" or "False" (ignoring case) are accepted; any other text, such as
                // "1", throws FormatException.
                m_settings.TagAttribute = Convert.ToBoolean(x.Value);
            }

            return m_settings;
        }
    }
}
