/*
 * Presents a DataRow as an IVDRecord. Reads check values stored outside the row first, then the
 * row's columns by name. Writes go into the row when a column of that name exists, and into a side
 * dictionary otherwise.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    using System.Collections.Generic;
    using System.Data;

    public class VDDataRowWrapper : IVDRecord
    {
        public VDDataRowWrapper()
        {
            Row = null;
        }

        public VDDataRowWrapper(DataRow a_row)
        {
            Row = a_row;
        }

        public DataRow Row { get; set; }

        /// <summary>
        /// The key is compared as a string. A column hit wraps the raw cell, which may be DBNull,
        /// in a new VDValue named after the column.
        /// </summary>
        public bool TryGetValue(object a_key, out IVDValue a_value)
        {
            a_value = null;

            if (a_key == null)
            {
                return false;
            }

            string attr = a_key.ToString();
            if (m_additionalValues.ContainsKey(attr))
            {
                a_value = m_additionalValues[attr];
                return true;
            }

            if (!Row.Table.Columns.Contains(attr))
            {
                return false;
            }

            object value = Row[attr];
            a_value = new VDValue(attr, value);
            return true;
        }

        /// <summary>
        /// The extra parameter is ignored.
        /// </summary>
        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            return TryGetValue(a_key, out a_value);
        }

        // Store the value to DataRow in a transferer.
        public void AddValue(IVDValue a_value)
        {
            // Only the first value is written, as a string, so a multi-valued input loses the
            // rest. A value with no entries leaves the cell unchanged. Values without a column
            // keep all their entries and replace any earlier value of the same name.
            string attr = a_value.Column.ID.ToString();
            if (!Row.Table.Columns.Contains(attr))
            {
                m_additionalValues[attr] = a_value;
            }
            else
            {
                if (a_value.ValueCount != 0)
                {
                    Row[attr] = a_value.GetStringValue(0);
                }
            }
        }

        private Dictionary<object, IVDValue> m_additionalValues = new Dictionary<object, IVDValue>();
    }
}
