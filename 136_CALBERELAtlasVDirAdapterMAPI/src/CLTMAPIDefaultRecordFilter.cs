namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    using System.Linq;
	using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
	using CALBEREL.Atlas.VDir.Mapping;

	/// <summary>
	/// the interface defines methods which allow to filter out result entries that are
	/// not desired by a consumer of the MAPI Adapter. Filtering should be done and is facilitaged
	/// before sending entries results back to the client for example to add / remove fields or content, i.e
	/// not sending BIN or EX::ACLTBL... fields (which have shown to be 'problematic' columns in the past).
	/// 
	/// The new CLTMAPIQuerySearch implementation fetches result data in small chunks in up to 3 steps, namely
	/// 1) fetch records via rfc426 / mapi search-URL primary key values in queried index
	/// 2) read fetched records in chunks from server and convert response to CTLMAPI own rfc4511 presentation
	///    of data using CLTMAPIIndexStrategy
	/// 3) optionally add/remove columns or modify data by applying one/several
	///    TryGetColumns / TryGetRows / FindRow / SeekRow search restrictions on the rfc4511 to create a temporary view
	///    of the full records data retrieved in step 2 created in step2
	///    
	/// The 2 methods defined in this project are to be used with step 2 and 3 results. 
	/// </summary>
	internal class CLTMAPIDefaultRecordFilter : ICLTMAPIRecordFilter
    {
		/// <summary>
		/// used for Search query results
		/// </summary>
		public virtual RfcSearchResultEntry[] OnFilterIndexRecords(RfcSearchResultEntry[] unfilteredEntries)
		{
			// The default passes all entries through; subclasses override only the steps they need
			// to filter.
			return unfilteredEntries;
		}
		public virtual RfcSearchResultEntry[] OnFilterSearchRecords(RfcSearchResultEntry[] unfilteredEntries)
		{
			return unfilteredEntries;
		}

		public virtual IVDRecord OnFilterSearchRecord(IVDRecord unfilteredRecord)
		{
			return unfilteredRecord;
		}
    }
}
