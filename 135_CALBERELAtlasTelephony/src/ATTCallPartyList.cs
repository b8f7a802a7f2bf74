/*
 * Keeps a call's parties ordered by ascending Party code. AddSorted inserts or replaces entries,
 * and IndexOf and RemoveAll look parties up by code. The CN_TRANSFER_MASK query checks only the
 * last entry, because transfer codes are 0x100 and up and therefore sort toward the end. Equality
 * compares entries in order. Cloning copies each non-null party.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;



namespace CALBEREL.Atlas.Telephony;

[Serializable]
[CollectionDataContract]
[KnownType(typeof(ATTCallParty))]
public class ATTCallPartyList : List<ATTCallParty>, ICloneable, IEquatable<ATTCallPartyList>
{
  /// <summary>
  /// Rufnummer ist in der Liste vorhanden.
  /// </summary>
  public int IndexOf(enumCallNumbers a_nParty)
  {
    if (a_nParty == enumCallNumbers.CN_TRANSFER_MASK)    // Speziell für transferierte Rufnummern, 
    {                                                       // es reicht wenn an einem beliebigen Index eine transferierte Party vorhanden ist.
      // Only the last entry is examined; an earlier transfer party behind a non-transfer last
      // entry gives -1.
      int i = this.Count - 1;
      ATTCallParty party = i >= 0 ? this[i] : null;
      return party != null && party.IsTransferParty ? i : -1;
    }
    else
    {
      for (int i = 0; i < this.Count; i++)              // Index finden
      {
        ATTCallParty party = this[i];
        if (party != null && party.Party == a_nParty)
          return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Indexbasiertes löschen von Parties.
  /// </summary>
  public int RemoveAll(enumCallNumbers a_nParty, Predicate<ATTCallParty> a_filter = null)
  {
    // For the transfer mask at most one party, the last one, is removed, and only if the filter
    // accepts it.
    if (a_nParty == enumCallNumbers.CN_TRANSFER_MASK)    // Speziell für transferierte Rufnummern, 
    {                                                       // es reicht wenn an einem beliebigen Index eine transferierte Party vorhanden ist.
      int i = IndexOf(a_nParty);
      if (i >= 0)
      {
        ATTCallParty party = this[i];
        if (party != null && party.IsTransferParty)
          if (a_filter == null || a_filter(party))
          {
            RemoveAt(i);
            return 1;
          }
      }
    }
    else
    {
      int removed = 0;
      // The loop runs backwards so that RemoveAt shifts only entries already visited.
      for (int i = Count - 1; i >= 0; i--)              // Index finden
      {
        ATTCallParty party = this[i];
        if (party != null && party.Party == a_nParty)
          if (a_filter == null || a_filter(party))
          {
            RemoveAt(i);
            removed++;
          }
      }
      return removed;
    }
    return 0;
  }


  /// <summary>
  /// Returns the index where the party landed. An Equal entry is replaced. A same-code entry is
  /// preceded when the code's low byte is nonzero and replaced otherwise. Otherwise the party goes
  /// before the first larger code, or at the end: adding code 2 to codes [1, 3] gives index 1.
  /// </summary>
  internal int AddSorted(ATTCallParty a_party)
  {
    if (a_party == null)
      throw new ArgumentNullException(nameof(a_party));

    for (int i = 0; i < Count; i++)
    {
      ATTCallParty party = this[i];
      if (party != null)
      {
        if (a_party.Equals(party)) // 2 identische Einträge -> durch neuere Rufnummer ersetzten?
        {
          this[i] = a_party;
          return i;
        }

        if (party.Party == a_party.Party)
        {
          if (((int)party.Party & 0xff) != 0)  // 2 Einträge von transferierten Rufnummern -> vorher einfügen?
          {
            Insert(i, a_party);
            return i;
          }
          // Ersetzten
          this[i] = a_party;
          return i;

        }
        // Wer ist größer -> dort einfügen
        if ((int)party.Party > (int)a_party.Party)
        {
          Insert(i, a_party);
          return i;
        }
      }
    }

    int index = Count;
    Add(a_party);

    return index;
  }


  #region IEquatable<ATTCallParty> Members

  /// <summary>
  /// Order matters, and null entries must sit at the same positions.
  /// </summary>
  public bool Equals(ATTCallPartyList other)
  {
    if (Object.ReferenceEquals(this, other))
      return true;

    if (other == null)
      return false;

    if (Count != other.Count)
      return false;

    for (int i = 0; i < Count; i++)
    {
      ATTCallParty party = this[i];
      ATTCallParty otherParty = other[i];

      if (party == null && otherParty != null)
        return false;

      if (party != null && party.Equals(otherParty) == false)
        return false;
    }

    return true;
  }

  #endregion

  #region ICloneable Members

  object ICloneable.Clone()
  {
    return Clone();
  }

  public ATTCallPartyList Clone()
  {
    // Null entries are dropped, so a list containing nulls clones to a shorter list that is not
    // Equal to the original.
    ATTCallPartyList ret = new ATTCallPartyList();
    this.ForEach(x => {
      if (x != null)
        ret.Add(x.Clone());
    });
    return ret;
  }

  #endregion

}
