/*
 * Describes one named attribute of a VDir object schema as a column, with its name, type, flags
 * and an optional resource-backed display name. It serializes through ISerializable with a version
 * number, so older data without a display name still loads. It also exports itself to a Column XML
 * element. Import does not rebuild the object: CreateFromXml reads back only the ID and asks the
 * schema for its existing attribute.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

using CALBEREL.Atlas.Resource;

using ATVDMap = CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir
{
	///*************************************************************************
	/// <summary>
	/// Describes an attribute of a VDir object. Is a column of a VDirConfigSchema.
	/// Example: User.IsLocked => VDirConfigSchemaAttribute in Schema of User
	/// provides specification to converting the VDir object attribute from xml
	/// config directly into SQL statements.
	/// </summary>
	[Serializable]
    public class VDConfigSchemaAttribute : ATVDMap.IVDColumn, ISerializable,
        IVDConfigExporter
    {
        #region ID of VDColumn (necessary for config export)
        /// <summary>
        /// Written as the type attribute of exported Column elements and returned by GetColumnType,
        /// so it marks this kind of column in the config.
        /// </summary>
        public const string ColumnType = "VDConfigSchemaAttribute";
        #endregion

        #region Construction
        public VDConfigSchemaAttribute(string a_attrName)
            : this(a_attrName, null, AttributeType.Other, AttributeFlags.Unspecified)
		{
		}
        public VDConfigSchemaAttribute(string a_attrName, AttributeType a_attrType)
			: this(a_attrName, null, a_attrType, AttributeFlags.Unspecified)
		{
		}
        public VDConfigSchemaAttribute(string a_attrName, AttributeType a_attrType, string a_displayName)
			: this(a_attrName, null, a_attrType, AttributeFlags.Unspecified)
		{
		}
        public VDConfigSchemaAttribute(string a_attrName, AttributeType a_attrType,
			AttributeFlags a_flags)
            : this(a_attrName, null, a_attrType, a_flags)
		{
		}
        /// <summary>
        /// The other constructors all chain here with a null display name, so DisplayName falls
        /// back to the attribute name for them.
        /// </summary>
        public VDConfigSchemaAttribute(string a_attrName, ATResourceString a_displName,
            AttributeType a_attrType, AttributeFlags a_flags)
        {
            m_attrName = a_attrName;
            m_attrType = a_attrType;
            m_flags = a_flags;
            m_displayName = a_displName;
        }
        #endregion

        public string AttributeName { get { return m_attrName; } }
        public AttributeType AttributeType { get { return  m_attrType; } }
        public AttributeFlags Flags { get { return m_flags; } }
        #region Private/Protected

        AttributeFlags m_flags;
        ATResourceString m_displayName;
        #endregion


#region private/protected
		string m_attrName = string.Empty;
		AttributeType m_attrType = AttributeType.Other;

#endregion

#region Serialization
        /// Version 0: Initial version
        /// Version 1: Added DisplayName
        private int m_version = 1;

        /// <summary>
        /// Deserialization constructor. The "dn" key is read only for version 1 or later, so
        /// version 0 data gets a null display name. The version that was read is kept, and
        /// GetObjectData writes it back unchanged.
        /// </summary>
        internal VDConfigSchemaAttribute (SerializationInfo info, StreamingContext context)
		{
			m_version = info.GetInt32("v");
            m_attrName = info.GetString("n");
            m_attrType = (AttributeType) info.GetValue("t", typeof (AttributeType));
            m_flags = (AttributeFlags) info.GetValue("sf", typeof (AttributeFlags));
            if (m_version >= 1)
                m_displayName = (ATResourceString) info.GetValue("dn", typeof (ATResourceString));
            else
                m_displayName = null;
		}
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", m_version);
            info.AddValue("n", m_attrName);
            info.AddValue("t", m_attrType);
            info.AddValue("sf", m_flags);
            info.AddValue("dn", m_displayName);
		}
#endregion

        #region IVDColumn Members
        public string DisplayName
        {
            get
            {
                // Falls back to the raw attribute name when no display name resource was set or
                // deserialized.
                return m_displayName != null ? m_displayName.Value : m_attrName;
            }
        }

        public object ID
        { 
            get { return m_attrName; }
        }

        public bool EqualsID(object a_colID)
        {
            // Case-insensitive comparison. A non-string ID becomes null through the as cast and
            // then matches only a null attribute name.
            return string.Compare(m_attrName, a_colID as string, true) == 0;
        }

        /// <summary>
        /// Tests only the Index bit; any other flag bits set alongside it do not change the result.
        /// </summary>
        public bool IsIndexed { get { return (m_flags & AttributeFlags.Index) != 0; } }
        #endregion

        #region IVDConfigExporter Members
        public string GetColumnType
        {
            get {return ColumnType; }
        }

		public XElement CreateConfigXml()
		{
            var config = new XElement("Column", new XAttribute("type", ColumnType));
            config.Add(new XElement("Version", m_version));
            config.Add(new XElement("DisplayName", DisplayName));
            config.Add(new XElement("ID", m_attrName));
            // Holds the full flags value as text, and CreateFromXml does not read it back.
            config.Add(new XElement("Indexed", m_flags));

            return config;
		}

		public static CALBEREL.Atlas.VDir.Mapping.IVDColumn CreateFromXml(XElement a_xmlConfig,
			VDConfigSchema a_schema)
		{
            var xmlAttrNameElem = a_xmlConfig.Element("ID");
            // Returns null when there is no ID element; otherwise it returns whatever the schema's
            // GetAttribute yields for that text.
            return xmlAttrNameElem == null ? null : a_schema.GetAttribute(xmlAttrNameElem.Value);
		}

        #endregion
    }
}
