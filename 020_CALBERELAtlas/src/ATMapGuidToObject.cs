using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALBEREL.Atlas
{
	/// <summary>
	///  Map mit der Eigenschaft, daß die intere HashList mit Lock() gesperrt werden
	///  kann. Diese Klasse ist für die das Bereitstellen (mit WebService) von Mappings
	///  entwickelt worden im Multithreadingbetrieb.
	/// </summary>
	[Serializable]
	[KnownType(typeof(Hashtable))]
	[KnownType(typeof(ATGuid))]
    public class ATMapGuidToObject : IEnumerable, ISerializable
	{
		/// <summary>
		///  Liste der Zuordnung <ATGuid, MemberObjekt>
		/// </summary>
		protected Hashtable					m_table;

		///	<summary>
		///	 Konstruktor
		///	</summary>
		public ATMapGuidToObject									(								)
		{
			// The synchronized wrapper makes single calls thread-safe. Enumeration and
			// check-then-act sequences still need a lock on SyncRoot, which is why several members
			// below take it.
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
		private ATMapGuidToObject									(	Hashtable						a_other	)
		{
			// The table clone is shallow: keys and values are shared with the source and only the
			// table is new. Wrapping it gives the copy its own SyncRoot.
			m_table = Hashtable.Synchronized((Hashtable) a_other.Clone());
		}

		/// <summary>
		///  Clont das Objekt. Der resultierende Klon ist ebenfalls synchronisiert.
		/// </summary>
		/// <returns></returns>
		public ATMapGuidToObject Clone(							)
		{
			ATMapGuidToObject result	= new ATMapGuidToObject(m_table);
			return result;
		}

		/// <summary>
		/// Liefert einen Enumerator für alle Key/Value-Paare des Maps.
		/// </summary>
		/// <returns>Paar-Enumerator</returns>
		public IDictionaryEnumerator GetMapEnumerator(		)
		{	
			// This enumerates the live table. A write from another thread makes MoveNext throw
			// InvalidOperationException unless the caller holds SyncRoot for the whole loop.
			return m_table.GetEnumerator();
		}

		/// <summary>
		/// Liefert einen Enumerator für alle Werte des Maps.
		/// Dieser wird auch bei foreach benutzt, wenn entsprechend if 'IENumerable' 
		/// implementiert.
		/// </summary>
		/// <returns>Werte-Enumerator</returns>
		public IEnumerator GetEnumerator								(		)
		{	
			// This yields values, not keys, so foreach over the map produces the stored objects.
			return m_table.Values.GetEnumerator();
		}

		/// <summary>
		/// Liefert einen Enumerator für alle ermittelter Keys des Maps.
		/// </summary>
		public IEnumerator GetKeyEnumerator									(		)
		{	
			return m_table.Keys.GetEnumerator();
		}

		/// <summary>
		///  Angeschlossenes Objektpaar von 'a_key'.
		/// </summary>
		public object this[	ATGuid	a_key	]
		{
            get
            {
                // The getter returns null both for a missing key and for a key stored with a null
                // value.
                return m_table[a_key];
            }
            set
            {
				// Setting overwrites an existing entry instead of throwing, unlike Add.
				m_table[a_key] = value;
			}
		} // this[]

		/// <summary>
		///  Fügt ein neues Paar (a_key, a_obj) in die Zuordnung ein
		/// </summary>
		/// <param name="a_key">Key, muß !null sein !</param>
		/// <param name="a_obj">Zuzuordnendes Objekt</param>
		public void Add	( ATGuid			a_key, 
			              object			a_obj )
		{
			// Throws ArgumentException if the key is already present and ArgumentNullException on
			// a null key.
			m_table.Add(a_key,a_obj);
		}

		/// <summary>
		///  Löscht alle a_key enthaltenden Einträge.
		/// </summary>
		/// <param name="a_key"> Id, die gelöscht werden soll. </param>
		public void Remove(	ATGuid			a_key )
		{
			// Removing a key that is not present is silently ignored.
			m_table.Remove(a_key);
		}

		/// <summary>
		///  Gibt 'true' genau dann zurück, wenn der eingegebene Key enthalten ist.
		/// </summary>
		public bool Contains(	ATGuid			a_key )
		{
			return m_table.Contains(a_key);
		}

		/// <summary>
		///  Gibt true genau dann zurück, wenn der eingegebene Wert enthalten
		///  ist.
		/// </summary>
		/// <param name="a_value"> Zu untersuchender Wert. </param>
		/// <returns> Bool entsprechend dem Ergebnis der Untersuchung. </returns>
		public bool ContainsValue(	object a_value )
		{
			// The wrapper does not cover iteration over Values. Without this lock a concurrent
			// write could abort the loop.
			lock (m_table.SyncRoot)
			{
				foreach(object obj in m_table.Values)
				{
					// object.Equals treats two nulls as equal, so a stored null value is found
					// when a_value is null.
					if(object.Equals(obj, a_value))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		///  Leert die Map.
		/// </summary>
		public void Clear(			)
		{
			m_table.Clear();
		}

		/// <summary>
		///  Gibt die Anzahl im Map enthaltener Paare zurück.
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
		public Object SyncRoot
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
		public ATGuid[] KeysDeepCopy
		{
			get
			{
				// The lock keeps Count and CopyTo consistent. An add between the two would leave
				// the array too small and make CopyTo throw.
				lock (m_table.SyncRoot)
				{
					ICollection coll = m_table.Keys;
					ATGuid[] result = new ATGuid[coll.Count];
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
		public ATGuidCollection KeysCollectionDeepCopy
		{
			get
			{
				lock (m_table.SyncRoot)
				{
					ATGuidCollection rc = new ATGuidCollection();
					foreach(ATGuid guid in m_table.Keys)
						rc.Add(guid);
					return rc;
				}
			}
		} // KeysCollectionDeepCopy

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
					// Only the references are copied, so the value objects stay shared with the
					// map.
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
		object		GetAndRemove	(	ATGuid		a_key	)
		{
			object result = null;
			lock(m_table.SyncRoot)
			{
				// A key mapped to null is treated like a missing one: the call returns null and
				// the entry stays. The lock makes lookup and removal one step, so two threads
				// cannot both get the same value.
				result = m_table[a_key];
				if (result != null)
				{
					m_table.Remove(a_key);
				}
			}
			return result;
		}

        #region serialisierung
        /// <summary>
        ///  Interner Konstruktor für die binäre Serialisierung.
        /// </summary>
        /// <param name="info"> Zu deserialisierende Klasseninfos. </param>
        /// <param name="context"> Kontext der Deserialisierung der Klasse. </param>
        internal ATMapGuidToObject(	SerializationInfo		info, 
                                    StreamingContext		context	)
        {
            // The name "d" must match GetObjectData. The stored table is a plain Hashtable and is
            // wrapped again here.
            m_table = Hashtable.Synchronized((Hashtable)info.GetValue("d", typeof(Hashtable)));
        }

        /// <summary>
        ///  Methode für die binäre Serialisierung.
        /// </summary>
        /// <param name="info"> Das zu serialisierende Objekt. </param>
        /// <param name="context"> Kontext der Serialisierung der Klasse </param>
        [SecurityPermission(SecurityAction.Demand,SerializationFormatter = true)]
        public void GetObjectData(	SerializationInfo	info, 
                                    StreamingContext	context	)
        {
            lock (m_table.SyncRoot)
            {
                // A plain copy is written under the lock, so the serialized table is a consistent
                // snapshot.
                info.AddValue("d", new Hashtable(m_table), typeof(Hashtable));
            }
        }
        #endregion

    } // class ATMapGuidToObject
} // namespace CALBEREL.Atlas
