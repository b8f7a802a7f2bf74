/*
 * Reads client settings from the shared MasterViewModel configuration and writes window layout
 * back to it. The template flags for pop-out, phone-call and chat behaviour are read again on
 * every access, so a changed configuration shows up with no cached copy. Main and pop-out window
 * sizes come from the roaming app-data section. Saves get a snapshot of that section, set fields
 * on it and commit it asynchronously. Two decision methods combine the flags with a conversation's
 * own state to choose between showing the conversation and showing a toast.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.ViewModel.Classes
{
   public class ClientConfiguration
    {
        /// <summary>
        /// Each of these expression-bodied properties goes through
        /// MasterViewModel.Instance.Configuration.ClientTemplate on every get and holds no value of
        /// its own.
        /// </summary>
        public bool IsConfiguredPopOut => MasterViewModel.Instance.Configuration.ClientTemplate.ConversationsPopOut;

        public bool CommanderBringToFrontOnPhoneCall => MasterViewModel.Instance.Configuration.ClientTemplate.CommanderBringToFrontOnPhoneCall;

        public bool CommanderShowToastOnPhoneCall => MasterViewModel.Instance.Configuration.ClientTemplate.CommanderShowToastOnPhoneCall;

        public ATChatBehaviourEnum ChatBehaviour => MasterViewModel.Instance.Configuration.ClientTemplate.ChatBehaviour;

        public string NotificationSound => MasterViewModel.Instance.Configuration.ClientTemplate.NotificationSound;

        public PrincipalWindowSettings GetPrincipalWindowSettings()
        {
            CCSectionAppDataRoaming ccSectionAppDataRoaming = MasterViewModel.Instance.Configuration.AppDataRoaming;
            // A missing roaming section yields null rather than defaults, so callers must handle
            // null; otherwise all nine window fields are copied into a new
            // PrincipalWindowSettings.
            return ccSectionAppDataRoaming == null
                ? null
                : new PrincipalWindowSettings
                {
                    WindowX = ccSectionAppDataRoaming.WindowX,
                    WindowY = ccSectionAppDataRoaming.WindowY,
                    WindowWidth = ccSectionAppDataRoaming.WindowWidth,
                    WindowHeight = ccSectionAppDataRoaming.WindowHeight,
                    WindowCollapsedNavigation = ccSectionAppDataRoaming.WindowCollapsedNavigation,
                    AlreadyMinimizedToTray = ccSectionAppDataRoaming.AlreadyMinimizedToTray,
                    SelectedSkinColor = ccSectionAppDataRoaming.SelectedSkinColor,
                    SelectedEmojiGroupIndex = ccSectionAppDataRoaming.SelectedEmojiGroupIndex,
                    LastUsedEmojis = ccSectionAppDataRoaming.LastUsedEmojis
                };
        }

        public async Task SavePrincipalWindowSettingsAsync(PrincipalWindowSettings a_settings)
        {
            CCSectionAppDataRoaming appDataRoaming = MasterViewModel.Instance.Configuration.AppDataRoaming;
            var snapshot = appDataRoaming?.GetSnapshot();
            // With no roaming section, or no snapshot, nothing is saved and the task simply
            // completes.
            if (snapshot == null) return;
            snapshot.WindowX = a_settings.WindowX;
            snapshot.WindowY = a_settings.WindowY;
            snapshot.WindowWidth = a_settings.WindowWidth;
            snapshot.WindowHeight = a_settings.WindowHeight;
            snapshot.WindowCollapsedNavigation = a_settings.WindowCollapsedNavigation;
            snapshot.AlreadyMinimizedToTray = a_settings.AlreadyMinimizedToTray;
            snapshot.SelectedSkinColor = a_settings.SelectedSkinColor;
            snapshot.SelectedEmojiGroupIndex = a_settings.SelectedEmojiGroupIndex;
            snapshot.LastUsedEmojis = a_settings.LastUsedEmojis;
            // All changes are set on the snapshot and committed in one call; this save passes
            // false, while SavePopOutWindowSizeAsync uses the default argument.
            await snapshot.CommitChangesAsync(false);
        }

        public Size? GetPopoutWindowSize()
        {
            CCSectionAppDataRoaming appDataRoaming = MasterViewModel.Instance.Configuration.AppDataRoaming;
            // Returns null when the section is absent; otherwise the stored width and height form
            // the Size, e.g. 800 and 600 give Size(800, 600).
            return appDataRoaming == null ? (Size?)null : new Size(appDataRoaming.PopoutWindowWidth, appDataRoaming.PopoutWindowHeight);
        }

        public async Task SavePopOutWindowSizeAsync(double a_width, double a_height)
        {
            CCSectionAppDataRoaming cSectionAppDataRoaming = MasterViewModel.Instance.Configuration.AppDataRoaming;
            CCSectionAppDataRoaming snapshot = cSectionAppDataRoaming?.GetSnapshot();
            if (snapshot == null) return;
            snapshot.PopoutWindowWidth = a_width;
            snapshot.PopoutWindowHeight = a_height;
            await snapshot.CommitChangesAsync();
            // The trace reads the values back from the snapshot after the commit has finished.
            MasterViewModel.Instance.Logger.TRACE("Pop-out window width and height stored [{0}, {1}]", new object[] { snapshot.PopoutWindowWidth, snapshot.PopoutWindowHeight });
        }

        public bool ShowConversationInsteadOfToastOnPhoneCall(XPConversation a_conversation)
        {
            // True only for a speech conversation with bring-to-front on and the toast off; e.g.
            // bring-to-front true with toast true gives false, so the toast is shown.
            return a_conversation.IsSpeechConversation() && CommanderBringToFrontOnPhoneCall && !CommanderShowToastOnPhoneCall;
        }

        /// <summary>
        /// Both the ShowConversation behaviour flag and the conversation's Chat media flag must be set.
        /// </summary>
        public bool ShowConversationInsteadOfToastOnNewChat(XPConversation a_conversation)
        {
            // HasFlag is true when every bit of its argument is set, so any extra behaviour or
            // media bits do not change the result.
            return ChatBehaviour.HasFlag(ATChatBehaviourEnum.ShowConversation) && a_conversation.MediaFlags.HasFlag(XPCMediaFlags.Chat);
        }
   }
}
