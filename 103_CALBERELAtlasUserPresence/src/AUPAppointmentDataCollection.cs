/*
 * Keeps an ordered list of appointment data items that can be looked up by position or by
 * Identifier. Add requires identifiers to be unique. The CollectionBase List wrapper routes
 * changes through OnValidate, so only AUPAppointmentData instances get in. The copy constructor
 * and Clone build new collections from existing items and clone each item when asked.
 */
using CALBEREL.Atlas;
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserPresence
{
  [Serializable]
  [CollectionDataContract]
  public class AUPAppointmentDataCollection : CollectionBase, ICloneable, IExtensibleDataObject
  {
    #region ctor

    public AUPAppointmentDataCollection()
    {

    }

    public AUPAppointmentDataCollection(ICollection a_other, bool a_clone)
    {
      // Elements that are not AUPAppointmentData are skipped, and the rest go through Add, so a
      // duplicate identifier in a_other throws ArgumentException part way through.
      var enumerator = a_other.GetEnumerator();
      while (enumerator.MoveNext())
      {
        var item = enumerator.Current as AUPAppointmentData;
        if (item != null)
        {
          if (a_clone)
          {
            Add(item.Clone());
          }
          else
          {
            Add(item);
          }
        }
      }
    }

    #endregion

    #region public methods

    /// <summary>
    ///  Get Data by identifier.
    /// </summary>
    public AUPAppointmentData this[string a_identifier]
    {
      get
      {
        // A linear scan returns the first item with this identifier, or null when none has it.
        for (int i = 0; i < List.Count; ++i)
        {
          AUPAppointmentData item = List[i] as AUPAppointmentData;
          if ((item != null) && (item.Identifier == a_identifier))
          {
            return item;
          }
        }
        return null;
      }
    }

    /// <summary>
    ///   Get/Set data at a specific position.
    /// </summary>
    public AUPAppointmentData this[int a_index]
    {
      get { return List[a_index] as AUPAppointmentData; }
      // Replacing by index skips the identifier uniqueness check that Add applies.
      set
      {
        if (value == null)
          throw new ArgumentNullException();
        List[a_index] = value;
      }
    }

    public int Count
    {
      get { return List.Count; }
    }

    public int Add(AUPAppointmentData value)
    {
      // Uniqueness is by Identifier, not by reference: adding a second item whose Identifier is
      // "AgentState" throws even if it is a different object.
      if (this[value.Identifier] == null)
      {
        return List.Add(value);
      }
      throw new ArgumentException(ResX.Ids_ObjectGuidIsNotUnique(value.Identifier), "value");
    }

    public void Clear()
    {
      List.Clear();
    }

    public int IndexOf(AUPAppointmentData value)
    {
      return List.IndexOf(value);
    }

    public void Insert(int index, AUPAppointmentData value)
    {
      if (value == null)
        throw new ArgumentNullException();
      // Insert, like the index setter, does not check for duplicate identifiers.
      List.Insert(index, value);
    }

    public void Remove(AUPAppointmentData value)
    {
      List.Remove(value);
    }

    public void Remove(string a_identifier)
    {
      // Removing an identifier that is not present does nothing.
      AUPAppointmentData data = this[a_identifier];
      if (data != null)
      {
        List.Remove(data);
      }
    }

    public bool Contains(AUPAppointmentData value)
    {
      return List.Contains(value);
    }

    /// <summary>
    /// Access SyncRoot of internal collection to allow modification during enumeration
    /// </summary>
    public object SyncRoot
    {
      get
      {
        return InnerList.SyncRoot;
      }
    }

    /// <summary>
    /// Check object argument for correct type
    /// </summary>
    protected override void OnValidate(object value)
    {
      // CollectionBase calls this before items are inserted, set or removed through List, so
      // values of other types never reach the inner list.
      if (!(value is AUPAppointmentData))
        throw new ArgumentException(ResX.Ids_ValueTypeIsNotValid("AUPAppointmentData"), "value");
    }

    #endregion

    #region ICloneable

    public AUPAppointmentDataCollection Clone()
    {
      AUPAppointmentDataCollection collection = new AUPAppointmentDataCollection();
      // Items are added through List directly rather than through Add, so no identifier check
      // runs; each item's ICloneable.Clone supplies the copy.
      foreach (ICloneable item in this)
      {
        collection.List.Add(item.Clone());
      }
      return collection;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion

    #region IExtensibleDataObject Members

    public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

    #endregion
  }
}
