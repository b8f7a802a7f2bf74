/*
 * Declares the contract for querying directory endpoints by name: synchronous queries returning a
 * table or a record list, asynchronous searches that report through callbacks, adapter discovery,
 * and an activity check. The int results of the query methods are status codes whose meanings are
 * not defined here.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections;
using CALBEREL.Atlas.Query;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Signature for a finished-query callback: the query key identifies which search ended,
    /// alongside its error code and the records collected.
    /// </summary>
    public delegate void VDQueryFinishedDelegate(ATGuid a_queryKey, int a_searchError, List<VDRecord> a_searchResults);

    public interface IVDEndpointXPS
    {
        int SyncQuery(string a_endpointName, ATQuery a_query, out System.Data.DataTable a_table);
        int SyncQuery(string a_endpointName, ATQuery a_query, out List<VDRecord> a_results);

        int QueryForAsynchronousSearch(string a_endpointName, ATGuid a_queryKey, ATQuery a_query, VDServices.VDContactsFoundDelegate a_callbackContactsFound, VDServices.VDSearchFinishedDelegate a_callbackSearchFinished);

        ArrayList GetAvailableAdapterNames(string a_endpointName, ATQuery a_query);
        List<IVDCAdapter> GetAvailableAdapters(string a_endpointName, CALBEREL.Atlas.Query.ATQuery a_query);
        IVDCAdapter GetAdapter(string a_endpointName, ATQuery a_query, string a_adapterDN);
        SortedList<string, Tuple<string, string>> GetAvailableAdapterInfos(string a_endpointName, ATQuery a_query);
        bool TryIsActive(string a_endpointName, out bool a_isActive);
    }
}
