/*
 * Wraps an attribute name so it can serve as a mapping column: DisplayName and ID both return the
 * name. The column is stored in configuration XML as its type plus an ID element that holds that
 * name.
 */
using System.Xml.Linq;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// AttributeDescription: the name of a directory attribute, also used as a mapping column whose ID is that
    /// name.
    /// </summary>
    public class RfcAttributeDescription : RfcLdapString, IVDColumn, IVDConfigExporter
    {
        public const string ColumnType = "RfcAttributeDescription";

        public RfcAttributeDescription(string a_name) : base(a_name)
        {
        }

        public string DisplayName
        {
            get { return stringValue(); }
        }

        public object ID
        {
            get { return stringValue(); }
        }

        public bool EqualsID(object a_colID)
        {
            // The comparison ignores case. An ID that is not a string compares as null and so does
            // not match a non-null name.
            return string.Compare(stringValue(), a_colID as string, true) == 0;
        }

        public bool IsIndexed
        {
            get { return false; }
        }

        public string GetColumnType
        {
            get { return ColumnType; }
        }

        public XElement CreateConfigXml()
        {
            return new XElement("Column", new XAttribute("type", ColumnType), new XElement("ID", stringValue()));
        }

        public static IVDColumn CreateFromXml(XElement a_xmlConfig)
        {
            XElement xmlVar = a_xmlConfig.Element("ID");
            // The type attribute is not read here; without an ID element the name is the empty
            // string.
            return new RfcAttributeDescription(xmlVar != null ? xmlVar.Value : string.Empty);
        }
    }
}
