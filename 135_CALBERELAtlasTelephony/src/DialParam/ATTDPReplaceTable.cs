/*
 * Holds a named key-to-value replacement table owned by an ATTDPConfig root, storing entries as
 * (key, value) tuples kept sorted by key in a private observable collection that is exposed
 * read-only through Table. Entry edits and property changes made through AutoSet mark the table
 * dirty, and a dirty flag of true is passed up to the root. Content round-trips through an XML
 * element via FromXML and ToXML. The IATTDPConfigInternal methods wrap that XML in an
 * ATTDialParamObjectSerial together with the name, Guid and modification time. UpdateConfig
 * assigns the Guid once and afterwards accepts only that same Guid.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using System.Linq;
using CALBEREL.Atlas.Telephony.Config;

#endregion

namespace CALBEREL.Atlas.Telephony.DialParam
{
  #region ATTDPReplaceTable
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "CALBEREL.Atlas.Telephony.DialParam.ATTDPReplaceTable")]
  public class ATTDPReplaceTable : ATPropertyChangedBase, IATTDPConfigInternal
  {
    #region Construction
    /// <summary>
    /// Owning config, used to validate names and to receive the dirty flag.
    /// </summary>
    internal readonly ATTDPConfig Root;

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="a_root"></param>
    internal ATTDPReplaceTable(ATTDPConfig a_root)
    {
      if (a_root == null)
        throw new ArgumentNullException("a_root");

      Root = a_root;
      // Field initializers run before the constructor body, so m_table already exists when it is
      // wrapped here.
      Table = new ATReadOnlyObservableCollection<Tuple<string, string>>(m_table, true, null, this);
    }

    #region Fields
    public static readonly ATPropertyInfo NameProperty =
        ATPropertyInfo.Create<ATTDPReplaceTable>(c => c.Name, true);

    public static readonly ATPropertyInfo DescriptionProperty =
        ATPropertyInfo.Create<ATTDPReplaceTable>(c => c.Description, true);

    public static readonly ATPropertyInfo TableProperty =
        ATPropertyInfo.Create<ATTDPReplaceTable>(c => c.Table);

    public static readonly ATPropertyInfo IsDirtyProperty =
        ATPropertyInfo.Create<ATTDPReplaceTable>(c => c.IsDirty, true);

    private readonly ATObservableCollection<Tuple<string, string>> m_table =
      new ATObservableCollection<Tuple<string, string>>(true);
    #endregion

    /// <summary>
    /// Orders entries by key alone with string.Compare, ignoring values; TryAddSorted uses it to
    /// keep m_table sorted.
    /// </summary>
    private class ItemComparar : IComparer<Tuple<string, string>>
    {
      public static readonly ItemComparar Instance = new ItemComparar();

      public int Compare(Tuple<string, string> x, Tuple<string, string> y)
      {
        if (ReferenceEquals(x, y)) return 0;
        // A null entry sorts before any non-null entry.
        if (x == null) return -1;
        if (y == null) return 1;

        return string.Compare(x.Item1, y.Item1);
      }
    }

    /// <summary>ATPropertyChangedBase.HasPropertyOverride</summary>
    protected override bool HasPropertyOverride
    {
      get { return true; }
    }

    /// <summary>ATPropertyChangedBase.OnPropertyChanged</summary>
    protected override void OnPropertyChanged(ATPropertyInfo a_property, object a_oldValue, object a_newValue)
    {
      base.OnPropertyChanged(a_property, a_oldValue, a_newValue);

      // Setting IsDirty is excluded so that raising its own change does not re-enter SetDirty.
      if (a_property != IsDirtyProperty)
        SetDirty();
    }
    #endregion

    #region Override
    /// <summary>
    /// Dirt flag
    /// </summary>
    [ATSupportPropertyChanged]
    public bool IsDirty
    {
      get { return AutoGet<bool>(); }
      private set
      {
        AutoSet(value);
        // Only true is passed to the root, so clearing this table's flag leaves the root's flag as
        // it was.
        if (value)
          Root.SetDirty(value);
      }
    }

    internal void SetDirty(bool a_dirty = true)
    {
      IsDirty = a_dirty;
    }
    void IATTDPConfigInternal.SetDirty(bool a_dirty)
    {
      SetDirty(a_dirty);
    }

    public static ATTDPReplaceTable CreateNew(ATTDPConfig a_root, string a_name)
    {
      if (a_root == null)
        throw new ArgumentNullException("a_root");

      // The Name initializer already runs Root.ValidateName before the table is added to the root.
      var replaceTable = new ATTDPReplaceTable(a_root) { Name = a_name };
      try
      {
        a_root.Add(replaceTable);
        // The name is validated again after the add, now that the table is a member of the root;
        // if this or the add throws, the table is removed and the exception rethrown.
        a_root.ValidateName(replaceTable, a_name);
      }
      catch
      {
        a_root.Remove(replaceTable);
        throw;
      }

      return replaceTable;
    }
    #endregion

    #region data
    public string Context
    {
      // For example, Name "Prefix" gives "ReplaceTable[Prefix]", and ToString with three entries
      // gives "ReplaceTable[Prefix]: cnt=3".
      get { return string.Format("ReplaceTable[{0}]", Name); }
    }

    public override string ToString()
    {
      return string.Format("{0}: cnt={1}", Context, m_table.Count);
    }
    #endregion

    #region properties
    /// <summary>
    /// The key to value replacement table
    /// </summary>
    public ATReadOnlyObservableCollection<Tuple<string, string>> Table { get; private set; }

    /// <summary>
    /// The GUID of this table
    /// </summary>
    public ATGuid Guid { get; private set; }

    /// <summary>
    /// When has the database been modified the last time
    /// </summary>
    public DateTime LastModified { get; private set; }

    /// <summary>IATTransactionAwareConfigurable.IsReadOnly</summary>
    public bool IsReadonly { get { return false; } }

    /// <summary>
    /// The name of this table
    /// </summary>
    [ATSupportPropertyChanged]
    public string Name
    {
      get { return AutoGet<string>(); }
      set
      {
        // Validation runs before the store, so a rejected name leaves the previous name in place.
        Root.ValidateName(this, value);
        AutoSet(value);
      }
    }

    /// <summary>Description of the replace table</summary>
    [ATSupportPropertyChanged]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", MessageId = "Description")]
    public string Description
    {
      get { return AutoGet<string>(); }
      set { AutoSet(value); }
    }
    #endregion

    #region methods
    /// <summary>
    /// Add a new key, or replace an existing key's value
    /// </summary>
    /// <param name="a_key">The key, may not be null</param>
    /// <param name="a_value">The value, if null, will be set to string.Empty</param>
    public void AddOrReplace(string a_key, string a_value)
    {
      // Whitespace-only keys are rejected as well as null ones, both with ArgumentNullException.
      if (string.IsNullOrWhiteSpace(a_key))
        throw new ArgumentNullException("a_key");
      if (a_value == null)
        a_value = string.Empty;

      // Linear scan with an exact, case-sensitive ordinal key match.
      var existingValue = m_table.FirstOrDefault(x => string.Equals(a_key, x.Item1));
      if (existingValue != null)
        // replace
        m_table.Replace(existingValue, System.Tuple.Create(a_key, a_value));
      else
        // add
        m_table.TryAddSorted(System.Tuple.Create(a_key, a_value), ItemComparar.Instance);

      // The table is marked dirty even when the new value equals the old one.
      SetDirty();
    }

    /// <summary>
    /// Add a new key, if the key already exists it doesn't do anything
    /// </summary>
    /// <param name="a_key">The key, may not be null</param>
    /// <param name="a_value">The value, if null, will be set to string.Empty</param>
    /// <returns>true if the key was added</returns>
    public bool Add(string a_key, string a_value)
    {
      if (string.IsNullOrWhiteSpace(a_key))
        throw new ArgumentNullException("a_key");
      if (a_value == null)
        a_value = string.Empty;

      var existingValue = m_table.FirstOrDefault(x => string.Equals(a_key, x.Item1));
      if (existingValue != null)
        return false;

      // then, add the new value
      m_table.TryAddSorted(System.Tuple.Create(a_key, a_value), ItemComparar.Instance);
      SetDirty();
      return true;
    }

    /// <summary>
    /// Remove a key
    /// </summary>
    public void Remove(string a_key)
    {
      // Blank keys are ignored silently here, whereas Add and AddOrReplace throw for them.
      if (string.IsNullOrWhiteSpace(a_key))
        return;

      var found = m_table.TryRemove(x => string.Equals(x.Item1, a_key));
      if (found != null)
        SetDirty();
    }

    /// <summary>
    /// Clear all keys
    /// </summary>
    public void Clear()
    {
      if (m_table.Count == 0)
        return;

      m_table.Clear();
      SetDirty();
    }

    public void RemoveAt(int a_index)
    {
      m_table.RemoveAt(a_index);
      SetDirty();
    }

    public void RemoveRange(int a_index, int a_count)
    {
      // Removes at the same index each time because later entries shift down; for example, index 2
      // with count 3 removes the original entries 2, 3 and 4.
      while (a_count-- > 0)
      {
        m_table.RemoveAt(a_index);
        SetDirty();
      }
    }

    /// <summary>
    /// Existing entries are not cleared first, so loaded items merge with the current ones. A later
    /// Item with the same key overwrites an earlier one.
    /// </summary>
    internal void FromXML(System.Xml.XmlNode a_node, string a_overwriteName = null)
    {
      var node = a_node as System.Xml.XmlElement;
      if (node == null)
        throw new ArgumentNullException("a_node");

      // A supplied a_overwriteName takes precedence over the Name attribute, and either way the
      // name passes through Root.ValidateName.
      if (a_overwriteName != null)
        Name = a_overwriteName;
      else
        Name = node.ParseAttribute("Name", null, true);
      Guid = node.ParseAttributeGuid("Guid");
      LastModified = node.ParseAttributeFileTime("LastModified");
      Description = node.ParseAttribute("Description", null, false);

      //Deserialize the items
      using (m_table.SuspendChanges())
      {
        // Items with a blank Key are skipped rather than letting AddOrReplace throw.
        var items = node.SelectNodes("./Item");
        foreach (System.Xml.XmlElement item in items)
        {
          var key = item.ParseAttribute("Key", null, true);
          if (string.IsNullOrWhiteSpace(key))
            continue;
          var value = item.ParseAttribute("Value", null, false);
          AddOrReplace(key, value);
        }
      }
    }

    internal void ToXML(System.Xml.XmlElement a_node)
    {
      if (a_node == null)
        throw new ArgumentNullException("a_node");

      // Clears all existing attributes and children so the element holds only this table's data.
      a_node.RemoveAll();

      a_node.SetAttribute("Name", Name);
      // Guid and LastModified are written only when a Guid has been assigned, with LastModified
      // stored as a UTC file-time number.
      if (!Guid.IsEmptyGuid)
      {
        a_node.SetAttribute("Guid", Guid.ToString());
        a_node.SetAttribute("LastModified", LastModified.ToFileTimeUtc().ToString());
      }
      if (!string.IsNullOrEmpty(Description))
        a_node.SetAttribute("Description", Description);

      // Items are written in Table order, which is sorted by key.
      foreach (var replaceround in this.Table)
      {
        var itemElement = a_node.OwnerDocument.CreateElement("Item");
        itemElement.SetAttribute("Key", replaceround.Item1);
        itemElement.SetAttribute("Value", replaceround.Item2);
        a_node.AppendChild(itemElement);
      }
    }
    #endregion

    #region config
    /// <summary>
    /// The XML payload is optional; when it is present, its root must be a DPReplaceTable element,
    /// which is the shape that ToConfig produces.
    /// </summary>
    void IATTDPConfigInternal.FromConfig(ATTDialParamObjectSerial a_config)
    {
      if (a_config == null)
        throw new ArgumentNullException("a_config");
      if (a_config.ObjectType != ATTDialParamObjectType.ReplaceTable)
        throw new ArgumentOutOfRangeException("a_config", "ObjectType should be ReplaceTable");

      if (!string.IsNullOrWhiteSpace(a_config.XMLConfig))
      {
        var xmlDoc = new System.Xml.XmlDocument();
        xmlDoc.LoadXml(a_config.XMLConfig);
        var replaceTableElement = xmlDoc.SelectSingleNode("./DPReplaceTable") as System.Xml.XmlElement;
        if (replaceTableElement == null)
          throw new ArgumentException("Invalid XML");
        this.FromXML(replaceTableElement, a_config.Name);
      }
      // The name, Guid and timestamp from the serial object override any values read from the XML.
      this.Name = a_config.Name;
      this.Guid = a_config.Guid;
      this.LastModified = a_config.ModifyTimeStamp;
    }

    void IATTDPConfigInternal.UpdateConfig(ATGuid a_guid, DateTime a_lastModified)
    {
      // An empty Guid is never accepted. A table without a Guid adopts the given one, and
      // afterwards only that same Guid may be passed.
      if (a_guid.IsEmptyGuid)
        throw new ArgumentOutOfRangeException("a_guid");
      if (this.Guid.IsEmptyGuid)
        this.Guid = a_guid;
      else if (a_guid != this.Guid)
        throw new ArgumentOutOfRangeException("a_guid", "Guid should be equal");

      this.LastModified = a_lastModified;
    }

    ATTDialParamObjectSerial IATTDPConfigInternal.ToConfig(ATTDialParamObjectSerial a_config)
    {
      // With no serial object given, a new one is built from this table's Guid and timestamp. A
      // given one must carry the same Guid and is cleared before it is refilled.
      if (a_config == null)
      {
        a_config = new ATTDialParamObjectSerial(this.Guid, this.LastModified)
        {
          ObjectType = ATTDialParamObjectType.ReplaceTable,
        };
      }
      else
      {
        if (this.Guid != a_config.Guid)
          throw new ArgumentOutOfRangeException("a_config", "Guid should be equal");
        a_config.Clear();
      }
      // This check rejects a passed-in serial object of another object type.
      if (a_config.ObjectType != ATTDialParamObjectType.ReplaceTable)
        throw new ArgumentOutOfRangeException("a_config", "ObjectType should be ReplaceTable");

      a_config.Name = this.Name;
      a_config.Description = this.Description;
      // Serializes through ToXML into a DPReplaceTable root element, matching what FromConfig
      // reads back.
      a_config.XMLConfig = ATTDPExtensionMethods.SerializeXML("DPReplaceTable", root => this.ToXML(root));

      return a_config;
    }
    #endregion
  }
  #endregion
}
