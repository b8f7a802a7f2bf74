/*
 * Writes the fixed host name "localhost" into the mapped server column for every record.
 */
using System;

using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Converter
{
    internal class CLTMAPIDbServerTransferStrategy : IVDTransferStrategy
    {
        #region IVDTransferStrategy Member

        /// <summary>
        /// Ignores the source values, record number and a_param; the name comes from a literal, so
        /// all records report the same server.
        /// </summary>
        public bool Transfer(   IVDRecord               a_sourceVals, 
                                VDMappingEntry          a_mappingEntry,
                                int                     a_recordNo, 
                                bool                    a_skipOnMissingSource,
                                object                  a_param,
                                IVDValue                a_destVal,
                            ref bool                    a_moreValuesAvailable,
                                AddPostRecordProzessing a_addPostRecordProzessing
                          )
        {
            // Only the value is fixed here; the destination column name still follows the mapping
            // entry.
            a_destVal.Column = a_mappingEntry.Destination;
            a_destVal.AddValue("localhost");

            // Returns true on every path, so this strategy never makes a transfer fail.
            return true;
        }
        #endregion
    }
}
