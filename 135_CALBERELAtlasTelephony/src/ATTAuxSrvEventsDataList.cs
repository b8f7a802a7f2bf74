using System;
using System.Collections;

namespace CALBEREL.Atlas.Telephony
{
  /// <summary>
  /// A collection a data change events.
  /// </summary>
  public class ATTAuxSrvEventsDataList : CollectionBase
  {
    #region ====== Constructor =====================================

    internal ATTAuxSrvEventsDataList ()
    {
    }

    /// <summary>
    /// Three parallel arrays: entry i takes key, data and flags at index i. The data and flags
    /// arrays must be at least as long as the key array. A null key array gives an empty list, and
    /// a repeated key replaces its earlier entry.
    /// </summary>
    internal ATTAuxSrvEventsDataList (string[] a_arrKey, string[] a_arrData, int[] a_arrFlags)
    {
      if (a_arrKey != null)
        for (int i=0;i<a_arrKey.Length;i++)
          this.Add(new ATTAuxSrvEventsData(a_arrKey[i], (enumAuxSrvFlags)a_arrFlags[i], a_arrData[i]));
    }

    /// <summary>
    /// This constructor is used for coping.
    /// </summary>
    /// <param name="a_other">The source instance for the copy operation.</param>
    internal ATTAuxSrvEventsDataList (ATTAuxSrvEventsDataList a_other)
    {
      // Goes through Add, so keys stay unique in the copy as well.
      this.AddRange(a_other);
    }

    #endregion ====== Constructor =====================================

    #region ====== Interface ======================================

    /// <summary>
    /// Searches for the first index which fits the specified key.
    /// </summary>
    /// <param name="a_key">to search for.</param>
    /// <returns>returns -1 if no data are found.</returns>
    public int FindIndex (string a_key)
    {
      // == on strings is an ordinal comparison, so keys differing only in case are distinct.
      for (int i=0;i<Count;i++)
        if (this[i].Key == a_key)
          return i;
      return -1;
    }

    /// <summary>
    /// Searches for data which fits to the specified key.
    /// </summary>
    /// <param name="a_key">to search for.</param>
    /// <returns>returns null if no data are found.</returns>
    public ATTAuxSrvEventsData FindData (string a_key)
    {
      for (int i=0;i<Count;i++)
      {
        ATTAuxSrvEventsData data = this[i];

        if (data.Key == a_key)
          return data;
      }

      return null;
    }

    #endregion ====== Interface ======================================

    #region ====== Methods ======================================

    /// <summary>
    /// Indexer implementation.
    /// </summary>
    public ATTAuxSrvEventsData this[int index]
    {
      get	{ return (ATTAuxSrvEventsData)this.InnerList[index]; }
    }

    /// <summary>
    /// Returns the enumerator.
    /// </summary>
    /// <returns>A typed enumerator over the collection.</returns>
    public IATTAuxSrvEventsDataEnumerator GetEnumerator()
    {
      // Wraps the base enumerator so foreach gets a typed Current.
      return new ATTAuxSrvEventsDataEnumerator(base.GetEnumerator());
    }

    /// <summary>
    /// Add.
    /// </summary>
    internal int Add (ATTAuxSrvEventsData value)
    {
      // Keeps keys unique. An existing key is replaced in place and its index is returned: adding
      // b2 to [a, b] gives [a, b2] and returns 1.
      for (int i=0;i<Count;i++)
      {
        if (this[i].Key == value.Key)
        {
          InnerList[i] = value;
          return i;
        }
      }

      // InnerList bypasses the CollectionBase OnValidate and OnInsert hooks.
      return this.InnerList.Add(value);
    }

    /// <summary>
    /// Clones the collection and its data.
    /// </summary>
    /// <returns>Returns a clone of the current collection.</returns>
    internal ATTAuxSrvEventsDataList Clone ()
    {
      ATTAuxSrvEventsDataList list = new ATTAuxSrvEventsDataList();
      foreach (ATTAuxSrvEventsData data in this)
        list.Add(data.Clone());
      return list;
    }

