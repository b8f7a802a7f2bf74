/*
 * Transfer strategy that writes a record-locator string built from the store and entry ids found
 * in the CLTMAPITransferStrategyData passed as a_param. Without that data object it writes nothing
 * and returns false.
 */
using System.Text;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  internal class CLTMAPIRecordInfoTransferStrategy : IVDTransferStrategy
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
      CLTMAPITransferStrategyData a_data = null ;
      // Any other parameter type, or null, makes the transfer fail for this mapping entry.
      if(a_param == null || (a_data = a_param as CLTMAPITransferStrategyData)== null )
      {
        return false;
      }
      // Produces "TABLE=OUTL;STID=<store>;EID=<entry>;"; for example, store S1 and entry E9 give
      // "TABLE=OUTL;STID=S1;EID=E9;". FolderId is not included.
      StringBuilder strVal = new StringBuilder("TABLE=OUTL");
      strVal.Append(";STID=");
      strVal.Append(a_data.StoreId);
      strVal.Append(";EID=");
      strVal.Append(a_data.EntryId);
      strVal.Append(";");
      a_destVal.Column = a_mappingEntry.Destination;
      a_destVal.AddValue(strVal.ToString());
      return true;
    }
  }
}
