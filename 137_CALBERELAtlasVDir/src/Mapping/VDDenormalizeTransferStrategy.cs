using System;
using System.Collections.Generic;
using System.Data;

namespace CALBEREL.Atlas.VDir.Mapping
{
    /// <summary>
    /// Spreads the non-empty values of all source columns over consecutive result records: call
    /// number a_recordNo receives the a_recordNo-th non-empty value, counted across columns in
    /// source order.
    /// </summary>
    public class VDDenormalizeTransferStrategy
        : IVDTransferStrategy
    {
        /// <summary>
        /// Shared by every instance and every mapping, and built once from the first mapping seen;
        /// a later mapping with other destination IDs reuses these columns.
        /// </summary>
        static DataTable m_dt;

        #region IVDTransferStrategy Members

        public bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry
            , int a_recordNo, bool a_skipOnMissingSource, object a_param
            , IVDValue a_destVal, ref bool a_moreValuesAvailable
            , AddPostRecordProzessing a_addPostRecordProzessing) 
        {
            // get settings
            VDDenormalizeTransferStrategySettings settings
                = (VDDenormalizeTransferStrategySettings)a_mappingEntry.TransferStrategySettings;

            string valueToSet = "";
            bool valueHasBeenSet = false;
            string sourceName = "";
            int counter = 0;
            bool abort = false;

            if (a_mappingEntry.Source != null)
            {
                // sourceTagStrings nach vorne verschieben (für result filter)
                string[] expectedSourceOrder = new string[settings.SourceTagNames.Count];
                // The order comes from the key collection of SourceTagNames, so tagged columns
                // move to the front in that order; untagged columns keep their relative order only
                // where no swap touched them.
                settings.SourceTagNames.Keys.CopyTo(expectedSourceOrder, 0);
                for (int i = 0; i < expectedSourceOrder.Length; i++)
                {
                    for (int t = 0; t < a_mappingEntry.Source.Length; t++)
                    {
                        if (expectedSourceOrder[i] == (string)a_mappingEntry.Source[t].ID)
                        {
                            IVDColumn column =  a_mappingEntry.Source[t];
                            // Swaps in place, which reorders the mapping entry's own Source array
                            // and so persists for later calls and later records.
                            a_mappingEntry.Source[t] = a_mappingEntry.Source[i];
                            a_mappingEntry.Source[i] = column;
                            break;
                        }
                    }
                }



                foreach (IVDColumn sourceCol in a_mappingEntry.Source)
                {
                    IVDValue sourceVal;
                    if (a_sourceVals.TryGetValue(sourceCol.ID, out sourceVal))
                    {
                        // Values of a column are counted one by one; with columns A = [x, y] and B
                        // = [z], record 0 gets x, record 1 gets y, record 2 gets z.
                        for (int j = 0; !abort && j < sourceVal.ValueCount; j++)
                        {
                            string val = sourceVal.GetStringValue(j);
                            // Null and empty values are skipped and do not advance the counter, so
                            // they never yield a record of their own.
                            if (!string.IsNullOrEmpty(val))
                            {
                                if (counter == a_recordNo)
                                {

                                    #region Quelle kennzeichnen
                                    if (settings.TagAttribute)
                                    {
                                        if (settings.SourceTagNames.Contains(sourceVal.Column.ID.ToString()))
                                        {
                                            sourceName = settings.SourceTagNames[sourceVal.Column.ID.ToString()].ToString();
                                        }
                                        else
                                        {
                                            sourceName = sourceVal.Column.DisplayName;
                                        }
                                    }
                                    #endregion Quelle kennzeichnen

                                    valueToSet = val;
                                    valueHasBeenSet = true;
                                }

                                // One further value past this record is enough to know another
                                // record is needed; scanning stops there.
                                if (counter > a_recordNo)
                                {
                                    a_moreValuesAvailable = true;
                                    abort = true;
                                }

                                counter++;
                            }
                        }
                    }
                    if (abort) 
                        break;
                }
            }

            // Without a value and without skip, the destination still receives an empty string.
            if (a_skipOnMissingSource && !valueHasBeenSet)
            {
                return false;
            }

            a_destVal.Column = a_mappingEntry.Destination;
            a_destVal.AddValue(valueToSet);

            string resultFilter = a_param as string;
            if (!string.IsNullOrEmpty(resultFilter))
            {
                // The filter is registered on every call, including calls that produced no value.
                a_addPostRecordProzessing(FilterDenormalizedEntries, resultFilter);
            }

            if (valueHasBeenSet && settings.TagAttribute)
            {
                a_addPostRecordProzessing(
                    PostRecordProzessing, 
                    new ProzessingParameter() { SourceName = sourceName, RecordNo = a_recordNo, Settings = settings });
            }

            return true;
        }
        /// <summary>
        /// Ergänzt den Wert des TaggedAttribut (falls definiert) mit dem Quellennamen
        /// </summary>
        /// <param name="a_resultRecord"></param>
        /// <param name="a_mapping"></param>
        /// <param name="a_prozessingParameter"></param>
        /// <returns></returns>
        public static bool PostRecordProzessing(IVDRecord a_resultRecord, VDMapping a_mapping, object a_prozessingParameter)
        {
            ProzessingParameter param = a_prozessingParameter as ProzessingParameter;

            IVDValue val;
            if (a_resultRecord.TryGetValue(param.Settings.TaggedAttriubteID, out val))
            {
                if (val.ValueCount > 0)
                {
                    string result = val.GetStringValue(0);
                    result += string.Format(" ({0})",param.SourceName);
                    val.SetValue(0, result);
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the first value of each destination column into a one-row table and applies
        /// resultFilter as a DataView row filter; returns true only if that row passes.
        /// </summary>
        public static bool FilterDenormalizedEntries(IVDRecord a_resultRecord, VDMapping a_mapping, object a_prozessingParameter)
        {
            string resultFilter = a_prozessingParameter as string;

            DataTable dt = GetTableForResult(a_mapping);
            DataRow row = dt.NewRow();
            foreach (VDMappingEntry entry in a_mapping)
            {
                IVDValue val;
                object id = entry.Destination.ID;
                if (a_resultRecord.TryGetValue(id, out val))
                {
                    // Only the first value of a multi-valued destination takes part in filtering.
                    row[id.ToString()] = val.GetStringValue(0);
                }
            }

            dt.Rows.Add(row);
            using (DataView dv = new DataView(dt))
            {
                dv.RowFilter = resultFilter;
                if (dv.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        static DataTable GetTableForResult(VDMapping a_mapping)
        {
            if (m_dt == null)
            {
                m_dt = new DataTable("Mapping");
                foreach (VDMappingEntry entry in a_mapping)
                {
                    if (!m_dt.Columns.Contains(entry.Destination.ID.ToString()))
                    {
                        m_dt.Columns.Add(entry.Destination.ID.ToString());
                    }
                }
            }
            else
            {
                // Clearing instead of rebuilding keeps the row count at one per check, but it also
                // keeps the column set of the first mapping.
                m_dt.Clear();
            }
            return m_dt;
        }

        #endregion


        /// <summary>
        /// Carries the source name and settings to PostRecordProzessing, which runs after the whole
        /// record has been built.
        /// </summary>
        public class ProzessingParameter
        {
            public string SourceName { get; set; }
            public int RecordNo { get; set; }
            public VDDenormalizeTransferStrategySettings Settings { get; set; }
        }
    }
}
