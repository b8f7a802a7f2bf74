/*
 * Describes one mapping column that stands for a single fixed MAPI property tag, with an optional
 * display description and value. The tag is set only by a constructor and serves as ID, name and
 * tag, and columns are written to and read back from XML through CreateConfigXml and
 * CreateFromXml.
 */
using System;
using System.Xml.Linq;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Binary serialization stores these fields by name; the MAPI33 replacement binder maps old
    /// MAPI33Col entries from the VDirAdapterMAPICommon assembly onto this type.
    /// </summary>
    [Serializable()]
    public class MAPICol
        : IMAPIColumn
    {
        public const string ColumnTypeDescription = "MAPICol";
        private uint m_tag;
        // used for outlook display
        private string m_description;

        private string m_value;

        public MAPICol(uint ColName)
        {
            m_tag = ColName;
        }
        public MAPICol(MapiTagNames ColName)
        {
            m_tag = (uint)ColName;
        }
        public MAPICol(uint ColName, string val)
        {
            m_tag = ColName;
            m_value = val;
        }


        #region IVDColumn Members

        /// <summary>
        /// Prefers the stored description and otherwise lets MapiTagDescriptor render the tag.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (m_description != null)
                {
                    return m_description;
                }
                return MapiTagDescriptor.ToString(m_tag);
            }
        }

        /// <summary>
        /// The tag boxed as a uint, which is the form EqualsID accepts.
        /// </summary>
        public object ID
        {
            get { return m_tag; }
        }

        public bool IsIndexed
        {
            get { return false; }
        }

        public string GetColumnType
        {
            get { return ColumnTypeDescription; }
        }

        public MAPIColumnType ColumnType
        {
            get { return MAPIColumnType.Default; }
        }

        #endregion

        #region IMAPIColumn Members

        public UInt32 GetName()
        {
            return m_tag;
        }

        public UInt32 GetTag()
        {
            return m_tag;
        }

        /// <summary>
        /// Does nothing, so a MAPICol's tag cannot change after construction; Clone(UInt32) gives a
        /// column with another type.
        /// </summary>
        public void SetTag(UInt32 a_tag)
        {
            // leave
        }

        /// <summary>
        /// Always 0, as this column carries no named-property id.
        /// </summary>
        public UInt32 GetPid()
        {
            return 0u;
        }

        /// <summary>
        /// Copies only the tag; the clone starts with no description and no value.
        /// </summary>
        public IMAPIColumn Clone()
        {
            return new MAPICol(m_tag);
        }

        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        /// <summary>
        /// Matches only a boxed uint equal to the tag; a boxed int with the same number returns
        /// false.
        /// </summary>
        public bool EqualsID(object a_colID)
        {
            if (a_colID == null) return false;
            if (!(a_colID is UInt32)) return false;
            return m_tag.CompareTo(a_colID) == 0;
        }
        /// <summary>
        /// The new column's tag is MapiPropType.SetType applied to this tag and NewTagType;
        /// description and value are not carried over.
        /// </summary>
        public IMAPIColumn Clone(UInt32 NewTagType)
        {
            return new MAPICol(MapiPropType.SetType(m_tag, NewTagType));
        }

        /// <summary>
        /// ID is written as decimal text so CreateFromXml can read it back with UInt32.Parse;
        /// DisplayName and val appear only when set.
        /// </summary>
        public XElement CreateConfigXml()
        {
            XElement el = new XElement("Column", new XAttribute("type", MAPICol.ColumnTypeDescription));
            el.Add(new XElement("ID", m_tag));
            if (m_description != null)
            {
                el.Add(new XElement("DisplayName", m_description));
            }

            if (m_value != null)
            {
                el.Add(new XElement("val", m_value));
            }

            return el;
        }

        /// <summary>
        /// Load column from XML Element node
        /// </summary>
        /// <param name="a_xmlConfig"></param>
        /// <returns></returns>
        public static IVDColumn CreateFromXml(XElement a_xmlConfig)
        {
            // Without an ID element the column gets tag 1.
            UInt32 name = 1;
            string displayName = null;
            string val = null;

            XElement idElement = a_xmlConfig.Element("ID");
            if (idElement != null)
            {
                // Non-numeric or out-of-range text makes Parse throw, and nothing here catches it.
                name = UInt32.Parse(idElement.Value);
            }

            idElement = a_xmlConfig.Element("DisplayName");
            if (idElement != null)
            {
                displayName = idElement.Value;
            }

            idElement = a_xmlConfig.Element("val");
            if (idElement != null)
            {
                val = idElement.Value;
            }

            MAPICol col = new MAPICol(name, val);
            col.Description = displayName;
            return col;
        }

        #endregion
    }
}
