/*
 * Declares four enums: three [Flags] sets whose non-zero members are distinct powers of two, so
 * they combine with bitwise OR and are tested with AND, and one plain three-valued AUPActionType.
 * AUPAccessRights uses bits 0 through 14, and MaskAll sets all 32 bits of the uint.
 */
using System;

namespace CALBEREL.Atlas.UserPresence
{
    [Flags]
    public enum AUPAccessRights : uint
    {
        Empty = (uint)0,
        Owner = (uint)1,
        ReadAppointment = (uint)2,
        WriteAppointment = (uint) 4,
        DeleteAppointment = (uint) 8,
        ReadAppointmentPattern = (uint) 16,
        WriteAppointmentPattern = (uint) 32,
        DeleteAppointmentPattern = (uint) 64,
        /// <summary>
        /// The user may synchronise with the groupware (calendar and contacts).
        /// </summary>
        ContactListSync = (uint) 128,
        SetCompanyStatusText = (uint) 256,
        SetTeamStatusText = (uint) 512,
        SetCallForwarding = (uint) 1024,
        SetAgentState = (uint) 2048,
        SetConference = (uint) 4096,
        ShowPicture = (uint) 8192,
        ShowLocation = (uint) 16384,
        MaskAll = (uint)4294967295,
    }

    public enum AUPActionType : int
    {
        NoChange = 0,
        Set = 1,
        Reset = 2
    }

    [Flags]
    public enum AUPAddAppointmentFlags : uint
    {
        /// <summary>
        /// Default is zero, taken from AUPAccessRights.Empty, so it means that no deletion or
        /// disabling flag is set.
        /// </summary>
        Default = (uint)AUPAccessRights.Empty,
        DeleteCurrentInternal = (uint)1,
        DeleteCurrentExternal = (uint)2,
        DisableCurrentExternal = (uint)4,
        DeleteCurrentAwayWhenInactive = (uint)8,
    }

    [Flags]
    public enum AUPAgentFlags : int
    {
        Empty = 0,
        LoginWithAgentID = 1,
        LoginWithAgentPIN = 2,
    }
}
