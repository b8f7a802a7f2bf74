using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	// ///////////////////////////////////////////////////////////////////////
	//
	// record filter interface to be implemented by clients providing determined
	// records, ms outlook folders etc. usually allow the edit of conditions
	// which are examined for each record. however, some conditions can not be
	// evaluated locally, requiring changes in query encoding.
	//
	internal interface ICLTMAPIRecordFilter
	{
		// ///////////////////////////////////////////////////////////////////////
		//
		// allows client side filtering of records which are used for
		// index events
		//

		// Summary:
		//     filter record list, the return list contains approved entries
		//
		// Parameters:
		//   unfilteredEntries:
		//     the entries to be checked
		//
		// Returns:
		//     a set of entries to be passed to result set
		RfcSearchResultEntry[] OnFilterIndexRecords(RfcSearchResultEntry[] unfilteredEntries);

		// ///////////////////////////////////////////////////////////////////////
		//
		// allows client side filtering of records which are used for
		// entry search
		//

		// Summary:
		//     filter record list, the return list contains approved entries
		//
		// Parameters:
		//   unfilteredEntries:
		//     the entries to be checked
		//
		// Returns:
		//     a set of entries to be passed to result set
		RfcSearchResultEntry[] OnFilterSearchRecords(RfcSearchResultEntry[] unfilteredEntries);

		// Summary:
		//     filter record, returns the record if it is approved. if the record
		//     must not be returned, ie skipped the result set, null is returned
		//
		// Parameters:
		//   unfilteredRecord:
		//     record to filter.
		// Returns:
		//     null if the record must not be used or the passed record is null,
		//     otherwise the accepted record
		IVDRecord OnFilterSearchRecord(IVDRecord unfilteredRecord);

	} // end of	interface ICLTMAPIRecordFilter
}
