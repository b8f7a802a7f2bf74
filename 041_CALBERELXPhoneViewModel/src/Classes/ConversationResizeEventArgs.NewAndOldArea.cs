/*
 * Event arguments that carry which conversation areas are shown after a resize and which were
 * shown before; both are set once in the constructor and are read-only after that.
 */
using System;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    ///     Event args for conversation resizing
    /// </summary>
    public sealed class ConversationResizeEventArgs : EventArgs
    {
        /// <summary>
        /// Each member is a distinct bit, so areas combine; e.g. MediaControlBar | ChatView is 1 +
        /// 8 = 9, and the six bits fit in a byte.
        /// </summary>
        [Flags]
        public enum ConversationArea : byte
        {
            None            = 0,
            MediaControlBar = 1 << 0,
            ChatBar         = 1 << 1,
            ScreenSharing   = 1 << 2,
            ChatView        = 1 << 3,
            Dashboard       = 1 << 4,
            Refresh         = 1 << 5
        }

        public ConversationResizeEventArgs(ConversationArea a_newArea, ConversationArea a_oldArea)
        {
            NewArea = a_newArea;
            OldArea = a_oldArea;
        }

        public ConversationArea NewArea { get; }

        public ConversationArea OldArea { get; }


        public override string ToString()
        {
            // Because of [Flags], a combined value prints as its names, e.g. "MediaControlBar,
            // ChatView".
            return $"NewArea: {NewArea}, OldArea: {OldArea}";
        }
    }
}
