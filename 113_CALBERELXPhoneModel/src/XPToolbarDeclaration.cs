/*
 * Builds, for each toolbar id, a pair of one activation command and an ordered list of command
 * ids. It starts from a built-in static table and lets the client configuration remove single
 * commands from chosen toolbars. EvaluateToolbars reads the "Command.Remove" string from the
 * configuration's client template, copies the built-in table, and swaps each affected list for a
 * filtered copy, so the static table itself is only read. The Toolbars getter returns the cached
 * result once the observer handler has stored one; until then it adds the configuration component
 * as an observer source and evaluates afresh on every read. The handler, attached in the
 * constructor, runs the same evaluation when the client template property changes and stores the
 * result. Two more static tables, dropdown types for a few toolbars and a set of long-running
 * command ids, are exposed internally and are not affected by the removal setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Class for toolbars for XPhone
    /// </summary>
    class XPToolbarDeclaration
    {
        /// <summary>
        /// Client whose configuration component is looked up on every evaluation and when the
        /// observer source is added. The constructor rejects null and the field is readonly, so
        /// EvaluateToolbars and the Toolbars getter dereference it without their own null checks.
        /// </summary>
        private readonly XPhoneClient Root;
        /// <summary>
        /// Cached evaluation result; null means no change notification has produced a table yet.
        /// Only the observer handler assigns it, and always by replacing the whole reference, never
        /// by editing entries. The getter treats null as "not cached" and computes a table on
        /// demand without storing it here.
        /// </summary>
        private IReadOnlyDictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> m_toolbars;
        /// <summary>
        /// Observer that ties configuration changes to re-evaluation. The handler is attached in
        /// the constructor, while the configuration component is added as a source only from the
        /// Toolbars getter. So listening for changes starts with the first read of Toolbars, not
        /// with construction.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, null, true, true);

        /// <summary>
        /// Creates the toolbar declaration for the given client
        /// </summary>
        /// <param name="a_root">Client</param>
        public XPToolbarDeclaration(XPhoneClient a_root)
        {
            // A null client fails here at construction with ArgumentNullException rather than
            // later inside the getter or the observer callback, where the unchecked Root accesses
            // would otherwise fault.
            this.Root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            // The handler ignores both of its arguments and recomputes the full table from the
            // current configuration, then assigns it to m_toolbars. It does not merge with the
            // previous result. For example, if an earlier setting removed Hold from
            // ConversationMediaControl and the new setting is empty, the next notification
            // restores the full default list for that toolbar.
            this.m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.ClientTemplateProperty, (_, __) => { this.m_toolbars = this.EvaluateToolbars(); });
        }

        /// <summary>
        /// Produces the table from the static defaults and the configuration's removal list. Each
        /// entry of the form toolbar:command removes every occurrence of that command from that
        /// toolbar's list. It returns the shared static dictionary itself when there is no
        /// configuration or when a failure happens before copying; otherwise it returns a new
        /// dictionary. It never throws, because failures are caught and logged.
        /// </summary>
        private IReadOnlyDictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> EvaluateToolbars()
        {
            // Fallback value. It is returned as is when GetComponent gives no configuration, or
            // when an exception occurs before the copy below is made. In that case the caller
            // receives the very same static dictionary instance that every XPToolbarDeclaration
            // shares.
            var toolbars = m_toolbarsDefault;        // use fallback by default

            // The try covers the component lookup, reading the template and all parsing. Any
            // exception from these steps is logged, and a table is still returned to the getter or
            // the observer handler instead of propagating to them.
            try
            {
                // get configuration
                var config = this.Root.GetComponent<XPComponentConfiguration>();
                // With no configuration component, the method skips all parsing and logging and
                // returns the defaults unchanged.
                if (config != null)
                {
                    // get list of commands to be removed
                    var remove_config = config.ClientTemplate.GetString("Command.Remove", null) ?? string.Empty;
                    // Entries are separated by ';'. For example,
                    // "ConversationMediaControl:Hold;DropDownDrop:Drop" yields two entries. A
                    // trailing ';' adds an empty entry. A null from GetString has already become
                    // an empty string, which splits into a single empty entry. Empty entries
                    // contain no ':' and are skipped below.
                    var cmds = remove_config.Split(';');
                    // String.Split returns at least one element, so this branch runs whenever a
                    // configuration component exists, even for an empty setting. In that case the
                    // copy made next equals the defaults entry for entry, and the trace reports 0
                    // removals.
                    if (cmds.Length > 0)
                    {
                        // there are commands to be removed

                        // start with hard-coded toolbar
                        toolbars = new Dictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>>(m_toolbarsDefault);
                        // Counts the entries that actually changed a list. An entry whose command
                        // is no longer in the target list, such as the second of two identical
                        // entries, fails the Contains test and is not counted.
                        var removed = 0;
                        // Entries are applied in the order they appear in the setting, each
                        // against the copy as already filtered by the earlier entries. So later
                        // entries see the lists left by the earlier removals.
                        foreach (var cmd in cmds)
                        {
                            // <toolbartype>:<commandid>
                            var toks = cmd.Split(':');
                            // Entries without ':' are skipped silently and not counted. Only the
                            // first two parts are used, so "DropDownDrop:Drop:x" acts like
                            // "DropDownDrop:Drop". Both names are parsed case-insensitively. A
                            // numeric part also parses, since Enum.TryParse accepts numbers, but
                            // it must still match a key or a list item to have an effect. An
                            // unknown name, a toolbar missing from the table, or a command not in
                            // that list turns the entry into a no-op.
                            if (toks.Length > 1)
                            {
                                // remove command from correponding toolbar
                                if (Enum.TryParse(toks[0], true, out XPCommandToolbarId tbid) &&
                                    Enum.TryParse(toks[1], true, out ATCommandId cid) &&
                                    toolbars.TryGetValue(tbid, out var toolbar) &&
                                    toolbar.Item2.Contains(cid))
                                {
                                    // The tuple is replaced, not edited. Where/ToList builds a new
                                    // list, so the lists in the static defaults stay intact, and
                                    // Item1 is carried over unchanged. Every occurrence is
                                    // removed: "ConversationMedia:Grp" drops all six Grp items,
                                    // shrinking that list from 21 to 15.
                                    // "ConversationMediaControl:Hold" shrinks that list from 14 to
                                    // 13. Removing DropDownDrop from ConversationMedia's list
                                    // leaves the DropDownDrop toolbar's own entry in the table.
                                    toolbars[tbid] = new Tuple<ATCommandId, IReadOnlyList<ATCommandId>>(toolbar.Item1, toolbar.Item2.Where(x => x != cid).ToList());
                                    // Increments once per matching entry, however many occurrences
                                    // it removed, so the Grp example above adds only 1.
                                    removed++;
                                }
                            }
                        }
                        // Logged on every evaluation that reaches this point, including those with
                        // 0 removals. The raw setting is written beside the count, which shows how
                        // many of its entries took effect.
                        XPLog.Command.TRACE(() => $"Removed {removed} commands: {remove_config}");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and toolbars keeps its last value. That
                // is the static defaults if the failure came before the copy, or otherwise the
                // copy with only the entries processed so far removed.
                XPLog.Command.ERROR(ex);
            }
            // The result is either the shared static instance or a new dictionary. In the new
            // dictionary, untouched entries still reference the same tuples and lists as the
            // static defaults.
            return toolbars;
        }

        /// <summary>
        /// Toolbars for XPhone
        /// Key is toolbar id
        /// Item1 = id of button to activate
        /// Item2 = ids of items in dropdown menu
        /// </summary>
        public IReadOnlyDictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> Toolbars
        {
            // Returns the cached table once the observer handler has stored one; before that, it
            // computes a table on demand for each read.
            get
            {
                // The field is read once into a local, so the null test and the returned value
                // refer to the same dictionary even if the handler assigns m_toolbars in between.
                var toolbars = m_toolbars;
                // The on-demand result is not written to m_toolbars. So, until the observer
                // handler fires, every read calls TryAddSource again and reruns the full
                // evaluation. Only the handler moves the getter onto the cached path.
                if (toolbars == null)
                {
                    // register for changes after the initial evaluation of the configuration, otherwise the configuration
                    // component might not have acquired the settings from the server in time.
                    this.m_observer.TryAddSource(this.Root.GetComponent<XPComponentConfiguration>(), ATPropertyObserver.SourceReference.Default);
                    // This is the same evaluation the handler performs. If the configuration
                    // component is still missing, it returns the static defaults, and the next
                    // read tries again because nothing was cached.
                    toolbars = this.EvaluateToolbars();
                }
                // Callers get either the cached table or the one just computed, never null:
                // EvaluateToolbars starts from the non-null defaults and only reassigns to a new
                // copy.
                return toolbars;
            }
        }

        /// <summary>
        /// Built-in table shared by all instances and only read or copied by EvaluateToolbars. The
        /// key is a toolbar id. Item1 is the button command to activate: literal 0, the enum's zero
        /// value, in most entries, and a named command in a few, such as ContactListItem,
        /// JournalItem, ReminderEntryToolbar, ReminderWindow and FederationContactRequestsToolbar.
        /// Item2 is the ordered dropdown list, with duplicates kept as written, such as two
        /// adjacent Grp items in ConversationMedia and TestCmd2 twice in TestSubmenu3. The
        /// collection initializer calls Add, so a repeated key would make type initialization
        /// throw.
        /// </summary>
        static readonly Dictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>> m_toolbarsDefault = new Dictionary<XPCommandToolbarId, Tuple<ATCommandId, IReadOnlyList<ATCommandId>>>()
        {
            {XPCommandToolbarId.ConversationMedia, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Drop, ATCommandId.DropDownDrop, ATCommandId.Answer, ATCommandId.DropSignalling, ATCommandId.DropDownSignalling, ATCommandId.Grp, ATCommandId.Grp, ATCommandId.DialCTIDefault, ATCommandId.DropDownDial, ATCommandId.Grp, ATCommandId.SetupMeeting, ATCommandId.SetupConference, ATCommandId.Grp, ATCommandId.ChatHide, ATCommandId.ChatShow, ATCommandId.Grp, ATCommandId.WdsSharerStartPresentation, ATCommandId.WdsSharerStopPresentation, ATCommandId.Grp, ATCommandId.DashboardOpen, ATCommandId.DashboardClose
                })},
            {XPCommandToolbarId.ConversationMediaConference, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.SetupConference
                })},
            {XPCommandToolbarId.ConversationMediaChat, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ChatStart
                })},
            {XPCommandToolbarId.ConversationMediaScreenSharing, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.WdsSharerStartPresentation
                })},
            {XPCommandToolbarId.ConversationMedia_Offering, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Answer, ATCommandId.DropSignalling, ATCommandId.DropDownSignalling
                })},
            {XPCommandToolbarId.ConversationMediaControl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.PhoneMute, ATCommandId.Grp, ATCommandId.Hold, ATCommandId.Grp, ATCommandId.BlindTransfer, ATCommandId.Grp, ATCommandId.Consultation, ATCommandId.DialDigits, ATCommandId.Grp, ATCommandId.ConversationAddContact, ATCommandId.Grp, ATCommandId.DropDownCallControl, ATCommandId.Grp, ATCommandId.DropDownConversationMember
                })},
            {XPCommandToolbarId.DropDownConversationMediaControl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.PhoneHandover
                })},
            {XPCommandToolbarId.ConversationCallControl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConsultationConference, ATCommandId.ConferenceMemberAdd, ATCommandId.ConsultationTransfer, ATCommandId.Unhold, ATCommandId.Swaphold
                })},
            {XPCommandToolbarId.ConversationMember, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMemberWdsSetCtrlLevelView, ATCommandId.ConversationMemberWdsSetCtrlLevelInteract, ATCommandId.Grp, ATCommandId.ConferenceMemberMute, ATCommandId.Grp, ATCommandId.ConversationMemberSetRoleModerator, ATCommandId.Grp, ATCommandId.Drop, ATCommandId.Grp, ATCommandId.DropDownConversationMemberRemove, ATCommandId.Separator, ATCommandId.Grp, ATCommandId.ContactCardOpen
                })},
            {XPCommandToolbarId.DropDownConversationMember, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.OpenDialPad, ATCommandId.Separator, ATCommandId.Grp, ATCommandId.ReminderAdd, ATCommandId.ConversationCallNotification, ATCommandId.ConversationSubmitToDatev, ATCommandId.ConversationCopyCallNumber
                })},
            {XPCommandToolbarId.DropDownSignalling, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.AnswerWithLocalSoftphone, ATCommandId.RedirectAnyDevice, ATCommandId.RedirectMobile, ATCommandId.RedirectHomeOffice, ATCommandId.RedirectVoicemail, ATCommandId.Redirect, ATCommandId.Separator, ATCommandId.ChatShow
                })},
            {XPCommandToolbarId.DropDownDrop, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Drop, ATCommandId.ConsultationRelease
                })},
            {XPCommandToolbarId.DropDownConversationMemberRemove, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConferenceMemberRemove, ATCommandId.ChatMemberRemove, ATCommandId.ConversationMemberRemove
                })},
            {XPCommandToolbarId.ContactListItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.ContactDblClickDialOffice, new List<ATCommandId>
                {
                    ATCommandId.DialCTIDefault, ATCommandId.DropDownDial, ATCommandId.TeamCallPickup, ATCommandId.ChatOpen, ATCommandId.ContactCardOpen, ATCommandId.ContactMoreDropDown
                })},
            {XPCommandToolbarId.ContactListQueueItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.ContactDblClickDialOffice, new List<ATCommandId>
                {
                    ATCommandId.DialCTIDefault, ATCommandId.DropDownDial, ATCommandId.CallCenterQueueDetailsOpen, ATCommandId.ContactCardOpen, ATCommandId.ContactMoreDropDown
                })},
            {XPCommandToolbarId.ContactListItemMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamPhoneOneClickActionSet, ATCommandId.Separator, ATCommandId.CallCenterQueueDetailsOpen, ATCommandId.ContactDblClickSend, ATCommandId.GroupDialCTI, ATCommandId.CallCenterAddAgentToQueue, ATCommandId.CallCenterRemoveAgentFromQueue, ATCommandId.Separator, ATCommandId.TeamCallPickup, ATCommandId.ChatOpen, ATCommandId.ReminderAdd, ATCommandId.ContactInfoWhenAvailable, ATCommandId.ContactInfoWhenAvailableRemove, ATCommandId.ContactCardOpen, ATCommandId.SendContactAsVcf, ATCommandId.Separator, ATCommandId.SetContactPresence, ATCommandId.SearchJournal, ATCommandId.ContactAddToGroupDropDown, ATCommandId.ContactMoveToGroupDropDown, ATCommandId.ContactRemoveFromGroup, ATCommandId.ContactRelationshipDropDown
                })},
            {XPCommandToolbarId.DblClickContactToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.DialOffice, ATCommandId.DialCTIDefault
                })},
            {XPCommandToolbarId.ContactGroups, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.AddContactToGroup
                })},
            {XPCommandToolbarId.JournalItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.JournalDefaultAction, new List<ATCommandId>
                {
                    ATCommandId.JournalDial, ATCommandId.JournalOpenFaxViewer, ATCommandId.JournalOpenVoiceMail, ATCommandId.JournalOpenChat, ATCommandId.ContactCardOpen, ATCommandId.JournalOpenPastMeetingOrConference, ATCommandId.JournalOpenDropDown
                })},
            {XPCommandToolbarId.JournalItemMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalDial, ATCommandId.Separator, ATCommandId.JournalOpenFaxViewer, ATCommandId.JournalOpenVoiceMail, ATCommandId.JournalOpenChat, ATCommandId.ReminderAdd, ATCommandId.JournalParticipantsNewGroupChat, ATCommandId.ContactCardOpen, ATCommandId.SendContactAsVcf, ATCommandId.JournalOpenPastMeetingOrConference, ATCommandId.JournalContinueConference, ATCommandId.Separator, ATCommandId.JournalSetReadOrUnread, ATCommandId.JournalRemoveEntry, ATCommandId.JournalCallNotification, ATCommandId.JournalCopyCallNumber, ATCommandId.JournalSubmitEntryToDatev, ATCommandId.Separator, ATCommandId.JournalCreateContact, ATCommandId.JournalSearchAgain
                })},
            {XPCommandToolbarId.JournalMeetingItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalOpenScheduledMeeting, ATCommandId.JournalOpenActiveMeeting, ATCommandId.JournalMeetingOpenDropDown, ATCommandId.JournalOpenOriginalOutlookMeeting, ATCommandId.JournalOpenOriginalOffice365Meeting, ATCommandId.JournalOpenOriginalNotesMeeting
                })},
            {XPCommandToolbarId.JournalMeetingItemMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalOpenScheduledMeeting, ATCommandId.JournalOpenActiveMeeting, ATCommandId.DropDownConversationMemberRemove, ATCommandId.ConversationTerminate, ATCommandId.JournalOpenOriginalOutlookMeeting, ATCommandId.JournalOpenOriginalOffice365Meeting, ATCommandId.JournalOpenOriginalNotesMeeting
                })},
            {XPCommandToolbarId.JournalAppointmentItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalOpenOutlookAppointment, ATCommandId.JournalOpenOffice365Appointment, ATCommandId.JournalOpenNotesAppointment
                })},
            {XPCommandToolbarId.DropDownJournal, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalContinueConference, ATCommandId.SendContactAsVcf, ATCommandId.JournalParticipantsNewGroupChat, ATCommandId.JournalSetReadOrUnread, ATCommandId.JournalRemoveEntry, ATCommandId.JournalCallNotification, ATCommandId.JournalCopyCallNumber, ATCommandId.JournalSubmitEntryToDatev, ATCommandId.Separator, ATCommandId.ReminderAdd, ATCommandId.JournalCreateContact, ATCommandId.JournalSearchAgain
                })},
            {XPCommandToolbarId.DropDownJournalMeeting, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.DropDownConversationMemberRemove, ATCommandId.ConversationTerminate
                })},
            {XPCommandToolbarId.MeetingGroupItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMeetingNew
                })},
            {XPCommandToolbarId.ReminderEntryToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.ReminderEdit, new List<ATCommandId>
                {
                    ATCommandId.ReminderMakeCall, ATCommandId.ReminderEdit, ATCommandId.ReminderSetDone, ATCommandId.ReminderSetNotDone, ATCommandId.ReminderEntryToolbarDropDown
                })},
            {XPCommandToolbarId.ReminderEntryToolbarDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderOpenChat, ATCommandId.Separator, ATCommandId.ReminderOpenContactCard, ATCommandId.ReminderSendContactAsVcf, ATCommandId.Separator, ATCommandId.ReminderDelayBy15Minutes, ATCommandId.ReminderDelayBy30Minutes, ATCommandId.ReminderDelayBy60Minutes, ATCommandId.ReminderDelayTillTomorrow, ATCommandId.ReminderDelete
                })},
            {XPCommandToolbarId.ReminderEntryMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.ReminderEdit, new List<ATCommandId>
                {
                    ATCommandId.ReminderEdit, ATCommandId.ReminderSetDone, ATCommandId.ReminderSetNotDone, ATCommandId.Separator, ATCommandId.ReminderMakeCall, ATCommandId.ReminderOpenChat, ATCommandId.Separator, ATCommandId.ReminderOpenContactCard, ATCommandId.ReminderSendContactAsVcf, ATCommandId.Separator, ATCommandId.ReminderDelayBy15Minutes, ATCommandId.ReminderDelayBy30Minutes, ATCommandId.ReminderDelayBy60Minutes, ATCommandId.ReminderDelayTillTomorrow, ATCommandId.ReminderDelete
                })},
            {XPCommandToolbarId.ReminderEntryMultiMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderSetDone, ATCommandId.ReminderSetNotDone, ATCommandId.ReminderDelete
                })},
            {XPCommandToolbarId.Toast, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Answer, ATCommandId.ChatAccept, ATCommandId.WdsViewerOpen, ATCommandId.DialCTIDefault, ATCommandId.Separator, ATCommandId.DropSignalling, ATCommandId.Separator, ATCommandId.DropDownToast
                })},
            {XPCommandToolbarId.MeetingToast, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JoinWebMeeting, ATCommandId.Separator, ATCommandId.CopyWebMeetingUrl
                })},
            {XPCommandToolbarId.DropDownToast, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.AnswerWithLocalSoftphone, ATCommandId.RedirectAnyDevice, ATCommandId.RedirectMobile, ATCommandId.RedirectHomeOffice, ATCommandId.RedirectVoicemail, ATCommandId.Redirect, ATCommandId.Separator, ATCommandId.DropSignallingPrepareChat
                })},
            {XPCommandToolbarId.ConversationChatAccept, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ChatAccept
                })},
            {XPCommandToolbarId.InfoWhenAvailableToast, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.DialCTIDefault, ATCommandId.Separator, ATCommandId.DummyInfoWhenAvailableToast, ATCommandId.Separator, ATCommandId.DropDownInfoWhenAvailableToast
                })},
            {XPCommandToolbarId.DropDownInfoWhenAvailableToast, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ChatOpen, ATCommandId.ContactInfoWhenAvailable
                })},
            {XPCommandToolbarId.ConversationConferenceControl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConferenceRoomMuteAll, ATCommandId.ConferenceRoomUnmuteAll, ATCommandId.ConferenceRoomLock
                })},
            {XPCommandToolbarId.ConversationChatControl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ChatConnect, ATCommandId.ChatClose
                })},
            {XPCommandToolbarId.ConversationFrame, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationClose, ATCommandId.ConversationTerminate
                })},
            {XPCommandToolbarId.DropDownDial, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.GroupDialCTI
                })},
            {XPCommandToolbarId.DropDownPresence, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.PresenceSetProfile
                })},
            {XPCommandToolbarId.DropDownPresenceSetProfile, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.PresenceSetProfile
                })},
            {XPCommandToolbarId.TestMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TestCmd1, ATCommandId.TestCmd2, ATCommandId.TestCmd3, ATCommandId.TestSubmenu1, ATCommandId.TestSubmenu2, ATCommandId.TestSubmenu3
                })},
            {XPCommandToolbarId.TestSubmenu1, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TestCmd1, ATCommandId.TestCmd2, ATCommandId.TestCmd3
                })},
            {XPCommandToolbarId.TestSubmenu2, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TestCmd2
                })},
            {XPCommandToolbarId.TestSubmenu3, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TestCmd2, ATCommandId.TestCmd2, ATCommandId.TestCmd3
                })},
            {XPCommandToolbarId.ContactGroupDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMeetingNew, ATCommandId.ConversationNew, ATCommandId.Separator, ATCommandId.ContactGroupRename, ATCommandId.ContactGroupManagement, ATCommandId.ContactGroupRemove, ATCommandId.Separator, ATCommandId.OpenCreateGroup
                })},
            {XPCommandToolbarId.ContactGroupItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactGroupAddNewContact, ATCommandId.ContactGroupDropDown
                })},
            {XPCommandToolbarId.ContactMoreDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderAdd, ATCommandId.SetContactPresence, ATCommandId.SearchJournal, ATCommandId.ContactInfoWhenAvailable, ATCommandId.ContactInfoWhenAvailableRemove, ATCommandId.SendContactAsVcf, ATCommandId.ContactAddToGroupDropDown, ATCommandId.ContactMoveToGroupDropDown, ATCommandId.ContactRemoveFromGroup, ATCommandId.ContactRelationshipDropDown
                })},
            {XPCommandToolbarId.ContactRelationshipDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactRelationshipSet, ATCommandId.Separator, ATCommandId.ContactRelationshipSetDefault, ATCommandId.Separator, ATCommandId.ContactRelationshipDiagnostic
                })},
            {XPCommandToolbarId.ContactAddToGroupDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactAddExistingToGroup
                })},
            {XPCommandToolbarId.ContactMoveToGroupDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactMoveExistingToGroup
                })},
            {XPCommandToolbarId.UmSendFaxDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.UmSendFaxDropDownSet
                })},
            {XPCommandToolbarId.ContactCardMediaButtons, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactCardMediaButtonDial, ATCommandId.ContactCardMediaButtonOpenChat, ATCommandId.ContactCardMediaButtonOpenVideo
                })},
            {XPCommandToolbarId.ContactCardDetailsDial, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Dial
                })},
            {XPCommandToolbarId.ContactCardDetailsSendFax, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.UmSendFax
                })},
            {XPCommandToolbarId.ContactCardDetailsSendSms, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.UmSendSms
                })},
            {XPCommandToolbarId.ContactCardDetailsSendMail, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Email
                })},
            {XPCommandToolbarId.ContactCardDetailsOpenUrl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.OpenUrl
                })},
            {XPCommandToolbarId.MainWindow, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.MainWindowDropDown
                })},
            {XPCommandToolbarId.MainWindowDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMeetingNew, ATCommandId.CreateOutlookMeeting, ATCommandId.CreateOffice365Meeting, ATCommandId.CreateNotesMeeting, ATCommandId.ConversationNew, ATCommandId.NewEmptyFax, ATCommandId.NewEmptySms, ATCommandId.ReminderAdd, ATCommandId.Separator, ATCommandId.StartTeamPanel, ATCommandId.OpenAnalyticsWebsite, ATCommandId.Separator, ATCommandId.UserConfiguration, ATCommandId.VideoTutorials, ATCommandId.Help, ATCommandId.Feedback, ATCommandId.Separator, ATCommandId.ApplicationClose
                })},
            {XPCommandToolbarId.VoicemailFileDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.UploadVoicemailFileCommand, ATCommandId.DownloadVoicemailFileCommand
                })},
            {XPCommandToolbarId.DropDownAgent, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.AgentLogin, ATCommandId.AgentLogoff, ATCommandId.AgentReady, ATCommandId.AgentWorkingAfterCall, ATCommandId.AgentBusy, ATCommandId.AgentNotReady
                })},
            {XPCommandToolbarId.TestDashboardContact, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.DashboardOpenOriginalContact
                })},
            {XPCommandToolbarId.ContactListMultiselect, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactListMoreDropDownMultiselect
                })},
            {XPCommandToolbarId.ContactListMultiselectMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMeetingNew, ATCommandId.ConversationNew, ATCommandId.Separator, ATCommandId.ContactAddToGroupDropDownMultiselect, ATCommandId.ContactMoveToGroupDropDownMultiselect, ATCommandId.ContactRemoveFromGroupMultiselect, ATCommandId.ContactRelationshipDropDownMultiselect
                })},
            {XPCommandToolbarId.ContactListWithHotlineMultiselectMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactAddToGroupDropDownMultiselect, ATCommandId.ContactMoveToGroupDropDownMultiselect, ATCommandId.ContactRemoveFromGroupMultiselect, ATCommandId.ContactRelationshipDropDownMultiselect
                })},
            {XPCommandToolbarId.ContactAddToGroupDropDownMultiselect, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactAddExistingToGroupMultiselect
                })},
            {XPCommandToolbarId.ContactMoveToGroupDropDownMultiselect, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactMoveExistingToGroupMultiselect
                })},
            {XPCommandToolbarId.ContactRelationshipDropDownMultiselect, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactRelationshipSetMultiselect, ATCommandId.Separator, ATCommandId.ContactRelationshipSetDefaultMultiselect
                })},
            {XPCommandToolbarId.JournalItemMultiselect, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalRemoveEntryMultiselect
                })},
            {XPCommandToolbarId.JournalItemMultiselectMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalRemoveEntryMultiselect, ATCommandId.JournalSetReadMultiselect, ATCommandId.JournalSetUnReadMultiselect
                })},
            {XPCommandToolbarId.JournalToast, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.JournalAnswerToastFax, ATCommandId.JournalAnswerToastVoiceMail
                })},
            {XPCommandToolbarId.WdsViewer, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Grp, ATCommandId.WdsViewerSmartSizingOn, ATCommandId.WdsViewerSmartSizingOff, ATCommandId.Grp, ATCommandId.WdsViewerClose, ATCommandId.Grp
                })},
            {XPCommandToolbarId.ConversationWdsControl, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.WdsViewerUnhold
                })},
            {XPCommandToolbarId.CommonTextBoxOperations, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Undo, ATCommandId.Separator, ATCommandId.Cut, ATCommandId.Copy, ATCommandId.Paste, ATCommandId.PasteExecute, ATCommandId.Delete, ATCommandId.Separator, ATCommandId.SelectAll
                })},
            {XPCommandToolbarId.CommonImageOperations, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.CutImage, ATCommandId.CopyImage, ATCommandId.PasteImage, ATCommandId.DeleteImage
                })},
            {XPCommandToolbarId.TeamPanelLabelContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TeamPanelLabelAdd, ATCommandId.TeamPanelLabelRename, ATCommandId.TeamPanelLabelDelete
                })},
            {XPCommandToolbarId.TeamPanelFreePositioningContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactGroupAddNewContact, ATCommandId.TeamPanelLabelAdd
                })},
            {XPCommandToolbarId.TeamPanelContactContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamPhoneOneClickActionSet, ATCommandId.Separator, ATCommandId.ContactDblClickSend, ATCommandId.GroupDialCTI, ATCommandId.Separator, ATCommandId.ChatOpen, ATCommandId.ReminderAdd, ATCommandId.ContactInfoWhenAvailable, ATCommandId.ContactInfoWhenAvailableRemove, ATCommandId.ContactCardOpen, ATCommandId.ConversationCallNotification, ATCommandId.Separator, ATCommandId.SetContactPresence, ATCommandId.ContactAddToGroupDropDown, ATCommandId.ContactMoveToGroupDropDown, ATCommandId.ContactRemoveFromGroup, ATCommandId.ContactRelationshipDropDown
                })},
            {XPCommandToolbarId.TeamPanelContactFromSearchResultContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamPhoneOneClickActionSet, ATCommandId.Separator, ATCommandId.ContactDblClickSend, ATCommandId.GroupDialCTI, ATCommandId.Separator, ATCommandId.ChatOpen, ATCommandId.ReminderAdd, ATCommandId.ContactInfoWhenAvailable, ATCommandId.ContactInfoWhenAvailableRemove, ATCommandId.ContactCardOpen, ATCommandId.ConversationCallNotification, ATCommandId.Separator, ATCommandId.SetContactPresence, ATCommandId.ContactAddToGroupDropDown, ATCommandId.ContactRelationshipDropDown
                })},
            {XPCommandToolbarId.TeamPanelContactMultiSelectContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMeetingNew, ATCommandId.ConversationNew, ATCommandId.Separator, ATCommandId.ContactAddToGroupDropDownMultiselect, ATCommandId.ContactMoveToGroupDropDownMultiselect, ATCommandId.ContactRemoveFromGroupMultiselect, ATCommandId.ContactRelationshipDropDownMultiselect
                })},
            {XPCommandToolbarId.TeamPanelContactFromSearchResultMultiSelectContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ConversationMeetingNew, ATCommandId.ConversationNew, ATCommandId.Separator, ATCommandId.ContactAddToGroupDropDownMultiselect, ATCommandId.ContactRelationshipDropDownMultiselect
                })},
            {XPCommandToolbarId.FederationContactRequestsMultiSelectToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.FederationContactRequestDeleteMulti
                })},
            {XPCommandToolbarId.TeamPanelContactItemMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamPhoneOneClickActionSet, ATCommandId.Separator, ATCommandId.ContactDblClickSend, ATCommandId.GroupDialCTI
                })},
            {XPCommandToolbarId.TeamPanelTabContextMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamPanelTabContextMenuDropDown
                })},
            {XPCommandToolbarId.TeamPanelTabContextMenuDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactGroupAddNewContact, ATCommandId.TeamPanelLabelAdd, ATCommandId.Separator, ATCommandId.TeamPanelDisplayDropDown, ATCommandId.TeamPanelSortDropDown, ATCommandId.Separator, ATCommandId.ContactGroupRename, ATCommandId.ContactTeamGroupManagement, ATCommandId.ContactGroupRemove
                })},
            {XPCommandToolbarId.TeamPanelDetailsMenuMain, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TeamPanelViewDropDown
                })},
            {XPCommandToolbarId.TeamPanelViewDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TeamPanelDisplayDropDown, ATCommandId.TeamPanelSortDropDown
                })},
            {XPCommandToolbarId.TeamPanelSortDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamSortByName, ATCommandId.ContactTeamSortByNumber, ATCommandId.ContactTeamDisplayPositionIsCustomized
                })},
            {XPCommandToolbarId.TeamPanelDisplayDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamViewLongFirstnameLongLastname, ATCommandId.ContactTeamViewLongLastnameLongFirstname, ATCommandId.ContactTeamViewLongFirstnameShortLastname, ATCommandId.ContactTeamViewShortFirstnameLongLastname, ATCommandId.Separator, ATCommandId.ContactTeamViewTeamDisplayNumber, ATCommandId.ContactTeamViewDepartment, ATCommandId.ContactTeamViewPosition, ATCommandId.ContactTeamViewCity, ATCommandId.ContactTeamViewCompany, ATCommandId.Separator, ATCommandId.ContactTeamDisplayOptionSet
                })},
            {XPCommandToolbarId.TeamPanelSearchResultsDetailsMenuMain, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TeamPanelSearchResultsViewDropDown
                })},
            {XPCommandToolbarId.TeamPanelSearchResultsViewDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TeamPanelSearchResultsDisplayDropDown
                })},
            {XPCommandToolbarId.TeamPanelSearchResultsDisplayDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamViewLongFirstnameLongLastname, ATCommandId.ContactTeamViewShortFirstnameLongLastname, ATCommandId.ContactTeamViewLongFirstnameShortLastname, ATCommandId.Separator, ATCommandId.ContactTeamViewTeamDisplayNumber, ATCommandId.ContactTeamViewDepartment, ATCommandId.ContactTeamViewPosition, ATCommandId.ContactTeamViewCity, ATCommandId.ContactTeamViewCompany
                })},
            {XPCommandToolbarId.TeamPanelMainToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamPhoneHangUp
                })},
            {XPCommandToolbarId.TeamPanelMain2Toolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.DropDownAgent
                })},
            {XPCommandToolbarId.TeamPanelContactRegisterToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ContactTeamRegisterSet
                })},
            {XPCommandToolbarId.TeamPanelDropDownPresence, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.PresenceSetProfile
                })},
            {XPCommandToolbarId.TeamPanelGroupPlusToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.TeamPanelGroupPlusDropDown
                })},
            {XPCommandToolbarId.TeamPanelGroupPlusDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.OpenCreateGroup, ATCommandId.ContactTeamGroupManagement
                })},
            {XPCommandToolbarId.DummyToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.WdsViewerHideArea
                })},
            {XPCommandToolbarId.DropDownSetupTransferOrConference, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.Consultation, ATCommandId.SetupConference
                })},
            {XPCommandToolbarId.ReminderToastWithContact, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderMakeCall, ATCommandId.Separator, ATCommandId.ReminderSetDone, ATCommandId.Separator, ATCommandId.ReminderToastDropDownWithContact
                })},
            {XPCommandToolbarId.ReminderToastDropDownWithContact, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderEdit, ATCommandId.ReminderDelayBy15Minutes, ATCommandId.ReminderDelayBy30Minutes, ATCommandId.ReminderDelayBy60Minutes, ATCommandId.ReminderDelayTillTomorrow, ATCommandId.ReminderDelayUntilAvailable, ATCommandId.Separator, ATCommandId.ReminderOpenChat
                })},
            {XPCommandToolbarId.ReminderToastWithoutContact, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderEdit, ATCommandId.Separator, ATCommandId.ReminderSetDone, ATCommandId.Separator, ATCommandId.ReminderToastDropDownWithoutContact
                })},
            {XPCommandToolbarId.ReminderToastDropDownWithoutContact, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderDelayBy15Minutes, ATCommandId.ReminderDelayBy30Minutes, ATCommandId.ReminderDelayBy60Minutes, ATCommandId.ReminderDelayTillTomorrow
                })},
            {XPCommandToolbarId.ReminderGroupItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderAdd
                })},
            {XPCommandToolbarId.ReminderWindow, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.ReminderAdd, new List<ATCommandId>
                {
                    ATCommandId.ReminderAdd, ATCommandId.ReminderCloseWindow, ATCommandId.ReminderSetDone, ATCommandId.ReminderSetNotDone, ATCommandId.ReminderDelete
                })},
            {XPCommandToolbarId.ReminderWindowToolbarDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.ReminderSetDone, ATCommandId.ReminderSetNotDone, ATCommandId.ReminderDelete
                })},
            {XPCommandToolbarId.FederationContactRequestsToolbar, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (ATCommandId.FederationOpenContactRequest, new List<ATCommandId>
                {
                    ATCommandId.FederationOpenContactRequest, ATCommandId.FederationContactRequestDelete
                })},
            {XPCommandToolbarId.CallCenterAgentListItem, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.CallCenterAddAgentToQueue, ATCommandId.CallCenterRemoveAgentFromQueue, ATCommandId.Separator, ATCommandId.CallCenterAgentListItemDropDown
                })},
            {XPCommandToolbarId.CallCenterAgentListItemDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.GroupDialCTI, ATCommandId.Separator, ATCommandId.ChatOpen, ATCommandId.ContactCardOpen, ATCommandId.SendContactAsVcf
                })},
            {XPCommandToolbarId.CallCenterAgentListMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.CallCenterAddAgentToQueue, ATCommandId.CallCenterRemoveAgentFromQueue, ATCommandId.Separator, ATCommandId.GroupDialCTI, ATCommandId.Separator, ATCommandId.ChatOpen, ATCommandId.ContactCardOpen, ATCommandId.SendContactAsVcf
                })},
            {XPCommandToolbarId.CallCenterQueueCommands, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.CallCenterSetQueueAgents
                })},
            {XPCommandToolbarId.CallCenterSupervisorOnlyListMenu, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.CallCenterSupervisorListItemDropDown
                })},
            {XPCommandToolbarId.CallCenterSupervisorListItemDropDown, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.GroupDialCTI, ATCommandId.Separator, ATCommandId.ChatOpen, ATCommandId.ContactCardOpen, ATCommandId.SendContactAsVcf
                })},
            {XPCommandToolbarId.WebMeetingDropDownHidden, Tuple.Create<ATCommandId, IReadOnlyList<ATCommandId>>
                (0, new List<ATCommandId>
                {
                    ATCommandId.CreateWebMeetingHidden
                })}
        };

        /// <summary>
        /// Dropdown behaviour for three toolbars only: ExecuteFirstOnly for TestSubmenu2, and
        /// ExecuteAll for TestSubmenu3 and DropDownConversationMemberRemove. Every other toolbar id
        /// has no entry, so an indexer lookup for it throws KeyNotFoundException, while TryGetValue
        /// or ContainsKey handle the absence. The table is not filtered by Command.Remove, so a
        /// toolbar keeps its entry here even if a removal empties its list.
        /// </summary>
        internal static readonly IReadOnlyDictionary<XPCommandToolbarId, XPCommand.DropDownTypeEnum> m_toolbarTypes = new Dictionary<XPCommandToolbarId, XPCommand.DropDownTypeEnum>
        {
            { XPCommandToolbarId.TestSubmenu2, XPCommand.DropDownTypeEnum.ExecuteFirstOnly },
            { XPCommandToolbarId.TestSubmenu3, XPCommand.DropDownTypeEnum.ExecuteAll },
            { XPCommandToolbarId.DropDownConversationMemberRemove, XPCommand.DropDownTypeEnum.ExecuteAll }
        };

        /// <summary>
        /// Command ids held in a HashSet for constant-time membership tests, shared statically and
        /// exposed internally. The set is independent of the toolbar tables: Command.Remove does
        /// not alter it. Some members, such as ContactAddExistingToGroupFavourites and
        /// ContactMoveExistingToGroupOther, appear in no list of the default table. So being in
        /// this set does not depend on where, or whether, a command appears on a toolbar.
        /// </summary>
        internal static readonly HashSet<ATCommandId> m_longRunningCommands = new HashSet<ATCommandId>
        {
            ATCommandId.ContactRemoveFromGroupMultiselect,
            ATCommandId.ContactAddExistingToGroupMultiselect,
            ATCommandId.ContactMoveExistingToGroupMultiselect,
            ATCommandId.ContactRemoveFromGroup,
            ATCommandId.ContactAddExistingToGroup,
            ATCommandId.ContactMoveExistingToGroup,
            ATCommandId.ContactAddExistingToGroupFavourites,
            ATCommandId.ContactAddExistingToGroupDefault,
            ATCommandId.ContactAddExistingToGroupOther,
            ATCommandId.ContactMoveExistingToGroupFavourites,
            ATCommandId.ContactMoveExistingToGroupDefault,
            ATCommandId.ContactMoveExistingToGroupOther,
            ATCommandId.ContactGroupRename,
            ATCommandId.ContactGroupManagement,
            ATCommandId.ContactTeamGroupManagement,
            ATCommandId.ContactGroupRemove,
            ATCommandId.JournalSearchAgain,
            ATCommandId.ContactRelationshipSet,
            ATCommandId.ContactRelationshipSetDefault,
            ATCommandId.ContactRelationshipSetMultiselect,
            ATCommandId.ContactRelationshipSetDefaultMultiselect,
            ATCommandId.ContactRelationshipDiagnostic
        };
    }
}
