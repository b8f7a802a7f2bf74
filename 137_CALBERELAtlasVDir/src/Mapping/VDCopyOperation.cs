/*
 * An edit operation that returns the source value unchanged; ColumnID holds the identifier of the
 * source column it belongs to. It persists as binary data under the keys "v" and "c". It is also
 * exported as an "EditOperation" XML element with type "VDCopyOperation" and Version and ColumnID
 * children, which CreateFromXml reads back.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Copy edit operation (itlds for source columns)
    /// </summary>
    [Serializable]
    public class VDCopyOperation : IVDEditOperation, ISerializable, IVDConfigExporter
    {
        public const string OperationType = "VDCopyOperation";

        int m_version;

        public VDCopyOperation()
        {}

        public VDCopyOperation(object a_columnID)
        {
            ColumnID = a_columnID;
        }

        #region IEditOperation Members

        string IVDEditOperation.OperationType
        {
            get { return OperationType; }
        }

        public object ColumnID { get; set; }

        public string Execute(string a_sourceValue)
        {
            return a_sourceValue;
        }

        #endregion
                
        #region Serializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            // ColumnID is stored as an object, so its runtime type must itself be serializable for
            // this call to succeed.
            info.AddValue("c", ColumnID);
        }

        internal VDCopyOperation(SerializationInfo info, StreamingContext context)
        {
            m_version = info.GetInt32("v");
            ColumnID = info.GetValue("c", typeof(object));
        }
        #endregion
        #region IVDConfigExporter Members

        public XElement CreateConfigXml()
        {
            XElement elem = new XElement("EditOperation", new XAttribute("type", OperationType));
            elem.Add(new XElement("Version", m_version));
            // The element content is the text form of ColumnID; a null ColumnID gives an empty
            // element.
            elem.Add(new XElement("ColumnID", ColumnID));
            return elem;
        }

        public static IVDEditOperation CreateFromXml(XElement a_xmlConfig)
        {
            VDCopyOperation result = new VDCopyOperation();

            XElement elem = a_xmlConfig.Element("Version");
            if (elem != null)
            {
                result.m_version = Convert.ToInt32(elem.Value);
            }

            elem = a_xmlConfig.Element("ColumnID");
            if (elem != null)
            {
                // The XML value is always a string, so a ColumnID that was the int 5 comes back as
                // the string "5", not as an int.
                result.ColumnID = elem.Value;
            }
            return result;
        }
        #endregion IVDConfigExporter Members
    }
}
