/*
 * Handles an incoming federation contact request in a dialog. The user can save the requesting
 * contact either as a new roster contact or by using an existing matching contact, optionally add
 * it to a group, and assign a presence relationship. Construction starts two background lookups: a
 * directory search for contacts with the request's URI, and a user-info query whose completion
 * loads the relationship commands on the UI context and ends the loading state. The relationship
 * commands are split into those that share presence and those that do not, with one preselected in
 * each list and a flag choosing between them. Saving closes the window at once while DoSaveAsync
 * saves or groups the chosen contact, runs the selected relationship command and marks the request
 * processed; failures of commands tagged with this dialog's execution source come back through the
 * command manager observer as error messages.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Federation;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel.Classes;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public class FederationContactRequestDialogViewModel : ViewModel, IDataErrorInfo
    {
        #region private fields

        /// <summary>
        /// Contact built in the constructor from the request's contact on the roster adapter; it is
        /// saved when the existing-contact option is off, and it is what the edit contact card
        /// works on.
        /// </summary>
        private XPContact m_editedContact;
        /// <summary>
        /// Existing contact picked from the search results or returned by the contact card editor;
        /// DoSaveAsync uses it instead of m_editedContact when IsUseAlternativeContact is true.
        /// </summary>
        private XPContact m_selectedAlternativeContact;
        /// <summary>
        /// Assigned by the view factory callback when a contact card is shown; EditorOnEditModeLeft
        /// closes this window.
        /// </summary>
        private System.Windows.Window m_contactCardWindow;
        /// <summary>
        /// True while a modal contact card opened from this dialog is showing, which makes CanClose
        /// return false.
        /// </summary>
        private bool m_isChildDialogOpen;
        /// <summary>
        /// Adding to a group is on by default, so a save puts the contact into SelectedGroup unless
        /// the user turns it off.
        /// </summary>
        private bool m_isAddToGroupSelected = true;
        private bool m_isUseAlternativeContact;
        private bool m_isExternalRelationshipSelected;
        /// <summary>
        /// Assumed true until the server says otherwise; a failed or empty user-info lookup leaves
        /// it true.
        /// </summary>
        private bool m_isFederationContact = true;
        /// <summary>
        /// Starts true so neither the error view nor the normal content is shown until
        /// GetRelationshipCommands clears it.
        /// </summary>
        private bool m_isLoadingDataFromServer = true;
        private ContactEditor m_contactEditor;

        private IReadOnlyList<XPContact> m_alternativeContacts;
        private IReadOnlyList<XPCommand> m_relationships;
        private IReadOnlyList<XPCommand> m_canNotExchangeRelationshipCommands;
        private IReadOnlyList<XPCommand> m_canExchangeRelationshipCommands;
        private IReadOnlyList<ATCommandId> m_currentRelationShipId;
        /// <summary>
        /// Backing fields for SelectedCanExchangePresenceCommand and
        /// SelectedCanNotExchangePresenceCommand, the preselected command in each relationship
        /// list.
        /// </summary>
        private XPCommand m_externalPersonOrDefaultCommand;
        private XPCommand m_unknownPersonOrDefaultCommand;
        private readonly ATPropertyObserver m_observer;
        private readonly ATPropertyObserver m_toolbarObserver;


        private ICommand m_openHelpCommand;
        /// <summary>
        /// Recomputed in DoSaveAsync from IsSharePresenceRelationshipSelected, so the value the
        /// property setter stores is only a preview.
        /// </summary>
        private XPCommand m_selectedRelationShip;
        #endregion
        #region construction

        public FederationContactRequestDialogViewModel(XPFederationContactRequest a_request, XPComponentFederation a_model)
        {
            // Both observers capture the synchronization context current
            // at construction, so construct this on the UI thread.
            m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, System.Threading.SynchronizationContext.Current);
            m_toolbarObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, System.Threading.SynchronizationContext.Current);

            // Both arguments are required; either being null throws before any state is taken from
            // them.
            if (a_request == null || a_model == null)
            {
                throw new Exception("Null FederationRequestEditorViewModel Constructor inputs");
            }
            ContactRequest = a_request;
            Model = a_model;
            // CreateEditContact waits on an async call, so construction blocks until the new
            // contact exists.
            m_editedContact = CreateEditContact(ContactRequest);

            // Falls back to an empty list when the contact list is unavailable, so Groups is never
            // null and later FirstOrDefault calls on it need no null check.
            Groups = MasterViewModel.Instance.Contacts?.ContactList?.GetAllMergedGroups()?.ToList() ?? new List<CLSGroup>();
            // Preselects the favourites group; stays null if no group has that flag.
            SelectedGroup = Groups?.FirstOrDefault(x => x?.Features.HasFlag(CLSGroup.Feature.IsFavourites) == true); 
            SetContactPresenceCommand = new RelayCommand<XPContact>(SetContactPresence);
            // The window closes right after the save starts, so the save finishes in the
            // background and reports failures through the messenger rather than inside the dialog.
            SaveCommand = new ATCommand(default(ATCommandId), data =>
            {
                var l_saveTask = DoSaveAsync();
                Window.Close();
                return l_saveTask;
            }, a_canExecute: data => true);
            StartEditContactCommand = new ATCommand(default(ATCommandId), ExecuteStartEditContact);
            OpenContactCardCommand = new ATCommand(default(ATCommandId), OpenContactCard);
            CancelCommand = new ATCommand(default(ATCommandId), data => DoCancel(), a_canExecute: data => true);
            // Runs the search on the thread pool; its result arrives through AlternativeContacts
            // and IsUseAlternativeContact.
            Task.Run(SearchAlternativeContacts);
            // The continuation is scheduled on the constructor's synchronization context, so
            // GetRelationshipCommands builds its toolbar there;
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
            // when no context is current. The lookup catches its own exceptions, so the
            // continuation runs in either case.
            Task.Run(GetIsExternalUserFromServer).ContinueWith(a => { GetRelationshipCommands(ContactRequest.Contact); },
                TaskScheduler.FromCurrentSynchronizationContext());
            // Opening the dialog moves a New request to Unprocessed; requests in any other state
            // are left as they are.
            if (ContactRequest.State == FederationContactRequestState.New)
            {
                ContactRequest.ChangeState(FederationContactRequestState.Unprocessed);
            }

            // Subscribes to command exceptions on the main command manager, where the commands run
            // by DoSaveAsync report their failures.
            m_observer.RegisterHandler<XPCommandManager>(XPCommandManager.CommandExecuteExceptionProperty, CheckCommandExceptions);
            m_observer.AddSource(MasterViewModel.Instance.Model.Main.CommandManager, ATPropertyObserver.SourceReference.Default);

        }

        /// <summary>
        /// Forwards a command failure to the error message channel only when the failing command's
        /// data carries the execution source that DoSaveAsync sets; failures of commands run from
        /// anywhere else are ignored.
        /// </summary>
        private void CheckCommandExceptions(XPCommandManager a_commandManager, PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            //Item1 --> Exception, Item2 --> CommandData
            var l_ex = a_commandManager.CommandExecuteException?.Item1;
            var l_cmdData = a_commandManager.CommandExecuteException?.Item2;

            if (l_ex != null && l_cmdData != null && l_cmdData.GetCommandData<CommandExecutionSource>("CommandExecutionSource", out var l_source)
                                             && l_source == CommandExecutionSource.FederationContactRequestDialog)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(l_ex.Message, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Searches the directory for contacts with the request contact's URI, asking for pictures
        /// and user service infos; any exception is logged as a warning and leaves the alternative
        /// list unchanged.
        /// </summary>
        private async void SearchAlternativeContacts()
        {
            try
            {
                var l_contactSearch = MasterViewModel.Instance.Contacts.CreateSearch(null, CALBEREL.XPhone.Model.XPContactExtensions.RequestPicture_Enabled | CALBEREL.XPhone.Model.XPContactExtensions.RequestUserServiceInfos_Enabled, ContactSortMode.Auto);
                l_contactSearch.Request.SchedulerMatchMode = SearchSchedulerMatchMode.Default;
                await SearchUriAsync(ContactRequest.Contact?.Uri, l_contactSearch);
            }
            catch (Exception ex)
            {
                XPLog.Federation.WARNING(ex);
            }
        }

        private async Task SearchUriAsync(ATUri a_uri, XPContactSearch a_search)
        {
            List<XPContact> contacts = null;
            var response = await a_search.SearchAsync(a_uri);
            // Error responses are treated like success, so partial results still count. The
            // response's contact count only decides whether results exist, while the list itself
            // is read from a_search.Contacts.
            if (response.State == VDCSearchState.Success || response.State == VDCSearchState.Error)
            {
                if (response.Contacts != null && response.Contacts.Count > 0)
                {
                    contacts = a_search?.Contacts?.ToList();
                }
            }

            // An empty list replaces null so bindings always get a list; the setter also picks
            // SelectedContact from it.
            AlternativeContacts = contacts ?? new List<XPContact>();
            XPLog.Contacts.TRACE("Search alternative contacts for {0}, status: {1}, found {2} contacts'.", new object[] { a_uri, response.State, response?.Contacts?.Count ?? 0 });
            // Preselects the existing-contact option whenever at least one match was found: two
            // matches give true, zero give false.
            IsUseAlternativeContact = AlternativeContacts?.Count > 0;
        }

        /// <summary>
        /// Asks the server for the request contact's user info; the fourth tuple item holds the
        /// status flags, and the contact counts as a federation contact only when they include
        /// ExternalUser. A null result or an exception keeps the current value.
        /// </summary>
        private async Task GetIsExternalUserFromServer()
        {
            try
            {
                var userInfo = await MasterViewModel.Instance.Model.Main.FindUserInfoAsync(ContactRequest.Contact);
                if (userInfo != null)
                {
                    IsFederationContact = userInfo.Value.Item4.HasFlag(USMUserStatusFlags.ExternalUser);
                }
            }
            catch (Exception ex)
            {
                XPLog.Federation.ERROR(ex);
            }
        }

        #endregion
        /// <summary>
        /// Full relationship menu for the contact minus its None entries; SetCommands splits it
        /// into the two lists below.
        /// </summary>
        public IReadOnlyList<XPCommand> AllRelationshipCommands
        {
            get => m_relationships;
            set
            {
                m_relationships = value;
                RaisePropertyChanged(() => AllRelationshipCommands);
            }
        }

        /// <summary>
        /// Setting either list also refreshes its derived Enabled flag, which the view reads to
        /// enable the matching option.
        /// </summary>
        public IReadOnlyList<XPCommand> CanExchangeRelationshipCommands
        {
            get => m_canExchangeRelationshipCommands;
            private set
            {
                m_canExchangeRelationshipCommands = value;
                RaisePropertyChanged(() => CanExchangeRelationshipCommands);
                RaisePropertyChanged(() => CanExchangePresenceRelationshipEnabled);
            }
        }

        public IReadOnlyList<XPCommand> CanNotExchangeRelationshipCommands
        {
            get => m_canNotExchangeRelationshipCommands;
            private set
            {
                m_canNotExchangeRelationshipCommands = value;
                RaisePropertyChanged(() => CanNotExchangeRelationshipCommands);
                RaisePropertyChanged(() => CanNotExchangePresenceRelationshipEnabled);
            }
        }

        public XPCommand SelectedCanExchangePresenceCommand
        {
            get => m_externalPersonOrDefaultCommand;
            set
            {
                m_externalPersonOrDefaultCommand = value;
                RaisePropertyChanged(() => SelectedCanExchangePresenceCommand);
            }
        }

        public XPCommand SelectedCanNotExchangePresenceCommand
        {
            get => m_unknownPersonOrDefaultCommand;
            set
            {
                m_unknownPersonOrDefaultCommand = value;
                RaisePropertyChanged(() => SelectedCanNotExchangePresenceCommand);
            }
        }

        /// <summary>
        /// Prefers the result whose original distinguished name equals the request's sender DN,
        /// ignoring case, and otherwise takes the first result; a null or empty list sets
        /// SelectedContact to null. SelectedContact is assigned before the change is raised, so its
        /// groups and SelectedGroup are already current.
        /// </summary>
        public IReadOnlyList<XPContact> AlternativeContacts
        {
            get => m_alternativeContacts;
            set
            {
                m_alternativeContacts = value;

              SelectedContact =  m_alternativeContacts?.FirstOrDefault(x => string.Compare(x.BaseContact?.OriginalDistinguishedName, ContactRequest?.SenderDN, StringComparison.InvariantCultureIgnoreCase) == 0)
                                    ?? m_alternativeContacts?.FirstOrDefault();
                RaisePropertyChanged(() => AlternativeContacts);
            }
        }

        public IReadOnlyList<ATCommandId> CurrentRelationShipId
        {
            get => m_currentRelationShipId;
            set
            {
                m_currentRelationShipId = value;
                RaisePropertyChanged(() => CurrentRelationShipId);
            }
        }

        public bool IsSharePresenceRelationshipSelected
        {
            get => m_isExternalRelationshipSelected;
            set
            {
                m_isExternalRelationshipSelected = value;
                // Switching the option copies the preselected command of the chosen list into
                // m_selectedRelationShip.
                m_selectedRelationShip = m_isExternalRelationshipSelected ? SelectedCanExchangePresenceCommand : SelectedCanNotExchangePresenceCommand;
                RaisePropertyChanged(() => IsSharePresenceRelationshipSelected);
            }
        }

        /// <summary>
        /// True when any share-presence command is enabled; false while the list is still unloaded.
        /// </summary>
        public bool CanExchangePresenceRelationshipEnabled => CanExchangeRelationshipCommands?.Any(x => x.IsEnabled) ?? false;

        public bool CanNotExchangePresenceRelationshipEnabled => CanNotExchangeRelationshipCommands?.Any(x => x.IsEnabled) ?? false;

        public bool IsAddToGroupSelected
        {
            get => m_isAddToGroupSelected;
            set
            {
                m_isAddToGroupSelected = value;
                RaisePropertyChanged(() => IsAddToGroupSelected);
            }
        }

        public bool IsUseAlternativeContact
        {
            get => m_isUseAlternativeContact;
            set
            {
                m_isUseAlternativeContact = value;
                RaisePropertyChanged(() => IsUseAlternativeContact);
            }
        }

        public bool IsLoadingDataFromServer
        {
            get => m_isLoadingDataFromServer;
            set
            {
                m_isLoadingDataFromServer = value;
                RaisePropertyChanged(() => IsLoadingDataFromServer);
                RaisePropertyChanged(() => ShowIsFederationContactError);
                RaisePropertyChanged(() => ShowNormalContent);
            }
        }

        /// <summary>
        /// While loading, both flags are false; afterwards exactly one is true, chosen by the
        /// federation flag.
        /// </summary>
        public bool ShowIsFederationContactError => !m_isFederationContact && !m_isLoadingDataFromServer;
        public bool ShowNormalContent => m_isFederationContact && !m_isLoadingDataFromServer;

        public ATCommand SaveCommand { get; }
        public ATCommand CancelCommand { get; }
        public ATCommand StartEditContactCommand { get; }
        public ATCommand OpenContactCardCommand { get; }

        public ICommand SetContactPresenceCommand { get; }
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand OpenHelpCommand => m_openHelpCommand ?? (m_openHelpCommand = new RelayCommand(OpenHelp));



        /// <summary>
        /// Set by the view; SaveCommand and CancelCommand close it, and it owns the contact card
        /// windows and the presence info request.
        /// </summary>
        public System.Windows.Window Window { get; set; }

        public ContactEditor ContactEditor
        {
            get => m_contactEditor;
            private set
            {
                // Assigning the same editor again raises no change notification.
                if (m_contactEditor == value)
                {
                    return;
                }
                m_contactEditor = value;
                RaisePropertyChanged(() => ContactEditor);
            }
        }

        public XPContact EditedContact
        {
            get => m_editedContact;
            set
            {
                m_editedContact = value;
                // Recomputes GroupsOfContact from the new contact's distinguished name; the
                // constructor writes m_editedContact directly, so this does not run for the
                // initial contact.
                GroupsOfContact = MasterViewModel.Instance.Contacts?.ContactList?.GetGroupsOfContact(m_editedContact?.BaseContact?.DistinguishedName?.GetValueOrDefault(""));
                RaisePropertyChanged(() => GroupsOfContact);
                RaisePropertyChanged(() => EditedContact);

            }
        }

        public XPFederationContactRequest ContactRequest { get; }
        public XPComponentFederation Model { get; }
        public IList<CLSGroup> Groups { get; }
        public CLSGroup SelectedGroup
        {
            get => m_group;
            set
            {
                m_group = value;
                RaisePropertyChanged(() => SelectedGroup);
            }
        }

        /// <summary>
        /// Ids of the groups the last selected or edited contact belongs to; null when the contact
        /// list is unavailable.
        /// </summary>
        public IReadOnlyList<Guid> GroupsOfContact { get; private set; }

        public XPContact SelectedContact
        {
            get => m_selectedAlternativeContact;
            set
            {
                m_selectedAlternativeContact = value;
                GroupsOfContact = MasterViewModel.Instance.Contacts?.ContactList?.GetGroupsOfContact(m_selectedAlternativeContact?.BaseContact?.DistinguishedName?.GetValueOrDefault(""));
                // Selects the first group the contact already belongs to, falling back to the
                // favourites group. For example, a contact only in group G gets G, and a contact
                // in no group gets favourites.
                SelectedGroup = Groups.FirstOrDefault(x => GroupsOfContact?.Any(y => y.Equals(x.Id)) == true) ?? Groups?.FirstOrDefault(x =>x?.Features.HasFlag(CLSGroup.Feature.IsFavourites) == true);
                RaisePropertyChanged(() => GroupsOfContact);
                RaisePropertyChanged(() => SelectedContact);
                RaisePropertyChanged(() => UseAternativeContactExistsContactTitle2);
            }
        }

        public bool IsFederationContact
        {
            get => m_isFederationContact;
            set
            {
                // Also notifies the two derived visibility flags, which read the field directly.
                m_isFederationContact = value; 
                RaisePropertyChanged(()=>IsFederationContact);
                RaisePropertyChanged(()=>ShowIsFederationContactError);
                RaisePropertyChanged(()=>ShowNormalContent);
            }
        }

        public string Title => Resource.Principal_FederationContactRequestCardTitle;

        /// <summary>
        /// Formats the template with the markers "#" and "**", then keeps the trimmed text before
        /// the first "#", which is the part of the template ahead of its first placeholder.
        /// </summary>
        public string UseAternativeContactExistsContactTitle1 => string.Format(Resource.FederationContactRequest_AternativeContactTitle, "#", "**")?.Split('#')[0]?.Trim();

        /// <summary>
        /// Fills the first placeholder with an empty string; the view is told to refresh it
        /// whenever SelectedContact changes.
        /// </summary>
        public string UseAternativeContactExistsContactTitle2 => string.Format(Resource.FederationContactRequest_AternativeContactTitle, "");

        public string ExistsContactText => string.Format(Resource.FederationContactRequest_ExistsContact, "")?.Trim();

        #region Methodes
        /// <summary>
        /// Blocks closing while a contact card dialog opened from here is showing.
        /// </summary>
        public bool CanClose()
        {
            return m_isChildDialogOpen == false;
        }

        /// <summary>
        /// Prefers the original adapter's name unless that adapter is the Unknown or Temporary one,
        /// then falls back to the current adapter's name; a null contact gives an empty string.
        /// </summary>
        private string GetContactAdapterName(XPContact a_contact)
        {
            if (a_contact == null)
            {
                return "";
            }
            var l_adapter = a_contact.BaseContact?.OriginalAdapterRef;
            var l_name =
                l_adapter?.Id == VDCAdapter.Unknown.Id || l_adapter?.Id == VDCAdapter.Temporary.Id ? null : l_adapter?.Name;
            return string.IsNullOrEmpty(l_name) ? a_contact.BaseContact?.AdapterRef?.Name : l_name;
        }

        /// <summary>
        /// Builds the relationship dropdown for the contact on the current synchronization context
        /// and hands it to SetCommands. The finally block clears IsLoadingDataFromServer on every
        /// path, including a null contact or a failure, so the dialog always leaves its loading
        /// state.
        /// </summary>
        private void GetRelationshipCommands(XPContact a_contact)
        {
            try
            {
                if (a_contact == null)
                {
                    return;
                }

                var l_relationShipCommand = MasterViewModel.Instance
                    .Model.Main.CommandManager.CreateCommandToolbar<XPContact>(XPCommandToolbarId.ContactRelationshipDropDown,
                        synchronizationContext: System.Threading.SynchronizationContext.Current);

                l_relationShipCommand.GetCommands(a_contact);
                // None entries are dropped, so they appear in neither of the split lists.
                AllRelationshipCommands = l_relationShipCommand.Collection.Where(x => x.CommandId != ATCommandId.None).ToList();
                SetCommands(l_relationShipCommand);
            }
            catch (Exception ex)
            {
                XPLog.Federation.WARNING(ex);
            }
            finally
            {
                IsLoadingDataFromServer = false;
            }
        }


        private void SetCommands(XPCommandToolbar<XPContact> a_relationShipCommand)
        {
            // The toolbar's "default_cmd_text" data lists the relationships the default command
            // stands for.
            var l_defaultRelationShipCmdData = a_relationShipCommand.ToolbarData.GetValue<XPRelationshipDataWithHelp>("default_cmd_text");

            // The default counts as sharing presence only if every listed relationship does.
            // Missing data gives false, while an empty list gives true because All holds on no
            // elements. A relationship type not listed in the single-argument overload throws,
            // which stops this method and is logged by GetRelationshipCommands.
            var isDefaultCommandForSharePresence = l_defaultRelationShipCmdData?.DefaultRelationships?.All(CanExchangePresence) ?? false;

            // Each command lands in exactly one of the two lists, decided by the two-argument
            // overload.
            CanExchangeRelationshipCommands = AllRelationshipCommands.Where(x => CanExchangePresence(x.CommandId, isDefaultCommandForSharePresence)).ToList();
            CanNotExchangeRelationshipCommands = AllRelationshipCommands.Where(x => !CanExchangePresence(x.CommandId, isDefaultCommandForSharePresence)).ToList();

            // The current relationship is the checked command when that command is also enabled;
            // otherwise the SetDefault command is used. If neither exists, nothing is preselected
            // and both selections keep their previous values.
            var l_defaultCommand = AllRelationshipCommands
                .FirstOrDefault(x => x.IsChecked)?.IsEnabled == true
                ? AllRelationshipCommands.FirstOrDefault(x => x.IsChecked)
                : AllRelationshipCommands.FirstOrDefault(x => x.CommandId == ATCommandId.ContactRelationshipSetDefault);

            if (l_defaultCommand == null)
            {
                return;
            }
            CurrentRelationShipId = new List<ATCommandId> { l_defaultCommand.CommandId };

            // Each list gets the default command when it belongs there; the other list gets its
            // own SetDefault command, or else its first entry, or null when empty. Example: a
            // checked, enabled BasicStatus command lands in the cannot-share selection, and the
            // share selection becomes that list's SetDefault command or first item.
            SelectedCanExchangePresenceCommand = !CanExchangePresence(l_defaultCommand?.CommandId, isDefaultCommandForSharePresence)
                ? CanExchangeRelationshipCommands.FirstOrDefault(x => x.CommandId == ATCommandId.ContactRelationshipSetDefault) ?? CanExchangeRelationshipCommands.FirstOrDefault()
                : l_defaultCommand;

            SelectedCanNotExchangePresenceCommand = CanExchangePresence(l_defaultCommand?.CommandId, isDefaultCommandForSharePresence)
                ? CanNotExchangeRelationshipCommands.FirstOrDefault(x => x.CommandId == ATCommandId.ContactRelationshipSetDefault) ?? CanNotExchangeRelationshipCommands.FirstOrDefault()
                : l_defaultCommand;

            // The share option is selected when the default command shares presence; in the
            // BasicStatus example it ends up false.
            IsSharePresenceRelationshipSelected = CanExchangePresence(l_defaultCommand?.CommandId, isDefaultCommandForSharePresence) || l_defaultCommand?.CommandId == SelectedCanExchangePresenceCommand?.CommandId;
        }

        /// <summary>
        /// Maps a relationship type to whether presence is shared with that person; any type not
        /// listed throws ArgumentOutOfRangeException.
        /// </summary>
        private bool CanExchangePresence(ATUserRelationshipType a_commandId)
        {
            switch (a_commandId)
            {
                case ATUserRelationshipType.UnknownPerson:
                case ATUserRelationshipType.Boss:
                case ATUserRelationshipType.Employee:
                    return false;
                case ATUserRelationshipType.Assistant:
                case ATUserRelationshipType.Confidant:
                case ATUserRelationshipType.Teamexternal:
                case ATUserRelationshipType.Coworker:
                case ATUserRelationshipType.ExternalPerson:
                case ATUserRelationshipType.Project:
                case ATUserRelationshipType.Defaultexternal:
                case ATUserRelationshipType.Company:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException(nameof(a_commandId), a_commandId, null);
            }
        }
        /// <summary>
        /// A null id counts as sharing presence, SetDefault follows the flag computed in
        /// SetCommands, BasicStatus and FreeRelationship never share, and every other id does.
        /// </summary>
        private bool CanExchangePresence(ATCommandId? a_commandId, bool a_isDefaultCommandForSharePresence)
        {
            if (a_commandId == null)
            {
                return true;
            }

            switch (a_commandId.Value)
            {
                case ATCommandId.ContactRelationshipSetDefault:
                    return a_isDefaultCommandForSharePresence;
                case ATCommandId.BasicStatus:
                case ATCommandId.FreeRelationship:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Asks the application controller to open presence info for the contact, passing a
        /// presence object created with a forced update and this window; a null contact does
        /// nothing.
        /// </summary>
        private void SetContactPresence(XPContact a_contact)
        {
            if (a_contact == null)
            {
                return;
            }

            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactPresenceInfo,
                             Tuple.Create(a_contact, MasterViewModel.Instance.Presence.Create(a_contact.Uri, forceUpdate: true), Window));
        }

        private async Task DoSaveAsync()
        {
            try
            {
                // Uses the existing contact when IsUseAlternativeContact is set, otherwise the
                // newly created one; if the chosen one is null nothing is saved and the request is
                // not processed.
                var l_contactToSave = IsUseAlternativeContact ? m_selectedAlternativeContact : m_editedContact;

                if (l_contactToSave != null)
                {
                    // Group membership is read once before any change, so the later notification
                    // check still sees the pre-save state and reports an addition just made.
                    var l_groupsOfContact = MasterViewModel.Instance.Contacts?.ContactList?.GetGroupsOfContact(l_contactToSave.BaseContact?.DistinguishedName?.GetValueOrDefault(""));

                    // A new contact is saved with SelectedGroup attached only when it is not
                    // already in that group; an existing contact is instead added through the
                    // add-to-group command.
                    if (!IsUseAlternativeContact)
                    {
                        await SaveAlternativeContactAsync(l_contactToSave,
                            l_groupsOfContact?.Any(x => x.Equals(SelectedGroup.Id)) != true);
                    }
                    else if (IsAddToGroupSelected)
                    {
                        if (l_groupsOfContact?.Any(x => x.Equals(SelectedGroup?.Id)) != true)
                        {
                            var addToGroupCommand = GetAddToGroupCommand(SelectedGroup, l_contactToSave);
                            if (addToGroupCommand != null)
                            {
                                // Tagging the command lets CheckCommandExceptions report its
                                // failure to the user.
                                addToGroupCommand.SetCommandData("CommandExecutionSource", CommandExecutionSource.FederationContactRequestDialog);
                                await addToGroupCommand.ExecuteAsync();
                            }
                        }
                    }

                    // Sends one notification per save when the add option is on and the contact
                    // was not already in the group. The switch compares Features exactly, so a
                    // group with several flags falls to the default branch and is named by its own
                    // Name.
                    if (IsAddToGroupSelected && (l_groupsOfContact?.Any(x => x.Equals(SelectedGroup?.Id)) != true))
                    {
                        switch (SelectedGroup?.Features)
                        {
                            case CLSGroup.Feature.IsFavourites:
                                Messenger.Default.Send(String.Format(Resource.Principal_ContactAddedToGroup, Resource.Principal_Favorites), MessengerToken.NotificationMessage);
                                break;
                            case CLSGroup.Feature.IsDefault:
                                Messenger.Default.Send(String.Format(Resource.Principal_ContactAddedToGroup, Resource.Principal_OtherContacts), MessengerToken.NotificationMessage);
                                break;
                            default:
                                Messenger.Default.Send(String.Format(Resource.Principal_ContactAddedToGroup, SelectedGroup?.Name), MessengerToken.NotificationMessage);
                                break;
                        }
                    }


                    // Recomputed here so the relationship matches the option chosen at save time;
                    // it is tagged like the group command so its failures also reach the error
                    // channel.
                    m_selectedRelationShip = IsSharePresenceRelationshipSelected ? SelectedCanExchangePresenceCommand : SelectedCanNotExchangePresenceCommand;
                    if (m_selectedRelationShip != null)
                    {
                        m_selectedRelationShip.SetCommandData("CommandExecutionSource", CommandExecutionSource.FederationContactRequestDialog);
                        m_selectedRelationShip.SetCommandData("execution-source-name", "FederationContactRequestDialog");
                        await m_selectedRelationShip.ExecuteAsync();
                    }

                    
                    // Marks the request processed with the saved contact's name and original DN;
                    // it runs last, and an exception in any earlier step skips it and goes to the
                    // error channel instead.
                    await ContactRequest.ProcessRequestAsync(l_contactToSave.DisplayName, l_contactToSave.BaseContact?.OriginalDistinguishedName);
                }
            }
            catch (Exception ex)
            {
                XPLog.Federation.WARNING(ex);
                Messenger.Default.Send(ex.GetDetailedMessage(Logger, "DoSaveAsync"), MessengerToken.ErrorMessage);
            }
        }

        private Task SaveAlternativeContactAsync(XPContact a_contact, bool a_addToGroup)
        {
            // Puts the contact into edit mode before saving. When both the add option and
            // a_addToGroup are true, SelectedGroup is passed keyed by the Roster provider with the
            // Temporary adapter; otherwise no extra data is passed.
            a_contact.BeginEdit();
            return IsAddToGroupSelected && a_addToGroup
                ? a_contact.SaveAsync(new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>() { { new Tuple<VDCProvider, IVDCAdapter>(VDCProvider.Roster, VDCAdapter.Temporary), SelectedGroup } })
                : a_contact.SaveAsync(null);
        }


        private Task DoCancel()
        {
            // Closes the window and returns an already completed task; the request is left as it
            // is.
            Window.Close();
            return Task.FromResult(false);
        }

        private XPCommand GetAddToGroupCommand(CLSGroup a_group, XPContact a_contact)
        {
            // Returns null when either argument is null, or later when no matching command exists.
            if (a_group == null || a_contact == null)
            {
                return null;
            }

            //default
            ATCommandId commandId = ATCommandId.ContactAddExistingToGroup;
            // The favourites flag wins over the default-group flag; any other group uses the
            // generic add command.
            if (a_group?.Features.HasFlag(CLSGroup.Feature.IsFavourites) == true)
            {
                commandId = ATCommandId.ContactAddExistingToGroupFavourites;
            }
            else if (a_group?.Features.HasFlag(CLSGroup.Feature.IsDefault) == true)
            {
                commandId = ATCommandId.ContactAddExistingToGroupOther;
            }
    

            // Builds the add-to-group dropdown for the contact, then picks the command whose
            // "group_guid" data equals the group's id, since several entries may share the same
            // command id.
            var l_contextMenu = MasterViewModel.Instance.Model.Main.CommandManager
                .CreateCommandToolbar<XPContact>(XPCommandToolbarId.ContactAddToGroupDropDown,
                    synchronizationContext: System.Threading.SynchronizationContext.Current);
            l_contextMenu.GetCommands(a_contact, true);

            var commands = l_contextMenu.Collection?.Where(x => x.CommandId == commandId);

            XPCommand resultCommand = null;
            if (commands != null)
            {
                foreach (var l_command in commands)
                {
                    if (l_command.GetCommandData("group_guid", out Guid groupGuid) && groupGuid.Equals(a_group.Id))
                    {
                        resultCommand = l_command;
                        break;
                    }
                }
            }

            return resultCommand;
        }


        /// <summary>
        /// Shows a modal contact card in edit-only mode for the new contact. ShowDialog blocks
        /// until EditorOnEditModeLeft or the user closes the window; afterwards pending edits are
        /// cancelled and the relationship lists rebuilt. The finally block resets the child dialog
        /// guard and disposes the card model and view model even after a failure.
        /// </summary>
        private Task ExecuteStartEditContact(IATCommandData a_commandData)
        {
            ContactCardViewModel viewModel = null;
            XPContactCard l_contactCard = null;
            try
            {
                l_contactCard = MasterViewModel.Instance.Contacts.CreateContactCardModel(m_editedContact, XPContactCardFlags.EditModeOnly, true,
                    new[] { m_editedContact.BaseContact.SipAddress.Name });
                viewModel = new ContactCardViewModel(l_contactCard);

                // create window and show as dialog (modal mode)
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactCard(a_window => m_contactCardWindow = a_window, viewModel, Window));
                m_contactCardWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                m_contactCardWindow.Topmost = true;
                viewModel.ContactEditor.Editor.EditModeLeft += EditorOnEditModeLeft;
                m_isChildDialogOpen = true;
                m_contactCardWindow.ShowDialog();

                // restore saved contact at viewmodel
                m_editedContact.CancelEdit();
                // Rebuilds both relationship lists and their preselections for the contact after
                // editing.
                GetRelationshipCommands(m_editedContact);
                viewModel.ContactEditor.Editor.EditModeLeft -= EditorOnEditModeLeft;
            }
            catch (Exception ex)
            {
                XPLog.Federation.WARNING(ex);
            }
            finally
            {
                m_isChildDialogOpen = false;
                if (viewModel != null)
                {
                    viewModel.SafeDispose();
                }

                l_contactCard?.SafeDispose();
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Creates a contact on the first Roster adapter from the request's base contact with
        /// extensions disabled, waiting on the task's Result.
        /// </summary>
        private XPContact CreateEditContact(XPFederationContactRequest a_request)
        {
            var l_model = MasterViewModel.Instance.Contacts;
            return l_model.CreateNewContactAsync(
                    l_model.Adapters.FirstOrDefault(a_adapter => a_adapter.Provider == VDCProvider.Roster),
                    a_request.Contact.BaseContact, false, CALBEREL.XPhone.Model.XPContactExtensions.Disabled)
                .Result;
        }


        /// <summary>
        /// Unsubscribes first so the handler runs once per edit session. Only a Save result makes
        /// the returned contact the selected existing contact, which also refreshes its groups and
        /// SelectedGroup. In every case the card window is closed and its data context disposed,
        /// which ends ShowDialog in ExecuteStartEditContact.
        /// </summary>
        private void EditorOnEditModeLeft(object sender, XPContactCardContactEditorLeftEventArgs args)
        {
            try
            {
                if (sender is XPContactEditor editor)
                {
                    editor.EditModeLeft -= EditorOnEditModeLeft;
                }

                if (args.State != XPContactCardContactEditorLeftEventArgs.ResultState.Save)
                {
                    return;
                }

                SelectedContact = args.NewOrModifiedContact;
            }
            catch (Exception e)
            {
                XPLog.Federation.ERROR(e);
            }
            finally
            {
                m_contactCardWindow?.Close();
                m_contactCardWindow?.DataContext.SafeDispose();
            }
        }

        /// <summary>
        /// Shows the selected contact's card modally. Errors go to the error channel, and the guard
        /// is reset and both objects disposed afterwards.
        /// </summary>
        private Task OpenContactCard(IATCommandData a_commandData)
        {
            ContactCardViewModel viewModel = null;
            XPContactCard l_contactCard = null;
            try
            {
                l_contactCard = MasterViewModel.Instance.Contacts.CreateContactCardModel(SelectedContact);
                viewModel = new ContactCardViewModel(l_contactCard);

                // create window and show as dialog (modal mode)
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactCard(a_window => m_contactCardWindow = a_window, viewModel, Window));
                m_contactCardWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                m_contactCardWindow.Topmost = true;
                m_isChildDialogOpen = true;
                m_contactCardWindow.ShowDialog();
                
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e.GetDetailedMessage(Logger, "OpenContactCard"), MessengerToken.ErrorMessage);
            }
            finally
            {
                m_isChildDialogOpen = false;
                viewModel.SafeDispose();
                l_contactCard.SafeDispose();
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Opens the documentation URL from the master view model; a failure is only logged.
        /// </summary>
        private static void OpenHelp()
        {
            try
            {
                DocumentationHelper.Open(MasterViewModel.Instance.DocumentationUrl, 180);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, new object[] { "OpenHelp" });
            }
        }

        #endregion

        /// <summary>
        /// IDataErrorInfo members: Error and Validate both return null, so no property ever reports
        /// an error.
        /// </summary>
        public string Error => null;
        public string this[string a_columnName] => GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic ? null : Validate(a_columnName);

        private string Validate(string a_columnName)
        {
            return null;
        }

        /// <summary>
        /// Backing field for SelectedGroup.
        /// </summary>
        private CLSGroup m_group;

        /// <summary>
        /// Disposes both observers, which ends the command manager subscription, then runs the base
        /// cleanup.
        /// </summary>
        public override void Cleanup()
        {
            m_observer.SmartDispose();
            m_toolbarObserver.SmartDispose();
            base.Cleanup();
            Logger.TRACE(() => "CtrlSubscriptionRequestsViewModel cleaned up");
        }
    }
}
