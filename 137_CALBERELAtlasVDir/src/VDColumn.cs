/*
 * Describes one column by its display name, identifier and indexed flag, and persists it in two
 * ways. Binary serialization goes through GetObjectData and the private serialization constructor,
 * and an XML element goes through CreateConfigXml and CreateFromXml. The serialization constructor
 * first reads the current short keys and, when a key is missing, falls back through three older
 * key layouts in turn. Both readers read the ID back as a string.
 */
namespace CALBEREL.Atlas.VDir
{
  using System;
  using System.Text;
  using System.Runtime.Serialization;
  using CALBEREL.Atlas.VDir.Mapping;
  using System.Xml.Linq;

  [Serializable]
  public class VDColumn : IVDColumn, ISerializable, IVDConfigExporter
  {
    public const string ColumnType = "VDColumn";

    public VDColumn()
    {
      m_displayName = String.Empty;
      // A fresh object as the ID matches no other ID under EqualsID, because object.Equals
      // compares references.
      m_id = new object();
      m_isIndexed = false;
    }

    public VDColumn(string a_name)
    {
      m_displayName = a_name;
      // The single name serves as both the display name and the ID.
      m_id = a_name;
      m_isIndexed = false;
    }

    public VDColumn(string a_displayName, object a_id, bool a_isIndexed)
    {
      m_displayName = a_displayName;
      m_id = a_id;
      m_isIndexed = a_isIndexed;
    }

    public VDColumn(string a_displayName, object a_id)
    {
      m_displayName = a_displayName;
      m_id = a_id;
      m_isIndexed = false;
    }

    #region IVDColumn Members

    public string DisplayName
    {
      get { return m_displayName; }
    }

    public object ID
    {
      get { return m_id; }
      set { m_id = value; }
    }

    /// <summary>
    /// Delegates to the ID's own Equals, so a string ID matches an equal string; the ID must not be
    /// null here.
    /// </summary>
    public bool EqualsID(object a_colID)
    {
      return m_id.Equals(a_colID);
    }
    
    public bool IsIndexed
    {
      get { return m_isIndexed; }
    }

    public string GetColumnType
    {
      get { return ColumnType; }
    }

    #endregion 

    #region ISerializable Members
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // These short keys, "v", "dn", "id" and "i", are the ones the serialization constructor
      // tries first.
      info.AddValue("v", m_version);
      
      info.AddValue("dn", DisplayName);
      info.AddValue("id", ID);
      info.AddValue("i", IsIndexed);
    }

    /// <summary>
    /// Holds 1 on new instances; the serialization constructor sets it to 0 when it reads a
    /// pre-versioned layout.
    /// </summary>
    int m_version = 1;

    private VDColumn(SerializationInfo info, StreamingContext context)
    {
      // serialisation-Migration:
      try
      {

        // A missing key throws SerializationException, which moves reading to the older layouts
        // below; any field set before the throw is overwritten there.
        m_version = info.GetInt32("v");
        m_displayName = info.GetString("dn");
        m_id = info.GetString("id");
        m_isIndexed = info.GetBoolean("i");
      }
      catch (SerializationException) // SerializationException; migrate old config from V4
      {
        // Version 0 marks data read from one of the older layouts.
        m_version = 0;
        try
        {
          	//  V3 von 2004
      	  m_displayName = info.GetString("m_displayName");
      	  m_id = info.GetString("m_id");
      	  m_isIndexed = info.GetBoolean("m_isIndexed");
        }
        catch(SerializationException)
        {
          try
          {
            // This layout uses auto-property backing field names and holds no separate ID, so the
            // ID is the column name.
            m_displayName = info.GetString("<ColumnName>k__BackingField");
            m_id = m_displayName;
            m_isIndexed = info.GetBoolean("<IsIndexed>k__BackingField");
          }
          catch (SerializationException) // SerializationException; migrate old config from V2 oder älter
          {
          	// The oldest layout holds only a column name, which is used for both the name and the
          	// ID, and indexing defaults to off; if this key is also missing, the exception
          	// propagates to the caller.
          	m_displayName = info.GetString("m_column");
          	m_id = info.GetString("m_column");
          	m_isIndexed = false;
          }
        }
      }
    }

    #endregion

    #region IVDConfigExporter Members

    public XElement CreateConfigXml()
    {
      // Writes the Version, DisplayName, ID and Indexed child elements under a Column element
      // whose type attribute is "VDColumn".
      XElement xml = new XElement("Column", new XAttribute("type", ColumnType));
      xml.Add(new XElement("Version", m_version));
      xml.Add(new XElement("DisplayName", m_displayName));
      xml.Add(new XElement("ID", m_id));
      xml.Add(new XElement("Indexed", m_isIndexed));
      return xml;
    }

    public static IVDColumn CreateFromXml(XElement a_xmlConfig)
    {
      // Starts from the parameterless constructor, so any absent element keeps its default:
      // version 1, empty display name, a fresh object as ID, and not indexed. Non-numeric Version
      // text or unparseable Indexed text throws from Convert.
      VDColumn column = new VDColumn();
      XElement xmlVar;
      xmlVar = a_xmlConfig.Element("Version");
      if (xmlVar!=null) column.m_version = Convert.ToInt32(xmlVar.Value);
      xmlVar = a_xmlConfig.Element("DisplayName");
      if (xmlVar != null) column.m_displayName = xmlVar.Value;
      xmlVar = a_xmlConfig.Element("ID");
      if (xmlVar != null) column.m_id = xmlVar.Value;
      xmlVar = a_xmlConfig.Element("Indexed");
      if (xmlVar != null) column.m_isIndexed = Convert.ToBoolean(xmlVar.Value);
      return column;
    }

    #endregion

    private string m_displayName;
    private object m_id;
    private bool m_isIndexed;
  }
}
