using System;
using System.Collections;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas
{
	/// <summary>
	///  Synchronisierte Map, die auf Sync-Ebene auf die HashList zugreifen
	///  werden kann. Schlüsselklasse ist string !
	///  Verwendung: z.B. in Dialogen für Eigenschafts-Sets usw.
	/// </summary>
    [Serializable]
    public class ATMapStringToObject : IEnumerable
    {
        /// <summary>
        /// Liste der Zuordnung <string,Object>.
        /// </summary>
        protected Hashtable m_table;

        ///	<summary>
        ///	 Konstruktor
        ///	</summary>
        public ATMapStringToObject()
        {
            // The synchronized wrapper makes single calls thread-safe. Enumeration and
            // check-then-act sequences need a lock on SyncRoot.
            m_table = Hashtable.Synchronized(new Hashtable());
        }

        ///	<summary>
        ///	 geschützer Kopier-Konstruktor
        ///	</summary>
        /// <param name="a_other">
        /// 
        ///  Das zu kopierende Objekt.
        /// 
        /// </param>
        private ATMapStringToObject	(	Hashtable						a_other	)
        {
            // The clone is shallow: values are shared with the source, and the copy gets its own
            // SyncRoot.
            m_table = Hashtable.Synchronized((Hashtable) a_other.Clone());
        }

        /// <summary>
        ///  Clont das Objekt. Der resultierende Klon ist ebenfalls synchronisiert.
        /// </summary>
        /// <returns></returns>
        public ATMapStringToObject Clone(	)
        {
            ATMapStringToObject result = new ATMapStringToObject(m_table);
            return result;
        }

        /// <summary>
        /// Liefert einen Enumerator für alle Key/Value-Paare des Maps.
        /// </summary>
        /// <returns>Paar-Enumerator</returns>
        public IDictionaryEnumerator GetMapEnumerator(){	
            // This enumerates the live table. Concurrent writes make MoveNext throw unless
            // SyncRoot is held for the loop.
            return m_table.GetEnumerator();
        }

        /// <summary>
        /// Liefert einen Enumerator für alle Werte des Maps.
        /// Dieser wird auch bei foreach benutzt, wenn entsprechend if 'IENumerable' 
        /// implementiert.
        /// </summary>
        /// <returns>Werte-Enumerator</returns>
        public
            IEnumerator GetEnumerator(		)
        {	
            // This yields values, not keys, so foreach over the map produces the stored objects.
            return m_table.Values.GetEnumerator(		);
        }

        /// <summary>
        /// Liefert einen Enumerator für alle ermittelter Keys des Maps.
        /// </summary>
        public
            IEnumerator GetKeyEnumerator(		)
        {	
            return m_table.Keys.GetEnumerator(		);
        }

        /// <summary>
        ///  Angeschlossenes Objektpaar von 'a_key'.
        /// </summary>
        public object this[	string	a_key	]
        {
            get
            {
                // The getter returns null both for a missing key and for a key whose value is
                // null.
                return m_table[a_key];
            }
            set
            {
                // Setting overwrites an existing entry without throwing.
                m_table[a_key] = value;
            }
        } // this[]

        /// <summary>
        ///  Fügt ein neues Paar (a_key, a_obj) in die Zuordnung ein
        /// </summary>
        /// <param name="a_key"> Key, muß !null sein ! </param>
        /// <param name="a_obj"> Zuzuordnendes Objekt </param>
        public
            void Add	( string			a_key, 
              object			a_obj )
        {
            // Throws ArgumentException on a duplicate key and ArgumentNullException on a null key.
            m_table.Add(a_key,a_obj);
        }

        /// <summary>
        /// Versucht, ein neues Key/Value-Paar hinzuzufügen. Im Gegensatz zu einem
        /// normalen Add hat dieser Aufruf keine Exception zur Folge, wenn der übergebene Key 
        /// kein Unikat ist (d.h. wenn bereits ein Eintrag mit diesem Key vorhanden ist)
        /// </summary>
        /// <param name="a_key"> Key, muß !null sein ! </param>
        /// <param name="a_obj"> Zuzuordnendes Objekt </param>
        /// <returns>
        /// 
        /// True bei Erfolg, False, wenn der Key bereits vorhanden war.
        /// 
        /// </returns>
        public
            bool TryAdd	( string			a_key, 
              object			a_obj )
        {
            // The lock makes the check and the insert one step. Otherwise another thread could add
            // the same key in between and Add would throw.
            lock(m_table.SyncRoot)
            {
                if(m_table.ContainsKey(a_key))
                  return false;
                m_table.Add(a_key, a_obj);
                return true;
            }
        }

        /// <summary>
        ///  Löscht alle a_key enthaltenden Einträge.
        /// </summary>
        /// <param name="a_key">
        ///  Id, die gelöscht werden soll.
        /// </param>
        public
            void Remove(	string			a_key )
        {
            // Removing a missing key is silently ignored.
            m_table.Remove(a_key);
        }

        /// <summary>
        ///  Gibt 'true' genau dann zurück, wenn der eingegebene Key enthalten ist.
        /// </summary>
        public bool Contains(	string			a_key )
        {
            return m_table.Contains(a_key);
        }

        /// <summary>
        ///  Leert die Map.
        /// </summary>
        public
            void Clear(			)
        {
            m_table.Clear();
        }

        /// <summary>
        /// Gibt die Anzahl im Map enthaltener Paare zurück.
        /// </summary>
        public int Count
        {
            get
            {
                return m_table.Count;
            }
        } // Count

        /// <summary>
        ///  Das zur Synchronisation benutzte Objekt, soll z.B. mit
        ///  lock() benutzt werden.
        /// </summary>
        public
            Object SyncRoot
        {
            get
            {
                return m_table.SyncRoot;
            }
        }

        /// <summary>
        ///  Gibt ein atomar erstelltes Array zurück, welches als Elemente alle Keys
        ///  des Maps enthält. Der Inhalt ist eine Kopie des Status des Maps zu Beginn
        ///  des Aufrufs dieser Property und verändert sich nicht mehr in dieses Array hinein.
        /// </summary>
        public string[] KeysDeepCopy
        {
            get
            {
                // The lock keeps Count and CopyTo consistent. An add between them would make
                // CopyTo throw for lack of space.
                lock (m_table.SyncRoot)
                {
                    ICollection coll = m_table.Keys;
                    string[] result = new string[coll.Count];
                    coll.CopyTo(result, 0); 
                    return result;
                }
            }
        } // KeysDeepCopy

        /// <summary>
        /// Gibt die Keys als ICollection zurück. Diese Eigenschaft liefert keine
        /// Kopie des Keys-Objekts, so daß das zurückgegebene Objekt typischerweise 
        /// nicht synchronisiert werden sollte !
        /// </summary>
        public ICollection Keys
        {
            get
            {
                // This is a live view, not a copy. Enumerating it needs SyncRoot held.
                return m_table.Keys;
            }
        }  // Keys

        /// <summary>
        ///  Gibt ein Flach-Kollektions-Objekt zurück, welches alle Keys
        ///  des Maps enthält. Der Inhalt ist eine Kopie des Status des Maps zu Beginn
        ///  des Aufrufs dieser Property und verändert sich nicht mehr in dieses zurückgegebene 
        ///  Kollektions-Objekt hinein.
        /// </summary>
        public
            ATStringCollection KeysListDeepCopy
        {
            get
            {
                lock (m_table.SyncRoot)
                {
                    ATStringCollection rc = new ATStringCollection();
                    foreach(string key in m_table.Keys)
                        rc.Add(key);
                    return rc;
                }
            }
        } // KeysListDeepCopy

        /// <summary>
        ///  Gibt ein atomar zurückgegebenes ArrayList-Objekt zurück,
        ///  welches alle zu den einzelen Keys des Maps gehörenden Values 
        ///  enthält. Der Inhalt ist eine Kopie des Status des Maps zu Beginn
        ///  des Aufrufs dieser Property und verändert sich nicht mehr in dieses zurückgegebene 
        ///  Kollektions-Objekt hinein.
        /// </summary>
        public ArrayList ValuesDeepCopy
        {
            get
            {
                lock (m_table.SyncRoot)
                {
                    // Only the references are copied; the value objects stay shared with the map.
                    return new ArrayList(m_table.Values);
                }
            }
        } // ValuesDeepCopy

        /// <summary>
        /// Gibt die Values als ICollection zurück. Diese Eigenschaft liefert keine
        /// Kopie des Values-Objekts, so daß das zurückgegebene Objekt typischerweise 
        /// nicht synchronisiert werden sollte !
        /// </summary>
        public ICollection Values
        {
            get
            {
                return m_table.Values;
            }
        }  // Values

        ///  <summary>
        ///   Sucht einen zum Key gehörenden Eintrag. Entfernt die zugehörende Value aus
        ///   der Zuordnung und gibt diese als Ergebnis der Methode zurück. Gibt null 
        ///   zurück, falls der Key nicht vorhanden ist.
        ///  </summary>
        ///  <param name="a_key">
        ///  
        ///   Der zu suchende Key.
        ///   
        ///  </param>
        ///  <returns>
        ///  
        ///   Die zu a_key gehörende Value im Erfolgsfall, ansonsten null.
        ///   
        ///  </returns>
        public
            object		GetAndRemove	(	string		a_key	)
        {
            object result = null;
            lock(m_table.SyncRoot)
            {
                // A key mapped to null counts as missing: null is returned and the entry stays.
                // The lock prevents two threads from taking the same value.
                result = m_table[a_key];
                if (result != null)
                {
                    m_table.Remove(a_key);
                }
            }
            return result;
        } // GetAndRemove

        /// <summary>
        ///  Erzeugt aus dem String a_s eine Instanz von ATMapStringToObject. 
        /// </summary>
        /// <param name="a_s">
        ///  
        ///  Serialisierte Darstellung, wie sie ToString() liefert.
        ///  
        /// </param>
        /// <returns>
        /// 
        ///  Das Objekt.
        ///	
        /// </returns>
        public
            static
            ATMapStringToObject	Parse	(	string		a_s	)
        {
            // Null or empty input yields an empty map instead of an error.
            if (a_s==null || a_s.Length==0)
            {
                return new ATMapStringToObject();
            }

            object result = ATSerialisationServices.FromBinaryString( a_s );
            ATMapStringToObject alist = result as ATMapStringToObject;
            // A string that deserializes to another type also yields an empty map. Parse therefore
            // never returns null.
            if (alist==null)
            {
                return new ATMapStringToObject();
            }
            return alist;
        } // Parse

        /// <summary>
        /// Überschriebene Methode aus int der ToString() der Basisklasse, stellt eine Inverse zu Parse() dar.
        /// </summary>
        /// <returns>Die objektspezifische Repräsentzation alz string</returns>
        public override
        string ToString(		)
        {
            // The result is a serialized form for Parse to read back, not a readable description.
            return ATSerialisationServices.ToBinaryString( this );
        } // ToString

    } // class ATMapStringToObject
} // namespace CALBEREL.Atlas
