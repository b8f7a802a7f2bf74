/*
 * Handles the team panel's commands in the contact list command provider. Sort commands update the
 * team list on the thread pool, then start a team list refresh without awaiting it. An observer
 * watches the contacts component and the telephony calls, and re-evaluates the hang-up command
 * through a 400 ms debounce shared under m_refreshCanExecutePhoneHangUpLock. The call notification
 * builds a journal entry from the first non-conference speech conversation. View, info-text and
 * register commands store a value in each toolbar command's data under "teampanel_view",
 * "teampanel_infotexttype" or "teampanel_register", and the matching Execute, Checked and
 * CommandText handlers read it back.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Model
{
    public partial class XPContactListCommandProvider
    {
        #region TeamPanelCommands

        #region View/Search Commands

        /// <summary>
        /// Add team command
        /// </summary>
        private Task ContactGroupAdd_Execute(CLSGroup a_group, IATCommandData a_data)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs the team list updates on a thread pool thread. A group with customized positioning
        /// first goes through SetCustomizedTeamPositioning, and only then is its sort order set to
        /// ByName. The refresh starts only after both updates have finished.
        /// </summary>
        private async Task ExecuteSortByName(CLSGroup a_group, IATCommandData a_data)
        {
            await Task.Run(async () =>
            {
                if (Parent.TeamList.GetIsCustomizedTeamPositioning(a_group))
                {
                    await Parent.TeamList.SetCustomizedTeamPositioning(a_group);
                }
                await Parent.TeamList.SetSortOrder(a_group, CLSContactSortOrder.ByName);
            }).ContinueWithThreadPool();

            // The refresh is handed to Forget and not awaited, so this command's task completes
            // without waiting for the team list to be rebuilt.
            ATCSServices.Forget(Parent.ContactList.RefreshTeamList());
        }

        /// <summary>
        /// Same sequence as ExecuteSortByName, but the new sort order is whatever the group's
        /// GetInfoTextSortCriteria returns, so "by number" follows the group's current info-text
        /// criterion rather than a fixed value.
        /// </summary>
        private async Task ExecuteSortByNumber(CLSGroup a_group, IATCommandData a_data)
        {
            await Task.Run(async () =>
            {
                if (Parent.TeamList.GetIsCustomizedTeamPositioning(a_group))
                {
                    await Parent.TeamList.SetCustomizedTeamPositioning(a_group);
                }
                await Parent.TeamList.SetSortOrder(a_group, a_group.GetInfoTextSortCriteria());
            }).ContinueWithThreadPool();

            ATCSServices.Forget(Parent.ContactList.RefreshTeamList());
        }
        #endregion

        #region Call Notification and related
        /// <summary>
        /// Order matters here: all handlers are registered, then CompleteRegistration is called,
        /// and only then is Parent added as a source, followed by RegisterTelephony for a telephony
        /// component that already exists. Any exception is traced and swallowed, which can leave
        /// the observer only partly set up.
        /// </summary>
        private void InitObserver()
        {
            try
            {
                // A change of the contacts component's Self property calls RegisterTelephony
                // again, so a telephony component that appears after initialisation is still
                // attached.
                m_observer.RegisterHandler<XPComponentContacts>(XPComponentContacts.SelfProperty, (source, change) =>
                {
                    RegisterTelephony();
                });
                // Any change to the telephony Calls collection re-evaluates the hang-up command.
                // The last delegate registers a nested Flags handler on each XPCall item in that
                // collection.
                m_observer.RegisterAutoObservableCollectionHandler<XPComponentTelephony, XPCall>(XPComponentTelephony.CallsProperty,
                    null,
                    (source, obj, change) =>
                {
                    RefreshCanExecutePhoneHangUp();
                }, default(ATPropertyObserver.SourceReference), default(ATPropertyObserver.SourceReference), (observer) =>
                {
                    observer.RegisterHandler<XPCall>(XPCall.FlagsProperty, (source, change) =>
                    {
                        // OfType yields null when the change does not carry enumCallStateFlags
                        // values, and the null check skips those changes.
                        var flagsChange = change.OfType<enumCallStateFlags>();
                        // The XOR keeps only the bits that changed, and the mask tests the
                        // CSC_DROP bit alone. Example: old = CSC_DROP plus another bit, new = just
                        // that other bit; XOR = CSC_DROP, so a refresh is requested. If only other
                        // bits flip, the result is 0 and the change is ignored.
                        if (flagsChange != null
                            && ((flagsChange.OldValue ^ flagsChange.NewValue) & enumCallStateFlags.CSC_DROP) != 0)
                        {
                            RefreshCanExecutePhoneHangUp();
                        }
                    });
                });

                m_observer.CompleteRegistration();
                m_observer.AddSource(Parent);
                RegisterTelephony();
            }
            catch (Exception ex)
            {
                XPLog.Contacts.TRACE(ex);
            }
        }
        /// <summary>
        /// Counterpart to InitObserver; it clears the sources added there and by RegisterTelephony.
        /// </summary>
        private void DeinitObserver()
        {
            m_observer.ClearSource();
        }
        /// <summary>
        /// Reached from InitObserver and from every Self change of the contacts component, so it
        /// can run several times. A missing telephony component just returns, and the next Self
        /// change gets another chance to attach it.
        /// </summary>
        private void RegisterTelephony()
        {
            try
            {
                var component = Parent.Root.GetComponent<XPComponentTelephony>();
                if (component == null)
                {
                    return;
                }
                m_observer.TryAddSource(component);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.WARNING(ex);
            }
        }

        /// <summary>
        /// Debounces re-evaluation of the hang-up command. With a_delay true, a 400 ms delay is
        /// scheduled only when the previous delay task has completed. A request arriving while a
        /// delay is pending is dropped, because the pending evaluation will cover it. Example:
        /// three flag changes within 100 ms start one delay, and the command is refreshed once at
        /// about 400 ms. The field must hold a non-null task before the first call.
        /// </summary>
        private void RefreshCanExecutePhoneHangUp(bool a_delay = true)
        {
            try
            {
                //delay the condition evaluation by a couple of hundred ms
                //to make sure all internal call and line states have been updated
                if (a_delay)
                {
                    // The lock makes the completed-check and the replacement of the shared task
                    // one step, so two threads cannot both start a delay.
                    lock (m_refreshCanExecutePhoneHangUpLock)
                    {
                        if (m_refreshCanExecutePhoneHangUpTask.IsCompleted)
                        {
                            m_refreshCanExecutePhoneHangUpTask = Task.Delay(400);
                            // The continuation calls this method with a_delay false, which goes
                            // straight to the raise. That call has its own try/catch, so a failure
                            // there is logged rather than lost in the continuation task.
                            m_refreshCanExecutePhoneHangUpTask.ContinueWith((t) =>
                            {
                                RefreshCanExecutePhoneHangUp(false);
                            });
                        }
                    }
                    return;
                }

                // Raising CanExecute and IsVisible makes the command re-query
                // CanExecutePhoneHangUp.
                m_cmdTeamPhoneHangUp.RaiseFeaturesChanged(ATCommand.Feature.CanExecute | ATCommand.Feature.IsVisible);
            }
            catch (Exception ex)
            {
                XPLog.Contacts.ERROR(ex);
            }
        }

        /// <summary>
        /// Returns false when the telephony component is missing (the ?. yields null and ?? turns
        /// it into false) or when the query throws. It asks the same DropCall hotkey that
        /// ExecutePhoneHangUp runs, so the enabled state and the action agree.
        /// </summary>
        private bool CanExecutePhoneHangUp(IATCommandData a_data)
        {
            bool result = false;

            try
            {
                result = Parent.Root.GetComponent<XPComponentTelephony>()?.CanExecuteHotkey(XPHotkeyCommand.DropCall) ?? false;
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING(ex);
            }

            return result;
        }
        /// <summary>
        /// Does nothing when there is no telephony component; exceptions from the hotkey are logged
        /// and not rethrown.
        /// </summary>
        private async Task ExecutePhoneHangUp(IATCommandData a_data)
        {
            try
            {
                var component = Parent.Root.GetComponent<XPComponentTelephony>();
                if (component != null)
                {
                    await component.ExecuteHotkeyAsync(XPHotkeyCommand.DropCall).ContinueWithThreadPool();
                }
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING(ex);
            }
        }

        /// <summary>
        /// Only ATCommandId.TeamPhone adds anything; the phone command builder decides which number
        /// commands go on the toolbar for the contact.
        /// </summary>
        private void ContactTeamPhone_AddCommand(ATCommandId a_commandId, XPContact a_context, IXPCommandToolbar a_toolbar)
        {
            // Handle calls to all other numbers
            if (a_commandId == ATCommandId.TeamPhone)
            {
                Parent.TeamList.TeamPhoneCommandBuilder.AddPhoneCommands(a_context, a_toolbar);
            }
        }

        /// <summary>
        /// Returns silently when there is no active speech conversation, no journal component, or
        /// no primary member. The entry's message is ResX.Ids_Self and its start time is the
        /// current UTC time. The partner's number and contact come from the conversation's primary
        /// member, while the e-mail address comes from a_xpcontact. All exceptions are logged as
        /// warnings.
        /// </summary>
        internal async Task CallNotificationAsync(XPContact a_xpcontact)
        {
            try
            {
                XPConversation conv = this.GetActiveConversation();
                if (conv == null)
                {
                    return;
                }
                XPComponentJournal component = this.Parent.Root.GetComponent<XPComponentJournal>();
                if (component == null)
                {
                    return;
                }
                // The entry is built before the primary member is checked, so with no member it is
                // simply discarded.
                JournalEntry baseJEntry = new JournalEntry();
                baseJEntry.Message = ResX.Ids_Self;
                baseJEntry.TimeStarted = DateTime.UtcNow;
                XPJournalEntry item = new XPJournalEntry(baseJEntry, component.DisplayHelper, null, component);
                var callMember = conv.PrimaryMember;
                if(callMember == null)
                {
                    return;
                }
                var callMediaParty = callMember.PartnerMediaParty;
                if(callMediaParty != null)
                {
                    // Without a partner media party, PartnerCallNumber is left unset on the base
                    // entry.
                    baseJEntry.PartnerCallNumber = ATTCallParty.GetNumber(callMediaParty.NumberParty);
                }
                var displayContact = callMember.Contact;
                if(displayContact != null)
                {
                    item.PartnerContact = XPContact.Create(Parent.Root, displayContact.BaseContact, false);
                }
                // Takes the first of EMail1, EMail2, EMail3 that is a valid, non-empty URI, or an
                // empty string if none is. Example: EMail1 empty and EMail2 valid gives EMail2,
                // and EMail3 is not looked at. Each cast to VDCField<ATUri> throws
                // InvalidCastException if the field has another type; that lands in the catch
                // below.
                string emailAddress = String.Empty;
                if (ATUri.IsUriValidAndNotEmpty(((VDCField<ATUri>)a_xpcontact.BaseContact.EMail1).Value))
                {
                    emailAddress = ((VDCField<ATUri>)a_xpcontact.BaseContact.EMail1).Value.Value;
                }
                else if (ATUri.IsUriValidAndNotEmpty(((VDCField<ATUri>)a_xpcontact.BaseContact.EMail2).Value))
                {
                    emailAddress = ((VDCField<ATUri>)a_xpcontact.BaseContact.EMail2).Value.Value;
                }
                else if (ATUri.IsUriValidAndNotEmpty(((VDCField<ATUri>)a_xpcontact.BaseContact.EMail3).Value))
                {
                    emailAddress = ((VDCField<ATUri>)a_xpcontact.BaseContact.EMail3).Value.Value;
                }
                await component.CreateCallNotificationAsync(item, emailAddress).ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING(ex);
            }
        }
        
        /// <summary>
        /// The call notification command is visible only while GetActiveConversation finds a
        /// conversation; an exception counts as not visible.
        /// </summary>
        internal bool IsVisibleCallNotification(XPContact a_contact, IATCommandData a_data)
        {
            bool result = false;

            try
            {
                result = GetActiveConversation() != null;
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the first conversation, in collection order, that is not a conference and whose
        /// media flags include Speech. Returns null when Root is null, the collection is empty,
        /// nothing matches, or the lookup throws. The XPComponentMain result is not null-checked,
        /// so a missing component throws and is logged, giving null.
        /// </summary>
        private XPConversation GetActiveConversation()
        {
            XPConversation result = null;

            try
            {
                var c = this.Parent.Root;
                if (c != null)
                {
                    ATReadOnlyObservableCollection<XPConversation> conversations = c.GetComponent<XPComponentMain>().ConversationManager.Conversations;
                    if (conversations.Count > 0)
                    {
                        XPConversation activeConversation = null;
                        foreach (XPConversation tmp in conversations)
                        {
                            if (!tmp.IsConference && tmp.MediaFlags.HasFlag(XPCMediaFlags.Speech))
                            {
                                activeConversation = tmp;
                                break;
                            }
                        }
                        result = activeConversation;
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.ContactList.WARNING(ex);
            }

            return result;
        }

        #endregion

        #region TeamView
        /// <summary>
        /// Maps the command id to a display-name type, with DefaultDisplayName for any id not
        /// listed. The value is stored under "teampanel_view" in the command's data, where
        /// TeamViewSet_Execute, TeamViewSet_Checked and GetTeamSetCommandText read it. The lambda
        /// captures the local type, so each added command keeps its own value.
        /// </summary>
        private void ContactTeam_AddViewCommand(CLSGroup a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandid)
        {
            CLSContactDisplayNameType type;
            switch (a_commandid)
            {
                case ATCommandId.TeamSetFirstNameLastName:
                    type = CLSContactDisplayNameType.FirstNameLongLastNameLong;
                    break;
                case ATCommandId.TeamSetFirstNameLongLastNameShort:
                    type = CLSContactDisplayNameType.FirstNameLongLastnameShort;
                    break;
                case ATCommandId.TeamSetLastNameLongFirstNameLong:
                    type = CLSContactDisplayNameType.LastNameLongFirstNameLong;
                    break;
                case ATCommandId.TeamSetLastNameLongFirstNameShort:
                    type = CLSContactDisplayNameType.LastNameLongFirstNameShort;
                    break;
                case ATCommandId.TeamSetLastNameShortFirstNameLong:
                    type = CLSContactDisplayNameType.LastNameShortFirstNameLong;
                    break;
                case ATCommandId.TeamSetOnlyFirstName:
                    type = CLSContactDisplayNameType.FirstName;
                    break;
                case ATCommandId.TeamSetOnlyLastName:
                    type = CLSContactDisplayNameType.LastName;
                    break;
                default:
                    type = CLSContactDisplayNameType.DefaultDisplayName;
                    break;
            }

            a_toolbar.AddCommand(m_cmdTeamSetView, a_context, null,
                (a_contact, a_container) => a_container.SetValue("teampanel_view", type),
                a_commandid);
        }


        /// <summary>
        /// Applies the stored display-name type to this group through TeamList.SetView. A null
        /// a_data throws ArgumentNullException, which is not caught here.
        /// </summary>
        private Task TeamViewSet_Execute(CLSGroup a_group, IATCommandData a_data)
        {
            if(a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_view", out CLSContactDisplayNameType type);
            return Parent.TeamList.SetView(a_group, type);
        }

        /// <summary>
        /// Checks the menu entry whose stored type is the group's currently selected team
        /// display-name type.
        /// </summary>
        private bool TeamViewSet_Checked(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_view", out CLSContactDisplayNameType type);
            return a_group.IsTeamContactDisplayNameSelected(type);
        }

        /// <summary>
        /// The label comes from the value stored under "teampanel_view", not from the group.
        /// </summary>
        private object TeamViewSet_CommandText(CLSGroup a_group, IATCommandData a_data)
        {
            return GetTeamSetCommandText(a_data);
        }

        #endregion

        #region TeamSetInfoTextType
        /// <summary>
        /// Same pattern as the view command, for the info text shown per team member.
        /// TeamSetInfoTextToCountryCity maps to City, and any other id maps to None. The value is
        /// stored under "teampanel_infotexttype".
        /// </summary>
        private void ContactTeam_AddSetInfoTextTypeCommand(CLSGroup a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandid)
        {
            CLSContactInfoTextType type;
            switch (a_commandid)
            {
                case ATCommandId.TeamSetInfoTextToDepartment:
                    type = CLSContactInfoTextType.Department;
                    break;
                case ATCommandId.TeamSetInfoTextToPosition:
                    type = CLSContactInfoTextType.Position;
                    break;
                case ATCommandId.TeamSetInfoTextToCountryCity:
                    type = CLSContactInfoTextType.City;
                    break;
                case ATCommandId.TeamSetInfoTextToCompany:
                    type = CLSContactInfoTextType.Company;
                    break;
                default:
                    type = CLSContactInfoTextType.None;
                    break;
            }

            a_toolbar.AddCommand(m_cmdTeamSetInfoTextType, a_context, null,
                (a_contact, a_container) => a_container.SetValue("teampanel_infotexttype", type),
                a_commandid);
        }

        /// <summary>
        /// Applies the stored info-text type to the group through TeamList.SetInfoTextType.
        /// </summary>
        private Task TeamSetInfoTextType_Execute(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_infotexttype", out CLSContactInfoTextType type);
            return Parent.TeamList.SetInfoTextType(a_group, type);
        }

        /// <summary>
        /// Compares the stored type with the group's current TeamContactInfoTextType.
        /// </summary>
        private bool TeamSetInfoTextType_Checked(CLSGroup a_group, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_infotexttype", out CLSContactInfoTextType type);
            return a_group.TeamContactInfoTextType == type;
        }

        #endregion

        #region TeamSearchResultsView
        /// <summary>
        /// Same id-to-type mapping as ContactTeam_AddViewCommand, but for search results. It takes
        /// an empty context and registers with ATCommandMode.Off. The stored value sets
        /// TeamList.SearchResultDisplayNameType, one setting for the whole list rather than one per
        /// group.
        /// </summary>
        private void ContactTeam_AddSearchResultsViewCommand(XPEmptyContext a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandid)
        {
            CLSContactDisplayNameType type;
            switch (a_commandid)
            {
                case ATCommandId.TeamSetFirstNameLastName:
                    type = CLSContactDisplayNameType.FirstNameLongLastNameLong;
                    break;
                case ATCommandId.TeamSetLastNameLongFirstNameLong:
                    type = CLSContactDisplayNameType.LastNameLongFirstNameLong;
                    break;
                case ATCommandId.TeamSetLastNameLongFirstNameShort:
                    type = CLSContactDisplayNameType.LastNameLongFirstNameShort;
                    break;
                case ATCommandId.TeamSetFirstNameLongLastNameShort:
                    type = CLSContactDisplayNameType.FirstNameLongLastnameShort;
                    break;
                case ATCommandId.TeamSetLastNameShortFirstNameLong:
                    type = CLSContactDisplayNameType.LastNameShortFirstNameLong;
                    break;
                case ATCommandId.TeamSetOnlyFirstName:
                    type = CLSContactDisplayNameType.FirstName;
                    break;
                case ATCommandId.TeamSetOnlyLastName:
                    type = CLSContactDisplayNameType.LastName;
                    break;
                default:
                    type = CLSContactDisplayNameType.DefaultDisplayName;
                    break;
            }

            a_toolbar.AddCommand(m_cmdTeamSetSearchResultsView, a_context, ATCommandMode.Off, 
                (a_contact, a_container) => a_container.SetValue("teampanel_view", type),
                a_commandid); 
        }

        /// <summary>
        /// Search-results counterpart of ContactTeam_AddSetInfoTextTypeCommand, with the same
        /// mapping. It uses the same "teampanel_infotexttype" key, so
        /// TeamSetInfoTextType_CommandText can label both.
        /// </summary>
        private void ContactTeam_AddSearchResultsSetInfoTextTypeCommand(XPEmptyContext a_context, IXPCommandToolbar a_toolbar, ATCommandId a_commandid)
        {
            CLSContactInfoTextType type;
            switch (a_commandid)
            {
                case ATCommandId.TeamSetInfoTextToDepartment:
                    type = CLSContactInfoTextType.Department;
                    break;
                case ATCommandId.TeamSetInfoTextToPosition:
                    type = CLSContactInfoTextType.Position;
                    break;
                case ATCommandId.TeamSetInfoTextToCountryCity:
                    type = CLSContactInfoTextType.City;
                    break;
                case ATCommandId.TeamSetInfoTextToCompany:
                    type = CLSContactInfoTextType.Company;
                    break;
                default:
                    type = CLSContactInfoTextType.None;
                    break;
            }


            a_toolbar.AddCommand(m_cmdTeamSetSearchResultsInfoTextType, a_context, ATCommandMode.Off,
                (a_contact, a_container) => a_container.SetValue("teampanel_infotexttype", type),
                a_commandid);
        }

        /// <summary>
        /// Sets the list-wide search-result display type synchronously and returns an already
        /// completed task.
        /// </summary>
        private Task TeamSearchResultsViewSet_Execute(XPEmptyContext a_emptyContext, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_view", out CLSContactDisplayNameType type);
            Parent.TeamList.SearchResultDisplayNameType = type;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Checks the entry whose stored type equals the current SearchResultDisplayNameType.
        /// </summary>
        private bool TeamSearchResultsViewSet_Checked(XPEmptyContext a_emptyContext, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_view", out CLSContactDisplayNameType type);
            return Parent.TeamList.SearchResultDisplayNameType == type ? true : false;
        }

        /// <summary>
        /// Sets the list-wide search-result info-text type synchronously; there is no per-group
        /// state involved.
        /// </summary>
        private Task TeamSearchResultsInfoTextType_Execute(XPEmptyContext a_emptyContext, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_infotexttype", out CLSContactInfoTextType type);
            Parent.TeamList.SearchResultInfoTextType = type;
            return Task.FromResult(true);
        }

        /// <summary>
        /// Checks the entry whose stored type equals the current SearchResultInfoTextType.
        /// </summary>
        private bool TeamSearchResultsInfoTextType_Checked(XPEmptyContext a_emptyContext, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_infotexttype", out CLSContactInfoTextType type);
            return Parent.TeamList.SearchResultInfoTextType == type ? true : false;
        }

        /// <summary>
        /// Reuses GetTeamSetCommandText, so team and search-result view entries get identical
        /// labels.
        /// </summary>
        private object TeamSearchResultsViewSet_CommandText(XPEmptyContext a_emptyContext, IATCommandData a_data)
        {
            return GetTeamSetCommandText(a_data);
        }
        #endregion

        #region View/Search Helpers

        /// <summary>
        /// Shared by the team and search-result view commands. Both store their type under
        /// "teampanel_view", so one lookup serves both.
        /// </summary>
        private string GetTeamSetCommandText(IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_view", out CLSContactDisplayNameType type);
            return GetContactDisplayNameType(type);
        }

        /// <summary>
        /// FirstNameLongLastNameLong has no case of its own and falls into default along with any
        /// unlisted value. Both get the ViewFirstNameLongLastNameLong text, while
        /// DefaultDisplayName gets the display-name text.
        /// </summary>
        private static string GetContactDisplayNameType(CLSContactDisplayNameType a_displayNameType)
        {
            switch (a_displayNameType)
            {
                case CLSContactDisplayNameType.LastNameLongFirstNameLong:
                    return ResX.Ids_TeamList_ViewLastNameLongFirstNameLong;
                case CLSContactDisplayNameType.LastNameLongFirstNameShort:
                    return ResX.Ids_TeamList_ViewLastNameLongFirstNameShort;
                case CLSContactDisplayNameType.LastNameShortFirstNameLong:
                    return ResX.Ids_TeamList_ViewLastNameShortFirstNameLong;
                case CLSContactDisplayNameType.FirstNameLongLastnameShort:
                    return ResX.Ids_TeamList_ViewFirstNameLongLastNameShort;
                case CLSContactDisplayNameType.FirstName:
                    return ResX.Ids_TeamList_ViewFirstName;
                case CLSContactDisplayNameType.LastName:
                    return ResX.Ids_TeamList_ViewLastName;
                case CLSContactDisplayNameType.DefaultDisplayName:
                    return ResX.Ids_TeamList_ViewDisplayName;
                default:
                    return ResX.Ids_TeamList_ViewFirstNameLongLastNameLong;
            }
        }

        /// <summary>
        /// The context is ignored; only the type stored under "teampanel_infotexttype" decides the
        /// label.
        /// </summary>
        private object TeamSetInfoTextType_CommandText(object a_context, IATCommandData a_data)
        {
            if (a_data == null)
            {
                throw new ArgumentNullException(nameof(a_data));
            }

            a_data.GetCommandData("teampanel_infotexttype", out CLSContactInfoTextType type);
            return GetContactInfoTextTypeCommandText(type);
        }

        /// <summary>
        /// None, and any value not listed, gets the display-number text, so the "no info text"
        /// entry is labelled as showing the number.
        /// </summary>
        private static string GetContactInfoTextTypeCommandText(CLSContactInfoTextType a_type)
        {
            switch (a_type)
            {
                case CLSContactInfoTextType.Department:
                    return ResX.Ids_TeamList_ContactInfoTextDepartment;
                case CLSContactInfoTextType.Position:
                    return ResX.Ids_TeamList_ContactInfoTextPosition;
                case CLSContactInfoTextType.City:
                    return ResX.Ids_TeamList_ContactInfoTextCity;
                case CLSContactInfoTextType.Company:
                    return ResX.Ids_TeamList_ContactInfoTextCompany;
                default:
                    return ResX.Ids_TeamList_ContactInfoTextDisplayNumber;
            }
        }
        #endregion

        #region TeamRegister

        /// <summary>
        /// Chooses RegisterSetByNumber when the group sorts ByNumber, and RegisterSetByName
        /// otherwise. One command is added with an empty register value, then one command per
        /// character of the chosen string. Example: a three-character string gives four commands,
        /// carrying "", then each of the three characters in order.
        /// </summary>
        private void ContactTeam_AddRegisterCommand(CLSGroup a_context, IXPCommandToolbar a_toolbar)
        {
            string registerName;
            if (a_context.TeamContactSortOrder == CLSContactSortOrder.ByNumber)
            {
                registerName = RegisterSetByNumber;
            }
            else
            {
                registerName = RegisterSetByName;
            }

            a_toolbar.AddCommand(m_cmdTeamSetRegister, a_context, null,
                (a_contact, a_container) => a_container.SetValue("teampanel_register", String.Empty));
            foreach (var registerItem in registerName)
            {
                // Each lambda captures this per-iteration string, so every command keeps its own
                // character.
                var tmpString = registerItem.ToString();
                a_toolbar.AddCommand(m_cmdTeamSetRegister, a_context, null,
                    (a_contact, a_container) => a_container.SetValue("teampanel_register", tmpString));
            }
        }
        
        private Task TeamRegisterSet_Execute(CLSGroup a_group, IATCommandData a_data)
        {
            return Task.FromResult(true);
        }

        #endregion TeamRegister

        #endregion
    }
}
