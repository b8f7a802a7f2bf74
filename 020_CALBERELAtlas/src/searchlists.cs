using System;
using System.Collections;
using System.Security.Permissions;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// 
	///  Liste mit Guids ohne Mehrfachvorkommen einer Guid.
	///
	///  Eine Liste von GUIDs zur Benutzung als Suchliste.
	/// 
	///  Die Deklaration der Klasse als [Serializable] ermöglicht das
	///  die automatische Serialisierung in SOAP-Objekten.
	///  
	/// </summary>
	[Serializable]
	public
    class ATSearchListGuid : IEnumerable, IATStringArray
	{
		/// <summary>
		/// 
		///  Interne Liste mit verschiedenen Guids (keine Wiederholungen).
		/// 
		/// </summary>
		protected Hashtable m_table = Hashtable.Synchronized(new Hashtable());

		///	<summary>
		///	 Konstruktor
		///	</summary>
		///
		public
			ATSearchListGuid()
		{
		} // ATSearchListGuid

		/// <summary>
		///  Konstruktor mit Übergabe einer Liste von GUIDs.
		/// </summary>
		/// <param name="a_values">
		/// 
		///  String-Array, welches einmal alle vorkommenden GUIDs in der
		///  Suchliste enthalten soll. Doppeltes Vorkommen von GUIDs im String-Array
		///  wird nicht berücksichtigt (Hashtable-Eigenschaft).
		///  
		/// </param>
		public
			ATSearchListGuid(	string[]			a_values	)
		{
			// Invalid and empty GUID strings are skipped; duplicates collapse into one entry.
			Add(a_values);
		} // ATSearchListGuid

		/// <summary>
		///  Konstruktor mit Übergabe einer			Liste von GUIDs vom Typ ATGUID.
		/// </summary>
		/// <param name="a_values">
		/// 
		///  Aufzählung, die GUIDs vom Typ ATGUID enthält. Zuweisung analog Konstruktor mit String[] als Parameter.
		///  
		/// </param>
		public
			ATSearchListGuid(	System.Collections.Generic.IEnumerable<ATGuid>	a_values	)
		{
			// Duplicates collapse into one entry. A null a_values throws when enumerated.
			foreach(ATGuid key in a_values)
				Add(key);
		} // ATSearchListGuid

		/// <summary>
		/// Liefert einen Enumerator für alle Werte der Suchliste.
		/// Dieser wird auch bei foreach benutzt, wenn entsprechend if 'IENumerable' 
		/// implementiert.
		/// </summary>
		/// <returns>
		/// 
		///  Gibt einen ATGuid-Enumerator zurück.
		///  
		/// </returns>
		public
        IEnumerator GetEnumerator	(				)
		{	
			// Only the keys carry content; every stored value is null. This enumerator runs on the
			// live table.
			return m_table.Keys.GetEnumerator();
		}

	    /// <summary>
	    /// Fügt einen guid in die zu erstellende, eindeutige
	    /// GUID-Liste hinzu
		/// </summary>
		/// <param name="a_guid">
		/// 
		///  Guid, die in die Suchliste hinzufügt werden soll.
		///  
		/// </param>
		public
        void Add(ATGuid a_guid)
		{
			// The indexer is used instead of Add, so a repeated GUID just overwrites its null
			// placeholder instead of throwing.
			m_table[a_guid] = null;
		} // Add

		/// <summary>
		/// 
		///  Fügt GUIDs in die zu erstellende, eindeutige
		///  GUID-Liste hinzu. Ungültige oder leere GUIDs werden übergangen.
		/// 
		/// </summary>
		/// <param name="a_values">
		/// 
		///  String-Array mit einzufügenden GUIDs.
		///  
		/// </param>
		public
        void Add(string[] a_values)
		{
			if (a_values!=null)
			{
				for (int i=0; i<a_values.Length; i++)
				{
					string s = a_values[i];
					ATGuid guid = ATGuid.EmptyGuid();
					try
					{
						// Any exception from Parse maps to the empty GUID. Such an entry is
						// skipped, so the empty GUID never enters through this overload.
						guid = ATGuid.Parse(s);
					}
					catch(Exception)
					{
						guid = ATGuid.EmptyGuid();
					}
					if (!guid.IsEmptyGuid)
					{
						Add(guid);
					}                
				} // for
			} // if (array!=null)
		} // Add

		/// <summary>
		/// 
		///  Fügt Inhalt einer ATSearchListGuid-Instanz ein und beachtet
		///  Wiederholungen von GUIDs.
		/// 
		/// </summary>
		/// <param name="a_guidList">
		/// 
		///  Liste mit GUIDs ohne Mehrfachvorkommen.
		///  
		/// </param>
		public
        void Add( ATSearchListGuid a_guidList )
		{
			if (a_guidList==null)
			{
				return;
			}

			// Adding the list to itself changes nothing. Skipping it also avoids enumerating the
			// table while writing into it.
			if ( this == a_guidList )
			{
				return;
			}

			
			// If a_guidList changes during enumeration, MoveNext throws InvalidOperationException
			// and the copy restarts from the start. GUIDs added before the failure stay, which is
			// harmless because Add collapses duplicates. The retries have no limit.
			bool again = true;
			while(again)
			{
				again = false;
				try
				{
					IEnumerator enumer = a_guidList.GetEnumerator();

					enumer.Reset();
					while( enumer.MoveNext() )
					{
						ATGuid guid = (ATGuid)enumer.Current;
						Add(guid);
					} // while enum.MoveNext
				} 
				catch( InvalidOperationException )
				{
					again = true;
				}
			} // while again
		} // Add
		
		/// <summary>
		/// 
		/// Ersetzt gesamten Inhalt der internen Datenhaltung durch
		/// den a_from übergebenen Inhalt.
		/// 
		/// </summary>
		/// <param name="a_from">
		/// 
		///  Guid-Liste, die in die Suchliste geschrieben werden soll. Der ehemalige
		///  Inhalt wird gelöscht.
		///  
		/// </param>
		public
        void Replace(System.Collections.Generic.List<ATGuid> a_from)
		{
			// The list is cleared first, so a null or empty a_from leaves it empty.
			Clear();
			if (a_from==null || a_from.Count==0)
			{
				return;
			}
			foreach( ATGuid guid in a_from )
				Add(guid);
		} // Replace

		/// <summary>
		/// 
		///  Entfernt einen GUID aus der Liste.
		/// 
		/// </summary>
		/// <param name="a_guid">
		/// 
		///  GUIDWert, der entfernt werden soll.
		///  
		/// </param>
		public
        void Remove(ATGuid a_guid)
		{
			m_table.Remove(a_guid);
		} // Remove

		/// <summary>
		/// 
		///  Prüft, ob die Liste einen GUID-Wert enthält.
		/// 
		/// </summary>
		/// <param name="a_guid">
		/// 
		///  GUIDWert, auf dessen Vorhandensein geprüft wird.
		///  
		/// </param>
		/// <returns>
		/// 
		///  True, falls der GUID-Wert in der Liste enthalten ist, ansonsten
		///  false.
		///  
		/// </returns>
		public
        bool Contains(ATGuid a_guid)
		{
			return m_table.Contains(a_guid);
		} // Contains

		/// <summary>
		/// 
		///  Leert die gesamte Liste.
		/// 
		/// </summary>
		public
        void Clear()
		{
			m_table.Clear();
		} // Clear

		/// <summary>
		/// 
		///  Gibt die Anzahl enthaltener GUIDs zurück.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Die Anzahl enthaltener GUIDs.
		///  
		/// </returns>
		public
         int Count		
		{
			get
			{
				return m_table.Count;
			}
		} // Count

		/// <summary>
		/// 
		///  Clont die interne Datenhaltung und gibt diese als Array
		///  von GUIDs zurück.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Array mit aktuellem Inhalt der Suchliste.
		///  
		/// </returns>
		public
        ATGuid[] KeysDeepCopy
		{
			get
			{
				ICollection coll = m_table.Keys;
				// Order follows the hash table, not insertion, and can differ between calls after
				// changes.
				ATGuid[] result = new ATGuid[coll.Count];
				coll.CopyTo(result, 0); 
				return result;
			}
		} // KeysDeepCopy

		/// <summary>
		/// 
		///  Clont die interne Datenhaltung und gibt diese als String-Array
		///  von GUIDs zurück.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  String-Array mit aktuellem Inhalt der Suchliste.
		///  
		/// </returns>
		public
        string[] StringArrayStrings
		{
			get
			{
				// Unlike ATStringCollection, there is no header entry: one string per GUID.
				ATGuid[] references = KeysDeepCopy;
				string[] arStrings = new string[references.Length];
				for(int i=0; i<references.Length; i++)
				{
					ATGuid guid = references[i];
					arStrings[i] = guid.ToString();
				}
				return arStrings;
			}
		} // StringArrayStrings

	} // class ATSearchListGuid

	/// <summary>
	/// 
	///  Suchliste für Strings: keine doppelten Einträge.
	///  Hashtable-Implementation.
	///
	///  Enthält eine Liste mit Strings, die eine Liste von IDs enthalten.
	///  
	///  Listet einmalig vorkommende IDs.
	/// 
	/// </summary>
	[Serializable]
	public class ATSearchListString : IEnumerable, IATStringArray
	{
		/// <summary>
		/// 
		///  Interne Liste mit verschiedenen Elementen (keine Wiederholungen).
		/// 
		/// </summary>
		protected Hashtable m_table = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// 
		///  Konstruktor.
		/// 
		/// </summary>
		public
		ATSearchListString	(			)
		{
		}

		/// <summary>
		/// 
		///  Konstruktor mit Inhaltsübergabe.
		/// 
		/// </summary>
		/// <param name="a_values">
		/// 
		///  Inhalt für Suchliste.
		///  
		/// </param>
		public
		ATSearchListString	(	string[]	a_values	)
		{
			// Null and empty strings are skipped; duplicates collapse into one entry.
			Add(a_values);
		}

		///	<summary>
		///	 geschützer Clone-Konstruktor
		///	</summary>
		/// <param name="a_other">
		/// 
		///  Das zu kopierende Objekt.
		///  
		/// </param>
		private
		ATSearchListString	(	Hashtable						a_other	)
		{
			// Strings are immutable, so this shallow clone is independent of the source.
			m_table = Hashtable.Synchronized((Hashtable) a_other.Clone());
		} // ATSearchListString
		
		/// <summary>
		///  Clont das Objekt. Der resultierende Klon ist ebenfalls synchronisiert.
		/// </summary>
		/// <returns>
		/// 
		///  Klon des Objekts.
		///  
		/// </returns>
		public
		ATSearchListString Clone(	)
		{
			ATSearchListString result = new ATSearchListString(m_table);
			return result;
		} // Clone

		/// <summary>
		/// Liefert einen Enumerator für alle Werte der Suchliste.
		/// </summary>
		/// <returns>
		/// 
		///  IEnumerator für foreach.
		///  
		/// </returns>
		public
		IEnumerator GetEnumerator	(				)
		{	
			// The enumerator runs on the live key set; concurrent writes make MoveNext throw.
			return m_table.Keys.GetEnumerator();
		}

		/// <summary>
		/// Fügt einen String in die zu erstellende, eindeutige Stringliste hinzu.
		/// </summary>
		/// <param name="a_s">
		/// 
		///  Zu Suchliste hinzuzufügender String.
		///  
		/// </param>
		public
		void Add				(			string			a_s	)
		{
			// An empty string is accepted here, unlike the array overload. A null a_s makes the
			// Hashtable throw.
			m_table[a_s] = null;
		}

		/// <summary>
		/// 
		///  Fügt Strings in die zu erstellende, eindeutige Stringliste hinzu.
		/// 
		/// </summary>
		/// <param name="a_values">
		/// 
		///  String-Array mit zu fügenden Elementen.
		///  
		/// </param>
		public
		void Add				(			string[]		a_values)
		{
			if (a_values!=null)
			{
				for (int i=0; i<a_values.Length; i++)
				{
					string s = a_values[i];
					if (s!=null && s.Length>0)
					{
						Add(s);
					}                
				} // for
			} // if (array!=null)
		} // Add

		/// <summary>
		/// 
		/// Erstellt Inhalt aus a_list.
		/// 
		/// </summary>
		/// <param name="a_list">
		/// 
		///  Suchliste, deren Inhalt hinzugefügt werden soll.
		///  
		/// </param>
		public
		void Add				(			ATSearchListString a_list )
		{
			if (a_list==null)
			{
				return;
			}
			
			// Self-addition is skipped; it changes nothing and would enumerate the table while
			// writing to it.
			if ( this == a_list )
			{
				return;
			}
			
			
			// A concurrent change to a_list makes MoveNext throw InvalidOperationException and
			// restarts the copy. Strings already added stay, and duplicates collapse. The retries
			// have no limit.
			bool again = true;
			while(again)
			{
				again = false;
				try
				{
					IEnumerator enumer = a_list.GetEnumerator();

					enumer.Reset();
					while( enumer.MoveNext() )
					{
						string id = (string)enumer.Current;
						Add(id);
					} // while enum.MoveNext
				} 
				catch( InvalidOperationException )
				{
					again = true;
				}
			} // while again
		} // Add

		/// <summary>
		/// 
		///  Entfernt einen String aus der Liste.
		/// 
		/// </summary>
		/// <param name="a_s">
		/// 
		///  String, der entfernt werden soll.
		///  
		/// </param>
		public
		void Remove				(			string			a_s	)
		{
			m_table.Remove(a_s);
		}

		/// <summary>
		/// 
		///  Prüft, ob die Liste einen String-Wert enthält.
		/// 
		/// </summary>
		/// <param name="a_s">
		/// 
		///  String, auf dessen Vorhandensein geprüft wird.
		///  
		/// </param>
		/// <returns>
		/// 
		///  True, falls der String-Wert in der Liste enthalten ist, ansonsten
		///  false.
		///  
		/// </returns>
		public
		bool Contains			(			string			a_s	)
		{
			return m_table.Contains(a_s);
		} // Contains

		/// <summary>
		/// 
		///  Leert die gesamte Liste.
		/// 
		/// </summary>
		public
		void Clear				(						)
		{
			m_table.Clear();
		} // Clear


		/// <summary>
		/// 
		///  Gibt die Anzahl enthaltener Strings zurück.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Die Anzahl enthaltener Strings.
		///  
		/// </returns>
		public
		int Count
		{
			get
			{
				return m_table.Count;
			}
		} // Count

		/// <summary>
		/// 
		///  Copy alle Einträge in die Arraystruktur.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Array mit Inhalten der Liste.
		///  
		/// </returns>
		public
		string[] KeysDeepCopy
		{
			get
			{
				ICollection coll = m_table.Keys;
				// Order follows the hash table, not insertion.
				string[] result = new string[coll.Count];
				coll.CopyTo(result, 0); 
				return result;
			}
		} // KeysDeepCopy

		/// <summary>
		/// 
		///  Konstruiert ein Array für SOAP-Klassen mit den
		///  Einträgen der Liste.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Stringarray der in der Liste enthaltenen IDs.
		///  
		/// </returns>
		public
		string[] StringArrayStrings
		{
			get
			{
				// This is the same array as KeysDeepCopy, with no header entry.
				return KeysDeepCopy;
			}
		} // StringArrayStrings
		
		/// <summary>
		///  Prüft, ob a_other und this den selben Inhalt haben.
		/// </summary>
		/// <param name="a_other">
		/// 
		///  Mit this zu vergleichende ATSearchListString-Instanz.
		///  
		/// </param>
		/// <returns>
		/// 
		///  true, falls per String- und Anzahl-Vergleich
		///  Gleichheit festgestellt wird, ansonsten false
		///  
		/// </returns>
		public override bool Equals(object a_other)
		{
			if (a_other==null)
			{
				return false;
			}
			
			ATSearchListString other = a_other as ATSearchListString;
			if(other == null)
			{
				return false;
			}			
			// Neither side holds duplicates, so equal counts plus one-way containment prove both
			// lists hold the same strings.
			if (Count != other.Count)
			{
				return false;
			}			
			// A snapshot is iterated, so a concurrent change to this list cannot abort the loop.
			string[] strings = KeysDeepCopy;
			foreach(string s in strings)
			{
				if (!other.Contains(s))
				{
					return false;
				}
			}			
			return true;
		}
		
		/// <summary>
		/// 
		///  Hash-Code aus dem Inhalt des Members m_table.
		/// 
		/// </summary>
		/// <returns>
		/// 
		/// 
		///  Hash-Code.
		///  
		/// </returns>
		public override int GetHashCode()
		{
			// XOR ignores order, matching Equals: {"a","b"} and {"b","a"} hash the same. An empty
			// list hashes to 0.
			int hash = 0;
			foreach(string s in KeysDeepCopy)
			{
				hash ^= s.GetHashCode();
			}
			return hash;
		}
	} // class ATSearchListString
} // namespace CALBEREL.Atlas
