/*
 * Keeps an ordered list of field mappings, each a bag of plain settings named by AtlasName, and
 * copies it element by element. The collection wraps CollectionBase, checks items in OnValidate,
 * and finds elements by AtlasName with a linear scan that stops at the first match; its Clone
 * builds a new collection from a clone of each element.
 */
using System;
using System.Collections;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// 
	/// </summary>
	[Serializable]
	public class DCMappingElement
	{
		private string m_atlasName = "";
		private string m_source = "";
		private int m_start;
		/// <summary>
		/// Len starts at -1 while Start starts at 0; Clone carries both over unchanged.
		/// </summary>
		private int m_len = -1;
		private string m_default = "";
		private int m_sequence;
		private DCResource.DCResourceFlags m_flags;

		/// <summary>
		/// 
		/// </summary>
		public string AtlasName
		{
			get { return m_atlasName; }
			set { m_atlasName = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string Source
		{
			get { return m_source; }
			set { m_source = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int Start
		{
			get { return m_start; }
			set { m_start = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int Len
		{
			get { return m_len; }
			set { m_len = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public string Default
		{
			get { return m_default; }
			set { m_default = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public int Sequence
		{
			get { return m_sequence; }
			set { m_sequence = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public DCResource.DCResourceFlags Flags
		{
			get { return m_flags; }
			set { m_flags = value; }
		}

		/// <summary>
		/// Copies all seven fields, which are strings, ints or an enum, so the copy shares no
		/// changeable state with this element.
		/// </summary>
		internal DCMappingElement Clone()
		{
			DCMappingElement theClone = new DCMappingElement();
			theClone.AtlasName = this.m_atlasName;
			theClone.Default = this.m_default;
			theClone.Flags = this.m_flags;
			theClone.Len = this.m_len;
			theClone.Sequence = this.m_sequence;
			theClone.Source = this.m_source;
			theClone.Start = this.m_start;
			return theClone;
		}
	}


	/// <summary>
	/// 
	/// </summary>
	[Serializable]
	public class DCMappingElementCollection : CollectionBase
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_index"></param>
		public DCMappingElement this[int a_index]
		{
			get
			{
				return ((DCMappingElement)(List[a_index]));
			}
			set
			{
				List[a_index] = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_index"></param>
		public DCMappingElement this[string a_index]
		{
			// Compares with ordinal string equality; with duplicate names the first in list order
			// wins, and no match returns null rather than throwing.
			get
			{
				foreach (DCMappingElement element in List)
				{
					if (element.AtlasName == a_index)
					{
						return (element);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_value"></param>
		/// <returns></returns>
		public int Add(DCMappingElement a_value)
		{
			return (List.Add(a_value));
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert(int index, DCMappingElement value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_atlasName"></param>
		/// <returns></returns>
		public int IndexOf(string a_atlasName)
		{
			// Uses the same matching rule as the string indexer, so both find the same duplicate;
			// -1 means no element has that name.
			for (int i = 0; i < List.Count; i++)
			{
				if (((DCMappingElement)(List[i])).AtlasName == a_atlasName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="value"></param>
		protected override void OnValidate(Object value)
		{
			// CollectionBase runs this on items given to its list operations; the test is exact
			// runtime type, so a subclass of DCMappingElement is rejected with ArgumentException.
			if (value.GetType() == Type.GetType("CALBEREL.Atlas.DirectoryConnector.DCMappingElement"))
			{
				return;
			}
			throw new ArgumentException("value must be of type DCMappingElement.");
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public DCMappingElementCollection Clone()
		{
			DCMappingElementCollection theClone = new DCMappingElementCollection();
			foreach (DCMappingElement item in List)
			{
				theClone.Add(item.Clone());
			}
			return theClone;
		}
	}
}
