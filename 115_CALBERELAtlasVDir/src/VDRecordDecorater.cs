using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// structure which contains the virtual values (altered)
	/// </summary>
	internal class VDRecordDecorater : IVDRecord
	{
		#region private members

		// key: guid, value: the virtual value
		private Dictionary<object, IVDValue> m_key2VDValue = new Dictionary<object, IVDValue>();
		#endregion

		#region properties

		public IVDRecord Decorated { get; set; }

		#endregion

		#region add internal / external Values

		/// <summary>
		/// A later value for the same column ID replaces an earlier one.
		/// </summary>
		public void AddVirtualValue(IVDValue a_value)
		{
			if (null == a_value)
			{
				return;
			}
			m_key2VDValue[a_value.Column.ID] = a_value;
		}

		/// <summary>
		/// this method adds the virtual results to the record, if the contact has no value in one column, the virtual attribute is used,
		/// if no virtual value for this column is available, the contact value is used
		/// </summary>
		/// <param name="a_values"></param>
		public void AddVirtualValues(List<IVDValue> a_values)
		{
			if (null == a_values)
			{
				return;
			}

			foreach (IVDValue value in a_values)
			{
				AddVirtualValue(value);
			}
		}

		public void Clear()
		{
			m_key2VDValue.Clear();
		}
		#endregion

		#region implementation IVDRecord

		/// <summary>
		/// Virtual values take precedence; only keys without one fall through to Decorated, which
		/// must be set beforehand.
		/// </summary>
		public bool TryGetValue(object a_key, out IVDValue a_value)
		{
			if (null != m_key2VDValue && m_key2VDValue.ContainsKey(a_key))
			{
				a_value = m_key2VDValue[a_key];
				return true;
			}

			return Decorated.TryGetValue(a_key, out a_value);
		}

        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            if (null != m_key2VDValue && m_key2VDValue.ContainsKey(a_key))
            {
                a_value = m_key2VDValue[a_key];
                return true;
            }

            return Decorated.TryGetValue(a_key, out a_value, a_param);
        }

        /// <summary>
        /// New values go only to the decorated record, not to the virtual overrides.
        /// </summary>
        public void AddValue(IVDValue a_value)
        {
            Decorated.AddValue(a_value);
        }
        #endregion
    }
}
