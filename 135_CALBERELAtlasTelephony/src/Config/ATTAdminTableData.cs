/*
 * Stores a simple table for editable columns: a header array fixes the column count, and rows are
 * object arrays kept in an ArrayList. Rows enter whole through AddRow or cell by cell through
 * AddRowItem, which grows the list with blank rows as needed. Leading columns counted by
 * HiddenColumnCount stay in the data but are left out when ToString renders the table as separated
 * text with an optional extra head line.
 */
using CALBEREL.Atlas;
using System.Diagnostics.Contracts;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.Telephony.Config {
/// <summary>
/// Datencontainer für editierbare Spalten.
/// </summary>
[Serializable]
public class ATTAdminTableData : ICloneable
{
    private string[]        m_header; // Header
    /// <summary>
    /// Every entry is an object[], since AddRow and AddRowItem add only arrays; Row and RowItem
    /// rely on that when they cast.
    /// </summary>
    private ArrayList       m_data = new ArrayList(); // Zeilen-Liste von object[]

    public ATTAdminTableData() {
        m_header = new string[0];
        HeadLine = null;
        HiddenColumnCount = 0;
    }
    public ATTAdminTableData(string[] a_header) {
        m_header = a_header;
        HeadLine = null;
        HiddenColumnCount = 0;
    }

    /// <summary>
    /// Zweite Kopfzeile
    /// </summary>
    public string HeadLine
        { get; set; }

    /// <summary>
    /// Spaltenzeile hinzufügen.
    /// </summary>
    public void AddRow(object[] a_data) {
        // Null or short rows are dropped silently, while longer rows are kept whole and their
        // extra cells also appear in ToString output.
        if (a_data == null || a_data.Length < ColumnCount) { return; }
        m_data.Add(a_data);
    }
    /// <summary>
    /// Datenitem zu Spaltenzeile ändern.
    /// </summary>
    public void AddRowItem(int a_col, int a_row, object a_data) {
        if (a_col < ColumnCount) {
            // Writing cell (1, 3) into an empty table first appends four blank rows, indices 0 to
            // 3, each ColumnCount long; a column past the header is ignored.
            while (m_data.Count <= a_row) { m_data.Add(new object[ColumnCount]); }
            object[]        rec = Row(a_row);
            if (a_data == null) { rec[a_col] = null; } else { rec[a_col] = a_data; }
        }
    }
    /// <summary>
    /// Spaltenzeile entfernen.
    /// </summary>
    public void RemoveRow(int a_idx) {
        m_data.RemoveAt(a_idx);
    }
    /// <summary>
    /// Spaltenzeilen entfernen.
    /// </summary>
    public void RemoveRows(int a_idxFirst, int a_count) {
        m_data.RemoveRange(a_idxFirst, a_count);
    }
    /// <summary>
    /// Spaltenzeilen entfernen.
    /// </summary>
    public void ClearRows() {
        m_data.Clear();
    }

    /// <summary>
    /// Anzahl versteckter Spalten am Anfang aller Zeilen.
    /// </summary>
    public int HiddenColumnCount
        { get; set; }

    /// <summary>
    /// Spaltenanzahl.
    /// </summary>
    public int ColumnCount
        { get {
            // Without a header the table has zero columns, so AddRow accepts any non-null row.
            if (m_header != null) { return m_header.Length; }
            return 0;
        } }

    /// <summary>
    /// Spaltenüberschriften.
    /// </summary>
    public string[] Header
        { get {
            if (m_header != null) { return m_header; }
            return new string[0];
        } }
    /// <summary>
    /// Spaltenüberschrift.
    /// </summary>
    public string HeaderItem(int a_col)
    {
        if (a_col < ColumnCount) {
            return m_header[a_col];
        }
        return null;
    }

    /// <summary>
    /// Anzahl Zeilen.
    /// </summary>
    public int RowCount
        { get { return m_data.Count; } }

    public object[] Row(int a_row)
    {
        // Returns null past the end instead of throwing.
        if (a_row < RowCount) {
            return (object[])m_data[a_row];
        }
        return null;
    }

    public object RowItem(int a_col, int a_row)
    {
        if (a_col < ColumnCount && a_row < RowCount) {
            object [] rec = Row(a_row);
            return rec[a_col];
        }
        return null;
    }

    /// <summary>
    /// A null a_sepHeader suppresses the head line and the header row; otherwise HeadLine, if set,
    /// and the visible headers each end with a_sepLine followed by a_sepHeader. Cells are joined by
    /// a_sepCol, nulls print as nothing, and each row ends with a_sepLine. With HiddenColumnCount 1
    /// and row {7, "a", null}, the row prints as a, then a_sepCol, then a_sepLine.
    /// </summary>
    public string ToString(string a_sepCol, string a_sepLine, string a_sepHeader)
    {
        StringBuilder   res = new StringBuilder();
        // Any exception ends the output early, and the text built up to that point is returned.
        try {

            bool    first = true;
            int     colPos = 0;
            if (a_sepHeader != null) {
                if (!string.IsNullOrEmpty(HeadLine)) {
                    res.Append(HeadLine);
                    res.Append(a_sepLine + a_sepHeader);
                }
                foreach (string head in Header) {
                    if (colPos++ >= HiddenColumnCount) {
                        if (first) first = false; else res.Append(a_sepCol);
                        if (head != null) res.Append(head);
                    }
                }
                res.Append(a_sepLine + a_sepHeader);
            }
            for (int idx = 0; idx < RowCount; idx++) {
                first = true;
                colPos = 0;
                foreach (object item in Row(idx)) {
                    if (colPos++ >= HiddenColumnCount) {
                        if (first) first = false; else res.Append(a_sepCol);
                        if (item != null) res.Append(item);
                    }
                }
                res.Append(a_sepLine);
            }

        }
        catch {}

        return res.ToString();
    }

    public string ToString(bool a_withHeader)
    {
        if (a_withHeader) {
            // With a header, the header block ends in two newlines, which leaves a blank line
            // before the rows.
            return ToString("\t", Environment.NewLine, Environment.NewLine);
        } else {
            return ToString("\t", Environment.NewLine, null);
        }
    }

    public override string ToString()
    {
        return ToString(true);
    }

    /// <summary>
    /// Clone object.
    /// </summary>
    public Object Clone() {
        // Field copy only: the clone shares the row list and header array, so row changes made
        // through either object show in both.
        return this.MemberwiseClone();
    }
}

}
