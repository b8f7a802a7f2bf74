/*
 * Settings for the image transfer strategy: whether to resize and the maximum edge length, 250 by
 * default. They persist as binary data under the keys "v", "tms" and "ri". They are also exported
 * as an XML "TransferStrategySettings" element with Version, TargetMaxSize and ResizeImage
 * children. New instances start at version 1, and binary data written with version 0 is upgraded
 * when it is read.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    [Serializable]
    public class VDImageTransferStrategySettings 
        : IVDTransferStrategySettings, ISerializable, IVDConfigExporter
    {
        public const string StrategyType = "VDImageTransferStrategy";
        /// <summary>
        /// Without arguments, ResizeImage is false.
        /// </summary>
        public VDImageTransferStrategySettings() : this(false)
        {
        }
        
        /// <summary>
        /// The field initializer runs before any constructor body, so every new instance starts at
        /// version 1.
        /// </summary>
        int m_version = 1; // Aktuelle Version >= 1, seit v1 Exportierung im XML Format
        public VDImageTransferStrategySettings(bool a_resizeImage)
        {
            // The image strategy compares this value with the width and height, so it is a length
            // in pixels.
            TargetMaxSize = 250;
            ResizeImage = a_resizeImage;
        }

        public int TargetMaxSize { get; set; }
        public bool ResizeImage { get; set; }

        #region IVDTransferStrategySettings Members

        string IVDTransferStrategySettings.StrategyType
        {
            get { return StrategyType; }
        }


        #endregion

        #region Serializable
        internal VDImageTransferStrategySettings(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
            TargetMaxSize = info.GetInt32("tms");
            ResizeImage = info.GetBoolean("ri");
            // Example: data with version 0 and size 120 becomes version 1 with size 250, while
            // version 0 with size 300 keeps 300.
            if (m_version == 0)
            {
                m_version = 1;
                if (TargetMaxSize == 120) //dieses Attribut wurde bis V 10.0.0.0 auchtung auf 120 genormt, ist aber hier nicht sinnvoll
                    TargetMaxSize = 250;
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("tms", TargetMaxSize);
            info.AddValue("ri", ResizeImage);
        }
        #endregion
        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            XElement elem = new XElement("TransferStrategySettings", new XAttribute("type", StrategyType));
            elem.Add(new XElement("Version", m_version));
            elem.Add(new XElement("TargetMaxSize", TargetMaxSize));
            elem.Add(new XElement("ResizeImage", ResizeImage));
            return elem;
        }

        public static IVDTransferStrategySettings CreateFromXml(XElement a_xmlConfig)
        {
            // Starts from the defaults (version 1, size 250, no resize), so a missing element
            // keeps its default. The 120-to-250 upgrade is not applied on this path.
            VDImageTransferStrategySettings result = new VDImageTransferStrategySettings();

            XElement elem = a_xmlConfig.Element("Version");
            if (elem != null)
            {
                result.m_version = Convert.ToInt32(elem.Value);
            }

            elem = a_xmlConfig.Element("TargetMaxSize");
            if (elem != null)
            {
                result.TargetMaxSize = Convert.ToInt32(elem.Value);
            }

            elem = a_xmlConfig.Element("ResizeImage");
            if (elem != null)
            {
                // The export writes lowercase "true" or "false", which Convert.ToBoolean accepts
                // case-insensitively; text such as "1" throws FormatException.
                result.ResizeImage = Convert.ToBoolean(elem.Value);
            }

            return result;
        }
        #endregion
    }
}
