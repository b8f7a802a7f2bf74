/*
 * Carries a layout change of a conversation view as two flag sets: the areas that gained space and
 * the areas that lost it.
 */
using System;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class ConversationResizeEventArgs : EventArgs
    {
        /// <summary>
        /// Each area is its own power of two, so several can be OR-ed into one value; None (0)
        /// means no area.
        /// </summary>
        [Flags]
        public enum ConversationArea
        {
            None = 0,
            Dashboard = 1,
            ChatView = 2,
            ChatBar = 4,
            MediaControlBar = 8,
            AssistedTelephony = 16,
            Invitations = 32,
            ScreenSharing = 64,
            Members = 128,
        }

        public ConversationArea AddedSpaces { get; }
        public ConversationArea RemovedSpaces { get; }

        public ConversationResizeEventArgs(ConversationArea a_addedSpaces, ConversationArea a_removedSpaces)
        {
            AddedSpaces = a_addedSpaces;
            RemovedSpaces = a_removedSpaces;
        }
    }
}
