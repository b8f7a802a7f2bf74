/*
 * Lists the satellite state machine's states. Explicit values are grouped by tens: assignment 1–3,
 * connection and update steps 10–14, running 20, removal and disconnect 30–33, and error 40.
 */
namespace CALBEREL.Atlas.Satellite.StateMachine
{
    using System.Runtime.Serialization;

    /// <summary>
    /// As a data contract enum, only members marked EnumMember are serialized, and they travel by
    /// name, so renaming a member changes the wire format.
    /// </summary>
    [DataContract]
    public enum States
    {
        /// <summary>
        /// Zero is the default, so a States value that was never assigned reads as Unknown.
        /// </summary>
        [EnumMember]
        Unknown = 0,

        [EnumMember]
        Unassigned = 1,
        [EnumMember]
        Assigning = 2,
        [EnumMember]
        Assigned = 3,


        [EnumMember]
        WaitingForConnect = 10,
        [EnumMember]
        UpdatingSatelliteBridge = 11,
        [EnumMember]
        WaitForRunningComponents = 12,
        [EnumMember]
        UpdatingComponents = 13,
        [EnumMember]
        UpdatingFirewallConfiguration = 14,

        [EnumMember]
        Running = 20,

        [EnumMember]
        TryRemovingComponents = 30,
        [EnumMember]
        TryStoppingComponents = 31,
        [EnumMember]
        TryUnassigning = 32,
        [EnumMember]
        Disconnecting = 33,

        [EnumMember]
        Error = 40,
    }
}