    /// <summary>
    /// Clones the current instance and resets the data.
    /// </summary>
    /// <remarks>
    /// The reset is done only for instance with RefreshKey flag.
    /// </remarks>
    /// <returns>Returns the clone.</returns>
    internal ATTAuxSrvEventsDataList CloneAndReset ()
    {
      ATTAuxSrvEventsDataList list = new ATTAuxSrvEventsDataList();
      // Each source item loses its RefreshKey data once it has been copied, so the data is handed
      // out a single time.
      foreach (ATTAuxSrvEventsData data in this)
        list.Add(data.CloneAndReset());
      return list;
    }




    /// <summary>
    /// Adds the given 'other' collection to the current one.
    /// </summary>
    /// <param name="a_other">othe collection to add.</param>
    /// <remarks>
    /// This method checks for conflicts, i.e. when a key is exists in both
    /// collections, the new (first instance from a_other collection) overwrites
    /// the old one.
    /// </remarks>
    internal void AddRange (ATTAuxSrvEventsDataList a_other)
    {
      // Each item goes through Add, so a key already present is overwritten at its current
      // position.
      foreach (ATTAuxSrvEventsData data in a_other)
        Add(data);
    }

    /// <summary>
    /// To indexof.
    /// </summary>
    public int IndexOf(ATTAuxSrvEventsData value)
    {
      return FindIndex(value.Key);
    }

    /// <summary>
    /// To insert.
    /// </summary>
    internal void Insert(int index, ATTAuxSrvEventsData value)
    {
      // The index is ignored; the position comes from Add.
      Add (value);
    }

    /// <summary>
    /// To remove.
    /// </summary>
    internal void Remove(ATTAuxSrvEventsData value)
    {
      for (int i=0;i<Count;i++)
      {
        if (this[i].Key == value.Key)
        {
          this.InnerList.RemoveAt(i);
          return;
        }
      }
    }

    /// <summary>
    /// To contains.
    /// </summary>
    public bool Contains(ATTAuxSrvEventsData value)
    {
      return -1 != FindIndex(value.Key);
    }

    /// <summary>
    /// To clear.
    /// </summary>
    internal new void Clear()
    {
      base.Clear ();
    }

    /// <summary>
    /// To removeat.
    /// </summary>
    internal new void RemoveAt( int index )
    {
      base.RemoveAt (index);
    }

    /// <summary>
    /// To onvalidate.
    /// </summary>
    protected override void OnValidate(object value)
    {
      // Exact type match, so subclasses are rejected. This runs only for operations routed through
      // CollectionBase, not for Add.
      if (value.GetType() != typeof(ATTAuxSrvEventsData))
      {
        throw new ArgumentException("ATTAuxSrvEventsDataList.OnValidate: value must be of type ATTAuxSrvEventsData.", "value");
      }
    }

    #endregion ====== Methods ======================================
    #region ====== ATTAuxSrvEventsDataEnumerator ========================

    /// <summary>
    /// Typed enumerator for the collection.
    /// </summary>
    public interface IATTAuxSrvEventsDataEnumerator : IEnumerator
    {
      /// <summary>
      /// The object in the iteration.
      /// </summary>
      ATTAuxSrvEventsData  Current { get; }
    }

    /// <summary>
    /// Object to iterate across the collection of events data.
    /// </summary>
    internal class ATTAuxSrvEventsDataEnumerator : IATTAuxSrvEventsDataEnumerator
    {
      private IEnumerator        m_enumerator;

      internal ATTAuxSrvEventsDataEnumerator(IEnumerator a_enumerator)
      {
        m_enumerator = a_enumerator;
      }

      public ATTAuxSrvEventsData  Current
      {
        get { return m_enumerator.Current as ATTAuxSrvEventsData; }
      }

      public void Reset()
      {
        m_enumerator.Reset();
      }

      public bool MoveNext()
      {
        return m_enumerator.MoveNext();
      }

      object System.Collections.IEnumerator.Current
      {
        get	{ return m_enumerator.Current; }
      }
    } // ATTAuxSrvEventsDataEnumerator

    #endregion ====== ATTAuxSrvEventsDataEnumerator ========================
  } //ATTAuxSrvEventsDataList
} //CALBEREL.Atlas.Telephony
