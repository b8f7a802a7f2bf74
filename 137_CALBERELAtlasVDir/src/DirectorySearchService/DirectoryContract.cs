/*
 * Defines a duplex WCF search service. A client sets the configuration, fetches the adapters and
 * starts a search by one value, by several values or by free text, passing its own request id.
 * Results come back through one-way FoundContacts callbacks that carry a request id, and
 * CancelAsync takes that same id. The service contract requires a session, which its callback
 * contract depends on.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearch;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.VDir.DirectorySearchService
{
    [ServiceContract]
    [ATContract(typeof(IVDSearchServiceContract), IsCallback = true)]
    [ATWcfShieldExceptions(true, true)]
    [ServiceKnownType(typeof(VDCProvider))]
    [ServiceKnownType(typeof(VDCCategory))]
    [ServiceKnownType(typeof(ATGuid))]
    public interface IVDSearchServiceCallbackContract
    {
        /// <summary>
        /// The call is one-way, so the service sends results without waiting for the client to
        /// process them, and no reply or fault comes back from the client.
        /// </summary>
        [OperationContract (IsOneWay = true, Name = "IVDSearchServiceContract.FoundContacts")]
        [ATDynamicCallbackInvokerOperationBehavior(SyncContextName = "VDirSearchServiceCallbackContract")]
        void FoundContacts(ATGuid requestId, List<Tuple<Dictionary<string, object>, Dictionary<string, object>, ATGuid, int>> contacts);
    }

    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IVDSearchServiceCallbackContract))]
    [ATWcfShieldExceptions(true, true)]
    [ATContract(typeof(IVDSearchServiceContract), CallbackContract = typeof(IVDSearchServiceCallbackContract))]
    [ServiceKnownType(typeof(VDSAdapterInfo))]
    [ServiceKnownType(typeof(VDCContact))]
    [ServiceKnownType(typeof(VDSSearchResponse))]
    [ServiceKnownType(typeof(ATOperationResult))]
    public interface IVDSearchServiceContract
    {
        [OperationContract(Name = "IVDSearchServiceContract.SetConfigurationAsync")]
        Task<ATOperationResult> SetConfigurationAsync(VDCConfig config);
        /// <summary>
        /// Operation names are the wire identifiers. Renaming a method leaves them unchanged, but
        /// editing a Name string breaks callers that still use the old one.
        /// </summary>
        [OperationContract(Name = "IVDSearchServiceContract.AdaptersAsnyc")]
        Task<List<IVDCAdapter>> AdaptersAsync();
        [OperationContract(Name = "IVDSearchServiceContract.SearchAsync")]
        Task BeginSearchAsync(ATUri a_searchValue, CALBEREL.Atlas.VDir.Contacts.VDCRequest a_request,
            ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch);
        [OperationContract(Name = "IVDSearchServiceContract.SearchAsync2")]
        Task BeginSearchAsync2(ATUri[] a_searchValue, VDCRequest a_request,
            ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch);
        [OperationContract(Name = "IVDSearchServiceContract.SearchFulltextAsync")]
        Task BeginSearchFulltextAsync(String a_text, VDCRequest a_request,
            ATGuid a_requestId, VDCCategory? a_category, List<IVDCAdapter> a_adaptersToSearch);

        [OperationContract(Name = "IVDSearchServiceContract.Cancel")]
        Task CancelAsync(ATGuid requestId);
    }

}
