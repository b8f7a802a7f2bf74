using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// Represents a <see cref="StringDictionary"/> that can also be serialized.
	/// </summary>
	[Serializable]
	[KnownTypeAttribute(typeof(System.Collections.Hashtable))]
	public class ATStringDictionary: IEnumerable, IATStringArray, ISerializable, ICloneable
	{
		/// <summary>
		/// The containing <see cref="Hashtable"/>.
		/// </summary>
		[NonSerialized]
		private Hashtable m_table;

		#region Constructors
		/// <summary>
		/// Creates a new sratial <see cref="StringDictionary"/>.
		/// </summary>
		public ATStringDictionary()
		{
			this.m_table = new Hashtable();
		}

		/// <summary>
		/// Creates a new sratial <see cref="StringDictionary"/>.
		/// </summary>
		/// <param name="a_table"></param>
		private ATStringDictionary(Hashtable a_table)
		{
			// Takes the given table as is, without copying it; Clone passes in a freshly cloned
			// table.
			this.m_table = a_table;
		}

		/// <summary>
		/// Create a <see cref="ATStringDictionary"/> from a <see cref="string"/> inital field value.
		/// </summary>
		/// <remarks>
		/// Does not parse all possible variations but only the ones we produce with the GetStringArray.
		/// </remarks>
		/// <param name="a_values">The intial field value.</param>
		public ATStringDictionary(string[] a_values)
		{
			this.m_table = new Hashtable();
			try {
				// A null array throws here and the outer catch leaves the dictionary empty. An
				// empty array is what StringArrayStrings yields for no entries.
				if(a_values.Length == 0)
					return;
				ArrayList idxs = new ArrayList();
				try {
					// Element 0 lists the array positions whose values were null. A bad number
					// stops this parse there; positions read before it are kept.
					foreach(string idx in a_values[0].Split(new char[] { ',' }))
						if(idx != null && idx.Length > 0)
							idxs.Add(Convert.ToInt32(idx));
				} catch { }
				// Keys sit at odd positions with their values right after, so {"2","a","","b","x"}
				// gives a → null and b → "x". A trailing key without a value is skipped. A
				// duplicate key throws, and the outer catch keeps only the entries added before
				// it.
				for(int i = 1;i < a_values.Length - 1;i += 2)
				if(idxs.Contains(i + 1))
					m_table.Add(a_values[i],null);
				else
					m_table.Add(a_values[i],a_values[i + 1]);
			} catch { }
		}

		/// <summary>
		/// Reconstructs a <see cref="ATStringDictionary"/> from serialized data.
		/// </summary>
		internal ATStringDictionary(SerializationInfo info,StreamingContext context)
		{
			// Flag "0" must be read first, because "d" is only written for a non-empty dictionary.
			if(info.GetBoolean("0"))		// null
				m_table = new Hashtable();
			else
			{
				object ob = info.GetValue("d",typeof(Hashtable));
				m_table = (Hashtable)ob;
			}
		}

		/// <summary>
		/// Serialization Method
		/// </summary>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			// The lock keeps the flag and the written table consistent with each other.
			lock(m_table.SyncRoot) {
				info.AddValue("0",Count == 0);
				if(Count == 0)
					return;
				info.AddValue("d",m_table,typeof(Hashtable));
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Contains the contained keys and values as a <see cref="String"/>-array starting with a field of comma-separated list of indexes of null values followed by alternatively key and value.
		/// </summary>
		/// <returns>A <see cref="String"/> containing keys and values in an format sutible for beeing transmitted over the internet and readable for humen.</returns>
		public string[] StringArrayStrings { get {
			lock(this.SyncRoot) {
				// An empty dictionary yields an empty array, which the string[] constructor reads
				// back as empty.
				if(Count == 0)
					return new string[0];
				// One slot for the null-position list plus a key and a value per entry, so 2
				// entries give 5 elements.
				string[] values = new string[Count * 2 + 1];
				values[0] = "";
				int idx = 1;
				foreach(string k in Keys) {
					values[idx] = k;
					idx ++;
					string v = this[k];
					// A null value is written as "" and its position is added to element 0, which
					// keeps it apart from a real empty string; {a → null} gives {"2","a",""}.
					if(v == null) {
						values[idx] = "";
						if(values[0].Length > 0)
							values[0] += ",";
						values[0] += (idx).ToString();
					} else
						values[idx] = v;
					idx ++;
				}
				return values;
			}
		} }
		#endregion

		#region Methodes
		/// <summary>
		/// Gets an <see cref="IEnumerator"/> that can iterate the <see cref="ATStringDictionary"/>.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.m_table.GetEnumerator();
		}

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual int Count { get { return this.m_table.Count; } }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual bool IsSynchronized { get { return this.m_table.IsSynchronized; } }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual string this[string key]
		{
			get { return (string)this.m_table[key]; }
			set { this.m_table[key] = value; }
		}

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual ICollection Keys { get { return this.m_table.Keys; } }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual object SyncRoot { get { return this.m_table.SyncRoot; } }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual ICollection Values { get { return this.m_table.Values; } }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual void Add(string key,string value) { this.m_table.Add(key,value); }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual void Clear() { this.m_table.Clear(); }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual bool ContainsKey(string key) { return this.m_table.ContainsKey(key); }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual bool ContainsValue(string key) { return this.m_table.ContainsValue(key); }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual void CopyTo(Array array,int index) { this.m_table.CopyTo(array,index); }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public IDictionaryEnumerator GetMapEnumerator() { return m_table.GetEnumerator(); }

		/// <summary>
		/// See <see cref="StringDictionary"/>.
		/// </summary>
		public virtual void Remove(string key) { this.m_table.Remove(key); }
		#endregion

		#region Standard Implementations
		/// <summary>
		/// Equality test by content.
		/// </summary>
		public override bool Equals(object a_obj)
		{
			ATStringDictionary sd = a_obj as ATStringDictionary;
			if(sd == null)
				return false;
			// Both locks are held so neither table changes during the comparison.
			lock(sd.SyncRoot) {
				lock(this.SyncRoot) {
					if(this.Count != sd.Count)
						return false;
					foreach(string k in Keys) {
						string sdv = sd[k];
						// The indexer returns null both for a missing key and for a null value, so
						// ContainsKey tells the two apart.
						if(sdv == null && ! sd.ContainsKey(k))
							return false;
						if(sdv != this[k])
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the reference based hash code.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Implements the == operator by content wiser comparision instead of reference compare.
		/// </summary>
		public static bool operator==(ATStringDictionary a_obj1,ATStringDictionary a_obj2)
		{
			// The cast to object keeps this check from re-entering the operator.
			if((object)a_obj1 == null) {
				if((object)a_obj2 == null)
					return true;
				else
					return false;
			}
			return a_obj1.Equals(a_obj2);
		}

		/// <summary>
		/// Implements the != operator by content wiser comparision instead of reference compare.
		/// </summary>
		public static bool operator!=(ATStringDictionary a_obj1,ATStringDictionary a_obj2)
		{
			if((object)a_obj1 == null) {
				if((object)a_obj2 != null)
					return true;
				else
					return false;
			}
			return !a_obj1.Equals(a_obj2);
		}
		#endregion

		#region Duplication
		/// <summary>
		/// Shalow copy <see cref="GetEnumerator"/>.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Typed shalow copy to <see cref="GetEnumerator"/>.
		/// </summary>
		public ATStringDictionary Clone()
		{
			// Hashtable.Clone copies the table but not the keys or values; these are strings and
			// are not changed in place.
			lock(this.SyncRoot)
				return new ATStringDictionary((Hashtable)this.m_table.Clone());
		}
		#endregion
	}
}
