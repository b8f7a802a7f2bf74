/*
 * Supplies an empty value for a mapped destination column and takes nothing from the source
 * record.
 */
using System;

using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Converter
{
    internal class CLTMAPIDbInstanceTransferStrategy : IVDTransferStrategy
    {
        #region IVDTransferStrategy Member

        /// <summary>
        /// Sets the column name from the mapping entry and then adds the value;
        /// a_moreValuesAvailable is never assigned, so the caller's value comes back unchanged.
        /// </summary>
        public bool Transfer(   IVDRecord            a_sourceVals, 
                                VDMappingEntry       a_mappingEntry,
                                int                  a_recordNo, 
                                bool                 a_skipOnMissingSource,
                                object               a_param,
                                IVDValue             a_destVal,
                            ref bool                 a_moreValuesAvailable,
                                AddPostRecordProzessing a_addPostRecordProzessing
                          )
        {
            a_destVal.Column = a_mappingEntry.Destination;
            a_destVal.AddValue("");

            // No path returns false, so a caller never sees this strategy fail a transfer.
            return true;
        }
        #endregion
    }
}
