/*
 * Defines a base column with a fixed name, ID and indexed flag, plus subclasses that each pass one
 * constant string as both display name and ID. GetColumnType is virtual and every subclass
 * overrides it to return its own tag. As a result, CreateConfigXml writes the subclass tag into
 * the type attribute, while the hiding ColumnType constants only hold that string. Unlike
 * VDColumn, it writes no version, does not implement ISerializable, and exposes no ID setter.
 * CreateFromXml always builds a plain VDConstColumn, so a column read back this way reports
 * "VDConstColumn" as its type.
 */
namespace CALBEREL.Atlas.VDir
{
  using System;
  using CALBEREL.Atlas.VDir.Mapping;
  using System.Xml.Linq;

  [Serializable]
  public class VDConstColumnDataSource : VDConstColumn
  {
    /// <summary>
    /// The new modifier hides the base constant, so VDConstColumn.ColumnType reached through the
    /// base type still reads "VDConstColumn"; the override below returns this value for calls made
    /// through a base reference.
    /// </summary>
    public new const string ColumnType = "VDConstColumnDataSource";

    /// <summary>
    /// The display name and ID are both "dataSource", and the column is not indexed.
    /// </summary>
    public VDConstColumnDataSource()
      : base("dataSource", "dataSource", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnDN : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnDN";

    public VDConstColumnDN()
      : base("dn", "dn", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnDocRef : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnDocRef";

    public VDConstColumnDocRef()
      : base("docref", "docref", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnEditInfo : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnEditInfo";

    public VDConstColumnEditInfo()
      : base("editInfo", "editInfo", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnObjectClass : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnObjectClass";

    public VDConstColumnObjectClass()
      : base("objectClass", "objectClass", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnRecordInfo : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnRecordInfo";

    public VDConstColumnRecordInfo()
      : base("recordInfo", "recordInfo", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumn : IVDColumn, IVDConfigExporter
  {
    public const string ColumnType = "VDConstColumn";

    /// <summary>
    /// Used by CreateFromXml; the ID stays a fresh object, matching nothing, until the XML supplies
    /// one.
    /// </summary>
    public VDConstColumn()
    {
      m_displayName = String.Empty;
      m_id = new object();
      m_isIndexed = false;
    }

    public VDConstColumn(string a_displayName, object a_id, bool a_isIndexed)
    {
      m_displayName = a_displayName;
      m_id = a_id;
      m_isIndexed = a_isIndexed;
    }


    #region IVDColumn Members

    public string DisplayName
    {
      get { return m_displayName; }
    }

    public object ID
    {
      get { return m_id; }
    }

    /// <summary>
    /// Compares through the ID's Equals, so a constant subclass matches the same string it was
    /// built with, for example "dn".
    /// </summary>
    public bool EqualsID(object a_colID)
    {
      return m_id.Equals(a_colID);
    }

    public bool IsIndexed
    {
      get { return m_isIndexed; }
    }

    /// <summary>
    /// Virtual so that CreateConfigXml picks up the subclass tag.
    /// </summary>
    public virtual string GetColumnType
     {
      get { return ColumnType; }
    }

    #endregion

    #region IVDConfigExporter Members

    public XElement CreateConfigXml()
    {
      // For example, a VDConstColumnDN writes a Column element with type "VDConstColumnDN",
      // DisplayName dn, ID dn and Indexed false.
      XElement xml = new XElement("Column", new XAttribute("type", GetColumnType));
      xml.Add(new XElement("DisplayName", m_displayName));
      xml.Add(new XElement("ID", m_id));
      xml.Add(new XElement("Indexed", m_isIndexed));
      return xml;
    }

    /// <summary>
    /// Missing elements keep the constructor defaults, and the ID comes back as a string. Indexed
    /// text must parse with Convert.ToBoolean, such as "True" or "false".
    /// </summary>
    public static IVDColumn CreateFromXml(XElement a_xmlConfig)
    {
      VDConstColumn column = new VDConstColumn();
      XElement xmlVar;
      xmlVar = a_xmlConfig.Element("DisplayName");
      if (xmlVar != null) column.m_displayName = xmlVar.Value;
      xmlVar = a_xmlConfig.Element("ID");
      if (xmlVar != null) column.m_id = xmlVar.Value;
      xmlVar = a_xmlConfig.Element("Indexed");
      if (xmlVar != null) column.m_isIndexed = Convert.ToBoolean(xmlVar.Value);
      return column;
    }
    #endregion


    /// <summary>
    /// Protected fields set only by the constructors or by CreateFromXml; no property setter
    /// changes them.
    /// </summary>
    protected string m_displayName;
    protected object m_id;
    protected bool m_isIndexed;
  }

  [Serializable]
  public class VDConstColumnAdapter : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnAdapter";

    /// <summary>
    /// The display name and ID are both "adapter", and the column is not indexed.
    /// </summary>
    public VDConstColumnAdapter() : base("adapter", "adapter", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnDistinguishedName : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnDistinguishedName";

    /// <summary>
    /// The display name and ID are both "distinguishedName", and the column is not indexed.
    /// </summary>
    public VDConstColumnDistinguishedName()
      : base("distinguishedName", "distinguishedName", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }

  [Serializable]
  public class VDConstColumnVDir : VDConstColumn
  {
    public new const string ColumnType = "VDConstColumnVDir";

    /// <summary>
    /// The display name and ID are both "vdir", and the column is not indexed.
    /// </summary>
    public VDConstColumnVDir()
      : base("vdir", "vdir", false) { }

    public override string GetColumnType
    {
      get { return ColumnType; }
    }
  }
}
