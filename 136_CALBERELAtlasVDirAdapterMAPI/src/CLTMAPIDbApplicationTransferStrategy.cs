/*
 * Transfer strategy that ignores the source record and writes a fixed application-name string into
 * the mapping entry's destination column, always reporting success.
 */
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  internal class CLTMAPIDbApplicationTransferStrategy : IVDTransferStrategy
  {
    public bool Transfer(IVDRecord          a_sourceVals, 
                         VDMappingEntry     a_mappingEntry, 
                         int                a_recordNo,
                         bool               a_skipOnMissingSource, 
                         object             a_param,
                         IVDValue           a_destVal,
                         ref bool           a_moreValuesAvailable,
                         AddPostRecordProzessing a_addPostRecordProzessing)
    {
      // The destination column is taken from the mapping entry, so the same constant lands
      // wherever the mapping points.
      a_destVal.Column = a_mappingEntry.Destination;
      a_destVal.AddValue("MSOUTLOOK");
      return true;
    }

  }
}
