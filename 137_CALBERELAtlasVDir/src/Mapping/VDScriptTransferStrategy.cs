/*
 * Computes destination values by running a compiled user script. The values of each source column
 * are collected into a dictionary keyed by column name. The dictionary is passed to the settings'
 * ScriptManager, which runs ScriptAssemblyName, and each returned string is added to the
 * destination value. Exceptions from the script are rethrown as VDGeneralException, with the
 * script source and destination name in the message. Missing settings, source values or manager,
 * and any other exception, make Transfer return false.
 */
using System;
using System.Collections.Generic;

using System.Collections.Specialized;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir.Mapping
{
    public class VDScriptTransferStrategy : IVDTransferStrategy
    {
        #region IVDTransferStrategy Members

        public bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry,
            int a_recordNo, bool a_skipOnMissingSource, object a_param, IVDValue a_destVal,
            ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
        {
            try
            {
                // get settings
                VDScriptTransferStrategySettings settings
                    = a_mappingEntry.TransferStrategySettings as VDScriptTransferStrategySettings;
                // The as-cast turns settings of another type into a false result instead of an
                // exception.
                if (settings == null)
                {
                    return false;
                }

                // columns
                Dictionary<string, StringCollection> columns = new Dictionary<string, StringCollection>();
                foreach (IVDColumn sourceColumn in a_mappingEntry.Source)
                {
                    IVDValue sourceVal;
                    if (a_sourceVals.TryGetValue(sourceColumn.ID, out sourceVal))
                    {
                        // The key is the column ID when that is a non-empty string, otherwise the
                        // DisplayName. For example, an int ID 7 with DisplayName "Name" gives the
                        // key "Name".
                        string columnName = sourceColumn.ID as string;
                        if (string.IsNullOrEmpty(columnName))
                        {
                            columnName = sourceColumn.DisplayName;
                            if (string.IsNullOrEmpty(columnName))
                            {
                                // we cannot add the column
                                continue;
                            }
                        }

                        // A column present in the record gets an entry even if all its values are
                        // null, because null strings are dropped and the collection stays empty.
                        StringCollection columnValue = new StringCollection();

                        for (int i = 0; i < sourceVal.ValueCount; i++)
                        {
                            string val = sourceVal.GetStringValue(i);
                            if (val != null)
                            {
                                columnValue.Add(val);
                            }
                        }

                        // Duplicate names receive numbered suffixes; the return value is not
                        // checked.
                        addColumn(columns, columnName, columnValue);
                    }
                }

                // there's no any column value
                if (columns.Count == 0)
                {
                    return false;
                }

                VDScriptManager scriptManager = settings.ScriptManager;
                if (scriptManager == null)
                {
                    return false;
                }

                StringCollection result = null;
                try
                {
                    result = scriptManager.ExecuteAssembly(settings.ScriptAssemblyName, columns);
                }
                catch (Exception e)
                {
                    // Wrapping the error in VDGeneralException lets it pass the outer catch, which
                    // rethrows only this type and turns every other exception into false.
                    throw new VDGeneralException(ATResourceString.CreateFormatString(
                        "Error in script: '{0}'\r\n\r\nScript: {1}\r\n\r\nDestination: '{2}'",
                        e.Message, settings.TransferFunctionSourceCode, a_mappingEntry.Destination.DisplayName));
                }

                // Without the skip flag, an empty result still returns true with no values added.
                // A null result makes the loop below throw, and the outer catch then returns false
                // after Column has been set.
                if (a_skipOnMissingSource)
                {
                    if (result == null || result.Count == 0)
                    {
                        // skip this because there are no result were 
                        // computed for this record
                        return false;
                    }
                }

                // import transfer result
                a_destVal.Column = a_mappingEntry.Destination;
                foreach (string val in result)
                {
                    a_destVal.AddValue(val);
                }
                return true;
            }
            catch (VDGeneralException)
            {
                // we are forward this exception as is - important!
                throw;
            }
            catch (Exception)
            {
                // something different went wrong
                return false;
            }
        }

        /// <summary>
        /// Returns 0 when the values were added and -1 when the container, values or key are
        /// missing, or when no free name was found. For example, three columns named "City" are
        /// stored as "City", "City(1)" and "City(2)".
        /// </summary>
        private int addColumn(Dictionary<string, StringCollection> a_container, string a_key, StringCollection a_values)
        {
            int result = -1;

            if (a_container == null) return result;
            if (a_values == null) return result;
            if (string.IsNullOrEmpty(a_key)) return result;

            if (!a_container.ContainsKey(a_key))
            {
                a_container.Add(a_key, a_values);
                return 0;
            }
            else
            {
                int counter = 0;
                string columnName;
                // Tries suffixes 1 to 10000. If all of them are taken, the values are dropped and
                // -1 is returned.
                while (counter < 10000)
                {
                    counter++;
                    columnName = string.Format("{0}({1})", a_key, counter);
                    if (!a_container.ContainsKey(columnName))
                    {
                        a_container.Add(columnName, a_values);
                        return 0;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
