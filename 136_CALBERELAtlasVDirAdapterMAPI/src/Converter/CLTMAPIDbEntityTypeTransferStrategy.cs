/*
 * Stamps each mapped record with the fixed entity type text "Contact" in its destination column.
 */
using System;

using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Converter
{
    internal class CLTMAPIDbEntityTypeTransferStrategy : IVDTransferStrategy
    {
        /// <summary>
        /// Ignores the source record and a_param, so every record mapped through this strategy gets
        /// the same type, and returns true on every path.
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
            a_destVal.Column = a_mappingEntry.Destination;
            // This literal is the only value written, so changing it relabels every record this
            // strategy handles.
            a_destVal.AddValue("Contact");

            return true;
        }
    }
}
