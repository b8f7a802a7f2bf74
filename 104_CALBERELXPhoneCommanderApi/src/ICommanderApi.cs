/*
 * Defines the WCF contract that an API user calls on the running client: calls, contact searches,
 * UI automation, e-mail, the action dialog, conversations and state queries. It also covers
 * contact observers. An observer is created, then used under its id with
 * SearchForContactObserverAsync, InitContactObserver and RemoveFromContactObserver, and finally
 * released. ContactsChanged on the callback reports under that same id.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Commander.Api
{
    /// <summary>
    /// Contract of the local Commander API, served by the running client on
    /// CommanderApiChannel.WCFNamedPipeAddress (one session per channel). Overloads carry their
    /// own operation names. The UIAutomation input travels as object, so its kinds are known types.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICommanderApiCallback))]
    [ServiceKnownType(typeof(ATUri))]
    [ServiceKnownType(typeof(ATUri[]))]
    [ServiceKnownType(typeof(Tuple<string, ATUri[]>))]
    public interface ICommanderApi
    {
        [OperationContract]
        Task MakeCallAsync(string a_number);

        /// <summary>
        /// The six search operations share two method names, and WCF needs a unique name per
        /// operation, hence the explicit Name values. The first three filter by adapter ids and the
        /// last three by a category.
        /// </summary>
        [OperationContract(Name = "SearchUri")]
        Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null);

        [OperationContract(Name = "SearchUris")]
        Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null);

        [OperationContract(Name = "SearchFulltext")]
        Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request = null, List<ATGuid> a_adapters = null, CancellationToken? a_cancellationToken = null);

        [OperationContract(Name = "SearchUriInCategory")]
        Task<VDCSearchResponse> SearchAsync(ATUri a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null);

        [OperationContract(Name = "SearchUrisInCategory")]
        Task<VDCSearchResponse> SearchAsync(ATUri[] a_searchValue, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null);

        [OperationContract(Name = "SearchFulltextInCategory")]
        Task<VDCSearchResponse> SearchFulltextAsync(string a_text, VDCRequest a_request, VDCCategory a_category, CancellationToken? a_cancellationToken = null);

        /// <summary>
        /// a_input is typed as object, so it can only carry primitive types or the types named in
        /// ServiceKnownType: ATUri, ATUri[], or a Tuple of string and ATUri[].
        /// </summary>
        [OperationContract]
        Task UIAutomationAsync(CommanderUIElements a_element, object a_input);

        [OperationContract]
        Task SendEmailAsync(CommanderEMailData a_sendEmailData);

        /// <summary>
        /// a_hWndParent is a window handle, so it only has meaning for a client on the same desktop
        /// session.
        /// </summary>
        [OperationContract]
        Task<Tuple<VDCContact, string>> ShowActionDlgAsync(string a_displayText, CommanderActionDialogMode a_enMode, IntPtr a_hWndParent);

        [OperationContract(Name = "CreateContactObserver")]
        Task<CommanderContactObserverId> CreateContactObserverAsync(VDCRequest a_request = null, List<ATGuid> a_adapters = null);

        [OperationContract(Name = "CreateContactObserverInCategory")]
        Task<CommanderContactObserverId> CreateContactObserverAsync(VDCRequest a_request, VDCCategory a_category);

        /// <summary>
        /// One-way: the caller gets no reply and sees no fault from the client for this call. The
        /// same holds for InitContactObserver and RemoveFromContactObserver.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReleaseContactObserver(CommanderContactObserverId a_id);

        [OperationContract]
        Task<Tuple<VDCContact, CommanderContactObserverFlags>> SearchForContactObserverAsync(CommanderContactObserverId a_id, ATUri a_searchValue, CancellationToken? a_cancellationToken = null);

        [OperationContract(IsOneWay = true)]
        void InitContactObserver(CommanderContactObserverId a_id, string a_distinguishedName);

        [OperationContract(IsOneWay = true)]
        void RemoveFromContactObserver(CommanderContactObserverId a_id, string a_distinguishedName);

        [OperationContract]
        Task<bool> StartIMSessionAsync(IEnumerable<ATUri> a_members);

        [OperationContract]
        Task<bool> NewConversationAsync(IEnumerable<ATUri> a_members, CommanderApiConversationFlags a_flags = CommanderApiConversationFlags.None);

        [OperationContract]
        Task<CommanderFeatureFlags> GetFeatureFlagsAsync();

        /// <summary>
        /// The result combines CommanderApiClientStateFlags bits, so test single bits with HasFlag
        /// or a mask rather than with equality.
        /// </summary>
        [OperationContract]
        Task<CommanderApiClientStateFlags> GetClientStateAsync();
    }

    /// <summary>
    /// Notifications from the client to each connected session. They are one-way, because the
    /// client also sends them outside of a request (shutdown, configuration changes).
    /// </summary>
    public interface ICommanderApiCallback
    {
        /// <summary>
        /// Carries the observer id, so a session with several observers can route the contact list
        /// to the right one.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContactsChanged(CommanderContactObserverId a_id, List<VDCContact> a_contacts);

        [OperationContract(IsOneWay = true)]
        void Shutdown();

        /// <summary>
        /// ClientConfigIntegration is the only value. When it arrives, call GetFeatureFlagsAsync
        /// again to read the possibly changed feature flags.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PropertiesChanged(CommanderApiProperties a_properties);
    }
}
