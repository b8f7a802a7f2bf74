using System;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter;
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.Conference.WebMeeting;
using CALBEREL.Atlas.ConferenceLib.Connection;
using CALBEREL.Atlas.ContactList.Wcf;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Journal; 
using CALBEREL.Atlas.PushNotifications.Client.Wcf.Contracts;
using CALBEREL.Atlas.RdpProxy;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Telephony; 
using CALBEREL.Atlas.UMS;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.UserService.Appointment;
using CALBEREL.Atlas.UserService.Reminder;
using CALBEREL.Atlas.UserService.Search;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.DirectorySearchService;
using CALBEREL.Atlas.Visualization.Wcf.Contracts;
 
namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// The service contract of the connector.
    /// This contract should be used by "normal"-like applications.
    /// </summary>    
    [GenerateProxy, ATWcfShieldExceptions]
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.XPhoneContract",
                     SessionMode = SessionMode.Required,
                     CallbackContract = typeof(IXPhoneCallbackContract))]
    public interface IXPhoneContract : IATServiceBaseContract,
        IATVisualResourceExplorerServerContract,
        IATVisualResourceExplorerUserContract,
        ICCConfigManagerContract,
        ICLContactListManagerContract, 
        IIMClientContract, 
        IJournalClientContract,
        IConferenceViewContract,
        IPNManagerClientContract,
        ITelephonyClient,
        ITelephonyRemote,
        ITelephonySimple,
        ITelephonyService,
        IAUPClientContract,
        IAUPUserServiceContract,
        IUserServiceContract, 
        IUSMUserSearchService,
        IVDSearchServiceContract,
        IConferenceContract,
        IUMSVoicemailModelConfig,
        IUMSOutlookClient,
        IWcbSessionManagerContract,
        IRDPProxyContract,
        ICCServiceContract,
        ICCInfoContract,
        IUSMReminderContract,
        ITelephonyUserService,
        IFederationClientContract,
        IUSMAppointmentContract,
        ISMClientContract,
        IATCMeetingClientContract,
        IConversationManagerContract
    {
        /// <summary>
        /// Handles messages that match no other operation.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
    }

    /// <summary>
    /// The callback interface of the service.
    /// </summary> 
    [GenerateProxy, ATWcfShieldExceptions]
    [ServiceContract(Namespace = "http://CALBEREL.XPhone.XPhoneContract")]
    public interface IXPhoneCallbackContract : IATServiceBaseCallbackContract,
        IUserServiceCallbackContract,
        ITelephonyClientCallback,
        ITelephonyServiceCallback,
        IVDSearchServiceCallbackContract,
        IAUPClientCallbackContract,
        IJournalClientCallbackContract,
        IConferenceViewCallbackContract,
        IIMClientCallbackContract,
        ICCConfigManagerCallbackContract,
        ICLContactListManagerCallbackContract,
        IUMSVoicemailModelConfigCallbackContract,
        IRDPProxyCallbackContract,
        ICCServiceCallbackContract,
        ICCInfoCallbackContract,
        IUSMReminderCallbackContract,
        ITelephonyUserServiceCallback,
        IFederationClientCallbackContract,
        IUSMAppointmentCallbackContract,
        ISMClientCallbackContract,
        IATCMeetingClientCallbackContract
    {
        /// <summary>
        /// Handles messages that match no other operation.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
    }
}
