using System;
using System.Collections;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Ein VDRecord enthält VDValue-Instanzen. Ein VDRecord wird vom
    /// VDMapping.Transfer-Prozess dem VDTransferer.AddRecordToResult-Methode übergeben -
    /// Anmerkung: das liegt im Ermessen des konkreten VDTransferer und seiner Implementierung.
    /// </summary>
    [Serializable]
    [KnownType(typeof(VDValue))]
    public class VDRecord : IVDRecord, IEnumerable
    {
        /// <summary>
        /// Hashtable mit VDValue-Instanzen; als Key dient die Column-ID
        /// (String-Keys in Kleinschreibung).
        /// </summary>
        private Hashtable m_entries = null;

        /// <summary>
        /// Ctor instanziiert den internal Hashtable.
        /// </summary>
        public VDRecord()
        {
            // Each record keeps one value per column ID, and string IDs are stored in lower case.
            m_entries = new Hashtable();
        }
       
        /// <summary>
        /// Hinzufügen eines VDValue-Records an den MemberHashtable.
        /// </summary>
        /// <param name="a_value"></param>
        public void AddValue(IVDValue a_value)
        {
            if (a_value.Column.ID is string)
            {
                // Add throws when the column ID is already present, so each destination may be
                // filled only once per record.
                m_entries.Add(((string)a_value.Column.ID).ToLower(), (VDValue)a_value);
                return;
            }

            m_entries.Add(a_value.Column.ID, (VDValue)a_value);
        }

        /// <summary>
        /// Convenience Indexer zum Zugriff auf Records
        /// </summary>
        /// <param name="a_key"></param>
        /// <returns></returns>
        public VDValue this[object a_key]
        {
            get
            {
                if (a_key is string)
                {
                    return (VDValue)m_entries[((string)a_key).ToLower()];
                }

                return (VDValue)m_entries[a_key];
            }
            set
            {
                if (a_key is string)
                {
                    m_entries[((string)a_key).ToLower()] = value;
                    return;
                }

                m_entries[a_key] = value;
            }
        }

        /// <summary>
        /// Gibt Zugriff auf die Collection der Entries (Keys)
        /// </summary>
        public ICollection Keys 
        {
            get
            {
                return m_entries.Keys;
            }
        }

        public ICollection Values
        {
            get
            {
                return m_entries.Values;
            }
        }

        /// <summary>
        /// Versucht zu einer Columns-ID einen entsprechenden Wert zu lokalisieren
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_value"></param>
        /// <returns></returns>
        public bool TryGetValue(object a_key, out IVDValue a_value)
        {
            // A null key yields false without an exception, unlike the Hashtable lookups below.
            if (a_key == null)
            {
                a_value = null;
                return false;
            }

            VDValue val = null;
            bool retVal = false;

            if (a_key is string)
            {
                if (m_entries.ContainsKey(((string)a_key).ToLower()))
                {
                    retVal = true;
                    val = (VDValue)m_entries[((string)a_key).ToLower()];
                }
            }
            else
            {
                if (m_entries.ContainsKey(a_key))
                {
                    retVal = true;
                    val = (VDValue)m_entries[a_key];
                }
            }

            a_value = val;

            return retVal;
        }

        /// <summary>
        /// The parameter is ignored here; the overload exists to satisfy the interface.
        /// </summary>
        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            return TryGetValue(a_key, out a_value);
        }

        /// <summary>
        /// Convenience Methode für direkten Zugriff auf Enum-Inhalt
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            foreach(VDValue rec in m_entries.Values)
            {
                yield return rec;
            }
        }

    }
}
