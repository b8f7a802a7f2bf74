/*
 * Adds a check that a search request has a non-null SearchFields collection with at least one
 * entry.
 */
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;

namespace CALBEREL.Atlas.VDir.VDSearchService {
    internal static class VDCRequestExtensions {
        public static bool AreSearchFieldsDefined(this VDCRequest a_searchRequest) {
            return a_searchRequest.SearchFields != null && a_searchRequest.SearchFields.Count > 0;
        }
    }
}
