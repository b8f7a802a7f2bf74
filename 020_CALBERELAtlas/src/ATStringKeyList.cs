using System;
using System.Collections;

using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas
{
	/// <summary>
	/// A list of unique strings that guaranties syncronized access.
	/// </summary>
	[Serializable]
	public class ATStringKeyList
	{
		/// <summary>
		/// The list.
		/// </summary>
		protected ArrayList m_container;

		#region Constructors
		/// <summary>
		/// Creates a new unique string list that guaranties syncronized access.
		/// </summary>
		public ATStringKeyList() {}

		/// <summary>
		/// Constructor of an empty instance.
		/// </summary>
		/// <param name="a_other">The instance to Clone from.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="a_other"/> must not be NULL. An instance can also be an empty instance created by the default constructor.</exception>
		protected ATStringKeyList(ATStringKeyList a_other)
		{
			if (a_other == null)
				throw new ArgumentNullException();
			// The source is copied under its own lock before this instance takes the copy.
			ArrayList list = a_other.CloneArray();
			lock(this)
				m_container = list;
		}

		/// <summary>
		/// Creates a shallow copy.
		/// </summary>
		public ATStringKeyList Clone()
		{
			return new ATStringKeyList(this);
		}
		#endregion

		#region Modifying
		/// <summary>
		/// Appends unique strings to the container.
		/// </summary>
		/// <param name="a_sEntry">The items to add.</param>
		public void AddEntry(string a_sEntry)
		{
			if (a_sEntry == null)
				throw new ArgumentNullException();
			if (a_sEntry.Length == 0)
				throw new ArgumentException();
			ArrayList list = null;
			// A null container means empty; it is created on the first add.
			lock(this)
				if (m_container == null)
				{
					m_container = new ArrayList();
					m_container.Add(a_sEntry);
					return;
				}
				else
					list = m_container;
			// The duplicate check and the add run under the list's lock rather than this
			// instance's, as in the other members that touch the list.
			lock(list)
				if (list.Contains(a_sEntry))
					return;
				else
					list.Add(a_sEntry);
		}

		/// <summary>
		/// Adds unique strings from a list.
		/// </summary>
		public void AddEntries(ArrayList a_list)
		{
			// A null list throws ArgumentException, not ArgumentNullException.
			if (a_list == null)
				throw new ArgumentException();
			ArrayList list = null;
			lock(this)
			{
				if (m_container == null)
					m_container = new ArrayList();
				list = m_container;
			}
			IEnumerator enumerator = a_list.GetEnumerator();
			while (enumerator.MoveNext())
			{
				object item = enumerator.Current;
				// Only items of exactly type string that are non-empty and not yet present are
				// taken; all others are skipped without error.
				if (item != null && item.GetType() == typeof(string))
				{
					string itemAsString = (string)item;
					if (itemAsString.Length > 0)
						lock(list)
						if (! list.Contains(itemAsString))
							list.Add(itemAsString);
				}
			}
		}

		/// <summary>
		/// Removes one entry from the list.
		/// </summary>
		/// <param name="a_sEntry">The entry to remove.</param>
		public void RemoveEntry(string a_sEntry)
		{
			if (a_sEntry == null)
				throw new ArgumentNullException();
			if (a_sEntry.Length == 0)
				throw new ArgumentException();
			ArrayList list = null;
			lock(this)
				if (m_container == null || m_container.Count == 0)
					return;
				else
					list = m_container;
			lock(list)
				m_container.Remove(a_sEntry);
		}

		/// <summary>
		/// Clears the list.
		/// </summary>
		public void RemoveEntries()
		{
			// Drops the container instead of clearing it, so a list returned earlier by
			// GetListEnumerable keeps its contents.
			lock(this)
				m_container = null;
		}
		#endregion

		#region Inspection
		/// <summary>
		/// Looks up whether this list contains a specified value.
		/// </summary>
		/// <param name="a_sEntry">The value to look up.</param>
		/// <returns>True if the value exists in the list.</returns>
		public bool ContainsEntry(string a_sEntry)
		{
			if (a_sEntry == null)
				throw new ArgumentNullException();
			ArrayList list = null;
			lock(this)
				if (m_container == null || m_container.Count == 0)
					return false;
				else
					list = m_container;
			lock(list)
				return list.Contains(a_sEntry);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the number of contained items.
		/// </summary>
		public int Count { get { lock(this) if (m_container == null) return 0; else return m_container.Count; } }

		/// <summary>
		/// Gets a specified element.
		/// </summary>
		/// <param name="a_index">The index of the element.</param>
		/// <returns>The selected element of the list.</returns>
		public string this[ int a_index ]  
		{
			// Either accessor creates the container first when it is missing, so an index out of
			// range throws from ArrayList. The setter does no duplicate or empty check.
			get { lock(this) if (m_container == null) m_container = ArrayList.Synchronized(new ArrayList()); return (string)m_container[a_index]; }
			set { lock(this) if (m_container == null) m_container = ArrayList.Synchronized(new ArrayList()); m_container[a_index]=value; }
		}

		/// <summary>
		/// Gets values as list instance.
		/// </summary>
		/// <returns>An <see cref="IEnumerable"/>.</returns>
		public IEnumerable GetListEnumerable()
		{
			ArrayList list = null;
			lock(this)
			{
				if (m_container == null)
					m_container = ArrayList.Synchronized(new ArrayList());
				list = m_container;
			}
			// Returns the live container, not a copy; changes made through it affect this
			// instance.
			return list;
		}

		/// <summary>
		/// Gets the next entry from the value enumerator.
		/// </summary>
		/// <param name="a_enumerator">The enumerator.</param>
		/// <returns>The new value.</returns>
		public string GetEntry(IEnumerator a_enumerator)
		{
			// Reads the current item only; the caller must call MoveNext itself.
			string enumerator = (string)a_enumerator.Current;
			return enumerator;
		}
		#endregion

		#region IComparable Implementation
		/// <summary>
		/// Test item or item values for equality.
		/// </summary>
		/// <param name="a_other">The other item to comprae with.</param>
		/// <returns>True if both instances contain the same string values. The order is not important.</returns>
		private bool CompareWith(ATStringKeyList a_other)
		{
			if (a_other == null)
				return false;
			// Lists are compared position by position, and a null container counts as equal to an
			// empty one.
			if (CompareLists(this.m_container,a_other.m_container,typeof(string)) != 0)
				return false;
			return true;
		}
		#endregion

		#region Converting
		/// <summary>
		/// Creatre a deep copy of the strings structure.
		/// </summary>
		/// <returns>The new copied structure.</returns>
		private ArrayList CloneArray()
		{
			ArrayList list = null;
			lock(this)
			{
				if (m_container == null)
					m_container = ArrayList.Synchronized(new ArrayList());
				list = m_container;
			}
			lock(list)
			{
				// Copies the list but not the strings it holds.
				ArrayList copy = (ArrayList)list.Clone();
				return copy;
			}
		}

		/// <summary>
		/// Compares two strings arraies for equality.
		/// </summary>
		private static int CompareLists(ArrayList a_list,ArrayList a_other,Type a_elemType)
		{
			// Returns 0 when equal and -1 otherwise, never a positive value, so it cannot be used
			// to order lists.
			System.Diagnostics.Debug.Assert(a_elemType.IsAssignableFrom(typeof(string)),"not derived from string");
			if (a_list != null && a_other != null)
			{
				if (a_list == a_other)
					return 0;
				if (a_list.Count != a_other.Count)
					return -1;
				for (int i = 0; i < a_list.Count; i++)
				{
					object thislist = a_list[i];
					object otherlist = a_other[i];
					if (! thislist.Equals(otherlist))
						return -1;
				}
			}
			else
			{
				if (a_list == null && a_other == null)
					return 0;
				if (a_list == null)
				{
					if (a_other.Count > 0)
						return -1;
				}
				else if (a_other == null)
					if (a_list.Count > 0)
						return -1;
			}
			return 0;
		}
		#endregion

		#region Serializing
		/// <summary>
		/// Converts a string to a list instance.
		/// </summary>
		/// <param name="a_s">The string.</param>
		/// <returns>The list instance.</returns>
		public static ATStringKeyList Parse(string a_s)
		{
			if (a_s == null || a_s.Length == 0)
				return new ATStringKeyList();
			// A result that is not an ATStringKeyList yields an empty list.
			object o = ATSerialisationServices.FromBinaryString(a_s);
			ATStringKeyList s = o as ATStringKeyList;
			if (s == null)
				return new ATStringKeyList();
			return s;
		}

		/// <summary>
		/// Converts the list to a compact string notation.
		/// </summary>
		/// <returns>The list notation.</returns>
		public override string ToString()
		{
			// The output is the form that Parse reads back.
			string ret = ATSerialisationServices.ToBinaryString(this);
			return ret;
		}
		#endregion

		#region Standard Implementations
		/// <summary>
		/// Converts the list to a values array.
		/// </summary>
		/// <returns>The <see cref="ArrayList"/> of <see cref="string"/> values.</returns>
		public string[] ToArray()
		{
			ArrayList list = null;
			lock(this)
			{
				if (m_container == null)
					m_container = ArrayList.Synchronized(new ArrayList());
				list = m_container;
			}
			// Returns a copy, so later changes to the list do not show in it.
			lock(list)
				return (string[])list.ToArray(typeof(string));
		}
		#endregion
	}
}
