namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
	using CALBEREL.Atlas.VDir.Mapping;

	/// <summary>
	/// CLTMAPIRecordFilterRemoveDistList : remove all IPM.DistList records/ entries from a result list
	/// </summary>
	internal class CLTMAPIRecordFilterRemoveDistList : ICLTMAPIRecordFilter
	{
		// property tag of the message class column (PR_MESSAGE_CLASS)
		private const uint PropTagMessageClass = 0x001A001E;

		/// <summary>
			/// used for Search query results
		/// </summary>
		public RfcSearchResultEntry[] OnFilterIndexRecords(RfcSearchResultEntry[] unfilteredEntries)
		{
			return removeDistListRecords(unfilteredEntries);
		}
		public RfcSearchResultEntry[] OnFilterSearchRecords(RfcSearchResultEntry[] unfilteredEntries)
		{
			return removeDistListRecords(unfilteredEntries);
		}

		public IVDRecord OnFilterSearchRecord(IVDRecord unfilteredRecord)
		{
			return removeDistListRecord(unfilteredRecord);
		}

		private RfcSearchResultEntry[] removeDistListRecords(RfcSearchResultEntry[] unfilteredEntries)
		{
			// A null array is passed through as null, and an empty array is returned unchanged
			// rather than copied.
			if (null == unfilteredEntries)
			{ return null; }

			int nNumberOfEntries = unfilteredEntries.Count();
			if (nNumberOfEntries < 1)
			{ return unfilteredEntries; }	// no results, no filter, return immediately

			List<RfcSearchResultEntry> filteredList = new List<RfcSearchResultEntry>();

			for (int i = 0; i < nNumberOfEntries; i++)
			{
				RfcSearchResultEntry entry = unfilteredEntries[i];
				// Null elements are dropped from the filtered result, not kept.
				if (null == entry)
				{ continue; }

				RfcSearchResultEntry nentry = this.removeDistListRecord(entry);
				if (null == nentry)
				{ continue; }

				filteredList.Add(nentry);
			}

			return filteredList.ToArray();
		}

		private RfcSearchResultEntry removeDistListRecord(RfcSearchResultEntry entry)
		{
			if (null == entry)
			{ return null; }

			// get column value for message class
			IVDValue objectType = null;

			// the record does not have a message class column
			if (!entry.TryGetValue(PropTagMessageClass, out objectType))
			{
				return entry;
			}

			// the message class is a distributionlist
			if (isDistListValue(objectType))
			{
				return null;
			}

			return entry;
		}

		private IVDRecord removeDistListRecord(IVDRecord entry)
		{
			if (null == entry)
			{ return null; }

			// get column value for message class
			IVDValue objectType = null;

			// the record does not have a message class column
			if (!entry.TryGetValue(PropTagMessageClass, out objectType))
			{
				return entry;
			}

			// the message class is a distributionlist
			if (isDistListValue(objectType))
			{
				return null;
			}

			return entry;
		}

		private bool isDistListValue(IVDValue val)
		{
			if (null == val)
			{ return false; }

			// be sure value has some content
			if (val.ValueCount < 1)
			{
				return false;
			}

			string entry = val.GetRawValue(0) as string;
			if (null == entry)
			{ return false; }

			// string has to fit the pattern exactly
			// --> string length
			// --> first and last chars
			// --> search term matches entry
			if (SearchTermLength != entry.Length)
			{ return false; }

			if (FirstSearchChar != entry[0])
			{ return false; }

			if (LastSearchChar != entry[this.LastSearchCharIndex])
			{ return false; }

			if (0 == string.Compare(SearchTerm, entry, true))
			{ return true; }

			return false;
		}

		public const string SearchTerm = "IPM.DistList";
		public const char FirstSearchChar = 'I';
		public const char LastSearchChar = 't';
		public readonly int SearchTermLength = SearchTerm.Length;
		public readonly int LastSearchCharIndex = SearchTerm.Length - 1;
	}
}
