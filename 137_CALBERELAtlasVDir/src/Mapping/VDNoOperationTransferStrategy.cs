/*
 * Transfers no values: it only sets the destination value's column to the entry's destination and
 * reports success, ignoring the source record and the skip flag.
 */
namespace CALBEREL.Atlas.VDir.Mapping
{
    public class VDNoOperationTransferStrategy : IVDTransferStrategy
    {
        #region IVDTransferStrategy Members

        public bool Transfer(IVDRecord a_sourceVals, VDMappingEntry a_mappingEntry, 
            int a_recordNo, bool a_skipOnMissingSource, object a_param, IVDValue a_destVal,
            ref bool a_moreValuesAvailable, AddPostRecordProzessing a_addPostRecordProzessing)
        {
            a_destVal.Column = a_mappingEntry.Destination;
            return true;
        }
        #endregion
    }
}
