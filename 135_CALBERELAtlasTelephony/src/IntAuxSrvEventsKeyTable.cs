/*
 * Keeps a table from positive event ids to the string keys registered for each, where a null value
 * stands for the whole event with no key list. In batch mode the same table also records pending
 * removals under the negated id, so an add cancels a matching recorded removal and a remove
 * records one. CmdEmpty and CmdSingle do single edits and report whether anything changed, and the
 * CmdRange overloads apply many edits, optionally copying the effective ones into a second table.
 * Export flattens one direction into parallel id and key arrays that the array form of CmdRange
 * reads back.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

namespace CALBEREL.Atlas.Telephony
{
  [Serializable]
  public class IntAuxSrvEventsKeyTable : Hashtable
  {
    public enum CmdEnum { Remove = 0, Add = 1 }

    /// <summary>
    /// Not serialized, so a deserialized table always has batch mode off; Clone does carry it over.
    /// </summary>
    [NonSerialized] 
    private bool m_bBatchMode;
    public IntAuxSrvEventsKeyTable()
    {}

    public IntAuxSrvEventsKeyTable(bool a_bBatchMode) 
    { 
      m_bBatchMode = a_bBatchMode;
    }
    protected IntAuxSrvEventsKeyTable(SerializationInfo info, StreamingContext context) : 
      base(info, context) 
    {}
  
    /// <summary>
    /// Each key list is copied with ArrayList.Clone, so adding or removing keys in the copy leaves
    /// this table's lists alone; null entries stay null.
    /// </summary>
    public override object Clone()
    {
      IntAuxSrvEventsKeyTable clone = new IntAuxSrvEventsKeyTable(m_bBatchMode);
      IDictionaryEnumerator en = GetEnumerator();
      while (en.MoveNext())
      {
        int nEventId = (int)en.Key;
        if (en.Value == null)
        {
          clone.Add(nEventId, null);
        }
        else
        {
          clone.Add(nEventId, ((ArrayList)en.Value).Clone());
        }
      }
      return clone;
    }

    /// <summary>
    /// Hashes only the ids, so tables that differ only in their key lists hash alike, which Equals
    /// allows.
    /// </summary>
    public override int GetHashCode()
    {
      return ATCSServices.CombineHashCodes(Keys);
    }

    /// <summary>
    /// Equal when both hold the same ids and, for each id, both values are null or both lists have
    /// the same count and every key here occurs in the other; key order and batch mode are ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
      IntAuxSrvEventsKeyTable other = obj as IntAuxSrvEventsKeyTable;
      if (other == null)
        return false;

      if (other.Count != Count)
        return false;

      IDictionaryEnumerator en = GetEnumerator();
      while (en.MoveNext())
      {
        if (!other.ContainsKey(en.Key))
          return false;
        ArrayList a = (ArrayList)en.Value;
        ArrayList b = (ArrayList)other[en.Key];
        if (a == null && b != null)
          return false;
        if (b == null && a != null)
          return false;
        if (a != null || b != null)
        {
          if (a.Count != b.Count)
            return false;

          foreach (string key in a)
          {
            if (!b.Contains(key))
              return false;
          }
        }
      }
      return true;
    }


    /// <summary>
    /// Applies a_cmd to this table, pairing id n with key n when there is one, and copies each edit
    /// that took effect into a_changed. A non-batch a_changed cannot hold removals under negative
    /// ids, so removals are written to it as adds and it simply collects the touched ids and keys.
    /// </summary>
    public void CmdRange(CmdEnum a_cmd, int[] a_arrEventIds, string[] a_arrKeys, 
      IntAuxSrvEventsKeyTable a_changed)
    {
      CmdEnum cmd = a_cmd;
      if (cmd == CmdEnum.Remove && !a_changed.m_bBatchMode)
        cmd = CmdEnum.Add;

      for (int n = 0; n < a_arrEventIds.Length; n++)
      {
        int nEventId = a_arrEventIds[n];
        if (a_arrKeys.Length > n && a_arrKeys[n] != null)      // Single
        {
          if (CmdSingle(a_cmd, nEventId, a_arrKeys[n]))
            a_changed.CmdSingle(cmd, nEventId, a_arrKeys[n]);
        }
        else                                                   // Empty
        {
          // The old list is read before CmdEmpty because a remove deletes the entry; removing a
          // whole event that held keys, e.g. 7 -> [a,b], then records a and b one by one in
          // a_changed rather than a bare 7.
          ArrayList prev = null;
          if (Contains(nEventId))
            prev = (ArrayList)this[nEventId];
          if (CmdEmpty(a_cmd, a_arrEventIds[n]))
          {
            if (prev != null && a_cmd == CmdEnum.Remove)
              a_changed.CmdSingle(cmd, nEventId, prev);
            else
              a_changed.CmdEmpty(cmd, nEventId);
          }
        }
      }
    }

    /// <summary>
    /// Ids past the end of a_arrKeys or with a null key act on the whole event, which matches the
    /// layout Export produces.
    /// </summary>
    public void CmdRange(CmdEnum a_cmd, int[] a_arrEventIds, string[] a_arrKeys)
    {
      for (int n = 0; n < a_arrEventIds.Length; n++)
      {
        if (a_arrKeys.Length > n && a_arrKeys[n] != null)   // Single
          CmdSingle(a_cmd, a_arrEventIds[n], a_arrKeys[n]);
        else                                                // Empty
          CmdEmpty(a_cmd, a_arrEventIds[n]);
      }
    }

    /// <summary>
    /// A null value becomes CmdEmpty. Negative ids in a_other make CmdSingle or CmdEmpty throw, so
    /// a_other should hold only added entries.
    /// </summary>
    public void CmdRange(CmdEnum a_cmd, IntAuxSrvEventsKeyTable a_other)
    {
      IDictionaryEnumerator en = a_other.GetEnumerator();
      while (en.MoveNext())
      {
        CmdSingle(a_cmd, (int)en.Key, (ArrayList)en.Value);
      }
    }

    public void CmdRange(
      CmdEnum                a_cmd, 
      IntAuxSrvEventsKeyTable     a_other,
      IntAuxSrvEventsKeyTable     a_changed)
    {
      CmdEnum cmd = a_cmd;
      if (cmd == CmdEnum.Remove && !a_changed.m_bBatchMode)
        cmd = CmdEnum.Add;

      IDictionaryEnumerator en = a_other.GetEnumerator();
      while (en.MoveNext())
      {
        int nEventId = (int)en.Key;
        ArrayList prev = (ArrayList)en.Value;
        if (prev != null)  // Single
        {
          foreach (string key in prev)
          {
            if (CmdSingle(a_cmd, nEventId, key))
              a_changed.CmdSingle(cmd, nEventId, key);
          }
        }
        else               // Empty
        {
          // prev now holds this table's value for the id, read before the edit for the same reason
          // as in the array overload.
          if (Contains(nEventId))
            prev = (ArrayList)this[nEventId];
          if (CmdEmpty(a_cmd, nEventId))
          {
            if (prev != null && a_cmd == CmdEnum.Remove)
              a_changed.CmdSingle(cmd, nEventId, prev);
            else
              a_changed.CmdEmpty(cmd, nEventId);
          }
        }  
      }
    }

    /// <summary>
    /// Add stores a null value, replacing any key list, and in batch mode drops a pending removal
    /// under -id. Remove deletes the entry and in batch mode records a whole-event removal as -id
    /// -&gt; null, replacing any removed-key list. Example in batch mode: {5:[a]} then Remove 5
    /// gives {-5:null} and returns true.
    /// </summary>
    public bool CmdEmpty(CmdEnum a_cmd, int a_nEventId)
    {
      // Zero and negative ids are rejected because negatives are the removal records.
      if (a_nEventId <= 0)
        throw new ArgumentOutOfRangeException("a_nEventId");

      bool changed = false;

      if (a_cmd == CmdEnum.Add)   
      {
        if (!Contains(a_nEventId) || this[a_nEventId] != null)
        {
          changed = true;
          this[a_nEventId] = null;
        }
        if (m_bBatchMode && Contains(-a_nEventId))
        {
          changed = true;
          Remove(-a_nEventId);
        }
      }
      else if (a_cmd == CmdEnum.Remove)
      {
        if (Contains(a_nEventId))
        {
          changed = true;
          Remove(a_nEventId);
        }
        if (m_bBatchMode && (!Contains(-a_nEventId) || this[-a_nEventId] != null))
        {
          changed = true;
          this[-a_nEventId] = null;
        }
      }
      else 
        throw new ArgumentOutOfRangeException("a_cmd");

      return changed;
    }

    /// <summary>
    /// A null list means the whole event; otherwise the result is true if any single key changed
    /// the table.
    /// </summary>
    public bool CmdSingle(CmdEnum a_cmd, int a_nEventId, ArrayList a_keys)
    {
      if (a_keys == null)
        return CmdEmpty(a_cmd, a_nEventId);
      
      bool changed = false;
      foreach (string key in a_keys)
      {
        if (CmdSingle(a_cmd, a_nEventId, key))
          changed = true;
      }
      return changed;
    }
    
    public bool CmdSingle(CmdEnum a_cmd, int a_nEventId, string a_key)
    {
      if (a_nEventId <= 0)
        throw new ArgumentOutOfRangeException("a_nEventId");

      if (a_key == null)
        return CmdEmpty(a_cmd, a_nEventId);

      bool changed = false;

      if (a_cmd == CmdEnum.Add)   
      {
        ArrayList list = (ArrayList)this[a_nEventId];
        if (list == null)
        {
          // A present null value is a whole-event entry; turning it into a key list records that
          // whole-event entry as removed under -id.
          if (m_bBatchMode && Contains(a_nEventId))
            this[-a_nEventId] = null;
          list = new ArrayList();
          this[a_nEventId] = list;
        }
        if (!list.Contains(a_key))
        {
          changed = true;
          list.Add(a_key);
        }
        // Adding a key cancels the same key in the pending removal list, whose entry goes once
        // empty. Example: {-3:[x]} then Add 3,x gives {3:[x]}.
        if (m_bBatchMode)
        {
          list = (ArrayList)this[-a_nEventId];
          if (list != null && list.Contains(a_key))
          {
            changed = true;
            list.Remove(a_key);
            if (list.Count == 0)
              Remove(-a_nEventId);
          }
        }
      }
      else if (a_cmd == CmdEnum.Remove)
      {
        // A whole-event entry, having a null value, is left as it is when one key is removed.
        ArrayList list = (ArrayList)this[a_nEventId];
        if (list != null && list.Contains(a_key))
        {
          changed = true;
          list.Remove(a_key);
          if (list.Count == 0)
            Remove(a_nEventId);
        }
        if (m_bBatchMode)
        {
          list = (ArrayList)this[-a_nEventId];
          // A present null value under -id already records removal of the whole event, so no key
          // list is added under it.
          if (list == null && !Contains(-a_nEventId))
          {
            list = new ArrayList();
            this[-a_nEventId] = list;
          }
          if (list != null && !list.Contains(a_key))
          {
            changed = true;
            list.Add(a_key);
          }
        }
      }
      else 
        throw new ArgumentOutOfRangeException("a_cmd");

      return changed;
    }

    /// <summary>
    /// Add takes positive ids; Remove takes negative ids and reports them as positive. Keyed
    /// entries give one id/key pair per key and null entries are appended after all pairs, so
    /// a_arrEventIds can be longer than a_arrKeys. Example: {2:[a,b], 4:null} gives ids [2,2,4] and
    /// keys [a,b].
    /// </summary>
    public void Export(CmdEnum a_cmd, out int[] a_arrEventIds, out string[] a_arrKeys)
    {
      ArrayList prime = new ArrayList();
      ArrayList deadsingle = new ArrayList();
      ArrayList keys = new ArrayList();

      IDictionaryEnumerator en = GetEnumerator();
      while (en.MoveNext())
      {
        int nEventId = (int)en.Key;
        if (a_cmd == CmdEnum.Add && nEventId <= 0) continue;
        if (a_cmd == CmdEnum.Remove && nEventId >= 0) continue;
        if (a_cmd == CmdEnum.Remove) nEventId = -nEventId;

        ArrayList list = (ArrayList)en.Value;
        if (list == null) 
          deadsingle.Add(nEventId);
        else
        {
          foreach (string key in list)
          {
            prime.Add(nEventId);
            keys.Add(key);
          }
        }
      }
      prime.AddRange(deadsingle);
      a_arrEventIds = (int[])prime.ToArray(typeof(int));
      a_arrKeys = (string[])keys.ToArray(typeof(string));
    }

    public void Export(CmdEnum a_cmd, out int[] a_arrEventIds)
    {
      ArrayList prime = new ArrayList();
      IDictionaryEnumerator en = GetEnumerator();
      while (en.MoveNext())
      {
        int nEventId = (int)en.Key;
        if (a_cmd == CmdEnum.Add && nEventId <= 0) continue;
        if (a_cmd == CmdEnum.Remove && nEventId >= 0) continue;
        if (a_cmd == CmdEnum.Remove) nEventId = -nEventId;

        prime.Add(nEventId);
      }
      a_arrEventIds = (int[])prime.ToArray(typeof(int));
    }

    /// <summary>
    /// False both for a missing id and for a whole-event entry, which has no key list.
    /// </summary>
    public bool ContainsKey(int a_nEventId, string a_key)
    {
      ArrayList list = (ArrayList)this[a_nEventId];
      if (list == null)
        return false;
      return list.Contains(a_key);
    }

    public int CountKey(int a_nEventId)
    {
      ArrayList list = (ArrayList)this[a_nEventId];
      if (list == null)
        return 0;
      return list.Count;
    }

    public string Trace()
    {
      return Trace(-1);
    }
    /// <summary>
    /// Writes each chosen entry as id(key,key) or id(&lt;null&gt;) with no separator between
    /// entries; -1 selects all. Any exception, such as from a value that is not an ArrayList,
    /// returns its message instead.
    /// </summary>
    public string Trace(int a_id)
    {
      try
      {
        StringBuilder buffer = new StringBuilder();

        IDictionaryEnumerator en = GetEnumerator();
        while (en.MoveNext())
        {
          int nEventId = (int)en.Key;
          if (a_id == -1 || nEventId == a_id)
          {
            buffer.Append(nEventId);
            buffer.Append("(");
            ArrayList list = (ArrayList)en.Value;
            if (list != null)
            {
              bool first = true;
              foreach (string s in list)
              {
                if (first)
                  first = false;
                else
                  buffer.Append(",");
                buffer.Append(s);
              }
            }
            else
              buffer.Append("<null>");
            buffer.Append(")");
          }
        }
        return buffer.ToString();
      }
      catch (System.Exception x)
      {
        return x.Message;
      }
    }
  }



}
