/*
 * Holds one or more string values for a resource property plus its flags. Value reads and replaces
 * only the first slot, while Values copies in and out, so callers never share the internal array.
 */
using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// 
	/// </summary>
	[Serializable]
	public class DCResourceEntry
	{
		#region Fields

		private DCResource.DCResourceFlags m_flags;
		private String[] m_values = {""};
		#endregion

		#region Constructors

		/// <summary>
		/// 
		/// </summary>
		public DCResourceEntry()
		{
		}		
		#endregion

		/// <summary>
		/// 
		/// </summary>
		public String Value
		{
			get
			{
				return (m_values[m_values.GetLowerBound(0)]);
			}
			set
			{
				if (null != value)
				{
					m_values = new String[1];
					m_values[m_values.GetLowerBound(0)] = value;
				}
				else
				{
					m_values = new String[] {""};
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public String[] Values
		{
			get
			{
				return (m_values.Clone() as String[]);
			}
			set
			{
				// Null or empty input resets to a single empty string, and null entries become
				// empty strings, so Count is never below 1 and Value always has a slot to read.
				if (null != value && value.Length > 0)
				{
					if (value.Rank != 1)
					{
						throw new ArgumentException("Only arrays with rank = 1 are valid");
					}
					m_values = value.Clone() as String[];
					for (int i = m_values.GetLowerBound(0); i <= m_values.GetUpperBound(0); i++)
					{
						if (null == m_values[i])
						{
							m_values[i] = "";
						}
					}
				}
				else
				{
					m_values = new String[1] {""};
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public Int32 Count
		{
			get
			{
				return (m_values.GetLength(0));
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public DCResource.DCResourceFlags Flags
		{
			get { return (m_flags); }
			set { m_flags = value; }
		}


	} // of class DCResourceEntry
}
