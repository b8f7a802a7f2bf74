/*
 * Defines the session-bound service contract a meeting client calls on the server, and the
 * callback the server uses to push change notices. A client begins with Start, reads and writes
 * meetings, members, rooms and appointments through the task-returning operations, and ends with
 * Stop. Every operation has an explicit wire name prefixed by its interface name, so renaming a C#
 * method does not change the name on the wire.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    /// <summary>
    /// Meeting operations of a client at the meeting server. The server pushes each change through
    /// IATCMeetingClientCallbackContract.OnMeetingDataChanged; the client then reads what it needs
    /// with GetMeetingDataAsync.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IATCMeetingClientCallbackContract))]
    [ATContract(typeof(IATCMeetingClientContract), CallbackContract = typeof(IATCMeetingClientCallbackContract))]
    [ATWcfShieldExceptions()]
    public interface IATCMeetingClientContract
    {
        /// <summary>
        /// Starts the client; returns its instance id. The first change notice asks for all meetings.
        /// </summary>
        [OperationContract(Name = "IATCMeetingClientContract.Start")]
        long Start(string clientInstanceName);

        [OperationContract(Name = "IATCMeetingClientContract.Stop")]
        void Stop();

        [OperationContract(Name = "IATCMeetingClientContract.GetMeetingDataAsync")]
        Task<ATCMeetingDataResultDto> GetMeetingDataAsync(ATCMeetingDataChangeDto request, ATCMeetingOptionsDto options);

        /// <summary>
        /// Most write operations name the caller by an optional member id of the meeting;
        /// CreateMeetingAsync instead takes a user id.
        /// </summary>
        [OperationContract(Name = "IATCMeetingClientContract.SetMeetingDataAsync")]
        Task<ATCMeetingDataResultDto> SetMeetingDataAsync(ATCMeetingContainerDto container, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options);

        /// <summary>
        /// Operations that take options as an array default it to null, and an option can apply to
        /// a room or to a member; GetMeetingDataAsync, SetMeetingDataAsync, RemoveMeetingAsync and
        /// GetMeetingSettingsTemplatesAsync take a single options object instead.
        /// </summary>
        [OperationContract(Name = "IATCMeetingClientContract.SetMemberDataAsync")]
        Task<ATCMeetingDataResultDto> SetMemberDataAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        [OperationContract(Name = "IATCMeetingClientContract.CreateMeetingAsync")]
        Task<ATCMeetingDataResultDto> CreateMeetingAsync(ATCMeetingContainerDto container, ATCMeetingMemberDto[] members, ATUri calledFromUserId, ATCMeetingOptionsDto[] options = null);

        [OperationContract(Name = "IATCMeetingClientContract.RemoveMeetingAsync")]
        Task<ATCMeetingDataResultDto> RemoveMeetingAsync(ATGuid meetingId, ATGuid? calledFromMemberId, ATCMeetingOptionsDto options);

        [OperationContract(Name = "IATCMeetingClientContract.AddMembersAsync")]
        Task<ATCMeetingDataResultDto> AddMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        [OperationContract(Name = "IATCMeetingClientContract.ReplaceMembersAsync")]
        Task<ATCMeetingDataResultDto> ReplaceMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid[] appointmentIds, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        /// <summary>
        /// Takes only the ids of the members and rooms to remove, not their data.
        /// </summary>
        [OperationContract(Name = "IATCMeetingClientContract.RemoveMembersAsync")]
        Task<ATCMeetingDataResultDto> RemoveMembersAsync(ATGuid meetingId, ATGuid[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        /// <summary>
        /// Adds or updates and removes appointments in one call.
        /// </summary>
        [OperationContract(Name = "IATCMeetingClientContract.SetAppointmentsAsync")]
        Task<ATCMeetingDataResultDto> SetAppointmentsAsync(ATGuid meetingId, ATCMeetingAppointmentDto[] appointmentsAddOrUpdate, ATGuid[] appointmentsRemove, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        [OperationContract(Name = "IATCMeetingClientContract.SetRoomDataAsync")]
        Task<ATCMeetingDataResultDto> SetRoomDataAsync(ATGuid meetingId, ATCMeetingRoomDto[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        [OperationContract(Name = "IATCMeetingClientContract.SetRoomMemberDataAsync")]
        Task<ATCMeetingDataResultDto> SetRoomMemberDataAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid[] rooms, ATGuid? calledFromMemberId, ATCMeetingOptionsDto[] options = null);

        /// <summary>
        /// Element names of the returned tuples exist only at compile time; on the wire a
        /// ValueTuple is carried by its fields Item1 and Item2.
        /// </summary>
        [OperationContract(Name = "IATCMeetingClientContract.GetMeetingSettingsTemplatesAsync")]
        Task<(ATCMeetingSettingsTemplate[] Templates, bool IsHostedModeActive)> GetMeetingSettingsTemplatesAsync(ATUri calledFromUserId, ATCMeetingOptionsDto options);

        [OperationContract(Name = "IATCMeetingClientContract.ResolveMembersAsync")]
        Task<(ATUri UserId, ATCMeetingMemberDto Member)[]> ResolveMembersAsync(ATGuid meetingId, ATCMeetingMemberDto[] members, ATGuid? calledFromMemberId);
    }

    /// <summary>
    /// Change notices of the meeting server to a client.
    /// </summary>
    [ServiceContract]
    [ATContract(typeof(IATCMeetingClientContract), IsCallback = true)]
    [ATWcfShieldExceptions()]
    public interface IATCMeetingClientCallbackContract
    {
        /// <summary>
        /// One-way: the server sends the notice without waiting for the client to handle it, so the
        /// client returns no result and reports no failure back through this call.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "IATCMeetingClientCallbackContract.OnMeetingDataChanged")]
        void OnMeetingDataChanged(ATCMeetingDataChangeDto change);
    }
}
