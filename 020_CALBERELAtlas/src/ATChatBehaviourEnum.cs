/*
 * Declares combinable chat behaviour flags: each named value other than Unknown, which is zero,
 * sets its own bit.
 */
namespace CALBEREL.Atlas
{
    using System;

    /// <summary>
    /// Chat behavior for state
    /// </summary>
    [Flags]
    public enum ATChatBehaviourEnum
    {
        Unknown = 0,

        ShowToast = 1 << 0,

        ShowAndHideToast = 1 << 1,

        ShowConversation = 1 << 2,

        DoNotDisturb = 1 << 3,

        AlwaysBeginNewChat = 1 << 4,

        LoadIfNoActiveChat = 1 << 5
    }
}
