using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel of the contact list of the main window (CtrlContacts): the entries (group, contact) of
    /// the contact list, narrowed by the filter text.
    /// </summary>
    public sealed class CtrlContactsViewModel : ViewModel
    {
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        private IReadOnlyList<Tuple<CLSGroup, XPContact>> m_data;
        private string m_filter;
        private CtrlContactTabs m_selectedTab = CtrlContactTabs.Contact;
        private bool m_isSearchInProgress;
        private XPContactSearch m_search;

        public CtrlContactsViewModel()
        {
            // Keys of the dial pad are typed into the filter.
            PressKeyCommand = new RelayCommand<string>(a_key => Filter = (Filter ?? string.Empty) + a_key);
            if (IsInDesignMode)
                return;

            // A search handed in from outside (a tel: link that is no number, the Commander API) becomes the filter; an
            // empty one leaves the filter as it is. A URI (the Commander API's, as its text) and the URI lists of the
            // Commander API (Outlook, Notes CTI, XpMessenger) are searched for in the directories.
            Messenger.Default.Register<string>(this, MessengerToken.CommandLineSearchRequest, a_search =>
            {
                if (ATUri.TryParse(a_search, out ATUri uri) && uri.IsValid)
                    SearchUris(new[] { uri });
                else if (!string.IsNullOrWhiteSpace(a_search))
                    Filter = a_search;
            });
            Messenger.Default.Register<Tuple<string, ATUri[]>>(this, MessengerToken.CommandLineSearchRequest, a_search => SearchUris(a_search.Item2));
            m_observer.RegisterHandler(XPContactList.ContactsProperty, (XPContactList a_list, PropertyChangedEventArgs a_args) => RefreshData());
            m_observer.AddSource(MasterViewModel.Instance.Contacts.ContactList, ATPropertyObserver.SourceReference.Strong);
            RefreshData();
        }

        /// <summary>
        /// gets the shown entries for binding purpose
        /// </summary>
        public IReadOnlyList<Tuple<CLSGroup, XPContact>> Data
        {
            get { return m_data; }
            private set { Set(() => Data, ref m_data, value); }
        }

        /// <summary>
        /// gets or sets the filter text; only contacts whose display name contains it are shown
        /// </summary>
        public string Filter
        {
            get { return m_filter; }
            set
            {
                if (Set(() => Filter, ref m_filter, value))
                    RefreshData();
            }
        }

        public CtrlContactTabs SelectedTab
        {
            get { return m_selectedTab; }
            set { Set(() => SelectedTab, ref m_selectedTab, value); }
        }

        public bool IsSearchInProgress
        {
            get { return m_isSearchInProgress; }
            private set { Set(() => IsSearchInProgress, ref m_isSearchInProgress, value); }
        }

        public ICommand PressKeyCommand { get; }

        /// <summary>
        /// Callbacks of the context menus of the list (single and multiple selection).
        /// </summary>
        public Task<bool> OnNewContext(XPCommandToolbar a_toolbar, XPCommand a_command) => Task.FromResult(true);

        public void OnBeforeExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
        {
            a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.Principal);
            a_command.SetCommandData("CommandOwnerWindow", Application.Current?.MainWindow);
        }

        /// <summary>
        /// The list follows the model by itself, so nothing is left to do after a command.
        /// </summary>
        public void OnAfterExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
        {
        }

        public void OnAfterExecuteMulti(XPCommandToolbar a_toolbar, XPCommand a_command) => OnAfterExecute(a_toolbar, a_command);

        public override void Cleanup()
        {
            m_observer.SmartDispose();
            m_search.SafeDispose();
            base.Cleanup();
        }

        /// <summary>
        /// The contacts found for the URIs (as the contact finder runs its searches) are shown until the filter changes.
        /// </summary>
        private async void SearchUris(ATUri[] a_uris)
        {
            IsSearchInProgress = true;
            try
            {
                m_search = m_search ?? MasterViewModel.Instance.Contacts.CreateSearch(new SearchRequest { RequestMode = VDCRequestMode.Optimized },
                    CALBEREL.XPhone.Model.XPContactExtensions.Default, ContactSortMode.Auto, "View.ContactsViewModel");
                var response = await m_search.SearchAsync(a_uris);
                Data = XPContactSearchResponse.GetContacts(response).Select(a_c => Tuple.Create((CLSGroup)null, a_c)).ToList();
            }
            catch (Exception a_ex)
            {
                Messenger.Default.Send(a_ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }
            finally
            {
                IsSearchInProgress = false;
            }
        }

        private void RefreshData()
        {
            IsSearchInProgress = true;
            try
            {
                var entries = MasterViewModel.Instance.Contacts?.ContactList?.Contacts;
                var filter = Filter?.Trim();
                Data = string.IsNullOrEmpty(filter) || entries == null
                    ? entries
                    : entries.Where(a_e => a_e.Item2?.DisplayName?.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
            }
            finally
            {
                IsSearchInProgress = false;
            }
        }
    }
}
