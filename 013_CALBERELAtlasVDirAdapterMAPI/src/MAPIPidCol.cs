/*
 * Describes a mapping column for a MAPI named property, identified by a property-set guid string,
 * a numeric id and a property type, plus a working tag. The tag starts equal to the id and is
 * completed by SetTag, which fills in the stored type when the passed tag has an empty low word;
 * EqualsID, ID and GetTag use that tag while GetName and GetPid return the id. Columns are saved
 * to and restored from XML through CreateConfigXml and CreateFromXml.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    [Serializable()]
    public class MAPIPidCol
        : IMAPIColumn
    {
        private string m_guid;
        private uint m_pid;
        private uint m_pidType;
        private uint m_tag;
        private string m_description;
        /// <summary>
        /// Marked NonSerialized, so after binary deserialization Value is null, whereas MAPICol
        /// keeps its value.
        /// </summary>
        [NonSerialized()]
        private string m_value;

        public const string ColumnTypeDescription = "MAPIPidCol";

        /// <summary>
        /// m_tag starts as the bare id until SetTag or a Clone replaces it.
        /// </summary>
        public MAPIPidCol(string a_guid, uint PidName, uint PidType)
        {
            m_pid = PidName;
            m_tag = m_pid;
            m_guid = a_guid;
            m_pidType = PidType;
        }

        public MAPIPidCol(string a_guid, uint PidName, uint PidType, string val)
        {
            m_pid = PidName;
            m_tag = m_pid;
            m_guid = a_guid;
            m_pidType = PidType;
            m_value = val;
        }

        #region IVDColumn Members

        public string DisplayName
        {
            get
            {
                if (m_description != null)
                {
                    return m_description;
                }

                // Without a description the name comes from MAPIPids.ToString of the id, not of
                // the tag.
                return MAPIPids.ToString(m_pid);
            }
        }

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
            get { return MAPIColumnType.PidLid; }
        }

        #endregion

        #region IMAPIColumn Members

        public UInt32 GetName()
        {
            return m_pid;
        }

        public UInt32 GetTag()
        {
            return m_tag;
        }

        /// <summary>
        /// Keeps a_tag as given when its low 16 bits are nonzero, otherwise ORs the stored pid type
        /// into them. Example: a_tag 0x80050000 with m_pidType 0x001F gives 0x8005001F, while a_tag
        /// 0x80050003 stays unchanged.
        /// </summary>
        public void SetTag(UInt32 a_tag)
        {
            UInt32 pidType = a_tag;
            UInt32 pid = pidType;
            pid &= 0xFFFFu;
            if (pid == 0)
            {
                pidType |= m_pidType;
            }
            m_tag = pidType;
        }

        public UInt32 GetPid()
        {
            return m_pid;
        }

        public UInt32 GetPidType()
        {
            return m_pidType;
        }
        public string GetGuid()
        {
            return m_guid;
        }
        /// <summary>
        /// Copies guid, id, type and current tag, but not description or value.
        /// </summary>
        public IMAPIColumn Clone()
        {
            return new MAPIPidCol(m_guid, m_pid, m_pidType) { m_tag = m_tag };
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
        /// Compares against the working tag, not the id; only a boxed uint can match.
        /// </summary>
        public bool EqualsID(object a_colID)
        {
            if (a_colID == null) return false;
            if (!(a_colID is UInt32)) return false;
            return m_tag.CompareTo(a_colID) == 0;
        }

        /// <summary>
        /// The clone takes NewTagType as its pid type and gets its tag from MapiPropType.SetType on
        /// this column's tag.
        /// </summary>
        public IMAPIColumn Clone(UInt32 NewTagType)
        {
            MAPIPidCol rval = new MAPIPidCol(m_guid, m_pid, NewTagType);
            UInt32 tag = MapiPropType.SetType(m_tag, NewTagType);
            rval.m_tag = tag;
            return rval;
        }

        /// <summary>
        /// Writes guid, pid, pidtype and ID as separate elements so CreateFromXml can rebuild the
        /// column and pass ID back through SetTag.
        /// </summary>
        public XElement CreateConfigXml()
        {
            XElement rval = new XElement("Column", new XAttribute("type", ColumnTypeDescription));
            rval.Add(new XElement("guid", m_guid));
            rval.Add(new XElement("pid", m_pid));
            rval.Add(new XElement("pidtype", m_pidType));
            rval.Add(new XElement("ID", m_tag));
            if (m_description != null)
            {
                rval.Add(new XElement("DisplayName", m_description));
            }

            if (m_value != null)
            {
                rval.Add(new XElement("val", m_value));
            }

            return rval;
        }

        /// <summary>
        /// Load column from XML Element node
        /// </summary>
        /// <param name="a_xmlConfig"></param>
        /// <returns></returns>
        public static IVDColumn CreateFromXml(XElement a_xmlConfig)
        {
            string guid = null;
            UInt32 pid = 0;
            UInt32 pidType = 0;
            // With no ID element the tag is 1; SetTag keeps it because its low word is nonzero, so
            // the column's tag stays 1.
            UInt32 tag = 1;
            string displayName = null;
            string val = null;

            XElement idElement = a_xmlConfig.Element("guid");
            if (idElement != null)
            {
                guid = idElement.Value;
            }

            idElement = a_xmlConfig.Element("pid");
            if (idElement != null)
            {
                // Convert.ToUInt32 throws on text that is not a valid unsigned number, and nothing
                // here catches it.
                pid = Convert.ToUInt32(idElement.Value);
            }

            idElement = a_xmlConfig.Element("pidtype");
            if (idElement != null)
            {
                pidType = Convert.ToUInt32(idElement.Value);
            }

            idElement = a_xmlConfig.Element("ID");
            if (idElement != null)
            {
                tag = UInt32.Parse(idElement.Value);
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

            MAPIPidCol col = new MAPIPidCol(guid, pid, pidType, val);
            // SetTag runs after construction so a saved tag replaces the bare id; a saved ID with
            // an empty low word picks up pidtype.
            col.SetTag(tag);
            col.Description = displayName;
            return col;
        }
        #endregion
    }
}
