/*
 * An edit operation that ignores its input and returns the configured Constant. It persists in two
 * forms. Binary serialization uses the keys "v" and "const". XML export writes an "EditOperation"
 * element with type "VDConstantOperation" and Version and Constant children, which CreateFromXml
 * reads back. ColumnID is saved in neither form.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Constant edit operation - just override constant value - without using of the source value
    /// </summary>
    [Serializable]
    public class VDConstantOperation : IVDEditOperation, ISerializable, IVDConfigExporter
    {
        /// <summary>
        /// CreateConfigXml writes this string, and the switch in VDEditTransferStrategySettings
        /// matches it to choose this class's CreateFromXml; changing it stops saved configurations
        /// from being read back as this type.
        /// </summary>
        public const string OperationType = "VDConstantOperation";

        int m_version;

        public string Constant { get; set; }

        public VDConstantOperation()
        {
        }

        public VDConstantOperation(string a_constant)
        {
             Constant = a_constant;
        }

        #region IEditOperation Members

        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }

        public object ColumnID { get; set; }

        /// <summary>
        /// Returns Constant even when it is null; a_sourceValue is not used.
        /// </summary>
        public string Execute(string a_sourceValue)
        {
            return Constant;
        }
        #endregion
                
        #region Serializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("const", Constant);
        }

        internal VDConstantOperation(SerializationInfo info, StreamingContext context)
        {
           m_version = info.GetInt32("v");
           Constant = info.GetString("const");
        }
        #endregion
        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            XElement elem = new XElement("EditOperation", new XAttribute("type", OperationType));
            elem.Add(new XElement("Version", m_version));
            elem.Add(new XElement("Constant", Constant));
            return elem;
        }

        /// <summary>
        /// A missing element keeps its default: version 0 and a null Constant. A Version text that
        /// is not numeric makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            VDConstantOperation result = new VDConstantOperation();

            XElement elem = a_xmlConfig.Element("Version");
            if (elem != null)
            {
                result.m_version = Convert.ToInt32(elem.Value);
            }

            elem = a_xmlConfig.Element("Constant");
            if (elem != null)
            {
                result.Constant = elem.Value;
            }

            return result;
        }
        #endregion IVDConfigExporter Members
    }
}
