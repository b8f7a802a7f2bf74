/*
 * Stores auxiliary-service event data as a Hashtable that maps an int event id to an
 * ATTAuxSrvEventsDataList of entries, each holding a key, flags and data. Entries arrive one at a
 * time, as whole lists, from another table, or from four parallel arrays. Export flattens the
 * table back into that same four-array shape. Removing the last entry of an id also removes the
 * id, QueryData cuts out a new table holding only requested keys, and Trace renders the contents
 * as text.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;

namespace CALBEREL.Atlas.Telephony
    {
    /// <summary>
    /// Serializable together with the protected SerializationInfo constructor, which passes the
    /// stored entries back to Hashtable's own deserialization.
    /// </summary>
    [Serializable]
    public class IntAuxSrvEventsDataTable : Hashtable
        {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public IntAuxSrvEventsDataTable()
            {
            }

        /// <summary>
        /// Constructor for .NET serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected IntAuxSrvEventsDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

        #endregion //Constructors

        #region Functions

        /// <summary>
        /// Merges another table id by id through AddSingle; the other table is only read.
        /// </summary>
        public void AddRange(IntAuxSrvEventsDataTable a_other)
            {
            var e = a_other.GetEnumerator();
            while (e.MoveNext()) { AddSingle((int)e.Key, (ATTAuxSrvEventsDataList)e.Value); }
            }

        /// <summary>
        /// Reads the four arrays in step at index i, so each must be at least as long as
        /// a_arrEventIds. For ids {5, 5, 7} and keys {a, b, c}, id 5 gets entries a and b in that
        /// order, and id 7 gets c.
        /// </summary>
        public void AddRange(int[] a_arrEventIds, string[] a_arrKeys, enumAuxSrvFlags[] a_arrFlags, string[] a_arrData)
            {
            for (var i = 0; i < a_arrEventIds.Length; i++)
                {
                var nEventId = a_arrEventIds[i];
                var listData = (ATTAuxSrvEventsDataList)this[nEventId];
                if (listData == null)
                    {
                    listData = new ATTAuxSrvEventsDataList();
                    this[nEventId] = listData;
                    }
                listData.Add(new ATTAuxSrvEventsData(a_arrKeys[i], a_arrFlags[i], a_arrData[i]));
                }
            }

        /// <summary>
        /// Removes each key separately through Remove, so keys or ids that are not present are
        /// skipped.
        /// </summary>
        public void RemoveSingle(int a_nEventId, ArrayList a_keys)
            {
            foreach (string k in a_keys) { Remove(a_nEventId, k); }
            }

        /// <summary>
        /// For a new id, the given list instance itself becomes the value; for a known id, its
        /// entries are appended to the stored list.
        /// </summary>
        public void AddSingle(int a_nEventId, ATTAuxSrvEventsDataList a_listData)
            {
            var listData = (ATTAuxSrvEventsDataList)this[a_nEventId];
            if (listData == null) { this[a_nEventId] = a_listData; } 
            else { listData.AddRange(a_listData); }
            }

        /// <summary>
        /// Builds a new table that holds, for each event id in a_keys, the stored entries whose
        /// keys appear in that id's ArrayList. Ids missing here or with a null key list contribute
        /// nothing, so the result may be empty.
        /// </summary>
        public IntAuxSrvEventsDataTable QueryData(IntAuxSrvEventsKeyTable a_keys)
            {
            var tableData = new IntAuxSrvEventsDataTable();
            var enumKeys = a_keys.GetEnumerator();
            while (enumKeys.MoveNext())
                {
                var listData = (ATTAuxSrvEventsDataList)this[enumKeys.Key];
                var arrKeys  = (ArrayList)enumKeys.Value;
                if (listData != null && arrKeys != null)
                    {
                    var countFound = 0;
                    foreach (string k in arrKeys)
                        {
                        var data = listData.FindData(k);
                        if (data != null)
                            {
                            tableData.Add((int)enumKeys.Key, data);
                            countFound++;
                            // Stops scanning the requested keys once the found count reaches the
                            // size of the stored list.
                            if (countFound == listData.Count) { break; }
                            }
                        }
                    }
                }
      
            return tableData;
            }

        public void Add(int a_nEventId, ATTAuxSrvEventsData a_data)
            {
            var listData = (ATTAuxSrvEventsDataList)this[a_nEventId];
            if (listData == null)
                {
                listData = new ATTAuxSrvEventsDataList();
                this[a_nEventId] = listData;
                }
            listData.Add(a_data);
            }

        /// <summary>
        /// Deletes the entry at the index FindIndex reports for a_key. When that empties the list,
        /// the id itself is dropped through Hashtable.Remove, so this call never leaves an id with
        /// an empty list.
        /// </summary>
        public void Remove(int a_nEventId, string a_key)
            {
            var listData = (ATTAuxSrvEventsDataList)this[a_nEventId];
            if (listData != null)
                {
                var nIndex = listData.FindIndex(a_key);
                if (nIndex != -1)
                    {
                    listData.RemoveAt(nIndex);
                    if (listData.Count == 0) { Remove(a_nEventId); }
                    }
                }
            }

        /// <summary>
        /// Flattens every entry into one row across the four arrays, so all four have the same
        /// length and row i describes one entry. A null Data becomes "" and any other value becomes
        /// its ToString text. For id 5 holding (a, x) and (b, null), the rows are ids {5, 5}, keys
        /// {a, b} and data {"x", ""}. Row order follows Hashtable enumeration.
        /// </summary>
        public void Export(out int[] a_arrEventIds, out string[] a_arrKeys, out enumAuxSrvFlags[] a_arrFlags, out string[] a_arrData)
            {
            var al_eventIds = new ArrayList();
            var al_keys     = new ArrayList();
            var al_flags    = new ArrayList();
            var al_data     = new ArrayList();
            var enumTable   = GetEnumerator();
            while (enumTable.MoveNext())
                {
                var listData = (ATTAuxSrvEventsDataList)enumTable.Value;
                if (listData != null)
                    {
                    foreach (ATTAuxSrvEventsData t in listData)
                        {
                        al_eventIds.Add(enumTable.Key);
                        al_keys.Add(t.Key);
                        al_flags.Add((int)t.Flags);
                        if (t.Data == null) { al_data.Add(""); } 
                        else                { al_data.Add(t.Data.ToString()); }
                        }
                    }
                }

            a_arrEventIds = (int[])al_eventIds.ToArray(typeof(int));
            a_arrKeys     = (string[])al_keys.ToArray(typeof(string));
            a_arrFlags    = (enumAuxSrvFlags[])al_flags.ToArray(typeof(enumAuxSrvFlags));
            a_arrData     = (string[])al_data.ToArray(typeof(string));
            }

        public string Trace()
            {
            // -1 selects every event id, so an id of -1 cannot be traced on its own.
            return Trace(-1);
            }

        /// <summary>
        /// Emits id(...) for each matching id, with one (key,data) group per entry and no flags; id
        /// 5 holding (a, x) and (b, null) gives "5((a,x)(b,&lt;null&gt;))". An exception from a
        /// single ToString is swallowed and leaves that data empty, while any other failure returns
        /// the exception message instead of the trace.
        /// </summary>
        public string Trace(int a_id)
            {
            try
                {
                var sbTrace   = new StringBuilder();
                var enumTable = GetEnumerator();
                while (enumTable.MoveNext())
                    {
                    int nId = ((int)enumTable.Key);
                    if (a_id == -1 || nId == a_id)
                        {
                        sbTrace.Append(nId);
                        sbTrace.Append("(");
                        var listData = (ATTAuxSrvEventsDataList)enumTable.Value;
                        if (listData != null)
                            {
                            foreach (ATTAuxSrvEventsData t in listData)
                                {
                                sbTrace.Append("(");
                                sbTrace.Append(t.Key);
                                sbTrace.Append(",");
                                if (t.Data == null) { sbTrace.Append("<null>"); } 
                                else 
                                    {
                                    try { sbTrace.Append(t.Data.ToString()); }
                                    catch { }
                                    }
                                sbTrace.Append(")");
                                }
                            }
                        sbTrace.Append(")");
                        }
                    }
                return sbTrace.ToString();
                }
            catch (Exception ex) { return ex.Message; }
            }

        #endregion //Functions
        } //of class
    }
