/*
 * Turns MAPI search result rows into LDAP search result entries by running each row through the
 * field mapping with this transferer. The static TransferRecords and TransferRecord set Arguments,
 * call VDMapping.Transfer with a new CLTMAPITransferStrategyData, take ResultRec as the entry and
 * clear Arguments again. When BeginTransfer runs, it adds ten constant virtual columns that MAPI
 * rows do not carry and copies the entry, store and folder ids from Arguments into the strategy
 * data, where CLTMAPIRecordInfoTransferStrategy reads them; BeginRecord accepts only record 0.
 */
using System.Collections.Generic;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  internal class CLTMAPISearchResultTransferer : VDAdapterSearchResultTransferer
  {
    #region protected members
    /** mapi search arguments */
    protected CLTMAPIArguments m_mapiArguments;
    #endregion

    #region protected constructing
    /** 
     * ctor
     */
    public CLTMAPISearchResultTransferer(IVDTransferStrategyFactory a_tsf, VDAdapterBase a_base)
      : base(a_tsf, (IVDAdapterSupportTransferer)a_base)
    {
    }
    #endregion 
    #region public methods
    /**
     * begin transfer
     */
    public override bool BeginTransfer(VDMapping a_mapping, IVDRecord a_sourceVals, object a_param)
    {
      // Resets the inherited entry id before the base class begins a new transfer.
      m_entryId = null;
  
      // The base result is kept and returned at the end, while the virtual columns and strategy
      // data are set whatever it is.
      bool hr = base.BeginTransfer(a_mapping, a_sourceVals, a_param);

      //setting virtual columns values, that are not avaiable on MAPI
  
      List<IVDValue> destRec = new List<IVDValue>();
      // Each virtual column starts with an empty value array, so only the column identity is fixed
      // here.
      destRec.Add( new VDValue(new VDConstColumnRecordInfo(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnEditInfo(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbApplication(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbAppVersion(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbDataBase(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbEntityType(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbInstance(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbNativeId(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbParentId(), new object[0]));
      destRec.Add( new VDValue(new VDConstColumnDbServer(), new object[0]));

      // Called after base.BeginTransfer, so the virtual values are registered for the transfer
      // just begun.
      base.SetVirtualValues(destRec);
      //The transfer param is used to expose mapi special data.
      if(a_param is CLTMAPITransferStrategyData)
      {
        ((CLTMAPITransferStrategyData)a_param).EntryId = m_mapiArguments.GetEntryId();
        ((CLTMAPITransferStrategyData)a_param).StoreId = m_mapiArguments.MapiStoreId;
        ((CLTMAPITransferStrategyData)a_param).FolderId = m_mapiArguments.MapiFolderId;
      }
      return hr;
    }
    /// <summary>
    /// Any record number other than 0 returns false without calling the base class, so only the
    /// first record of an entity is transferred.
    /// </summary>
    public override bool BeginRecord(IVDRecord a_record, int a_recordNo)
    {
      //The MAPI specific transfer strategy considers only the first 
      //record of a supplied entity.
      if(a_recordNo != 0)
      {
        return false;
      }
      return base.BeginRecord(a_record,a_recordNo);
    }

    /** mapi arguments */
    public CLTMAPIArguments Arguments
    {
      get
      {
        return m_mapiArguments;
      }
      set
      {
        m_mapiArguments = value;
      }
    }

    /** 
     * transfer record
     */
    public static RfcSearchResultEntry[] TransferRecords(MAPIMessageSearchResultSet a_rows,
                                                         CLTMAPIArguments a_args,
                                                         CLTMAPISearchResultTransferer a_instance)
    {
      // Null rows, null arguments and a row count below 1 all return null rather than an empty
      // array.
      if (a_rows == null)
      {
        return null;
      }
      if(a_args == null)
      {
        return null;
      }
      int rowsCount = a_rows.Count;
      if(rowsCount < 1)
      {
        return null;
      }

      int rowIdx;
      IVDRecord rowArguments = null;
      // Arguments must be set before the mapping runs, because BeginTransfer reads m_mapiArguments
      // when the parameter is strategy data.
      a_instance.Arguments = a_args;

      VDMapping  a_mapping  = a_args.Mapping.Mapping;

      // The array is sized to the row count, and skipped rows leave null slots at the end; for
      // example, 5 rows with 2 failures give 3 entries followed by 2 nulls.
      RfcSearchResultEntry[] returnCont = new RfcSearchResultEntry[rowsCount];
      RfcSearchResultEntry resultEntry;
      int entryIdx = 0;
      // One data object serves all rows, and BeginTransfer overwrites its ids for each row.
      CLTMAPITransferStrategyData tsData = new CLTMAPITransferStrategyData();
      for(rowIdx = 0; rowIdx < rowsCount; rowIdx++)
      {
        // SetRow on the arguments supplies the record for row rowIdx of the result set.
        rowArguments = a_args.SetRow(a_rows, rowIdx);
        if(a_mapping.Transfer(a_instance, rowArguments, true, tsData) == false)
        {
          continue;
        }
        // ResultRec holds the entry built by the last successful transfer; a null entry is skipped
        // like a failed row.
        resultEntry = a_instance.ResultRec;
        if(resultEntry == null)
        {
          continue;
        }
        returnCont[entryIdx] = resultEntry;
        entryIdx++;
      }
      // Cleared after the loop so that the instance no longer refers to these arguments.
      a_instance.Arguments = null;
      return returnCont;
    }

    /**
     * transferres a single record
     */
    public static RfcSearchResultEntry TransferRecord(IVDRecord a_record,
                                                      CLTMAPIArguments a_args,
                                                      CLTMAPISearchResultTransferer a_instance)
    {
      // Same null rules as TransferRecords; a failed transfer also returns null.
      if(a_record == null)
      {
        return null;
      }
      if(a_args == null)
      {
        return null;
      }

      IVDRecord rowArguments = a_record;
      a_instance.Arguments = a_args;

      VDMapping  a_mapping  = a_args.Mapping.Mapping;

      RfcSearchResultEntry returnEntry = null;
      CLTMAPITransferStrategyData tsData = new CLTMAPITransferStrategyData();
      if(a_mapping.Transfer(a_instance, rowArguments, true, tsData))
      {
        returnEntry = a_instance.ResultRec;
      }
      a_instance.Arguments = null;
      return returnEntry;
    }

    #endregion
  }

}
