using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections;
using System.Data;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary>
    /// Cycles through sample rows that a subclass supplies and turns them into directory records
    /// for preview.
    /// </summary>
    public abstract class PreviewDataManagerBase
    {
        DataTable m_sampleRecords;
        /// <summary>
        /// Advanced before each read, so with three rows successive GetRow calls return rows 1, 2,
        /// 0, 1 and so on.
        /// </summary>
        protected int m_rowIndex;



        #region implementation

        /// <summary>
        /// Asked on every GetRow call; returning true reloads the table before the next row is
        /// picked.
        /// </summary>
        protected abstract Boolean IsLoadDataRequired();

        protected abstract DataTable GetSampleRecords();

        protected abstract ArrayList GetColumns();

        protected abstract string GetAdapterName();

        protected abstract string GetVDirName();


        /// <summary>
        /// Constructs a new <see cref="PreviewDataManagerBase"/>
        /// </summary>
        public PreviewDataManagerBase()
        {

            m_rowIndex = 0;
        }

        /// <summary>
        /// Gets the next sample <see cref="System.Data.DataRow"/>.
        /// </summary>
        /// <returns>The <see cref="System.Data.DataRow"/>.</returns>
        protected DataRow GetRow()
        {

            // Loading comes first so that a reload can turn an empty table into a usable one.
            if (IsLoadDataRequired())
            {
                LoadData();
            }

            // Callers get null when nothing is loaded or the table has no rows.
            if (m_sampleRecords == null || m_sampleRecords.Rows.Count == 0)
            {
                return null;
            }

            m_rowIndex++;
            // Wraps to the first row; this also catches an index left over from a larger table
            // after a reload.
            if (IsIndexLargerThanMaxRecords())
            {
                m_rowIndex = 0;
            }
            // Reached only when a subclass has set the protected index below zero; the cycle then
            // restarts from the last row.
            if (IsIndexSmallerThanMinRecords())
            {
                m_rowIndex = m_sampleRecords.Rows.Count - 1;
            }

            return m_sampleRecords.Rows[m_rowIndex];
        }

        private void LoadData()
        {
            // The hook runs before the subclass supplies the table; the row index is kept across
            // reloads.
            BeforeLoadData();

            m_sampleRecords = GetSampleRecords();



        }

        /// <summary>
        /// Determines whether index is at or beyond the number of sample records.
        /// </summary>
        /// <returns><b>true</b> if index is at or beyond the number of sample records; otherwise <b>false</b>.</returns>
        private bool IsIndexLargerThanMaxRecords()
        {
            if (m_sampleRecords == null || m_sampleRecords.Rows.Count == 0)
            {
                return true;
            }

            if (m_rowIndex >= m_sampleRecords.Rows.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether index is &lt; 0.
        /// </summary>
        /// <returns><b>true</b> if index is &lt; 0; otherwise <b>false</b>.</returns>
        private Boolean IsIndexSmallerThanMinRecords()
        {
            if (m_sampleRecords == null || m_sampleRecords.Rows.Count == 0)
            {
                return true;
            }

            if (m_rowIndex < 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to prepare before the table is fetched.
        /// </summary>
        protected virtual void BeforeLoadData()
        {
        }

        /// <summary>
        /// Creates a new  <see cref="VDRecord"/> by <see cref="DataRow"/>.
        /// </summary>
        /// <param name="a_row"><see cref="DataRow"/> to transform.</param>
        /// <returns>Created <see cref="VDRecord"/> object.</returns>
        protected VDRecord CreateVDRecordByRow(DataRow a_row)
        {
            VDRecord record = new VDRecord();
            ArrayList colArrList = GetColumns();

            string strColumn;
            object value = null;
            object consval = null;

            IMAPIColumn mapiColumn;

            foreach (IVDColumn col in colArrList)
            {
                // Reset for each column so that a value never carries over from the previous
                // column.
                value = null;
                if (col.ID != null)
                {
                    mapiColumn = col as IMAPIColumn;
                    if (mapiColumn != null)
                    {
                        // The row column name is the decimal text of GetName, so 12345 looks up
                        // column "12345".
                        strColumn = ((IMAPIColumn)col).GetName().ToString();
                        // A missing column leaves the value null instead of throwing.
                        if (a_row.Table.Columns.Contains(strColumn))
                        {
                            value = a_row[strColumn];
                        }
                    }

                    // Constant columns override whatever the row held.
                    if (IsConstColumn(col, out consval))
                    {
                        value = consval;
                    }


                    // A column whose value cannot be created is left out, and the record is still
                    // returned with the other values.
                    try
                    {
                        record.AddValue(CreateVDValue(col, value));
                    }
                    catch (Exception ex)
                    {
                        String err = ex.Message;
                    }
                }
            }

            return record;
        }

        /// <summary>
        /// The ID must be non-null, and the comparison is exact and case-sensitive.
        /// </summary>
        protected bool IsConstColumn(IVDColumn a_col, out object val)
        {
            val = null;
            string strColumn = a_col.ID.ToString();

            if (strColumn == "adapter")
            {
                val = GetAdapterName();
                return true;
            }
            else if (strColumn == "vdir")
            {
                val = GetVDirName();
                return true;
            }
            else if (strColumn == "distinguishedName")
            {
                // Matched with a null value, so any row data for this column is dropped.
                return true;
            }
            else if (strColumn == "objectClass")
            {
                val = "person";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a new <see cref="VDValue"/> by <see cref="string"/>.
        /// </summary>
        /// <param name="a_col"><see cref="IVDColumn"/> of the value.</param>
        /// <param name="a_value">Value to transform.</param>
        /// <returns>Created <see cref="VDValue"/> object.</returns>
        protected VDValue CreateVDValue(IVDColumn a_col, object a_value)
        {
            // The value is wrapped in a one-element array, and null becomes a single null element.
            return new VDValue(a_col, new object[] { a_value });
        }

        #endregion
    }
}
