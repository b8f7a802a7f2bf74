using System;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Permissions;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// Eine Liste von Strings zur Benutzung als Ergebnisliste
	/// für SOAP-Aufrufe geeignet.
	/// 
	/// Die Deklaration der Klasse als [Serializable] ermöglicht das
	/// die automatische Serialisierung in SOAP-Objekten.
	/// </summary>
	[Serializable]
	public class ATStringCollection : StringCollection, IATStringArray, System.ICloneable
	{
		/// <summary>
		/// Defaultkonstruktor.
		/// </summary>
		public ATStringCollection()
		{
		} // Konstruktor

		/// <summary>
		///  Konstruktor mit Werte-Übergabe.
		/// </summary>
		/// <param name="a_values">
		/// 
		///  String-Array mit Übergabewerten, wie es StringArrayStrings liefert:
		///  An Position 0 steht die kommagetrennte Liste der Positionen,
		///  die NULL-Einträge darstellen.
		///
		/// </param>
		public
		ATStringCollection(	string[]		a_values	)
		{
			// The outer catch swallows any failure, including a null a_values. That leaves an
			// empty or partly filled collection.
			try
			{
				// Element 0 is the null-index header, not data, so an empty array yields an empty
				// collection.
				if(a_values.Length==0)
				{
					return;
				}
				
				System.Collections.ArrayList nullIndexList = new ArrayList();

				try
				{
					// The header lists 1-based positions in a_values. For example
					// {"2,4","a","","c",""} gives "a", null, "c", null. A number that fails to
					// convert ends the header read, but positions parsed before it still apply.
					foreach (string s in a_values[0].Split(','))
					{
						if(s!=null && s.Length>0)
						{
							nullIndexList.Add( System.Convert.ToInt32(s) );
						}
					}
				}
				catch{}

				// The loop starts at 1 to skip the header.
				for(int i=1; i<a_values.Length; i++)
				{
					// The list holds boxed ints, and Contains compares them by value, so i
					// matches.
					if(nullIndexList.Contains(i))
					{
						this.Add(null);
					}
					else
					{
						this.Add( a_values[i] );
					}
				}
			}
			catch{}
		} // ATStringCollection

		/// <summary>
		/// Unlike the constructor, this expects no header and drops null and empty strings.
		/// </summary>
		public static ATStringCollection CreateInstance( string[]		a_values	)
		{
			ATStringCollection result = new ATStringCollection();
	
			try
			{
				if(a_values==null || a_values.Length==0)
				{
					return result;
				}
				
				foreach (string s in a_values)
				{
					if(s!=null && s.Length>0)
					{
						result.Add( s );
					}
				}
		
				return result;
			}
			catch{}

			return result;
		}

		/// <summary>
		///  Vergleich von this und a_obj. Es wird auf gleiche Anzahl und
		///  String-Gleichheit der Einträge gleicher Position geprüft.
		/// </summary>
		/// <param name="a_obj">
		/// 
		///  Zu vergleichende ATStringCollection. 
		///  
		/// </param>
		/// <returns>
		/// 
		///  true, falls Gleichheit der Listen zweier Objekte
		///  festgestellt wurde, ansonsten false.
		///  
		/// </returns>
		public override
		bool Equals(	object		a_obj	)
		{
			ATStringCollection sc = a_obj as ATStringCollection;
			
			// The cast to object keeps the overloaded == from calling back into Equals.
			if( null == (object)sc )
			{
				return false;
			}

			lock( sc.SyncRoot )
			{
			lock( this.SyncRoot )
			{

			if( Count != sc.Count )
			{
				return false;
			}

			for( int i=0; i < Count; i++ )
			{
				// String != compares by value. A null entry equals only another null.
				if( base[i] != sc[i] )
				{
					return false;
				}
			}
			}
			}
			return true;
		} // Equals

		public override
		int GetHashCode()
		{
			return base.GetHashCode ();
		}

		/// <summary>
		/// 
		///  Operator == mit Aufruf der Equals-Methode
		/// 
		/// </summary>
		/// <param name="a_obj1">
		///  LHS für ==
		/// </param>
		/// <param name="a_obj2">
		///  RHS für ==
		/// </param>
		/// <returns>
		///  Ergebnis von Equals.
		/// </returns>
		public static bool operator ==( ATStringCollection a_obj1, ATStringCollection a_obj2 )
		{
			// A null left side is handled here. A null right side with a non-null left reaches
			// Equals, which returns false.
			if( (object)a_obj1 == null )
			{
				if( (object)a_obj2 == null )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return a_obj1.Equals( a_obj2 );
		} // ==

		/// <summary>
		/// 
		///  Operator != mit Aufruf der Equals-Methode
		/// 
		/// </summary>
		/// <param name="a_obj1">
		///  LHS für !=
		/// </param>
		/// <param name="a_obj2">
		///  RHS für !=
		/// </param>
		/// <returns>
		///  Negiertes Ergebnis von Equals.
		/// </returns>
		public static bool operator !=( ATStringCollection a_obj1, ATStringCollection a_obj2 )
		{
			if( (object)a_obj1 == null )
			{
				if( (object)a_obj2 != null )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return !a_obj1.Equals( a_obj2 );
		} // !=

		/// <summary>
		/// 
		///  Liefert die Einträge als String-Array. Der erste Eintrag [0] ist die
		///  kommagetrennte Liste der Positionen mit .NET C#-Nullwert.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Indexliste der Nulleinträge gefolgt von den Einträgen.
		///  
		/// </returns>
		public
		string[] StringArrayStrings
		{
			get
			{
				lock( SyncRoot )
				{
					if(Count==0)
					{
						return new string[0];
					}
					// One extra slot holds the header at index 0. An empty collection gets no
					// header, which the constructor reads back as empty.
					string[]	result = new string[Count+1];
					
					{
						result[0] = "";
					}
					
					for(int i=0; i<Count; i++)
					{
						string s = base[i];
						if (s == null)
						{
							// A null entry is sent as "" and its position recorded, so {"a", null}
							// becomes {"2", "a", ""}.
							result[i+1] = "";
							if (result[0].Length>0)
							{
								result[0] += ",";
							}
							// The position is i+1 because the header occupies slot 0, matching the
							// constructor's loop from 1.
							result[0] += (i+1); // 1-basiert für Nullindex
						}
						else
						{
							result[i+1] = s;
						}
					}
					return result;
				}
			} // StringArrayStrings 
		} // StringArrayStrings

		/// <summary>
		/// 
		///  Clont die Liste. Für nähere Informationen siehe ICloneable.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Geklonte Liste.
		///  
		/// </returns>
		object ICloneable.Clone()
		{
			return Clone();
		} // ICloneable.Clone

		/// <summary>
		/// 
		///  Clont die Liste.
		/// 
		/// </summary>
		/// <returns>
		/// 
		///  Geklonte Liste.
		///  
		/// </returns>
		public
		ATStringCollection Clone()
		{
			ATStringCollection rc = new ATStringCollection();
			lock(SyncRoot)
			{
				foreach(string s in this)
				{
					rc.Add(s);
				}
			}
			return rc;
		} // Clone
	}
}
