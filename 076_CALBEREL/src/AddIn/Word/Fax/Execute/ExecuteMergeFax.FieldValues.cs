namespace CALBEREL.AddIn.Word.Fax.Execute
{
    using Word = Microsoft.Office.Interop.Word;

    internal partial class ExecuteMergeFax
    {
        /// <summary>
        /// Wert des Feldes im aktiven Datensatz; leer, wenn kein Feld gewaehlt ist oder die Datenquelle es nicht hat.
        /// </summary>
        private string GetFieldValue(Word.MailMergeDataSource a_dataSource, string a_fieldName)
        {
            int index;
            if (string.IsNullOrEmpty(a_fieldName) || !m_dataFields.TryGetValue(a_fieldName, out index))
            {
                return string.Empty;
            }

            return a_dataSource.DataFields[index].Value ?? string.Empty;
        }
    }
}
