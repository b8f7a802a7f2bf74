using System;
using System.Collections;
using System.Runtime.Serialization;

using System.Text;

using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Ein VDMapping ist die Zusammenstellung sämtlicher Spalten die aus einer
    /// relationalen Datenbank für die Attributwerte x server seitig bereitgestellt
    /// werden.
    /// 
    /// Diese Spalten werden den VDMappingEntry(s) zugeordnet und anschliessend im
    /// ihm vorgesehen Member AddMappingEntry hinzugefügt.
    /// </summary>
    [Serializable]
    public class VDMapping : ISerializable, IEnumerable, ICloneable
    {
        /// <summary>
        /// versionnumber is public to allow serialization by client who uses mem
        /// in place of BinaryFormatter
        /// </summary>
        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }
        /// <summary>
        /// Default for newly created mappings; the deserialization constructor replaces it with the
        /// stored "v".
        /// </summary>
        private int m_version = 2;

        public string Name { get; set; }

        /// <summary>
        /// Hashtable mit VDMappingEntry welche zum Mappen/Zuordnen der Spalten
        /// des RelationalDB-Abfragerecords auf Serverseite verwendet wird.
        /// 
        /// Als Key wird der Wert VDMappingEntry.Destination.ID verwendet; String-Keys
        /// werden in Kleinschreibung abgelegt.
        /// </summary>
        private Hashtable m_mappingEntries = new Hashtable();

        public VDMapping()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// Any failure during deserialization is swallowed, leaving a partly filled mapping; for
        /// example, the entries keep their initial empty table if the "map" string cannot be read.
        /// </summary>
        internal VDMapping(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Version = info.GetInt32("v");

                Name = info.GetString("n");
                string s = (string)info.GetValue("map", typeof(string));
                // The entries travel as a nested binary string rather than as a direct field, so
                // their format is set by ATSerialisationServices.
                m_mappingEntries = (Hashtable)Serialisation.ATSerialisationServices.FromBinaryString(s, context);
            }
            catch { }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("v", Version);
            info.AddValue("n", Name);
            string s = Serialisation.ATSerialisationServices.ToBinaryString(m_mappingEntries, context);
            info.AddValue("map", s);
        }
        
        /// <summary>
        /// Convenience Indexer zum Zugriff auf MappingEntries
        /// </summary>
        /// <param name="a_key"></param>
        /// <returns></returns>
        public VDMappingEntry this[object a_key]
        {
            get
            {
                if (a_key is string)
                {
                    // String keys are lower-cased on every access, so lookups by attribute name
                    // ignore case; non-string keys are compared as they are.
                    return (VDMappingEntry)m_mappingEntries[((string)a_key).ToLower()]; 
                }

                return (VDMappingEntry)m_mappingEntries[a_key];
            }
            set
            {
                if (a_key is string)
                {
                    m_mappingEntries[((string)a_key).ToLower()] = value;
                    return;
                }

                m_mappingEntries[a_key] = value;
            }
        }

        /// <summary>
        /// Mapping-Entry am (internal) Member hinzufügen
        /// </summary>
        /// <param name="a_entry"></param>
        public void AddMappingEntry(VDMappingEntry a_entry)
        {
            if (a_entry.Destination.ID is string)
            {
                // Hashtable.Add throws on a duplicate key, so adding two entries whose destination
                // IDs differ only in case fails.
                m_mappingEntries.Add(((string)a_entry.Destination.ID).ToLower(), a_entry);
                return;
            }

            m_mappingEntries.Add(a_entry.Destination.ID, a_entry);
        }

        /// <summary>
        /// Mapping-Entry anhand der VDMappingEntry.Destination.ID am (internal)
        /// Member löschen.
        /// </summary>
        /// <param name="a_key"></param>
        public void RemoveMappingEntry(object a_key)
        {
            if (a_key is string)
            {
                m_mappingEntries.Remove(((string)a_key).ToLower());
                return;
            }

            m_mappingEntries.Remove(a_key);
        }

        /// <summary>
        /// Prüft anhand der VDMappingEntry.Destination.ID, ob ein Mapping-Entry
        /// am (internal) Member vorhanden ist
        /// </summary>
        /// <param name="a_key"></param>
        public bool ContainsMappingEntry(object a_key)
        {
            if (a_key is string)
            {
                return m_mappingEntries.ContainsKey(((string)a_key).ToLower());
            }

            return m_mappingEntries.ContainsKey(a_key);
        }

        /// <summary>
        /// Hashtable mit den einzelnen MappingEntries
        /// </summary>
        public Hashtable MappingEntries
        {
            get { return m_mappingEntries; }
            // The setter replaces the table as given; keys in it are not lower-cased, so string
            // lookups only find entries whose keys are already in lower case.
            set { m_mappingEntries = value; }
        }

        /// <summary>
        /// Anzahl der VDMappingEntry im VDMapping
        /// </summary>
        public int Count
        {
            get { return m_mappingEntries.Count; }
        }

        /// <summary>
        /// Versucht den MappingEntry anhand des Ordnungsbegriffes zu lokalisieren
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_entry"></param>
        /// <returns>False, falls kein vorhanden; True, tritt im sonstigen Fall ein</returns>
        public bool TryGetMappingEntry(object a_key, out VDMappingEntry a_entry)
        {
            a_entry = null;

            if (!ContainsMappingEntry(a_key))
            {
                return false;
            }

            if (a_key is string)
            {
                // The indexer lower-cases again, so this lower-casing has no further effect on the
                // result.
                a_entry = this[((string)a_key).ToLower()];
            }
            else
            {
                a_entry = this[a_key];
            }

            return true;
        }

        public bool Transfer(VDTransferer a_transferer,
                                IVDRecord a_source, 
                                bool a_skipOnMissingSource, 
                                object a_param)
        {
            int recordNo = 0;

            bool retVal = true;

            // A false from BeginTransfer skips the loop and FinishTransfer and returns false at
            // once.
            if (retVal &= a_transferer.BeginTransfer(this, a_source, a_param))
            {
                do
                {
                    IVDRecord destRec = a_transferer.CreateEmptyResultRecord();
                    // A record whose BeginRecord fails is neither filled nor added, and retVal
                    // turns false, which ends the loop.
                    if (retVal &= a_transferer.BeginRecord(destRec, recordNo))
                    {
                        // Hashtable order is not defined, so entries must not depend on being
                        // transferred before other entries.
                        foreach (VDMappingEntry entry in m_mappingEntries.Values)
                        {
                            if (!a_transferer.Transfer(destRec, entry, recordNo, a_skipOnMissingSource))
                            {
                                retVal = false;
                                break;
                            }
                        }

                        // FinishRecord receives retVal, which includes every earlier record, so
                        // one failure also blocks post-processing of later records.
                        if (a_transferer.FinishRecord(destRec, recordNo, retVal))
                        {
                            a_transferer.AddRecordToResult(destRec);    
                        }
                    }

                    // Every pass counts up, even one that failed, so recordNo equals the number of
                    // passes started.
                    recordNo++;
                }
                while (retVal && a_transferer.NeedOneMoreRecord);  // VDMapping benötigt einen zusätzlichen Lauf, z.B. beim DocumentReference-Mapping

                a_transferer.FinishTransfer(retVal);
            }

            return retVal;
        }

        public class MappingEnumerator : IVDMappingEnumerator, IEnumerator
        {
            private IEnumerator m_enumerator = null;

            internal MappingEnumerator(VDMapping a_mapping)
            {
                // Enumerates the live table; changing the mapping while enumerating makes MoveNext
                // throw.
                m_enumerator = a_mapping.m_mappingEntries.Values.GetEnumerator();
            }

            object IEnumerator.Current
            {
                get { return m_enumerator.Current; }
            }

            public VDMappingEntry Current
            {
                get { return (VDMappingEntry)m_enumerator.Current; }
            }

            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            public void Reset()
            {
                m_enumerator.Reset();
            }

            /// <summary>
            /// The table enumerator holds nothing to release.
            /// </summary>
            public void Dispose()
            {
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MappingEnumerator(this);
        }

        public IVDMappingEnumerator GetEnumerator()
        {
            return new MappingEnumerator(this);
        }

        #region ICloneable Members

        /// <summary>
        /// A deep copy through binary serialization, so clone and original share no entry, column
        /// or settings instances.
        /// </summary>
        object ICloneable.Clone()
        {
            VDMapping clone = new VDMapping()
            {
                Name = this.Name
            };

            string s = VDMappingSerialisationServices.ToBinaryString(this.MappingEntries, 
                                                                    new StreamingContext(StreamingContextStates.Persistence));
            clone.MappingEntries = VDMappingSerialisationServices.FromBinaryString(s, 
                                                                    new StreamingContext(StreamingContextStates.Persistence)) as Hashtable;

            return clone;
        }

        #endregion

        public VDMapping Clone()
        {
            return (this as ICloneable).Clone() as VDMapping;
        }

        #region VDConfigExport zur Novetierung des Admintools

        public XElement CreateConfigXml()
        {
            XElement conf = new XElement("Mapping",
                                            new XAttribute("name", Name));

            // The version goes out as an attribute here, unlike the settings classes, which write
            // it as an element.
            conf.Add(new XAttribute("Version", m_version));
            foreach (VDMappingEntry entry in m_mappingEntries.Values)
            {
                XElement exp = entry.CreateConfigXml();
                conf.Add(exp);
            }

            return conf;
        }

        #endregion

    }
}
