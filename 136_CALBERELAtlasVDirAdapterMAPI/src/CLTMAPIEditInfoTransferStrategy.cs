/*
 * Transfer strategy that ignores the source record and writes one fixed verb-and-object string
 * into the mapping entry's destination column, always reporting success.
 */
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  internal class CLTMAPIEditInfoTransferStrategy : IVDTransferStrategy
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
      // The destination column comes from the mapping entry, and the constant value is added to
      // it.
      a_destVal.Column = a_mappingEntry.Destination;
      a_destVal.AddValue("VERB=SHOW:OBJECT=XpOutlookContact.Record");
      return true;
    }
  }
}
