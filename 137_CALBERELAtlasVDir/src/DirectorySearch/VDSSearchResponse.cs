/*
 * Extends the general search response with the request id it answers, so results from concurrent
 * searches can be told apart. It also declares the contact and adapter types for data-contract
 * serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.Atlas.VDir.DirectorySearch
{
  [DataContract]
  [KnownType(typeof(VDCContact))]
  [KnownType(typeof(VDSAdapterInfo))]
  public class VDSSearchResponse : VDCSearchResponse
  {
    public const string ResponseKey = "VDSSearchResponseState";
    public const string ResponseProviderMessages = "ResponseProviderMessages";

    [DataMember]
    public ATGuid RequestId { get; private set; }

    public VDSSearchResponse(ATGuid a_requestId, VDCSearchState a_state, IReadOnlyList<VDCContact> a_data = null, object a_messageClass = null, string a_message = null) : base(a_state, a_data, a_messageClass, a_message)
    {
      RequestId = a_requestId;
    }

    /// <summary>
    /// This overload takes messages grouped per provider and per adapter, not a single message
    /// text.
    /// </summary>
    public VDSSearchResponse(ATGuid a_requestId, VDCSearchState a_state, IReadOnlyList<VDCContact> a_data, IReadOnlyDictionary<VDCProvider, IReadOnlyList<string>> a_providerMessages, IReadOnlyDictionary<IVDCAdapter, IReadOnlyList<string>> a_adapterMessages) : base(a_state, a_data, a_providerMessages, a_adapterMessages)
    {
      RequestId = a_requestId;
    }
  }
}
