/*
 * Describes the parameters of visual parameter objects and keeps those descriptions in a list that
 * is looked up by name. The name setter lowercases every name, and the collection's string indexer
 * matches names ignoring case, so "Title" and "title" address the same entry. Setting an entry
 * through that indexer replaces any entry with the same name, which keeps one entry per name as
 * long as inserts go through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  [CollectionDataContract]
  public class ATVisualParameterInfoCollection : List<ATVisualParameterInfo>, IExtensibleDataObject
  {
    #region Construction
    public ATVisualParameterInfoCollection()
    {
      // SyncRoot guards the replace-or-add step in the string indexer's setter.
      SyncRoot = new object(); 
    }
    #endregion
    #region Properties
    #region IExtensibleDataObject Members: ExtensionData
    /// <summary>
    /// Implements the IExtensionDataObject.ExtensionData in order to correctly support round trip stability.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
    #endregion
    public object SyncRoot { get; private set; }
    #endregion
    #region Operators
    public ATVisualParameterInfo this[string parameterName]
    {
      get
      {
        // Returns null when no entry matches, which Contains relies on.
        return Find(p => p.Name.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
      }
      set
      {
        lock (SyncRoot)
        {
          // Any existing entry with that name is found through the getter and removed before the
          // new one is added. The new entry goes to the end of the list, not into the old entry's
          // position.
          ATVisualParameterInfo item = this[parameterName];
          if (item != null)
          {
            this.Remove(item);
          }
          Add(value);
        }
      }
    }
    #endregion

    #region Methods
    public bool Contains(string parameterName)
    {
      return this[parameterName] != null;
    }

    public void SetParameterInfoVisualInfo(ATVisualServices.EnVisualInfo visualInfo)
    {
      foreach (ATVisualParameterInfo item in this)
      {
        // Overwrites the visual info of each entry in place; no entry is added or removed.
        item.VisualInfo = visualInfo;
      }
    }
    #endregion
  }

  [DataContract]
  public class ATVisualParameterInfo : IATVisualParameterInfo, IExtensibleDataObject
  {
    /// <summary>
    /// With only a name, the label equals the name, the parameter is optional and the help index is
    /// empty.
    /// </summary>
    public ATVisualParameterInfo(string a_name) : this(a_name, a_name, false, string.Empty) { }
    public ATVisualParameterInfo(string a_name, string a_label) : this(a_name, a_label, false, string.Empty) { }
    public ATVisualParameterInfo(string a_name, string a_label, bool a_mandatory) : this(a_name, a_label, a_mandatory, string.Empty) { }
    public ATVisualParameterInfo(string a_name, string a_label, bool a_mandatory, string a_helpIndex)
    {
      Description = string.Empty;

      Name = a_name;
      HelpIndex = a_helpIndex;
      IsMandatory = a_mandatory;
      Label = a_label;
      VisualInfo = ATVisualServices.EnVisualInfo.Normal;
    }

    #region Properties

    #region IATVisualParameterInfo Members: Description
    [DataMember]
    public string Description { get; set; }
    #endregion

    #region IExtensibleDataObject Members: ExtensionData
    /// <summary>
    /// Implements the IExtensionDataObject.ExtensionData in order to correctly support round trip stability.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
    #endregion

    #region IATVisualParameterInfo Members: HelpIndex
    [DataMember]
    public string HelpIndex { get; set; }
    #endregion

    #region IATVisualParameterInfo Members: IsMandatory
    [DataMember]
    public bool IsMandatory { get; set; }
    #endregion

    #region IATVisualParameterInfo Members: Label
    [DataMember]
    public string Label { get; set; }
    #endregion

    #region IATVisualParameterInfo Members: Name
    [DataMember]
    private string name;
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        // Stores the name lowercased, e.g. "MaxCount" becomes "maxcount". The value must not be
        // null, since ToLower is called on it.
        name = value.ToLower();
      }
    }
    #endregion
    #region IATVisualParameterInfo - Members: VisualInfo
    [DataMember]
    public ATVisualServices.EnVisualInfo VisualInfo { get; set; }
    #endregion
    #endregion

  }
}
