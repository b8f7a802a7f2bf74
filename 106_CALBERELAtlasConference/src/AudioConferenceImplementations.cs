/*
 * Declares a session-bound WCF service contract for creating, reading, updating and deleting
 * conference setups, plus the data-contract enums it and its callers exchange. Nearly every
 * operation is a task-returning call that takes or returns ATTSetupConference objects or looks one
 * up by ATGuid. Each operation's wire name is the interface name joined to the method name with a
 * dot, so renaming a method also renames the operation clients call. The conversation operations
 * are kept in the contract but are marked obsolete, with a message citing client compatibility.
 * ATGuid and ATTSetupConference are registered as known types so the serializer can handle them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Telephony.Conference;
namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// SessionMode.Required makes WCF refuse any endpoint whose binding cannot carry a session, so
    /// every binding configured for this contract must support sessions.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    [ServiceKnownType(typeof(ATGuid))]
    [ServiceKnownType(typeof(ATTSetupConference))]
    [ATContractAttribute(typeof(IConferenceContract), null)]
    [ATWcfShieldExceptions(/*logInners*/ true, /*ShowDetailsToClients*/ true)]
    public interface IConferenceContract
    {
        /// <summary>
        /// The explicit Name is used on the wire; nameof keeps it equal to
        /// "IConferenceContract.SetConferenceAsync" while the method keeps its name, and client and
        /// service must agree on it.
        /// </summary>
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(SetConferenceAsync))]
        System.Threading.Tasks.Task<ATTSetupConference> SetConferenceAsync(ATTSetupConference a_conference);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(UpdateActiveConferenceAsync))]
        System.Threading.Tasks.Task<ATTSetupConference> UpdateActiveConferenceAsync(ATTSetupConference a_conference);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(UpdateActiveConferenceSubjectAsync))]
        System.Threading.Tasks.Task UpdateActiveConferenceSubjectAsync(ATTSetupConference a_conference);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(GetConferenceAsync))]
        System.Threading.Tasks.Task<ATTSetupConference> GetConferenceAsync(ATGuid a_guid);
        /// <summary>
        /// The result pairs the conference with a separate member list, and the two flags travel as
        /// plain booleans in the request.
        /// </summary>
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(TryGetConferenceAsync))]
        System.Threading.Tasks.Task<Tuple<ATTSetupConference, List<ATTSetupConferenceMember>>> TryGetConferenceAsync(ATGuid a_guid, bool a_filterDeleted, bool a_withOrigMembers);
        [Obsolete("GetConferenceAllAsync is deprecated, please don't use it!")]
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(GetConferenceAllAsync))]
        System.Threading.Tasks.Task<List<ATTSetupConference>> GetConferenceAllAsync();
        /// <summary>
        /// Both the argument and the first item of the result are nullable DateTime values, so
        /// either may be absent on the wire.
        /// </summary>
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(GetConferencesForUserAsync))]
        System.Threading.Tasks.Task<Tuple<DateTime?, List<ATTSetupConference>>> GetConferencesForUserAsync(ATGuid a_userGuid, DateTime? a_lastModifiedTime);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(DeleteConferenceAsync))]
        System.Threading.Tasks.Task DeleteConferenceAsync(ATGuid a_guid);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(TryDeleteInactiveConferenceAsync))]
        System.Threading.Tasks.Task TryDeleteInactiveConferenceAsync(ATGuid a_guid);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(SendConferenceMemberEmailAsync))]
        System.Threading.Tasks.Task<ATTSetupConference> SendConferenceMemberEmailAsync(ATTSetupConference a_conference);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(AddMemberToActiveConferenceAsync))]
        System.Threading.Tasks.Task<ATTSetupConference> AddMemberToActiveConferenceAsync(ATTSetupConference a_conference);
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(RemoveMemberFromActiveConferenceAsync))]
        System.Threading.Tasks.Task RemoveMemberFromActiveConferenceAsync(ATTSetupConference a_conference);
        [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(CloseConversationAsync))]
        System.Threading.Tasks.Task<ATCCloseConversationResult> CloseConversationAsync(ATCConversationId a_conversationId, ATUri a_closingMember, bool a_predictResultOnly, bool a_forceClose);
        [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(ShowConversationAsync))]
        System.Threading.Tasks.Task<bool> ShowConversationAsync(ATCConversationId a_conversationId, ATUri a_showingMember);
        [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(SetConversationMemberRoleAsync))]
        System.Threading.Tasks.Task SetConversationMemberRoleAsync(ATCConversationId a_conversationId, ATUri a_member, ATCConversationMemberRole a_newRole);
        [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(RemoveConversationMemberAsync))]
        System.Threading.Tasks.Task RemoveConversationMemberAsync(ATCConversationId a_conversationId, ATUri a_removingMember,
            ATUri a_removedMember, ATGuid? a_removedMemberCallGuid);
        /// <summary>
        /// This is the only synchronous operation, and its name has no Async suffix, so its wire
        /// name is "IConferenceContract.GetConversationCaps".
        /// </summary>
        [Obsolete("Für V9 Client Kompatibilität noch stillgelegt vorhanden.")]
        [OperationContract(Name = nameof(IConferenceContract) + "." + nameof(GetConversationCaps))]
        ATCConversationCaps GetConversationCaps(ATClientVersionInfo a_clientVersion);
    }
    /// <summary>
    /// Each member carries EnumMember and an explicit number, so the serialized names and values
    /// stay fixed when members are reordered; renaming a member changes what is sent.
    /// </summary>
    [DataContract]
    public enum ATCConversationMemberRole
    {
        [EnumMember]
        Member = 0,
        [EnumMember]
        Moderator = 1,
        [EnumMember]
        Organizer = 2,
    }
    /// <summary>
    /// The numbers run from -3 to 3, and default(ATCCloseConversationResult) is UnknownError
    /// because that member is 0.
    /// </summary>
    [DataContract]
    public enum ATCCloseConversationResult
    {
        [EnumMember]
        MemberNotFound = -3,
        [EnumMember]
        ConversationNotFound = -2,
        [EnumMember]
        AccessDenied = -1,
        [EnumMember]
        UnknownError = 0,
        [EnumMember]
        Canceled = 1,
        [EnumMember]
        Closed = 2,
        [EnumMember]
        Collapsed = 3,
    }
    /// <summary>
    /// Unknown is 0, so an unset ATCMediaType value reads as Unknown.
    /// </summary>
    [DataContract]
    public enum ATCMediaType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Conversation = 1,
        [EnumMember]
        Chat = 2,
        [EnumMember]
        CTI = 3,
        [EnumMember]
        Conference = 4,
        [EnumMember]
        Video = 5,
        [EnumMember]
        DesktopSharing = 6,
    }
    /// <summary>
    /// Here Unknown is 4 and GetAll is 0, so an unset value of this enum reads as GetAll, not
    /// Unknown.
    /// </summary>
    [DataContract]
    public enum ConferenceEntriesResultActions
    {
        [EnumMember]
        GetAll = 0,
        [EnumMember]
        Add = 1,
        [EnumMember]
        Delete = 2,
        [EnumMember]
        Change = 3,
        [EnumMember]
        Unknown = 4
    }
}
