namespace CALBEREL.Atlas.Journal
{
    using System;

    /// <summary>
    /// Describes the roles of a specific members
    /// </summary>
    [Flags]
    public enum JournalMemberRoles
    {
        /// <summary>
        /// These are flags, so combine them with bitwise OR. Default means no role, and a test with
        /// HasFlag(Default) is always true.
        /// </summary>
        Default = 0x00,

        Organizer = 0x01,

        Moderator = 0x02,

        Creator = 0x04,
    }
}
