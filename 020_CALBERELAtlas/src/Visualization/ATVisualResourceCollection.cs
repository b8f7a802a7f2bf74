/*
 * Keeps an ordered list of visual objects together with a hashtable of their IDs, so that Add,
 * AddRange and the indexer setter can refuse a second object with an ID that is already held. The
 * collection's own methods update guidList under its SyncRoot lock. List methods that are not
 * hidden here, such as RemoveAt, change only the list and leave guidList as it was. Sorting uses
 * comparer classes, either by attributes or by display name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  [CollectionDataContract]
  public class ATVisualResourceCollection : List<IATVisualObject>, IATVisualResourceCollection, IExtensibleDataObject
  {
    // Collection to avoid doublettes, even in a List :-(
    [DataMember]
    private Hashtable guidList = new Hashtable();

    public new IATVisualObject this[int index]
    {
      get { return base[index]; }
      [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()"),
      SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()"),
      SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()"),
      SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SharedLib.Calberel.Atlas.Visualization.ATGuid.#EmptyGuid()")]
      set
      {
        // The old item's ID is dropped from guidList and the new one recorded; a value whose ID is
        // already held by another item is silently dropped.
        lock (guidList.SyncRoot)
        {
          IATVisualObject old = base[index];
          // Keeping the old item's ID always passes; e.g. replacing "A" with a newer "A" works,
          // but replacing "A" with "B" while "B" is held elsewhere does not.
          if (old.ID != value.ID && guidList.ContainsKey(value.ID))
          {
            return;
          }
          guidList.Remove(old.ID);
          guidList[value.ID] = value.ID;

          base[index] = value;
        }
      }
    }

    #region IExtensibleDataObject Members: ExtensionData
    /// <summary>
    /// Implements the IExtensionDataObject.ExtensionData in order to correctly support round trip stability.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }
    #endregion
    public new void Add(IATVisualObject item)
    {
      lock (guidList.SyncRoot)
      {
        // Duplicates are dropped without an error, so the caller gets no sign of whether the item
        // was added.
        if (!guidList.ContainsKey(item.ID))
        {
          guidList.Add(item.ID, item.ID);
          base.Add(item);
        }
      }
    }


    public void AddRange(IATVisualObject[] collection, bool replaceExisting)
    {
      if (replaceExisting)
      {
        foreach (IATVisualObject item in collection)
        {
          // Pairs each element with its index to find the first one with the same ID. Objects with
          // no match are left for the add step below.
          var element = this.Select((v, i) => new { Index = i, VisualObject = v }).FirstOrDefault(v => v.VisualObject.ID.Equals(item.ID));
          if (element != null)
          {
            // Writes through base, so the indexer's duplicate check is skipped. The ID is
            // unchanged, so guidList needs no update.
            base[element.Index] = item;
          }
        }
      }
      lock (guidList.SyncRoot)
      {
        // notExisting is lazy: it is evaluated once for guidsToAdd and again by base.AddRange.
        // Both run before guidList changes, so both see the same items; recording the IDs first
        // would leave the filter empty.
        IEnumerable<IATVisualObject> notExisting = collection.Where(v => !guidList.ContainsKey(v.ID));
        string[] guidsToAdd = notExisting.Select(v => v.ID).ToArray();

        base.AddRange(notExisting);
        foreach (string id in guidsToAdd)
        {
          guidList.Add(id, id);
        }
      }
    }

    public IATVisualObject GetFirstResourcesOfType(string objectType)
    {
      // The == comparison is ordinal and case-sensitive for strings; the method returns null when
      // nothing matches.
      return Find(v => v.ObjectType == objectType);
    }

    public new void Insert(int index, IATVisualObject item)
    {
      lock (guidList.SyncRoot)
      {
        // Unlike Add, this always inserts the item; when its ID is already known, only the ID
        // record is skipped.
        if (!guidList.ContainsKey(item.ID))
        {
          guidList.Add(item.ID, item.ID);
        }
        base.Insert(index, item);
      }
    }

    public void MoveTo(IATVisualObject visualObject, int pos)
    {
      if (visualObject != null)
      {
        int index = 0;
        foreach (IATVisualObject visual in this)
        {
          if (visual.ID == visualObject.ID)
          {
            // RemoveAt and base.Insert leave guidList alone, which fits because the same object
            // goes back in. pos counts positions after the removal; e.g. in a list of 4, moving
            // the item at 0 to pos 2 places it after the items that were at 1 and 2. The return
            // right after the move stops the foreach before it sees the changed list.
            this.RemoveAt(index);
            base.Insert(pos, visual);
            return;
          }
          index += 1;
        }
      }
    }

    public new void Remove(IATVisualObject value)
    {
      lock(guidList.SyncRoot)
      {
        guidList.Remove(value.ID);
      }
      base.Remove(value);
    }
    public void RemoveByTypes(string[] objectTypes)
    {
      // Walks from the end so that RemoveAt doesn't shift the indexes still to be visited.
      for (int i = this.Count - 1; i >= 0; i--)
      {
        if (objectTypes.Contains(this[i].ObjectType))
        {
          lock (guidList.SyncRoot)
          {
            guidList.Remove(this[i].ID);
          }
          this.RemoveAt(i);
        }
      }
    }
    public void SortByAttributes(ATVisualPagingColumnSortingInfos sortingInfos)
    {
      // Sort the list of visual objects
      this.Sort(new ATCompareVisualObjectsByAttributes(sortingInfos));
    }

    public void SortByDisplayName()
    {
      // Sort the list of visual objects
      this.Sort(new ATCompareVisualObjectsByName());
    }
  }
}
