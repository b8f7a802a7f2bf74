using System.Runtime.CompilerServices;

namespace CALBEREL.XPhone.Enums;

/// <summary>
/// Because None is 0, a freshly created or default value reads as unset rather than AllMembers.
/// </summary>
public enum MeetingMemberPermissionType
{
    /// <summary>
    /// Placeholder type for not set types
    /// </summary>
    None,

    /// <summary>
    /// All members
    /// </summary>
    AllMembers,

    /// <summary>
    /// Only internal XPhone-members
    /// </summary>
    OnlyInternalMembers,

    /// <summary>
    /// Only moderator-members
    /// </summary>
    OnlyModeratorMembers
}
