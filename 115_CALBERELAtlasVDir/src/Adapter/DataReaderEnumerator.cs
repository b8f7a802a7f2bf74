/*
 * Base for enumerators that turn the records of an IDataReader into search results. MoveNext
 * advances the reader and copies the current record into m_currentRow, a row of m_dataTable whose
 * columns SetNewDataRowSchema builds from the reader's schema. Derived classes must assign
 * m_dataReader and m_dataTable and build the schema before the first MoveNext. They also override
 * Current to produce an RfcSearchResultEntry, because the non-generic Current always throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Adapter
{
    public class DataReaderEnumerator : IEnumerator<RfcSearchResultEntry>
    {
        protected IDataReader m_dataReader;
        protected DataTable m_dataTable;
        protected DataRow m_currentRow;
        /// <summary>
        /// Position of the last record read. It is incremented on every MoveNext, even when the
        /// read or the copy fails, and starts at InitIndexValue.
        /// </summary>
        protected int m_index;

        /// <summary>
        /// Wert des Feldes m_index nach seiner Initialisierung
        /// </summary>
        protected const int InitIndexValue = -1;

        /// <summary>
        /// Initialisiert die Schemainformationen von m_dataTable entsprechend
        /// dem Schema des IDataReaders.
        /// </summary>
        protected void SetNewDataRowSchema ()
        {
            m_dataTable.Columns.Clear();

            // A repeated column name is added only once, keeping its first occurrence;
            // CopyValuesFromDataReader2CurrentRow applies the same rule, so values line up with
            // these columns. A column that cannot be added is logged and skipped.
            foreach (DataRow row in m_dataReader.GetSchemaTable().Rows)
            {
                if (!m_dataTable.Columns.Contains((string) row["ColumnName"]))
                {
                    try
                    {
                        m_dataTable.Columns.Add((string) row["ColumnName"], row["DataType"] as Type);
                    }
                    catch (Exception Exc)
                    {
                        CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("DataReaderEnumerator.SetNewDataRowSchema", ResXEngine.Ids_VDDataReaderEnumeratorSetDataRowSchemaExceptionObj(Exc));
                    }
                }
            }

            m_currentRow = m_dataTable.NewRow();
        }

        /// <summary>
        /// Kopiert die Tabellenwerte der DataReader-Instanz in die DataRow-Instanz.
        /// Mehrfach vorkommende Spaltennamen des DataReaders werden nur einmal übernommen.
        /// </summary>
        /// <param name="succeeded">true, falls das Kopieren erfolgreich war, andernfalls false.</param>
        private void CopyValuesFromDataReader2CurrentRow(out bool succeeded)
        {
            try
            {
                // Einträge die Überspringen
                List<string> entriesToIgnore = new List<string>();
                List<object> entriesValues = new List<object>();

                // Example: fields cn, mail, cn give the values of fields 0 and 1; the second cn is
                // dropped, so the array length matches the column count.
                for (int i = 0; i < m_dataReader.FieldCount; i++)
                {
                    if (!entriesToIgnore.Contains(m_dataReader.GetName(i)))
                    {
                        entriesToIgnore.Add(m_dataReader.GetName(i));
                        entriesValues.Add(m_dataReader.GetValue(i));
                    }
                }
                object[] dataToAdd = entriesValues.ToArray();

                // With acceptChanges false, LoadDataRow adds a new row to m_dataTable, or updates
                // the row with the same primary key if the table has one. The returned row becomes
                // m_currentRow.
                m_currentRow = m_dataTable.LoadDataRow(dataToAdd, false);
            }
            catch (Exception Exc)
            {
                CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("DataReaderEnumerator.CopyValuesFromDataReader2CurrentRow", ResXEngine.Ids_VDDataReaderEnumeratorCopyValuesExceptionObj(Exc));
                succeeded = false;
                return;
            }
            // Es sind keine Fehler aufgetreten.
            succeeded = true;
            return;
        }

        #region IEnumerator<RfcSearchResultEntry> Members

        public virtual RfcSearchResultEntry Current
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Only the reader is closed and disposed; m_dataTable is left as it is.
            if (m_dataReader != null)
            {
                m_dataReader.Close();
                m_dataReader.Dispose();
            }
        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public virtual bool MoveNext()
        {
            m_index++;

            // Returns false both when the reader is exhausted and when copying the record fails.
            bool res = m_dataReader.Read();
            if (res)
            {
                CopyValuesFromDataReader2CurrentRow(out res);
            }
            return res;
        }

        public void Reset()
        {
            // Only the index is reset. A data reader reads forward only, so records already read
            // are not returned again.
            m_index = -1;
        }

        #endregion
    }
}
