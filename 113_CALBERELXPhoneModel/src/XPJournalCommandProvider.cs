/*
 * Supplies the journal's toolbar commands for journal entries, lists of entries and meeting
 * entries. A static table tells callers which command IDs each context type supports; the matching
 * AddCommand overload then adds the command object built in the constructor for that ID. Each
 * command's action calls XPComponentJournal, except opening a meeting, which goes through the
 * conversation manager. One shared connection flag gates all commands: SetConnectionEnabledState
 * changes it and asks every command to refresh its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Commands on journal entries (remove, read state, search the contact again, call
    /// notification) and on meetings of the journal (open). The server connection enables them.
    /// </summary>
    internal class XPJournalCommandProvider : IXPCommandProvider<XPJournalEntry>, IXPCommandProvider<List<XPJournalEntry>>,
        IXPCommandProvider<XPMeetingEntry>, IXPCommandProvider<XPAppointmentEntry>, IXPCommandProvider<XPMeetingGroup>
    {
        /// <summary>
        /// Returned for context types missing from the table, so callers never get null.
        /// </summary>
        private static readonly IReadOnlyList<ATCommandId> s_noCommands = new List<ATCommandId>().AsReadOnly();

        /// <summary>
        /// XPAppointmentEntry and XPMeetingGroup have no row, so they get the empty list, matching
        /// their empty AddCommand overloads.
        /// </summary>
        private static readonly Dictionary<Type, IReadOnlyList<ATCommandId>> s_commandIds = new Dictionary<Type, IReadOnlyList<ATCommandId>>
        {
            { typeof(XPJournalEntry), new[] { ATCommandId.JournalRemoveEntry, ATCommandId.JournalSetReadOrUnread, ATCommandId.JournalSearchAgain, ATCommandId.JournalCallNotification } },
            { typeof(List<XPJournalEntry>), new[] { ATCommandId.JournalRemoveEntryMultiselect, ATCommandId.JournalSetReadMultiselect, ATCommandId.JournalSetUnReadMultiselect } },
            { typeof(XPMeetingEntry), new[] { ATCommandId.JournalOpenActiveMeeting, ATCommandId.JournalOpenScheduledMeeting, ATCommandId.JournalOpenPastMeetingOrConference } },
        };

        private readonly XPComponentJournal m_component;
        /// <summary>
        /// The commands notified when the connection flag changes; it lists all eight commands.
        /// </summary>
        private readonly List<ATCommand> m_allConnectionDependentCommands;
        /// <summary>
        /// Starts false, so every command is disabled until SetConnectionEnabledState(true) is
        /// called.
        /// </summary>
        private bool m_connectionForCommandsAvailable;

        private readonly ATCommand<XPJournalEntry> m_cmdRemoveEntry;
        private readonly ATCommand<XPJournalEntry> m_cmdSetReadOrUnread;
        private readonly ATCommand<XPJournalEntry> m_cmdSearchAgain;
        private readonly ATCommand<XPJournalEntry> m_cmdCallNotification;
        private readonly ATCommand<List<XPJournalEntry>> m_cmdRemoveEntryMultiselect;
        private readonly ATCommand<List<XPJournalEntry>> m_cmdSetReadMultiselect;
        private readonly ATCommand<List<XPJournalEntry>> m_cmdSetUnreadMultiselect;
        private readonly ATCommand<XPMeetingEntry> m_cmdOpenMeeting;

        internal XPJournalCommandProvider(XPComponentJournal a_component)
        {
            m_component = a_component ?? throw new ArgumentNullException(nameof(a_component));

            // Every command shares CanExecuteDependsOnConnectionState, plus a second predicate on
            // its own context; for single entries that predicate only requires a non-null entry.
            m_cmdRemoveEntry = new ATCommand<XPJournalEntry>(ATCommandId.JournalRemoveEntry,
                (e, cd) => m_component.RemoveEntryAsync(e), CanExecuteDependsOnConnectionState, (e, cd) => e != null, null,
                (e, cd) => ResX.Ids_Journal_DeleteEntryObj, (e, cd) => ResX.Ids_Journal_DeleteEntryTTObj);
            // Inverts the current state: a read entry is set unread, and label and tooltip follow
            // the same test.
            m_cmdSetReadOrUnread = new ATCommand<XPJournalEntry>(ATCommandId.JournalSetReadOrUnread,
                (e, cd) => m_component.SetEntriesReadStateAsync(e, !e.IsRead), CanExecuteDependsOnConnectionState, (e, cd) => e != null, null,
                (e, cd) => e != null && e.IsRead ? ResX.Ids_Journal_SetToUnreadObj : ResX.Ids_Journal_SetToReadObj,
                (e, cd) => e != null && e.IsRead ? ResX.Ids_Journal_SetToUnreadTTObj : ResX.Ids_Journal_SetToReadTTObj);
            // The label string also serves as the tooltip.
            m_cmdSearchAgain = new ATCommand<XPJournalEntry>(ATCommandId.JournalSearchAgain,
                (e, cd) => m_component.SearchAgain(e), CanExecuteDependsOnConnectionState, (e, cd) => e != null, null,
                (e, cd) => ResX.Ids_Journal_SearchAgainObj, (e, cd) => ResX.Ids_Journal_SearchAgainObj);
            m_cmdCallNotification = new ATCommand<XPJournalEntry>(ATCommandId.JournalCallNotification,
                (e, cd) => m_component.CreateCallNotificationAsync(e), CanExecuteDependsOnConnectionState, (e, cd) => e != null, null,
                (e, cd) => ResX.Ids_Journal_CallNotificationObj, (e, cd) => ResX.Ids_Journal_CallNotificationTTObj);

            // An empty or null list fails the context predicate.
            m_cmdRemoveEntryMultiselect = new ATCommand<List<XPJournalEntry>>(ATCommandId.JournalRemoveEntryMultiselect,
                (l, cd) => m_component.RemoveEntryAsync(l), CanExecuteDependsOnConnectionState, (l, cd) => l != null && l.Count > 0, null,
                (l, cd) => ResX.Ids_Journal_DeleteEntryMultiselectCmdTextObj, (l, cd) => ResX.Ids_Journal_DeleteEntryMultiselectTTObj);
            // Needs at least one unread entry; with three entries, one unread, both this and the
            // set-unread command pass when any of the others is read.
            m_cmdSetReadMultiselect = new ATCommand<List<XPJournalEntry>>(ATCommandId.JournalSetReadMultiselect,
                (l, cd) => m_component.SetEntriesReadStateAsync(l, true), CanExecuteDependsOnConnectionState, (l, cd) => l != null && l.Any(e => !e.IsRead), null,
                (l, cd) => ResX.Ids_Journal_SetToReadObj, (l, cd) => ResX.Ids_Journal_SetToReadTTObj);
            // Needs at least one read entry.
            m_cmdSetUnreadMultiselect = new ATCommand<List<XPJournalEntry>>(ATCommandId.JournalSetUnReadMultiselect,
                (l, cd) => m_component.SetEntriesReadStateAsync(l, false), CanExecuteDependsOnConnectionState, (l, cd) => l != null && l.Any(e => e.IsRead), null,
                (l, cd) => ResX.Ids_Journal_SetToUnreadObj, (l, cd) => ResX.Ids_Journal_SetToUnreadTTObj);

            // One command object serves all three meeting IDs; its label follows the meeting's
            // group, with the active-meeting text for any other group or a null meeting.
            m_cmdOpenMeeting = new ATCommand<XPMeetingEntry>(ATCommandId.JournalOpenActiveMeeting,
                (m, cd) => OpenMeetingAsync(m), CanExecuteDependsOnConnectionState, (m, cd) => m != null, null,
                (m, cd) => m?.Group == XPMeetingEntry.MeetingGroup.Scheduled ? ResX.Ids_Journal_OpenScheduledMeetingObj
                         : m?.Group == XPMeetingEntry.MeetingGroup.Past ? ResX.Ids_Journal_OpenPastMeetingObj : ResX.Ids_Journal_OpenActiveMeetingObj);

            // Multiselect and meeting commands are included too, so one flag change refreshes
            // every command.
            m_allConnectionDependentCommands = new List<ATCommand>
            {
                m_cmdRemoveEntry, m_cmdSetReadOrUnread, m_cmdSearchAgain, m_cmdCallNotification,
                m_cmdRemoveEntryMultiselect, m_cmdSetReadMultiselect, m_cmdSetUnreadMultiselect, m_cmdOpenMeeting,
            };
        }

        #region Connection state

        internal bool CanExecuteDependsOnConnectionState(object a_context, IATCommandData a_data)
        {
            return m_connectionForCommandsAvailable;
        }

        internal void SetConnectionEnabledState(bool a_isEnabled)
        {
            // An unchanged value returns early, so no refresh is raised.
            if (m_connectionForCommandsAvailable == a_isEnabled)
                return;
            m_connectionForCommandsAvailable = a_isEnabled;
            // The commands query CanExecuteDependsOnConnectionState again after this notification.
            m_allConnectionDependentCommands.ForEach(c => c.RaiseFeaturesChanged());
        }

        #endregion

        /// <summary>Shows the conversation of a meeting (created from the meeting when it has none).</summary>
        private Task OpenMeetingAsync(XPMeetingEntry a_meeting)
        {
            var manager = m_component.Root.Main.ConversationManager;
            // An existing conversation is used; otherwise one is created only when SetupConference
            // is set, else there is none.
            var conversation = a_meeting.Conversation ?? (a_meeting.SetupConference != null ? manager.Create(a_meeting) : null);
            // Without a conversation the task completes with false.
            return conversation?.ActivateAsync(XPCReason.Journal) ?? Task.FromResult(false);
        }

        public IReadOnlyList<ATCommandId> GetSupportedCommands(Type a_contextType)
        {
            // Looks up the exact type, so a subtype of a listed type gets no commands.
            return s_commandIds.TryGetValue(a_contextType, out var ids) ? ids : s_noCommands;
        }

        public void AddCommand(ATCommandId a_commandId, XPJournalEntry a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                // IDs not handled by this overload add nothing.
                case ATCommandId.JournalRemoveEntry: a_toolbar.AddCommand(m_cmdRemoveEntry, a_context); break;
                case ATCommandId.JournalSetReadOrUnread: a_toolbar.AddCommand(m_cmdSetReadOrUnread, a_context); break;
                case ATCommandId.JournalSearchAgain: a_toolbar.AddCommand(m_cmdSearchAgain, a_context); break;
                case ATCommandId.JournalCallNotification: a_toolbar.AddCommand(m_cmdCallNotification, a_context); break;
            }
        }

        public void AddCommand(ATCommandId a_commandId, List<XPJournalEntry> a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                case ATCommandId.JournalRemoveEntryMultiselect: a_toolbar.AddCommand(m_cmdRemoveEntryMultiselect, a_context); break;
                case ATCommandId.JournalSetReadMultiselect: a_toolbar.AddCommand(m_cmdSetReadMultiselect, a_context); break;
                case ATCommandId.JournalSetUnReadMultiselect: a_toolbar.AddCommand(m_cmdSetUnreadMultiselect, a_context); break;
            }
        }

        public void AddCommand(ATCommandId a_commandId, XPMeetingEntry a_context, IXPCommandToolbar a_toolbar)
        {
            switch (a_commandId)
            {
                // All three meeting IDs fall through to the same command, whose label the
                // meeting's group decides.
                case ATCommandId.JournalOpenActiveMeeting:
                case ATCommandId.JournalOpenScheduledMeeting:
                case ATCommandId.JournalOpenPastMeetingOrConference:
                    a_toolbar.AddCommand(m_cmdOpenMeeting, a_context);
                    break;
            }
        }

        /// <summary>Appointments and meeting groups carry no journal commands of the model.</summary>
        public void AddCommand(ATCommandId a_commandId, XPAppointmentEntry a_context, IXPCommandToolbar a_toolbar)
        {
        }

        /// <summary>
        /// Adds nothing for meeting groups; GetSupportedCommands lists no IDs for this type.
        /// </summary>
        public void AddCommand(ATCommandId a_commandId, XPMeetingGroup a_context, IXPCommandToolbar a_toolbar)
        {
        }
    }
}
